using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Root and group element names of an XML settings file.
    /// </summary>
    public class BaseSettingsStructure
    {
        public string RootElementName { get; set; }
        public string GroupElementName { get; set; }

        public BaseSettingsStructure(string rootName, string groupName)
        {
            RootElementName = rootName;
            GroupElementName = groupName;
        }
    }

    /// <summary>
    /// Reads a plugin's settings from an XML file into key/value pairs and writes them back.
    /// The derived class knows the layout of the group element.
    /// </summary>
    public abstract class BaseSettingsManager
    {
        protected BaseSettingsStructure _baseStructure;
        protected string _currentPluginName;
        protected string _pathToConfig;
        protected Dictionary<string, string> _settings;

        protected BaseSettingsManager(BaseSettingsStructure structure, string currentPluginName)
        {
            _baseStructure = structure;
            _currentPluginName = currentPluginName;
        }

        public abstract void CreateNewSettings(string path, Dictionary<string, string> settingValues);

        public abstract string this[string key] { get; set; }

        protected abstract void Load(string pathToConfig);

        protected abstract XDocument ConvertSettingsToXML();

        /// <summary>
        /// Reads the settings file; a missing file throws FileNotFoundException.
        /// </summary>
        public void Read(string pathToConfig)
        {
            _pathToConfig = pathToConfig;
            _settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(pathToConfig))
                throw new FileNotFoundException(null, pathToConfig);
            Load(pathToConfig);
        }

        /// <summary>
        /// Writes the settings to the file they were read from or created for, or to pathToConfig
        /// when it is given.
        /// </summary>
        public bool Save(string pathToConfig = null)
        {
            try
            {
                ConvertSettingsToXML().Save(pathToConfig ?? _pathToConfig);
                return true;
            }
            catch (Exception ex)
            {
                global::SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Error, _currentPluginName, ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// The group element of the settings under the file's root element.
        /// </summary>
        protected XElement LoadGroupSettingElement(string pathToConfig)
        {
            XDocument doc = XDocument.Load(pathToConfig);
            XElement group = doc.Root.Elements().FirstOrDefault(e => e.Name.LocalName.Equals(_baseStructure.GroupElementName, StringComparison.OrdinalIgnoreCase));
            if (group == null)
                throw new ArgumentException(string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "ErrorCantFindSectionInConfig", true), _baseStructure.GroupElementName, pathToConfig));
            return group;
        }
    }
}
