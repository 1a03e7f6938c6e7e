// Stands in for DevExpress.Skins.SkinManager (DevExpress, commercial): keeps the registered skins by
// name; a skin is registered once its data has been loaded.
using System.Collections.Generic;
using DevExpress.Skins.Info;

namespace DevExpress.Skins
{
    public class SkinManager
    {
        private static readonly SkinManager _default = new SkinManager();
        private readonly Dictionary<string, SkinBlobXmlCreator> _skins = new Dictionary<string, SkinBlobXmlCreator>();

        public static SkinManager Default
        {
            get { return _default; }
        }

        /// <summary>The registered skins by name.</summary>
        public IDictionary<string, SkinBlobXmlCreator> Skins
        {
            get { return _skins; }
        }

        public void RegisterSkin(SkinBlobXmlCreator creator)
        {
            creator.Load();
            _skins[creator.SkinName] = creator;
        }
    }
}
