/*
 * Keeps key/value settings in a case-insensitive dictionary and writes them to XML as one group
 * element whose children each carry the key and the value as attributes, with the element and
 * attribute names taken from the KeyValueSettingsStructure. CreateNewSettings replaces the
 * dictionary and the target path, and Load fills the dictionary from the group element's children.
 * ConvertSettingsToXML either builds a fresh document holding only this group, or, in update mode,
 * reloads the file at _pathToConfig and swaps its old group element for the new one, so the file's
 * other sections stay as they are on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Парсинг конфига с настройками вида KEY=VALUE
    /// </summary>
    public class KeyValueSettingsManager : BaseSettingsManager
    {
        /// <summary>
        /// When true, ConvertSettingsToXML rewrites only this group inside the existing config
        /// file. Only the three-argument constructor sets it, so it is otherwise false.
        /// </summary>
        private bool _isUpdateMode;

        /// <summary>
        /// This cast holds because both constructors accept only a KeyValueSettingsStructure.
        /// </summary>
        private KeyValueSettingsStructure CurrentStructure
        {
            get { return (KeyValueSettingsStructure)_baseStructure; }
        }

        public KeyValueSettingsManager(KeyValueSettingsStructure structure, string currentPluginName)
            : base(structure, currentPluginName)
        {
        }

        public KeyValueSettingsManager(KeyValueSettingsStructure structure, string currentPluginName, bool isUpdateMode)
            : base(structure, currentPluginName)
        {
            _isUpdateMode = isUpdateMode;
        }

        public override void CreateNewSettings(string path, Dictionary<string, string> settingValues)
        {
            _pathToConfig = path;
            // Any previous settings are discarded. Keys differing only in case count as one key,
            // so Add throws ArgumentException if settingValues holds, say, both "Port" and "PORT".
            _settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var item in settingValues)
            {
                _settings.Add(item.Key, item.Value);
            }
        }

        public override string this[string key]
        {
            get
            {
                // A missing key, or settings not yet created, gives null rather than an exception.
                if (_settings != null && _settings.ContainsKey(key))
                    return _settings[key];

                return null;
            }
            set
            {
                // An existing key is overwritten and a new key is added, so the setter never
                // throws on a duplicate.
                if (_settings != null && _settings.ContainsKey(key))
                    _settings[key] = value;
                else
                    _settings.Add(key, value);
            }
        }

        public void DeleteKey(string key)
        {
            // A key that is not present is ignored.
            if (_settings.ContainsKey(key))
                _settings.Remove(key);
        }

        protected override void Load(string pathToConfig)
        {
            foreach (XElement settingEl in LoadGroupSettingElement(pathToConfig).Elements())
            {
                // Every child element must carry both attributes, because Attribute returns null
                // for a missing one and reading Value then throws. Two children with the same key
                // make Add throw.
                _settings.Add(settingEl.Attribute(CurrentStructure.AttributeKeyName).Value, settingEl.Attribute(CurrentStructure.AttributeValueName).Value);
            }
        }

        protected override XDocument ConvertSettingsToXML()
        {
            // The group is built first from the current dictionary, in its enumeration order, and
            // the same element is used in both modes below.
            XElement groupEl = new XElement(_baseStructure.GroupElementName);

            foreach (KeyValuePair<string, string> settingItem in _settings)
            {
                XAttribute atrKey = new XAttribute(CurrentStructure.AttributeKeyName ,settingItem.Key);
                XAttribute atrValue = new XAttribute(CurrentStructure.AttributeValueName, settingItem.Value);
                XElement settingEl = new XElement(CurrentStructure.SettingElementName, atrKey, atrValue);

                groupEl.Add(settingEl);
            }

            XElement root = null;
            XDocument doc = null;

            if (_isUpdateMode)
            {
                // The document is read again from disk, so any changes to other sections since the
                // settings were loaded are kept.
                doc = XDocument.Load(_pathToConfig);
                root = doc.Root;

                var pluginElementList = from buff in root.Elements()
                                        where buff.Name.LocalName.Equals(_baseStructure.GroupElementName, StringComparison.OrdinalIgnoreCase)
                                        select buff;

                // The root must have exactly one direct child whose local name matches the group
                // name, ignoring case. Zero or several matches raise ArgumentException with a
                // localized message.
                if (pluginElementList.Count() != 1)
                    throw new ArgumentException(string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "ErrorCantFindSectionInConfig", true), _baseStructure.GroupElementName, _pathToConfig));

                // The old section is removed and the new one is appended at the end of the root,
                // so the group moves to the last position in the file.
                pluginElementList.First().Remove();
                root.Add(groupEl);
            }
            else
            {
                root = new XElement(_baseStructure.RootElementName);
                root.Add(groupEl);
                doc = new XDocument(root);
            }

            return doc;
        }
    }
}
