/*
 * Holds the names that describe how key-value settings are laid out. The root and group names go
 * to the base, and this type adds the setting element name and the names of its key and value
 * attributes.
 */
namespace OBMETRO.SharedInterfaces.Realization
{
    public class KeyValueSettingsStructure: BaseSettingsStructure
    {
        public string SettingElementName { get; set; }
        public string AttributeKeyName { get; set; }
        public string AttributeValueName { get; set; }

        /// <summary>
        /// `MSSQLTransportSettings` builds this with `"configuration"`, `"asmSettings"`, `"add"`,
        /// `"key"` and `"value"`.
        /// </summary>
        public KeyValueSettingsStructure(string rootName, string groupName, string settingName, string keyName, string valueName) : base(rootName, groupName)
        {
            SettingElementName = settingName;
            AttributeKeyName = keyName;
            AttributeValueName = valueName;
        }
    }

}
