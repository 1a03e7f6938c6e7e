using System.Data;
using System.Xml.Schema;

namespace OBMETRO.SyncTransport.Realization
{
    public abstract partial class AbstractVersion
    {
        /// <summary>
        /// Builds the DataSet of one sync object; GetSchema and GenXSD call it for every object of
        /// the rules.
        /// </summary>
        protected abstract DataSet GetObjectSchema(SyncObject syncObject, SyncGroup syncGroup, out XmlSchema schema);

        /// <summary>
        /// The folder of the package being read; a protocol without packages reads from the
        /// exchange folder itself.
        /// </summary>
        public virtual string GetCurrentPackegePath()
        {
            return _transport.SettingsGetUniqueInstance().Path;
        }
    }
}
