/*
 * Settings manager in which every group other than index 0 falls back to the `_settings`
 * dictionary for keys it leaves empty. The getter reads `base[key]`. When the current index is
 * non-zero and that value is null or empty, it substitutes `_settings[key]` if the key exists. A
 * write at index 0 first copies each `_settings` entry into every group in `_additionalGroups`
 * that lacks that key, and only then changes the value.
 */
using System.Collections.Generic;

namespace OBMETRO.SharedInterfaces.Realization
{
    public class DifferenceWithBaseSettingsManager: MultipleKeyValueSettingsManager
    {
        public DifferenceWithBaseSettingsManager(KeyValueSettingsStructure defStructure, AdditionalKeyValueSettingsStructure addStructure, string currentPluginName) : base(defStructure, addStructure, currentPluginName)
        {
        }

        public override string this[string key]
        {
            get
            {
                string retValue = base[key];

                if(CurrentSettingIndex != 0 && string.IsNullOrEmpty(retValue))
                {
                    if (_settings.ContainsKey(key))
                    {
                        retValue = _settings[key];
                    }
                }

                return retValue;

            }
            set
            {
                if (CurrentSettingIndex != 0)
                {
                    base[key] = value;
                    return;
                }

                // This step lets the groups keep the values they inherited before the change.
                // Example: `_settings` holds `A=1` and a group has no `A`. The group gets `A=1`,
                // so a later write of `A=2` at index 0 leaves the group at `1`.
                foreach (KeyValuePair<string, Dictionary<string, string>> additionalSetting in _additionalGroups)
                {
                    foreach (KeyValuePair<string, string> setting in _settings)
                    {
                        if (!additionalSetting.Value.ContainsKey(setting.Key))
                        {
                            additionalSetting.Value.Add(setting.Key, setting.Value);
                        }
                    }
                }

                base[key] = value;
            }
        }
    }

}
