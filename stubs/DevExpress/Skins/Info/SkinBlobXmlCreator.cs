// Stands in for DevExpress.Skins.Info.SkinBlobXmlCreator (DevExpress, commercial): a skin whose data
// are the resources of skinAssembly named skinResourcePath + skinName + ..., e.g.
// "SkinData.Xmas 2008 Blue.blob"; loading fails when the assembly holds none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DevExpress.Skins.Info
{
    public class SkinBlobXmlCreator
    {
        private readonly string _skinResourcePath;
        private readonly Assembly _skinAssembly;
        private readonly Dictionary<string, byte[]> _data = new Dictionary<string, byte[]>();

        /// <summary>
        /// xmlFileName is ignored in this stub, whereas DevExpress uses it to name the skin's XML
        /// resource.
        /// </summary>
        public SkinBlobXmlCreator(string skinName, string skinResourcePath, Assembly skinAssembly, string xmlFileName)
        {
            SkinName = skinName;
            _skinResourcePath = skinResourcePath;
            _skinAssembly = skinAssembly;
        }

        public string SkinName { get; private set; }

        internal void Load()
        {
            _data.Clear();
            foreach (string name in _skinAssembly.GetManifestResourceNames())
            {
                if (!name.StartsWith(_skinResourcePath + SkinName, StringComparison.Ordinal))
                {
                    continue;
                }
                using (Stream stream = _skinAssembly.GetManifestResourceStream(name))
                using (MemoryStream bytes = new MemoryStream())
                {
                    stream.CopyTo(bytes);
                    _data[name] = bytes.ToArray();
                }
            }
            if (_data.Count == 0)
            {
                throw new InvalidOperationException(string.Format("No data for skin '{0}' under '{1}' in {2}.", SkinName, _skinResourcePath, _skinAssembly.GetName().Name));
            }
        }
    }
}
