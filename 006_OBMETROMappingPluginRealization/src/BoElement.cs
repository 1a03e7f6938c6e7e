/*
 * Holds one class element of the mapping rules for a business object, together with its parsed
 * mapto names.
 */
namespace OBMETRO.MappingPlugin.Realization
{
    using System.Xml.Linq;

    public class BoElement
    {
        public string Name;

        public string MaptoMappingName;

        public string MappedBoName;

        public XElement MappingDetails;
    }
}
