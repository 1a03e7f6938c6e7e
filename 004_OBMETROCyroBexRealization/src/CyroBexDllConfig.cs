/*
 * Reads one XML config document and answers which data-layer and business-layer plugins should
 * load for the current mode. Instance hands out a single shared object and sets its Mode, so every
 * caller sees the Mode from the latest call. The plugin lists are parsed once and filtered on each
 * read. The names a mode allows are read from that mode's own section and cached by mode, or by
 * mode and action mode, so each XPath query runs once per key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.CyroBex.Realization
{
    public class CyroBexDllConfig
    {
        /// <summary>
        /// Shared by every Instance call and created on the first one.
        /// </summary>
        private static CyroBexDllConfig _staticConfig;   
        public DEMode? Mode { get; set; }

        /// <summary>
        /// Per-mode cache of the plugin names a mode allows, keyed by the DEMode value and filled
        /// by PluginNamesToLoad.
        /// </summary>
        private readonly ListDictionary _pluginToLoad = new ListDictionary();
        private readonly XDocument _document;

        /// <summary>
        /// Keys are "Mode_actionMode" strings for data-layer lookups and Mode.ToString() for
        /// business-layer lookups. Cached lists are returned as they are, so every caller gets the
        /// same list object.
        /// </summary>
        private readonly ListDictionary _dataLayerActionModeCash = new ListDictionary();
        private readonly ListDictionary _businessLayerModeCash = new ListDictionary();
        
        private List<PluginElement> _dataLayerPlugins;
        public List<PluginElement> DataLayerPlugins
        {

            get
            {
                // Parsed only once, so later Mode changes affect only the filter below. A missing
                // attribute becomes null, because casting a missing XAttribute to string gives
                // null.
                if (_dataLayerPlugins == null)
                {
                    _dataLayerPlugins = _document
                    .XPathSelectElements("//configuration/DataLayer/plugins/plugin")
                    .Cast<XElement>().Select(node => new PluginElement
                    {
                        Name = (string)node.Attribute("Name"),
                        Type = (string)node.Attribute("type"),
                        Path = (string)node.Attribute("path")
                    }).ToList();
                }

                // With no Mode, or with Mode Services, every plugin passes. Otherwise only plugins
                // whose Name is listed for the Mode pass. Each read builds a new list.
                return _dataLayerPlugins
                    .Where(c => !Mode.HasValue || Mode.Value == DEMode.Services || PluginNamesToLoad.Contains(c.Name))
                    .ToList();
            }
        }

        private List<PluginElement> _businessLayerPlugins;
        public List<PluginElement> BusinessLayerPlugins
        {
            get
            {
                if (_businessLayerPlugins == null)
                {
                    _businessLayerPlugins =  _document
                    .XPathSelectElements("//configuration/BusinessLayer/plugins/plugin")
                    .Cast<XElement>().Select(node => new PluginElement
                    {
                        Name = (string)node.Attribute("Name"),
                        Type = (string)node.Attribute("type"),
                        Path = (string)node.Attribute("path")
                    }).ToList();
                }

                return _businessLayerPlugins
                    .Where(c => !Mode.HasValue || Mode.Value == DEMode.Services || PluginNamesToLoad.Contains(c.Name))
                    .ToList();
            }
        }

        private List<string> PluginNamesToLoad
        {
            get
            {
                if (Mode.HasValue && !_pluginToLoad.Contains(Mode))
                {
                    // This query takes UsePlugin from every Mode element in the section, across
                    // all action modes. In the business-layer query, UsePlugin sits directly under
                    // BusinessLayer.
                    var dLayer = _document.XPathSelectElements(string.Format("//configuration/{0}/DataLayer/Mode/UsePlugin", Mode));
                    var bLayer = _document.XPathSelectElements(string.Format("//configuration/{0}/BusinessLayer/UsePlugin", Mode));

                    // Union also drops names listed under both layers, so each name appears once.
                    var plugins = dLayer.Select(node => (string)node.Attribute("Name"))
                        .Union(bLayer.Select(node => (string)node.Attribute("Name")))
                        .ToList();

                    _pluginToLoad.Add(Mode, plugins);
                }

                // Without a Mode the list is empty, but the getters above never filter in that
                // case.
                return !Mode.HasValue ? new List<string>() : (List<string>)_pluginToLoad[Mode];
            }
        }

        public List<string> CurrentDLPluginsByActionMode(string actionMode)
        {
            // With Mode Services and actionMode "Read" the key is "Services_Read". Only the
            // UsePlugin children of the first matching Mode element count.
            var cKey = Mode + "_" + actionMode;
            if (!_dataLayerActionModeCash.Contains(cKey))
            {
                // When no Mode element has this Value, an empty list is built and cached.
                var pns = _document
                    .XPathSelectElements(string.Format("//configuration/{0}/DataLayer/Mode[@Value='{1}']", Mode, actionMode))
                    .Take(1)
                    .Elements("UsePlugin")
                    .Select(node => (string)node.Attribute("Name"))
                    .ToList();
                _dataLayerActionModeCash.Add(cKey, pns);
            }

            return (List<string>)_dataLayerActionModeCash[cKey];
        }

        public List<string> CurrentBLPlugins()
        {
            // For Mode Services, both the cache key and the XPath section name are "Services".
            var cKey = Mode.ToString();
            
            if (!_businessLayerModeCash.Contains(cKey))
            {
                var pns = _document
                    .XPathSelectElements(string.Format("//configuration/{0}/BusinessLayer/UsePlugin", cKey))
                    .Select(node => (string)node.Attribute("Name"))
                    .ToList();
                _businessLayerModeCash.Add(cKey, pns);
            }

            return (List<string>)_businessLayerModeCash[cKey];
        }

        public static CyroBexDllConfig Instance(DEMode? mode)
        {
            if (_staticConfig == null)
            {
                _staticConfig = new CyroBexDllConfig();
            }
            // Overwrites Mode on the shared instance on every call, which also changes the results
            // for callers holding it from earlier calls.
            _staticConfig.Mode = mode;
            return _staticConfig;
        }

        private CyroBexDllConfig() {
            // The file sits in the config folder under this assembly's file name with ".config"
            // appended, the same path BusinessLayer reads the node settings from.
            _document = XDocument.Load(OBMETRO.SharedInterfaces.Realization.ObmetroHelper.GetConfigPath(Assembly.GetExecutingAssembly().Location + ".config"));
        }
    }
}
