/*
 * Registers one skin, built from this assembly's embedded resources, with the default DevExpress
 * skin manager.
 */
using DevExpress.Skins;
using DevExpress.Skins.Info;
using DevExpress.Utils;
namespace DevExpress.UserSkins {
	public class XmasSkins {
		public static void Register() {
			// Skin data loads from resources whose names start with "SkinData." in this assembly.
			SkinManager.Default.RegisterSkin(new DevExpress.Skins.Info.SkinBlobXmlCreator("Xmas 2008 Blue", "SkinData.", typeof(XmasSkins).Assembly, null));
		}
	}
}
