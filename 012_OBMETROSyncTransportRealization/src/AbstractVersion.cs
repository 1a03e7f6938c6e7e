/*
 * Defines the abstract base for sync transport versions. It keeps the transport and context node
 * id given at construction, and declares the data, confirmation, log, file and schema operations
 * each subclass supplies. Shared hashing encodes text with the encoding from the sync transport
 * settings and runs it through one lazily created MD5 instance, returning raw bytes or uppercase
 * hex. GenXSD writes one schema file per sync group under an XSD folder beside _sprFilePath, so
 * that path must be set before it runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace OBMETRO.SyncTransport.Realization
{
    public abstract partial class AbstractVersion
    {
        public AbstractVersion(SyncTransport transport, String contextNodeId)
        {
            _transport = transport;
            _contextNodeId = contextNodeId;
        }

        /// <summary>
        /// GenXSD takes the directory of this path to place its XSD output, so it must hold a real
        /// file path by then.
        /// </summary>
        public string _sprFilePath = string.Empty;

        protected SyncTransport _transport;

        protected string _contextNodeId;

        public abstract bool Close();

        public abstract bool SendConformation(object confirmation);

        public abstract System.Data.DataSet GetConformation();

        public abstract object GetData(object TablesArray);

        public abstract bool SendData(object Buffer);

        public abstract void UpdateConfirmationLog(object obj);

        public abstract void ClearLog(object obj);

        public abstract void Init(string syncProtocolRulesPath);

        public abstract object GetSchema();

        public abstract void CheckOldFilesbyFileMask(string folderPath, TimeSpan retentionPeriod);

        public abstract void MergeLog(string folderPath, string distPath);

        public abstract bool LoadedFiles(List<string> pathList, object objectList);

        /// <summary>
        /// Returns the raw MD5 digest. The bytes depend on the configured encoding, so the same
        /// text hashed under a different encoding gives a different digest.
        /// </summary>
        public virtual byte[] ComputeHashBytes(string xmlText)
        {
            byte[] encodedBytes = OBMETRO.SharedInterfaces.Realization.Settings.Instance<SharedInterfaces.Realization.SyncTransportSettings>().GetEncoding().GetBytes(xmlText);
            byte[] hash = Md5.ComputeHash(encodedBytes);
            return hash;
        }


        protected string ComputeHash(string xmlText)
        {
             byte[] encodedBytes = OBMETRO.SharedInterfaces.Realization.Settings.Instance<SharedInterfaces.Realization.SyncTransportSettings>().GetEncoding().GetBytes(xmlText);
            byte[] hash = Md5.ComputeHash(encodedBytes);

            // The 16-byte MD5 digest becomes a 32-character uppercase hex string.
            string result = ByteArrayToHexString(hash);
            return result;
        }

        protected static string ByteArrayToHexString(byte[] hash)
        {
            StringBuilder hex = new StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                // "X2" pads each byte to two uppercase digits, for example 10 becomes "0A", so the
                // result is always twice the array length.
                hex.Append(hash[i].ToString("X2"));
            }

            return hex.ToString();
        }

        private System.Security.Cryptography.MD5 _md5= null;

        /// <summary>
        /// The instance is created on first read and reused after that. Assigning null makes the
        /// next read create a fresh one.
        /// </summary>
        public System.Security.Cryptography.MD5 Md5
        {
            get
            {
                if (_md5 == null)
                {
                    _md5 = System.Security.Cryptography.MD5.Create();
                }
                return _md5;
            }
            set
            {
                _md5 = value;
            }
        }

        public abstract void UpdateLog(string fileName);

        protected void GenXSD(SyncProtocolRules_1_2_1 rules, string version)
        {
            if (rules == null)
                return;

            // For rules at C:\sync\rules.xml and version "1.2.1", the output folder is
            // C:\sync\XSD\1.2.1.
            string xsdDir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_sprFilePath), @"XSD\"+version);
            if(!System.IO.Directory.Exists(xsdDir))
                System.IO.Directory.CreateDirectory(xsdDir);

            foreach (SyncGroup sg in rules)
            {
                string genSchemaPath = System.IO.Path.Combine(xsdDir, sg.Name + ".xsd");
                // An existing group schema file is left untouched. Its objects' schemas are still
                // fetched below, but their output is discarded.
                bool makeSG = !System.IO.File.Exists(genSchemaPath);
                string sgSchema = string.Empty;
                if (makeSG)
                {
                    sgSchema += @"<?xml version=""1.0""?>" + Environment.NewLine;
                    sgSchema += @"<xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"">" + Environment.NewLine;
                    sgSchema += String.Format(@"  <xs:element name=""{0}"">", sg.Name) + Environment.NewLine;
                    sgSchema += @"    <xs:complexType>" + Environment.NewLine;
                    sgSchema += @"      <xs:choice minOccurs=""0"" maxOccurs=""unbounded"">" + Environment.NewLine;
                }
                foreach (SyncObject so in sg.Objects)
                {
                    System.Xml.Schema.XmlSchema xsd;
                    // The returned DataSet is not used here. Only the XmlSchema out value feeds
                    // the group file.
                    DataSet schemaData = GetObjectSchema(so, sg, out xsd);

                    if (makeSG)
                    {
                        System.IO.MemoryStream ms = new System.IO.MemoryStream();
                        xsd.Write(ms);

                        string filter2 = string.Format("element name=\"{0}\"", so.Name);
                        // Strips each object schema's XML header and schema wrapper so its
                        // elements can be inlined into the group's choice. It also makes the
                        // object element repeatable and turns sequences into unbounded choices, so
                        // child elements may appear in any order and count. The text is decoded
                        // with Encoding.Default, while the file is written as UTF-8.
                        string xsdStr = System.Text.Encoding.Default.GetString(ms.ToArray()).Replace(@"<?xml version=""1.0""?>", string.Empty).
                            Replace(@"<xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"">", string.Empty).
                            Replace("</xs:schema>", string.Empty).
                            Replace(filter2, filter2 + " minOccurs=\"0\" maxOccurs=\"unbounded\"").
                            Replace("<xs:sequence>", "<xs:choice  minOccurs=\"0\" maxOccurs=\"unbounded\">").
                            Replace("</xs:sequence>", "</xs:choice>");
                        ms.Close();
                        sgSchema += xsdStr;
                    }
                }
                if (makeSG)
                {
                    // This is reached only when the file was absent at the check above, so
                    // OpenOrCreate normally creates a new file.
                    System.IO.FileStream stream = new System.IO.FileStream(genSchemaPath, System.IO.FileMode.OpenOrCreate);

                    // Closes the choice, complexType, element and schema that were opened when the
                    // group header was written.
                    sgSchema += @"      </xs:choice>" + Environment.NewLine;
                    sgSchema += @"    </xs:complexType>" + Environment.NewLine;
                    sgSchema += @"  </xs:element>" + Environment.NewLine;
                    sgSchema += @"</xs:schema>";

                    byte[] convertedBytes = System.Text.Encoding.UTF8.GetBytes(sgSchema);

                    stream.Write(convertedBytes, 0, convertedBytes.Length);

                    stream.Close();
                }
            }
        }
    }
}
