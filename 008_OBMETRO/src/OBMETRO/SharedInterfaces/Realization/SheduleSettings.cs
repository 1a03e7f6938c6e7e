/*
 * Keeps the scheduler service's settings, loaded from one XML config file and shared through a
 * lazily created single instance. Instance builds the object and calls Read, which fills a
 * key/value manager and then parses the same file again for the values the manager does not cover.
 * Most properties read and write manager keys by name and fall back to a fixed default when a
 * value is missing or unparsable. Save writes the manager first and then patches the mail
 * recipients and base address into the saved file. BasePath must be set before the first Instance
 * access, because Read uses the paths computed at that moment; ReplRule is a separate static
 * lookup with its own cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Xml;
using OBMETRO.SharedInterfaces.Realization;
using System.ComponentModel;
using System.Globalization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.SharedInterfaces.Realization
{
    using global::SharedInterfaces.Realization;

    /// <summary>
    /// Deriving from MarshalByRefObject lets the settings object be used by reference across
    /// application domains or remoting, instead of being copied.
    /// </summary>
    public class SheduleSettings : MarshalByRefObject
    {
        /// <summary>
        /// Assigned only after Read succeeds, so a failed read leaves it null and the next Instance
        /// access tries again.
        /// </summary>
        private static SheduleSettings _uniqueInstance;
        /// <summary>
        /// Both paths are recomputed by InitPth whenever BasePath is set.
        /// </summary>
        private static String _filePath;
        private static String _reserveFilePath;
        public const String _configExtension = ".config";
        public const String _bakExtension = ".bak";
        public const String SERVICE_FILE_NAME = "obmetro_Sheduler.exe";
        public const String GUI_FILE_NAME = "obmetro_GUI.exe";
        public const String SERVICE_CONFIG_FILE_NAME = "obmetro_Sheduler.exe.config";
        public const String SERVICE_BAK_CONFIG_FILE_NAME = "obmetro_Sheduler.exe.config.bak";
        /// <summary>
        /// Cache for ReplRule, keyed by node id and rule name. Only successful lookups are stored,
        /// and NullingUniqueInstance does not clear it.
        /// </summary>
        private static Dictionary<KeyValuePair<Int64, String>, String> _rules = new Dictionary<KeyValuePair<Int64, String>, String>();
        /// <summary>
        /// When empty, Path.Combine returns the bare file name, so the config file is resolved
        /// against the current directory.
        /// </summary>
        private static String _basePath = String.Empty;

        /// <summary>
        /// формат [[от-до формата]:[от-до продукта сервиса]] = путь до компатибл листа
        /// </summary>
        private Dictionary<KeyValuePair<KeyValuePair<Version, Version>, KeyValuePair<Version, Version>>, String> _compatList = new Dictionary<KeyValuePair<KeyValuePair<Version, Version>, KeyValuePair<Version, Version>>, string>();

        /// <summary>
        /// Holds the appSettings key/value pairs; every plain property reads and writes through its
        /// indexer.
        /// </summary>
        KeyValueSettingsManager _settingsManager;
        /// <summary>
        /// Maps a role id to the recipient text of its "SMTPMailTo&lt;id&gt;" entry.
        /// </summary>
        Dictionary<uint, String> _smtpTo = new Dictionary<uint, string>();
        String _baseAddress = "";
        ulong _remotingPort;

        /// <summary>
        /// Runs InitPth once with an empty base path, so both paths have a value even if BasePath
        /// is never set.
        /// </summary>
        static SheduleSettings()
        {
            InitPth();
        }

        /// <summary>
        /// Recomputes both paths from _basePath. The reserve path is built by plain concatenation,
        /// so a non-empty base path needs its own trailing separator. For example, "C:\\svc\\"
        /// gives "C:\\svc\\obmetro_Sheduler.exe.config.bak".
        /// </summary>
        private static void InitPth()
        {
            // Path.Combine supplies a separator when one is needed, which the reserve path below
            // does not.
            _filePath = Path.Combine(_basePath, SERVICE_CONFIG_FILE_NAME);
            if (String.IsNullOrEmpty(_basePath))
                _reserveFilePath = ObmetroHelper.GetConfigPath(Assembly.GetExecutingAssembly().Location) + _configExtension + _bakExtension;
            else
                _reserveFilePath = _basePath + SERVICE_CONFIG_FILE_NAME + _bakExtension;
        }

        private SheduleSettings()
        {
            // Describes the layout the manager reads: configuration, then appSettings, then add
            // elements with key and value attributes.
            var structure = new KeyValueSettingsStructure("configuration", "appSettings", "add", "key", "value");
            _settingsManager = new KeyValueSettingsManager(structure, "obmetro_Sheduler", true);
        }

        /// <summary>
        /// Fills the key/value manager first, then parses the same file again for things the
        /// manager does not model. Those are the compatibility list, the per-role mail recipients,
        /// the WCF base address and the remoting port. Any failure is logged and rethrown, so
        /// Instance fails and leaves _uniqueInstance unset.
        /// </summary>
        private void Read()
        {
            try
            {
                // The manager reads first. If it throws, the second parse never runs and the catch
                // below logs and rethrows.
                _settingsManager.Read(_filePath);

                var doc = new XmlDocument();
                // With no resolver, the document does not load external resources such as
                // referenced DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(_filePath);
                foreach (XmlNode setting in doc.DocumentElement.SelectNodes("/configuration/appSettings/add"))
                {
                    // An entry with a missing or empty key or value is ignored by both the
                    // compatibility and the mail branches.
                    if (setting.Attributes["key"] != null && !String.IsNullOrEmpty(setting.Attributes["key"].Value) &&
                        setting.Attributes["value"] != null && !String.IsNullOrEmpty(setting.Attributes["value"].Value))
                    {
                        // Any key with a colon is treated as a compatibility entry and always ends
                        // at the continue below, so it is never checked for the SMTPMailTo prefix.
                        if (setting.Attributes["key"].Value.Contains(":"))
                        {
                            // Only keys with exactly one colon are parsed. For example,
                            // "3.1-3.2:3.0" gives format 3.1 to 3.2 and product 3.0 to 3.0.
                            String[] arr = setting.Attributes["key"].Value.ToString().Split(':');
                            if (arr.Length == 2)
                            {
                                // A bad version string throws from the Version constructor and the
                                // entry is silently dropped. Version needs at least major.minor,
                                // so "3" is dropped too. A repeated range pair throws from Add, so
                                // the first one read is kept.
                                try
                                {
                                    // could be key = "3.1" or key = "3.1-3.2" for format version
                                    String[] formatTmp = arr[0].Split('-');
                                    KeyValuePair<Version, Version> format;
                                    // With no dash, or with more than one dash, only the first
                                    // piece is used as both bounds.
                                    if (formatTmp.Length == 2)
                                    {
                                        format = new KeyValuePair<Version, Version>(new Version(formatTmp[0]), new Version(formatTmp[1]));

                                        // A reversed range such as "3.2-3.1" is skipped, and
                                        // continue moves to the next add element.
                                        if (format.Key > format.Value)
                                            continue;
                                    }
                                    else
                                        format = new KeyValuePair<Version, Version>(new Version(formatTmp[0]), new Version(formatTmp[0]));

                                    // could be key = "3.0" or key = "3.0-3.1" for product service version
                                    String[] prodTmp = arr[1].Split('-');
                                    KeyValuePair<Version, Version> product;

                                    // Same rules as the format range: a single value becomes both
                                    // bounds, and a reversed range is skipped.
                                    if (prodTmp.Length == 2)
                                    {
                                        product = new KeyValuePair<Version, Version>(new Version(prodTmp[0]), new Version(prodTmp[1]));

                                        if (product.Key > product.Value)
                                            continue;
                                    }
                                    else
                                        product = new KeyValuePair<Version, Version>(new Version(prodTmp[0]), new Version(prodTmp[0]));

                                    KeyValuePair<KeyValuePair<Version, Version>, KeyValuePair<Version, Version>> k= new KeyValuePair<KeyValuePair<Version, Version>, KeyValuePair<Version, Version>>(format, product);
                                    _compatList.Add(k, setting.Attributes["value"].Value);
                                }
                                catch { }
                            }
                            continue;
                        }

                        // The role id is whatever follows the prefix. "SMTPMailTo3" gives role 3,
                        // while a bare "SMTPMailTo" leaves an empty string that fails to parse and
                        // is skipped. For a repeated role the first entry wins.
                        if (setting.Attributes["key"].Value.StartsWith("SMTPMailTo"))
                        {
                            UInt32 RoleId = 0;
                            if (UInt32.TryParse(setting.Attributes["key"].Value.Replace("SMTPMailTo", ""), out RoleId))
                                if (!_smtpTo.ContainsKey(RoleId))
                                    _smtpTo.Add(RoleId, setting.Attributes["value"].Value);
                        }
                    } //if (setting.Attributes["key"] != null...
                } //foreach (XmlNode setting in ..."/configuration/appSettings/add"))

                XmlNodeList baseAddressList = doc.DocumentElement.SelectNodes("/configuration/system.serviceModel/services/service/host/baseAddresses/add/@baseAddress");
                if (baseAddressList != null)
                    foreach (XmlNode baseAddress in baseAddressList)
                        if (baseAddress.Value.ToString().StartsWith("http://"))
                        {
                            _baseAddress = baseAddress.Value.ToString();
                            break;
                        }

                // Only the first channel element is examined.
                XmlNode rmtNode = doc.DocumentElement.SelectSingleNode("/configuration/system.runtime.remoting/application/channels/channel");
                // The port stays 0 when the node or its attribute is missing, or when the text is
                // not an unsigned 64-bit number such as "-1".
                UInt64 RemotingPort = 0;
                if (rmtNode != null && rmtNode.Attributes["port"] != null && UInt64.TryParse(rmtNode.Attributes["port"].Value, out RemotingPort))
                    this.RemotingPort = RemotingPort;
            }
            catch (Exception ex)
            {
                // The message format comes from the resource manager and gets the config path as
                // its argument.
                LogAdapter.Log(LogLevel.Error, "obmetro_Sheduler", String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "FileReadingError", true), _filePath), ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns false, without touching the XML, when the manager cannot save. Only SMTPMailTo
        /// entries and the http base address are written back. The compatibility list and remoting
        /// port are not.
        /// </summary>
        public bool Save()
        {
            if (!_settingsManager.Save())
                return false;

            // The file is reloaded after the manager has written it, so the patches below land on
            // top of the manager's values instead of being overwritten by them.
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(_filePath);
            foreach (XmlNode setting in doc.DocumentElement.SelectNodes("/configuration/appSettings/add"))
            {
                // Only entries already present with a non-empty value are updated. A role added to
                // SMTPTo with no matching entry in the file is not written, and a role removed
                // from SMTPTo keeps its old value in the file.
                if (setting.Attributes["key"] != null && !String.IsNullOrEmpty(setting.Attributes["key"].Value) &&
                    setting.Attributes["value"] != null && !String.IsNullOrEmpty(setting.Attributes["value"].Value) &&
                    setting.Attributes["key"].Value.StartsWith("SMTPMailTo"))
                {
                    UInt32 RoleId = 0;
                    if (UInt32.TryParse(setting.Attributes["key"].Value.Replace("SMTPMailTo", ""), out RoleId))
                        if (_smtpTo.ContainsKey(RoleId))
                            setting.Attributes["value"].Value = _smtpTo[RoleId];
                }
            } //foreach (XmlNode setting in ..."/configuration/appSettings/add"))

            // Uses the same selection as Read, so it replaces the address that Read loaded into
            // BaseAddress.
            XmlNodeList baseAddressList = doc.DocumentElement.SelectNodes("/configuration/system.serviceModel/services/service/host/baseAddresses/add/@baseAddress");
            if (baseAddressList != null)
                foreach (XmlNode baseAddress in baseAddressList)
                    if (baseAddress.Value.ToString().StartsWith("http://"))
                    {
                        baseAddress.Value = this.BaseAddress;
                        break;
                    }

            // Only the final write is guarded. A failure while loading the file above propagates
            // out of Save instead of returning false.
            try
            {
                doc.Save(_filePath);
            }
            catch (Exception ex)
            {
                LogAdapter.Log(LogLevel.Error, "obmetro_Sheduler", String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "FileSavingError", true), _filePath), ex);
                return false;
            }

            return true;
        }

        #region Instance

        [NonSettingProperty]
        public static SheduleSettings Instance
        {
            get
            {
                // The new object is published only after Read returns, so callers never get a
                // half-read instance. A throwing Read propagates to the caller.
                if (_uniqueInstance == null)
                {
                    var instance = new SheduleSettings();
                    instance.Read();
                    _uniqueInstance = instance;
                }
                return _uniqueInstance;
            }

        }

        #endregion

        /// <summary>
        /// Write-only. Changing it after Instance exists does not reload anything until
        /// NullingUniqueInstance is called.
        /// </summary>
        [NonSettingProperty]
        public static String BasePath
        {
            set
            {
                _basePath = value;
                InitPth();
            }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("timeoutASexchange")]
        public int TimeoutASexchange
        {
            get
            {
                // TryParse sets the out value to 0 when it fails, so the default is assigned
                // again. "abc" gives 0 and then 100.
                int timeout = 100;
                if (!String.IsNullOrEmpty(_settingsManager["timeoutASexchange"]))
                    if (!int.TryParse(_settingsManager["timeoutASexchange"], out timeout))
                        timeout = 100;
                return timeout;
            }
            // Setters only change the manager's in-memory values; nothing reaches the file until
            // Save.
            set { _settingsManager["timeoutASexchange"] = value.ToString(); }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("queuePath")]
        public String QueuePath
        {
            get { return _settingsManager["queuePath"]; }
            set { _settingsManager["queuePath"] = value; }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("queueTimeout")]
        public int QueueTimeout
        {
            get
            {
                // Defaults to 120, using the same reset-after-failed-parse pattern.
                int timeout = 120;
                if (!String.IsNullOrEmpty(_settingsManager["queueTimeout"]))
                    if (!int.TryParse(_settingsManager["queueTimeout"], out timeout))
                        timeout = 120;
                return timeout;
            }
            set { _settingsManager["queueTimeout"] = value.ToString(); }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("closeConnections")]
        public bool CloseConnections
        {
            get
            {
                // bool.TryParse ignores case, so "True" and "true" both give true. Anything else
                // gives false.
                bool close = false;
                if (!String.IsNullOrEmpty(_settingsManager["closeConnections"]))
                    if (!bool.TryParse(_settingsManager["closeConnections"], out close))
                        close = false;
                return close;
            }
            set { _settingsManager["closeConnections"] = value.ToString(); }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("pathASexchange")]
        public String PathASexchange
        {
            get { return _settingsManager["pathASexchange"]; }
            set { _settingsManager["pathASexchange"] = value; }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("MTVersion")]
        public String MTVersion
        {
            // An empty or missing value falls back to "3.0".
            get
            {
                if (!String.IsNullOrEmpty(_settingsManager["MTVersion"]))
                    return _settingsManager["MTVersion"];
                return "3.0";
            }
            set { _settingsManager["MTVersion"] = value; }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("MtTaskShedulePath")]
        public String MtTaskShedulePath
        {
            get { return _settingsManager["MtTaskShedulePath"]; }
            set { _settingsManager["MtTaskShedulePath"] = value; }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("CheckOnline")]
        public int CheckOnline
        {
            // Unlike the other numeric getters, there is no default here. Convert.ToInt32 gives 0
            // for a null string and throws FormatException for text that is not a number.
            get { return Convert.ToInt32(_settingsManager["CheckOnline"]); }
            set { _settingsManager["CheckOnline"] = value.ToString(); }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("AgentLimit")]
        public int AgentLimit
        {
            get
            {
                // Defaults to 0.
                int timeout = 0;
                if (!String.IsNullOrEmpty(_settingsManager["AgentLimit"]))
                    if (!int.TryParse(_settingsManager["AgentLimit"], out timeout))
                        timeout = 0;
                return timeout;
            }
            set { _settingsManager["AgentLimit"] = value.ToString(); }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("CheckNewDocs")]
        public bool CheckNewDocs
        {
            get
            {
                bool check = false;
                if (!String.IsNullOrEmpty(_settingsManager["CheckNewDocs"]))
                    if (!bool.TryParse(_settingsManager["CheckNewDocs"], out check))
                        check = false;
                return check;
            }
            set { _settingsManager["CheckNewDocs"] = value.ToString(); }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("CheckNewDocsGroup")]
        public String CheckNewDocsGroup
        {
            get
            {
                if (!String.IsNullOrEmpty(_settingsManager["CheckNewDocsGroup"]))
                    return _settingsManager["CheckNewDocsGroup"];
                // An empty or missing value falls back to "ExportDocs".
                return "ExportDocs";
            }
            set { _settingsManager["CheckNewDocsGroup"] = value; }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("CheckNewDocsTime")]
        public int CheckNewDocsTime
        {
            get
            {
                // Defaults to 1.
                int i = 1;
                if (!String.IsNullOrEmpty(_settingsManager["CheckNewDocsTime"]))
                    if (!int.TryParse(_settingsManager["CheckNewDocsTime"], out i))
                        i = 1;
                return i;
            }
            set { _settingsManager["CheckNewDocsTime"] = value.ToString(); }
        }

        /// <summary>
        /// Stored under the key "checkNewDocsDistributors". The getter builds a new list on every
        /// call, so changing the returned list has no effect until it is assigned back.
        /// </summary>
        [CategoryAttribute("Common"), DescriptionAttribute("DistributorsWhiteList")]
        [CustomUIAttr]
        public List<long> DistributorsWhiteList
        {
            get
            {
                List<long> list = new List<long>();
                if (!String.IsNullOrEmpty(_settingsManager["checkNewDocsDistributors"]))
                    foreach (var s in _settingsManager["checkNewDocsDistributors"].Split(','))
                    {
                        long i = 0;
                        if (long.TryParse(s, out i))
                            list.Add(i);
                    }
                return list;
            }
            set
            {
                // Builds "1,2,3," and then trims the trailing comma. An empty list stores an empty
                // string.
                String s = value.Aggregate<long, String>(String.Empty, (current, distrId) => current + (distrId.ToString() + ","));
                if (!String.IsNullOrEmpty(s))
                    s = s.Substring(0, s.Length - 1);

                _settingsManager["checkNewDocsDistributors"] = s;
            }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("ProcessLifeTime")]
        public int ProcessLifeTime
        {
            get
            {
                // Defaults to 24.
                int hours = 24;
                if (!String.IsNullOrEmpty(_settingsManager["ProcessLifeTime"]))
                    if (!int.TryParse(_settingsManager["ProcessLifeTime"], out hours))
                        hours = 24;
                return hours;
            }
            set { _settingsManager["ProcessLifeTime"] = value.ToString(); }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("MaxProcessLimit")]
        public int MaxProcessLimit
        {
            get
            {
                // Defaults to 0.
                int limit = 0;
                if (!String.IsNullOrEmpty(_settingsManager["MaxProcessLimit"]))
                    if (!int.TryParse(_settingsManager["MaxProcessLimit"], out limit))
                        limit = 0;
                return limit;
            }
            set { _settingsManager["MaxProcessLimit"] = value.ToString(); }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("ProcessLimitCounterName")]
        public String ProcessLimitCounterName
        {
            get { return _settingsManager["ProcessLimitCounterName"]; }
            set { _settingsManager["ProcessLimitCounterName"] = value; }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("ProcessLimitCounterCategoryName")]
        public String ProcessLimitCounterCategoryName
        {
            get { return _settingsManager["ProcessLimitCounterCategoryName"]; }
            set { _settingsManager["ProcessLimitCounterCategoryName"] = value; }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("DebugQueue")]
        public int DebugQueue
        {
            get
            {
                // Read-only, defaulting to 0.
                int i = 0;
                if (!String.IsNullOrEmpty(_settingsManager["DebugQueue"]))
                    if (!int.TryParse(_settingsManager["DebugQueue"], out i))
                        i = 0;
                return i;
            }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("ServiceName")]
        public String ServiceName
        {
            // The key starts with a lowercase letter, unlike the property name.
            get { return _settingsManager["serviceName"]; }
            set { _settingsManager["serviceName"] = value; }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("DelayedStart")]
        public int DelayedStart
        {
            get
            {
                // Only the exact lowercase text "true" maps to 60. "True" is neither that text nor
                // a number, so it gives 0. A numeric value such as "30" is used as is.
                int i = 0;
                if (!String.IsNullOrEmpty(_settingsManager["DelayedStart"]))
                    if (_settingsManager["DelayedStart"].ToString() == "true")
                        i = 60;
                    else
                        if (!int.TryParse(_settingsManager["DelayedStart"], out i))
                            i = 0;
                return i;
            }
            private set { _settingsManager["DelayedStart"] = value.ToString(); }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("DelayedStartMode")]
        public String[] DelayedStartMode
        {
            get
            {
                // Returns an empty array when the value is missing. The pieces are not trimmed, so
                // "a, b" gives "a" and " b".
                String[] i = new String[0];
                if (!String.IsNullOrEmpty(_settingsManager["DelayedStartMode"]))
                    i = _settingsManager["DelayedStartMode"].Split(',');
                return i;
            }
            private set { _settingsManager["DelayedStartMode"] = String.Join(",", value); }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("SendAllRequestStatusesToAs")]
        public bool SendAllRequestStatusesToAs
        {
            get
            {
                // Defaults to false, with the same case-insensitive parsing as CloseConnections.
                bool b = false;
                if (!String.IsNullOrEmpty(_settingsManager["SendAllRequestStatusesToAs"]))
                    if (!bool.TryParse(_settingsManager["SendAllRequestStatusesToAs"], out b))
                        b = false;
                return b;
            }
            private set { _settingsManager["SendAllRequestStatusesToAs"] = value.ToString(); }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("FileWatcherReinitTime")]
        public int FileWatcherReinitTime
        {
            get
            {
                int i = 0;
                if (!String.IsNullOrEmpty(_settingsManager["FileWatcherReinitTime"]))
                    if (!int.TryParse(_settingsManager["FileWatcherReinitTime"], out i))
                        i = 0;
                return i;
            }
            // Written with the invariant culture, so the text always parses back with
            // int.TryParse.
            set { _settingsManager["FileWatcherReinitTime"] = value.ToString(CultureInfo.InvariantCulture); }
        }

        #region Consolidation settings

        [CategoryAttribute("Consolidation"), DescriptionAttribute("ConsolidationRefsGroup")]
        public String ConsolidationRefsGroup
        {
            get { return _settingsManager["ConsolidationRefsGroup"]; }
            set { _settingsManager["ConsolidationRefsGroup"] = value; }
        }

        [CategoryAttribute("Consolidation"), DescriptionAttribute("ConsolidationRegsGroup")]
        public String ConsolidationRegsGroup
        {
            get { return _settingsManager["ConsolidationRegsGroup"]; }
            set { _settingsManager["ConsolidationRegsGroup"] = value; }
        }

        [CategoryAttribute("Consolidation"), DescriptionAttribute("ConsolidationDocsGroup")]
        public String ConsolidationDocsGroup
        {
            get { return _settingsManager["ConsolidationDocsGroup"]; }
            set { _settingsManager["ConsolidationDocsGroup"] = value; }
        }

        [CategoryAttribute("Consolidation"), DescriptionAttribute("DranotraMode")]
        public Boolean DranotraMode
        {
            get
            {
                Boolean mode = false;
                // An empty, missing or unparsable value makes TryParse fail, which gives false.
                if (Boolean.TryParse(_settingsManager["DranotraMode"], out mode))
                    return mode;
                return false;
            }
            set { _settingsManager["DranotraMode"] = value.ToString(); }
        }
        #endregion

        [CategoryAttribute("SMTP"), DescriptionAttribute("SMTPServer")]
        public String SMTPServer
        {
            get { return _settingsManager["SMTPServer"]; }
            set { _settingsManager["SMTPServer"] = value; }
        }

        [CategoryAttribute("SMTP"), DescriptionAttribute("SMTPPort")]
        public int SMTPPort
        {
            get
            {
                // Defaults to 25.
                int i = 25;
                if (!String.IsNullOrEmpty(_settingsManager["SMTPPort"]))
                    if (!int.TryParse(_settingsManager["SMTPPort"], out i))
                        i = 25;
                return i;
            }
            set { _settingsManager["SMTPPort"] = value.ToString(); }
        }

        [CategoryAttribute("SMTP"), DescriptionAttribute("SMTPLogin")]
        public String SMTPLogin
        {
            get { return _settingsManager["SMTPLogin"]; }
            set { _settingsManager["SMTPLogin"] = value; }
        }

        [CategoryAttribute("SMTP"), DescriptionAttribute("SMTPPassword")]
        public String SMTPPassword
        {
            get { return _settingsManager["SMTPPassword"]; }
            set { _settingsManager["SMTPPassword"] = value; }
        }

        [CategoryAttribute("SMTP"), DescriptionAttribute("SMTPFrom")]
        public String SMTPFrom
        {
            get { return _settingsManager["SMTPFrom"]; }
            set { _settingsManager["SMTPFrom"] = value; }
        }

        [CategoryAttribute("SMTP"), DescriptionAttribute("SMTPSubject")]
        public String SMTPSubject
        {
            get { return _settingsManager["SMTPSubject"]; }
            set { _settingsManager["SMTPSubject"] = value; }
        }

        [CategoryAttribute("SMTP"), DescriptionAttribute("SMTPBody")]
        public String SMTPBody
        {
            get { return _settingsManager["SMTPBody"]; }
            set { _settingsManager["SMTPBody"] = value; }
        }

        [CategoryAttribute("HTTP"), DescriptionAttribute("HTTP")]
        public String HTTP
        {
            get { return _settingsManager["HTTP"]; }
            set { _settingsManager["HTTP"] = value; }
        }

        public String HTTP_Proxy
        {
            get { return _settingsManager["HTTP_Proxy"]; }
            set { _settingsManager["HTTP_Proxy"] = value; }
        }

        [CategoryAttribute("HTTPS"), DescriptionAttribute("HTTPS")]
        public String HTTPS
        {
            get { return _settingsManager["HTTPS"]; }
            set { _settingsManager["HTTPS"] = value; }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("UseMonitoring")]
        public Boolean UseMonitoring
        {
            // Stored as "1" or "0". Missing means true, but any other text, such as "true", reads
            // as false.
            set { _settingsManager["UseMonitoring"] = value ? "1" : "0"; }
            get
            {
                if (String.IsNullOrEmpty(_settingsManager["UseMonitoring"]))  
                    return true;

                return _settingsManager["UseMonitoring"] == "1";
            }
        }

        public String ExecuteChicagoSpOnMt3Exchange
        {
            get { return _settingsManager["ExecuteChicagoSpOnMt3Exchange"]; }
            set { _settingsManager["ExecuteChicagoSpOnMt3Exchange"] = value; }
        }

        public int MT3ProcessTimeout
        {
            get
            {
                // Defaults to 13.
                int i = 13;
                if (!String.IsNullOrEmpty(_settingsManager["MT3ProcessTimeout"]))
                    if (!int.TryParse(_settingsManager["MT3ProcessTimeout"], out i))
                        i = 13;
                return i;
            }
            set { _settingsManager["MT3ProcessTimeout"] = value.ToString(); }
        }

        [CategoryAttribute("SMTP"), DescriptionAttribute("SMTPTo")]
        public Dictionary<uint, String> SMTPTo
        {
            // Returns the live dictionary, so edits to it are what Save writes. The setter
            // replaces the reference Save reads from.
            get { return _smtpTo; }
            set { _smtpTo = value; }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("CheckCO_URL")]
        public String CheckCO_URL
        {
            get { return _settingsManager["CheckCO_URL"]; }
            set { _settingsManager["CheckCO_URL"] = value; }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("baseAddress")]
        public String BaseAddress
        {
            // Held only in memory. Save writes it over the first http base address in the file.
            get { return _baseAddress; }
            set { _baseAddress = value; }
        }

        [CategoryAttribute("Common"), DescriptionAttribute("RemotingPort")]
        public UInt64 RemotingPort
        {
            get { return _remotingPort; }
            // Set only by Read from the first remoting channel, and never written back by Save.
            private set { _remotingPort = value; }
        }

        [CategoryAttribute("WCF"), DescriptionAttribute("CompatList")]
        public Dictionary<KeyValuePair<KeyValuePair<Version, Version>, KeyValuePair<Version, Version>>, String> CompatList
        {
            // No setter, but the returned dictionary is the live one and can be changed. Save
            // never writes it.
            get { return _compatList; }
        }

        /// <summary>
        /// The next Instance access builds and reads a fresh object. References obtained earlier
        /// keep pointing at the old one.
        /// </summary>
        public static void NullingUniqueInstance()
        {
            _uniqueInstance = null;
        }

        /// <summary>
        /// Looks for the rule first in Synchronization/Config/&lt;node
        /// id&gt;/SheduleSettings.config and then in the shared
        /// Synchronization/Config/SheduleSettings.config. The shared entry applies only when its
        /// nodes attribute lists the id, so for node 42, nodes="7,42" matches. The paths are
        /// relative to the current directory, not BasePath. A miss returns null and is not cached,
        /// so both files are read again on the next call.
        /// </summary>
        public static String ReplRule(Int64 contextNodeId, String rule)
        {
            // Kept outside the try so the catch can report which file was being read.
            string path = string.Empty;
            var pair = new KeyValuePair<Int64, String>(contextNodeId, rule);

            try
            {
                // A cached pair skips the whole block and is returned by the last line.
                if (!_rules.ContainsKey(pair))
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    path = Path.Combine("Synchronization", "Config", contextNodeId.ToString(), "SheduleSettings.config");
                    if (File.Exists(path))
                    {
                        doc.Load(path);
                        // In the per-node file the first matching add element wins, and no nodes
                        // attribute is needed.
                        var setting = doc.DocumentElement.SelectSingleNode("/configuration/asmSettings/add[@key='" + rule + "']");
                        if (setting != null)
                        {
                            // If the matched element has no value attribute, the access throws and
                            // the catch logs a warning and returns null.
                            _rules.Add(pair, setting.Attributes["value"].Value);
                            return _rules[pair];
                        }
                    }

                    // Reached when the per-node file is absent or has no matching element.
                    path = Path.Combine("Synchronization", "Config", "SheduleSettings.config");
                    if (File.Exists(path))
                    {
                        doc.Load(path);
                        foreach (XmlNode setting in doc.DocumentElement.SelectNodes("/configuration/asmSettings/add[@key='" + rule + "']"))
                        {
                            // Shared entries must name their nodes. Entries without a nodes
                            // attribute are logged as warnings and skipped.
                            XmlAttribute nodes = setting.Attributes["nodes"];
                            if (nodes == null)
                            {
                                LogAdapter.Log(LogLevel.Warn, "Settings", String.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "NodesMissingInReplRule", true), setting.Attributes["value"].Value, path));
                                continue;
                            }
                            // Walks the attribute's text children and splits each on commas.
                            // Convert.ToInt64 accepts surrounding spaces, so "7, 42" matches node
                            // 42, but a non-numeric id throws and the whole lookup ends in the
                            // catch.
                            foreach (XmlText node in nodes)
                                foreach (var nodeId in node.Value.Split(','))
                                    if (Convert.ToInt64(nodeId) == contextNodeId)
                                    {
                                        _rules.Add(pair, setting.Attributes["value"].Value);
                                        return _rules[pair];
                                    }
                        }
                    }
                    // No match in either file. The null result is not cached.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged at warning level rather than error, and ReplRule returns
                // null instead of throwing.
                LogAdapter.Log(LogLevel.Warn, "Settings", String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorLoadingConfig2", true), path), ex);
                return null;
            }
            // Reached only for a pair that was already cached when the call began.
            return _rules[pair];
        }
    }
}
