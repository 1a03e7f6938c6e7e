using System.Data;
using System.IO;
using System.Xml;

namespace OBMETRO.SyncTransport.Realization
{
    /// <summary>
    /// Reads the default rows a sync object carries in the rules (its &lt;DefaultData&gt; element
    /// holds rows of the main table laid out as in an exchange file), in packages and through the
    /// same filters and processing as ObjectReaderXML.
    /// </summary>
    internal class DefaultObjectReaderXML : ObjectReaderXML
    {
        public DefaultObjectReaderXML(SyncTransport transport)
            : base(transport)
        {
        }

        public bool Init(DataSet BisObject)
        {
            if (!Init((object)BisObject))
                return false;
            XmlNode defaultData = ((SyncObject)_busObj.ExtendedProperties["SyncObject"]).DefaultData;
            if (defaultData == null)
                return false;
            Open(XmlReader.Create(new StringReader(defaultData.OuterXml), ReaderSettings), defaultData.LocalName, 0);
            return true;
        }
    }
}
