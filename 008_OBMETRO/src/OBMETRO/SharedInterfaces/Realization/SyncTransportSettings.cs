/*
 * Keeps the synchronization transport settings for one node in a config file under a shared base
 * folder, with every value held as a string by a MultipleKeyValueSettingsManager. Each property
 * getter reads its key and turns the text into a typed value, falling back to a default when the
 * entry is empty; each setter writes the value back as text and usually raises IsSettingsChanged.
 * The constructor builds the manager and calls Read, which finds the node's file, copies it from
 * the base template or, failing that, builds one from the property defaults. Save then writes the
 * changes back. Named additional groups are managed through Add, Del and SetNodeSettings, and
 * helper methods turn the stored choices into an Encoding, separators and lists of accepted date
 * formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using OBMETRO.SharedInterfaces.Specification;
using System.ComponentModel;
using System.Globalization;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets instances be used by reference across AppDomain
    /// boundaries. IInstanceable lets callers create a configured copy through Instance.
    /// </summary>
    public sealed class SyncTransportSettings : MarshalByRefObject, IInstanceable
    {
        /// <summary>
        /// Static, so it is shared by all instances. Both the static and the instance constructor
        /// set it to CONFIG_FILE_NAME. Read and GetDistrList use it as the file name inside each
        /// folder.
        /// </summary>
        private static string _fileConfigFileName;
        /// <summary>
        /// Static root folder that holds the template config file and one subfolder per node id. It
        /// is set by the BasePath setter, or filled with the default folder under
        /// ObmetroHelper.GetConfigPath() when it is still empty.
        /// </summary>
        private static string _basePath;
        /// <summary>
        /// Node folder name. Read turns "0" and "-1" into an empty string, so those ids use the
        /// base folder itself.
        /// </summary>
        private string _nodeId;
        /// <summary>
        /// Chooses where Read looks for the file: SynchronizationMT uses the base folder's config
        /// file, and any other mode uses the node subfolder.
        /// </summary>
        private readonly DEMode _deMode;
        public const string _configExtension = ".config";
        public const string _bakExtension = ".bak";
        public const string DLL_FILE_NAME = "obmetro_SyncTransport.dll";
        public const string CONFIG_FILE_NAME = "obmetro_SyncTransport.dll.config";
        public const string SERVICE_BAK_CONFIG_FILE_NAME = "obmetro_SyncTransport.dll.config.bak";
        /// <summary>
        /// Holds every stored key/value pair and the additional named groups. Only the (nodeID,
        /// deMode) constructor creates it.
        /// </summary>
        private MultipleKeyValueSettingsManager _settingsManager;

        /// <summary>
        /// NonSettingProperty keeps a member out of CreateNewSettings, so it is never written as a
        /// setting.
        /// </summary>
        [NonSettingProperty]
        public string ConfigPath { get; private set; }

        [NonSettingProperty]
        public bool IsSettingsChanged { get; private set; }

        [NonSettingProperty]
        public bool CheckPath { get; set; }

        /// <summary>
        /// Factory used through IInstanceable. The new object reads or creates its own file
        /// straight away, just as a direct constructor call does.
        /// </summary>
        public IInstanceable Instance(string nodeId = "", DEMode mode = DEMode.None)
        {
            return new SyncTransportSettings(nodeId, mode);
        }

        [NonSettingProperty]
        public static string BasePath
        {
            set
            {
                _basePath = value;
            }
        }

        /// <summary>
        /// Returns the node's own folder, base path plus node id. With an empty node id this is the
        /// base folder.
        /// </summary>
        public string GetCurrentSettingsPath() {
            return System.IO.Path.Combine(_basePath, _nodeId.ToString());
        }

        [Category("SyncSettings")]
        [Description("ProtocolVersion")]
        [Browsable(false)]
        public SyncProtocolVersion ProtocolVersion
        {
            get
            {
                // Every enum getter follows this pattern: start from a fallback and parse the
                // stored name only when the entry is not empty. An empty or missing entry
                // therefore gives Version_1_2_1.
                var result = SyncProtocolVersion.Version_1_2_1;
                if (!String.IsNullOrEmpty(_settingsManager["ProtocolVersion"]))
                    Enum.TryParse(_settingsManager["ProtocolVersion"], out result);
                return result;
            }
            set
            {
                _settingsManager["ProtocolVersion"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncSettings")]
        [Description("Path")]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        [UsedInMTInstall]
        public string Path
        {
            get
            {
                return _settingsManager["Path"];
            }
            set
            {
                // Trailing backslashes are removed before storing, so "C:\Sync\\" is stored as
                // "C:\Sync". This keeps later path joins and the Directory.Exists check in Save
                // consistent.
                while (value.EndsWith("\\"))
                    value = value.Substring(0, value.Length - 1);

                _settingsManager["Path"] = value;
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("DataFormat")]
        [Browsable(true)]
        public SyncDataFormat DataFormat
        {
            get
            {
                var result = SyncDataFormat.XML;
                if (!String.IsNullOrEmpty(_settingsManager["DataFormat"]))
                    Enum.TryParse(_settingsManager["DataFormat"], out result);
                return result;
            }
            set
            {
                _settingsManager["DataFormat"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("FileMask")]
        [Browsable(true)]
        public string FileMask
        {
            get
            {
                var value = _settingsManager["FileMask"];
                // An empty entry becomes "*.xml". Spaces are removed from the result, so "*.xml;
                // *.txt" is returned as "*.xml;*.txt".
                if (String.IsNullOrEmpty(value))
                    value = "*.xml";
                return value.Replace(" ", String.Empty);
            }
            set
            {
                _settingsManager["FileMask"] = value;
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("DecimalSeparator")]
        [Browsable(true)]
        [UsedInMTInstall]
        public DecimalSeparator DecimalSeparator
        {
            get
            {
                var result = DecimalSeparator.Point;
                if (!String.IsNullOrEmpty(_settingsManager["DecimalSeparator"]))
                    Enum.TryParse(_settingsManager["DecimalSeparator"], out result);
                return result;
            }
            set
            {
                _settingsManager["DecimalSeparator"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("SyncOutputMode")]
        public SyncOutputMode SyncOutputMode
        {
            get
            {
                var result = SyncOutputMode.OuterCode;
                if (!String.IsNullOrEmpty(_settingsManager["SyncOutputMode"]))
                    Enum.TryParse(_settingsManager["SyncOutputMode"], out result);
                return result;
            }
            set
            {
                _settingsManager["SyncOutputMode"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("LastToDateTime")]
        [Browsable(false)]
        public Dictionary<string, DateTime> LastToDateTime
        {
            get
            {
                // The stored text is a flat list of alternating key and date, as in
                // "a;date1;b;date2", which matches what the setter and CreateNewSettings write.
                var lastToDateTime = new Dictionary<string, DateTime>();
                var items = _settingsManager["LastToDateTime"];
                if (!String.IsNullOrEmpty(items))
                {
                    var datesSD = items.Split(';');

                    DateTime parceDate = DateTime.Now;

                    for (var i = 0; i < datesSD.Length; i += 2)
                    {
                        // For a duplicate key the first pair is kept and later ones are skipped.
                        if (!lastToDateTime.ContainsKey(datesSD[i]))
                        {
                            // The first date that fails to parse ends the loop, so only the pairs
                            // before it are returned.
                            if (!DateTime.TryParse(datesSD[i + 1], out parceDate))
                                break;

                            lastToDateTime.Add(datesSD[i],
                                               DateTime.Parse(datesSD[i + 1]));
                        }
                    }
                }
                return lastToDateTime;
            }
            set
            {
                // Joins each pair as key;value with ';' between pairs. Dates are written with
                // DateTime's default text form, which the getter parses back with
                // DateTime.TryParse.
                var result = String.Empty;
                if (value != null)
                    foreach (var item in value)
                    {
                        // A null or empty dictionary stores an empty string, and the getter then
                        // returns an empty dictionary.
                        if (result != String.Empty)
                            result += ";";
                        result += item.Key + ";" + item.Value;
                    }
                _settingsManager["LastToDateTime"] = result;
                IsSettingsChanged = true;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public Dictionary<string, string> LastDBTS
        {
            get
            {
                // Same alternating key;value layout as LastToDateTime, but the values stay as
                // strings and the first of any duplicate keys wins.
                var lastDBTS = new Dictionary<string, string>();
                var items = _settingsManager["LastDBTS"];
                if (!String.IsNullOrEmpty(items))
                {
                    try
                    {
                        var dbts = items.Split(';');

                        for (var i = 0; i < dbts.Length; i += 2)
                        {
                            if (!lastDBTS.ContainsKey(dbts[i]))
                            {
                                lastDBTS.Add(dbts[i], dbts[i + 1]);
                            }
                        }
                    }
                    catch { }
                }
                return lastDBTS;
            }
            set
            {
                var result = String.Empty;
                if (value != null)
                    foreach (var item in value)
                    {
                        if (result != String.Empty)
                            result += ";";
                        result += item.Key + ";" + item.Value;
                    }
                _settingsManager["LastDBTS"] = result;
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("SyncEncoding")]
        [UsedInMTInstall]
        public SyncEncoding SyncEncoding
        {
            get
            {
                var result = SyncEncoding.UTF8;
                if (!String.IsNullOrEmpty(_settingsManager["SyncEncoding"]))
                    Enum.TryParse(_settingsManager["SyncEncoding"], out result);
                return result;
            }
            set
            {
                _settingsManager["SyncEncoding"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncSettings")]
        [Description("UsingReplication")]
        public bool UsingReplication
        {
            get
            {
                // The bool getters treat an empty entry as their fallback. Here that is false,
                // while UseReplicationContextDir, ExportTXTFields and ExportCOGoods fall back to
                // true.
                var res = false;
                if (!String.IsNullOrEmpty(_settingsManager["UsingReplication"]))
                    Boolean.TryParse(_settingsManager["UsingReplication"], out res);
                return res;
            }
            set
            {
                _settingsManager["UsingReplication"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("UseReplicationContextDir")]
        public bool UseReplicationContextDir
        {
            get
            {
                var res = true;
                if (!String.IsNullOrEmpty(_settingsManager["UseReplicationContextDir"]))
                    Boolean.TryParse(_settingsManager["UseReplicationContextDir"], out res);
                return res;
            }
            set
            {
                _settingsManager["UseReplicationContextDir"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("DelAllStoresRests")]
        public bool DelAllStoresRests
        {
            get
            {
                var res = false;
                if (!String.IsNullOrEmpty(_settingsManager["DelAllStoresRests"]))
                    Boolean.TryParse(_settingsManager["DelAllStoresRests"], out res);
                return res;
            }
            set
            {
                _settingsManager["DelAllStoresRests"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("SeparatedFileRegisters")]
        public bool SeparatedFileRegisters
        {
            get
            {
                var res = false;
                if (!String.IsNullOrEmpty(_settingsManager["SeparatedFileRegisters"]))
                    Boolean.TryParse(_settingsManager["SeparatedFileRegisters"], out res);
                return res;
            }
            set
            {
                _settingsManager["SeparatedFileRegisters"] = value.ToString();
                IsSettingsChanged = true;
            }
        }


        [Category("TextSyncSettings")]
        [Description("ColumnTXTSeparator")]
        public ColumnTXTSeparator ColumnTXTSeparator
        {
            get
            {
                var result = ColumnTXTSeparator.PointComma;
                if (!String.IsNullOrEmpty(_settingsManager["ColumnTXTSeparator"]))
                    Enum.TryParse(_settingsManager["ColumnTXTSeparator"], out result);
                return result;
            }
            set
            {
                _settingsManager["ColumnTXTSeparator"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("TextSyncSettings")]
        [Description("ExportTXTFields")]
        public bool ExportTXTFields
        {
            get
            {
                var res = true;
                if (!String.IsNullOrEmpty(_settingsManager["ExportTXTFields"]))
                    Boolean.TryParse(_settingsManager["ExportTXTFields"], out res);
                return res;
            }
            set
            {
                _settingsManager["ExportTXTFields"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("TextSyncSettings")]
        [Description("ConfirmFieldsLength")]
        public int ConfirmFieldsLength
        {
            get
            {
                // Used only when the entry is empty. A non-empty entry replaces it with whatever
                // Int32.TryParse produces.
                var length = 50; // default

                if (!String.IsNullOrEmpty(_settingsManager["ConfirmFieldsLength"]))
                {
                    Int32.TryParse(_settingsManager["ConfirmFieldsLength"], out length);
                }

                return length;
            }
            set
            {
                _settingsManager["ConfirmFieldsLength"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Description("RetentionPeriod")]
        [TypeConverter(typeof(RetentionPeriodConverter))]
        [Category("SyncArchiveSettings")]
        [UsedInMTInstall]
        public TimeSpan RetentionPeriod
        {
            get
            {
                // Stored as a whole number of days. An empty entry, text that is not a number, or
                // zero or fewer days all give 30 days, so "0" or "-5" returns 30 days.
                var result = new TimeSpan(30, 0, 0, 0);

                if (!String.IsNullOrEmpty(_settingsManager["RetentionPeriod"]))
                {
                    var days = -1;
                    if (Int32.TryParse(_settingsManager["RetentionPeriod"], out days))
                    {
                        result = (days > 0) ? TimeSpan.FromDays(days) : TimeSpan.FromDays(30);
                    }
                }

                return result;
            }
            set
            {
                // Only whole days are kept: 36 hours is stored as "1", and anything under one day,
                // such as 12 hours, is stored as "30".
                _settingsManager["RetentionPeriod"] = (value.Days > 0) ? value.Days.ToString() : "30";
                IsSettingsChanged = true;
            }
        }

        [Category("SyncSettings")]
        [Description("ShuttleHistoryClean")]
        public int ShuttleHistoryClean
        {
            get
            {
                var res = 0;
                // The raw entry is parsed with no empty check, so empty or non-numeric text gives
                // 7, while a stored "0" returns 0.
                if (Int32.TryParse(_settingsManager["ShuttleHistoryClean"], out res))
                    return res;
                return 7;
            }
            set
            {
                // This setter, and the one for ShuttleAdditionsClean, writes the value without
                // touching IsSettingsChanged.
                _settingsManager["ShuttleHistoryClean"] = value.ToString();
            }
        }

        [Category("SyncSettings")]
        [Description("ShuttleAdditionsClean")]
        public int ShuttleAdditionsClean
        {
            get
            {
                var res = 0;
                // Same rule as ShuttleHistoryClean, but the fallback for empty or non-numeric text
                // is 30.
                if (Int32.TryParse(_settingsManager["ShuttleAdditionsClean"], out res))
                    return res;
                return 30;
            }
            set
            {
                _settingsManager["ShuttleAdditionsClean"] = value.ToString();
            }
        }

        [Category("SyncArchiveSettings")]
        [Description("RetentionMaskIgnore")]
        public string RetentionMaskIgnore
        {
            get
            {
                // Always returned in lower case with spaces removed, and the setter stores it the
                // same way. GetListRetentionMaskIgnore splits it on ';'.
                if (!String.IsNullOrEmpty(_settingsManager["RetentionMaskIgnore"]))
                    return _settingsManager["RetentionMaskIgnore"].ToLower().Replace(" ", String.Empty);
                return String.Empty;
            }
            set
            {
                _settingsManager["RetentionMaskIgnore"] = value.ToLower().Replace(" ", String.Empty);
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("FilterDocType")]
        public SyncExportFilterDocTypes FilterDocType
        {
            get
            {
                var result = SyncExportFilterDocTypes.idComposit;
                if (!String.IsNullOrEmpty(_settingsManager["FilterDocType"]))
                    Enum.TryParse(_settingsManager["FilterDocType"], out result);
                return result;
            }
            set
            {
                _settingsManager["FilterDocType"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("SyncDateFormat")]
        public SyncDateFormat SyncDateFormat
        {
            get
            {
                var result = SyncDateFormat.ddMMyyyy;
                if (!String.IsNullOrEmpty(_settingsManager["SyncDateFormat"]))
                    Enum.TryParse(_settingsManager["SyncDateFormat"], out result);
                return result;
            }
            set
            {
                _settingsManager["SyncDateFormat"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("SyncDateFormatForRegisters")]
        public SyncDateFormat SyncDateFormatForRegisters
        {
            get
            {
                var result = SyncDateFormat.ddMMyyyy;
                if (!String.IsNullOrEmpty(_settingsManager["SyncDateFormatForRegisters"]))
                    Enum.TryParse(_settingsManager["SyncDateFormatForRegisters"], out result);
                return result;
            }
            set
            {
                _settingsManager["SyncDateFormatForRegisters"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncSettings")]
        [Description("ReplicationQueue")]
        [Browsable(false)]
        public ReplicationQueue ReplicationQueue
        {
            get
            {
                var result = ReplicationQueue.OutercodesTable;
                if (!String.IsNullOrEmpty(_settingsManager["ReplicationQueue"]))
                    Enum.TryParse(_settingsManager["ReplicationQueue"], out result);
                return result;
            }
            set
            {
                _settingsManager["ReplicationQueue"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("ExecuteUserStoredProcedures")]
        public bool ExecuteUserStoredProcedures
        {
            get
            {
                var res = false;
                if (!String.IsNullOrEmpty(_settingsManager["ExecuteUserStoredProcedures"]))
                    Boolean.TryParse(_settingsManager["ExecuteUserStoredProcedures"], out res);
                return res;
            }
            set
            {
                _settingsManager["ExecuteUserStoredProcedures"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        /// <summary>
        /// Архивация/удаления файлов синхронизации.
        /// </summary>
        [Category("SyncArchiveSettings")]
        [Description("ArchiveCommand")]
        [Browsable(false)]
        [UsedInMTInstall]
        public ArchiveCommand ArchiveCommand
        {
            get
            {
                // An empty entry means archiving is used.
                var result = ArchiveCommand.Archive;
                if (!String.IsNullOrEmpty(_settingsManager["ArchiveCommand"]))
                    Enum.TryParse(_settingsManager["ArchiveCommand"], out result);
                return result;
            }
            set
            {
                _settingsManager["ArchiveCommand"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncArchiveSettings")]
        [Description("ArchiveFolderName")]
        [Browsable(false)]
        [UsedInMTInstall]
        public string ArchiveFolderName
        {
            get
            {
                // An empty entry gives the folder name "archive".
                var res = _settingsManager["ArchiveFolderName"];
                if (String.IsNullOrEmpty(res))
                    res = "archive";
                return res;
            }
            set
            {
                _settingsManager["ArchiveFolderName"] = value;
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("DocMaxLength")]
        public int DocMaxLength
        {
            get
            {
                int res;
                // Int32.TryParse sets res to 0 when it fails, so empty or non-numeric text and a
                // stored "0" all give 100.
                Int32.TryParse(_settingsManager["DocMaxLength"], out res);
                if (res == 0)
                    res = 100;
                return res;
            }
            set
            {
                // Values outside 1..100 are stored as 100, so 0, -3 and 150 all become 100, while
                // 40 stays 40.
                if (value <= 0 || value > 100)
                    value = 100;
                _settingsManager["DocMaxLength"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("DocMaxCount")]
        public int DocMaxCount
        {
            get
            {
                int res;
                Int32.TryParse(_settingsManager["DocMaxCount"], out res);
                // Empty, non-numeric or zero entries give 10240, the largest value the setter
                // allows.
                if (res == 0)
                    res = 10240;
                return res;
            }
            set
            {
                // The value is rounded down to a multiple of 1024 and kept within 1024..10240. For
                // example 5000 becomes 4096, 20000 becomes 19456 and is then capped to 10240, and
                // 500 becomes 1024.
                int res = 1024;
                if (value > 1024)
                {
                    res = (value / 1024) * 1024;
                    if (res > 10240)
                        res = 10240;
                }
                _settingsManager["DocMaxCount"] = res.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("UseMillisecondsInDocName")]
        public bool UseMillisecondsInDocName
        {
            get
            {
                var res = false;
                if (!String.IsNullOrEmpty(_settingsManager["UseMillisecondsInDocName"]))
                    Boolean.TryParse(_settingsManager["UseMillisecondsInDocName"], out res);
                return res;
            }
            set
            {
                _settingsManager["UseMillisecondsInDocName"] = value.ToString();
                IsSettingsChanged = true;
            }
        }


        [Category("SyncDataSettings")]
        [Description("IgnoreUnmatchedSKUs")]
        public bool IgnoreUnmatchedSKUs
        {
            get
            {
                var res = false;
                if (!String.IsNullOrEmpty(_settingsManager["IgnoreUnmatchedSKUs"]))
                    Boolean.TryParse(_settingsManager["IgnoreUnmatchedSKUs"], out res);
                return res;
            }
            set
            {
                _settingsManager["IgnoreUnmatchedSKUs"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("ExportBonusesAsPreorder")]
        public bool ExportBonusesAsPreorder
        {
            get
            {
                var res = false;
                if (!String.IsNullOrEmpty(_settingsManager["ExportBonusesAsPreorder"]))
                    Boolean.TryParse(_settingsManager["ExportBonusesAsPreorder"], out res);
                return res;
            }
            set
            {
                _settingsManager["ExportBonusesAsPreorder"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public bool NewWorkingDayOfAgent
        {
            get
            {
                var res = false;
                if (!String.IsNullOrEmpty(_settingsManager["NewWorkingDayOfAgent"]))
                    Boolean.TryParse(_settingsManager["NewWorkingDayOfAgent"], out res);
                return res;
            }
            set
            {
                _settingsManager["NewWorkingDayOfAgent"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("KeepPhysicalPerson")]
        public bool KeepPhysicalPerson
        {
            get
            {
                var res = false;
                if (!String.IsNullOrEmpty(_settingsManager["KeepPhysicalPerson"]))
                    Boolean.TryParse(_settingsManager["KeepPhysicalPerson"], out res);
                return res;
            }
            set
            {
                _settingsManager["KeepPhysicalPerson"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        [Category("SyncDataSettings")]
        [Description("ExportCOGoods")]
        public bool ExportCOGoods
        {
            get
            {
                var res = true;
                if (!String.IsNullOrEmpty(_settingsManager["ExportCOGoods"]))
                    Boolean.TryParse(_settingsManager["ExportCOGoods"], out res);
                return res;
            }
            set
            {
                _settingsManager["ExportCOGoods"] = value.ToString();
                IsSettingsChanged = true;
            }
        }

        public bool Save()
        {
            // When CheckPath is on and the folder in Path is missing, nothing is written and false
            // is returned.
            if (CheckPath && !Directory.Exists(Path))
                return false;

            // Makes sure the node folder exists before the manager writes the file.
            if (!Directory.Exists(System.IO.Path.Combine(_basePath, _nodeId)))
            {
                Directory.CreateDirectory(System.IO.Path.Combine(_basePath, _nodeId));
            }

            // IsSettingsChanged stays true when the manager's write fails, so the caller can try
            // again.
            if (!_settingsManager.Save())
                return false;

            IsSettingsChanged = false;
            return true;
        }

        public bool Add(string settings)
        {
            // Returns false without changes when a group with this name already exists. Otherwise
            // the new group is added and the object is marked changed.
            if (_settingsManager.ContainsGroup(settings))
                return false;
            _settingsManager.AddNewAdditionalSetting(settings);
            IsSettingsChanged = true;
            return true;
        }

        /// <summary>
        /// Deletes whichever additional group is current, so the group to delete must first be
        /// chosen with SetNodeSettings.
        /// </summary>
        public bool Del()
        {
            _settingsManager.DeleteCurrentAdditionalGroup();
            IsSettingsChanged = true;
            return true;
        }

        public Encoding GetEncoding()
        {
            // UTF8, and any value without its own case, maps to Encoding.UTF8. Default maps to the
            // system's Encoding.Default.
            switch (SyncEncoding)
            {
                case(SyncEncoding.UTF16):
                    return Encoding.Unicode;
                case(SyncEncoding.UTF32):
                    return Encoding.UTF32;
                case(SyncEncoding.Default):
                    return Encoding.Default;
                
            }
            return Encoding.UTF8;
        }

        public string GetTXTColumnsSeparator()
        {
            switch (ColumnTXTSeparator)
            {
                // FixedLength returns the word "FixedLength" instead of a delimiter, so callers
                // have to check for it before splitting columns.
                case (ColumnTXTSeparator.FixedLength):
                    return "FixedLength";
                case (ColumnTXTSeparator.DoubleAt):
                    return "@@";
                case (ColumnTXTSeparator.PointCommaSplash):
                    // This is the two-character sequence backslash and semicolon.
                    return "\\;";
                default:
                    return ";";
            }
        }

        public string GetDecimalSeparator()
        {
            switch (DecimalSeparator)
            {
                // Only Comma gives ","; every other value gives ".".
                case (DecimalSeparator.Comma):
                    return ",";
                default:
                    return ".";
            }
        }

        public string[] GetDateFormatForRegs()
        {
            return GetDateFormatForBoGroup(SyncDateFormatForRegisters);
        }

        public string[] GetDateFormat()
        {
            return GetDateFormatForBoGroup(SyncDateFormat);
        }
        /// <summary>
        /// Picks the date patterns for the chosen order and expands them through
        /// GenerateDateFormat. Any order without its own case, including ddMMyyyy, uses
        /// day-month-year. For example MMddyyyy has 8 patterns, giving 8 × 3 × 5 = 120 formats.
        /// </summary>
        public string[] GetDateFormatForBoGroup(SyncDateFormat syncFormatDate)
        {
            switch (syncFormatDate)
            {
                case (SyncDateFormat.MMddyyyy):
                    return GenerateDateFormat(new[]{ 
                         "MM{0}dd{0}yy{1}", "M{0}d{0}yy{1}", "MM{0}d{0}yy{1}", "M{0}dd{0}yy{1}", 
                         "MM{0}dd{0}yyyy{1}", "M{0}d{0}yyyy{1}", "MM{0}d{0}yyyy{1}", "M{0}dd{0}yyyy{1}"});
                case (SyncDateFormat.yyyyddMM):
                    return GenerateDateFormat(new[]{ 
                         "yy{0}dd{0}MM{1}", "yyyy{0}dd{0}MM{1}"});
                case (SyncDateFormat.yyyyMMdd):
                    return GenerateDateFormat(new[]{ 
                         "yy{0}MM{0}dd{1}", "yyyy{0}MM{0}dd{1}"});
            }

            return GenerateDateFormat(new[]{ 
                          "dd{0}MM{0}yy{1}", "dd{0}MM{0}yyyy{1}"});
        }

        /// <summary>
        /// Static scan of the base folder. It returns the ids of subfolders whose name parses as a
        /// long and which contain the config file, so a folder "42" holding
        /// obmetro_SyncTransport.dll.config yields 42. It returns an empty list when the base
        /// folder does not exist.
        /// </summary>
        public static List<long> GetDistrList()
        {
            var result = new List<long>();
            if (Directory.Exists(_basePath))
                foreach (var dir in Directory.GetDirectories(_basePath))
                {
                    long id;
                    if (Int64.TryParse(System.IO.Path.GetFileName(dir), out id)
                        && File.Exists(System.IO.Path.Combine(dir, _fileConfigFileName)))
                        result.Add(id);
                }
            return result;
        }

        public List<string> GetSettingsList()
        {
            // "Default" always comes first, followed by the manager's additional group names.
            var result = new List<string> { "Default" };
            result.AddRange(_settingsManager.GetAdditionalGroupsList());
            return result;
        }

        public void SetNodeSettings(string settingsName)
        {
            // Switches which group the manager treats as current. Del acts on that group.
            _settingsManager.CurrentSettingName = settingsName;
        }

        public List<string> GetListRetentionMaskIgnore()
        {
            // The text is already lower case with spaces removed, so each ';'-separated piece is a
            // ready-to-compare mask.
            if (RetentionMaskIgnore != null)
                return RetentionMaskIgnore.Split(Convert.ToChar(";")).Select(file => file.ToLower()).ToList();
            return new List<string>();
        }

        /// <summary>
        /// Creates neither the settings manager nor any file. It is enough for calling Instance,
        /// which builds a fully read object.
        /// </summary>
        public SyncTransportSettings() { }

        public SyncTransportSettings(string nodeID = "", DEMode deMode = DEMode.None)
        {
            _nodeId = nodeID;
            _deMode = deMode;
            // Static state is refreshed here as well, so a BasePath that was cleared is filled
            // with the default again.
            _fileConfigFileName = CONFIG_FILE_NAME; 
            if (String.IsNullOrEmpty(_basePath))
                _basePath = System.IO.Path.Combine(ObmetroHelper.GetConfigPath(), "Synchronization", "Config");

            // These structures pass the manager the names for the main key/value section
            // ("asmSettings") and for the additional groups section ("asmAddSettings", with groups
            // told apart by "settingsId").
            var appSection = new KeyValueSettingsStructure("configuration", "asmSettings", "add", "key", "value");
            var appAddSection = new AdditionalKeyValueSettingsStructure("configuration", "asmAddSettings", "settingsId", "add", "key", "value");
            // The manager gets the DLL name without ".dll", that is "obmetro_SyncTransport".
            _settingsManager = new MultipleKeyValueSettingsManager(appSection, appAddSection, DLL_FILE_NAME.Replace(".dll", String.Empty));
            
            CheckPath = true;
            // Read runs last, because it needs _basePath, _nodeId, _deMode and the manager all to
            // be set.
            Read();
        }

        /// <summary>
        /// Sets the static file name and default base path before any static call, so GetDistrList
        /// works even before any instance exists.
        /// </summary>
        static SyncTransportSettings()
        {
            _fileConfigFileName = CONFIG_FILE_NAME;
            if (String.IsNullOrEmpty(_basePath))
                _basePath = System.IO.Path.Combine(ObmetroHelper.GetConfigPath(), "Synchronization", "Config");
        }

        /// <summary>
        /// Works out the config file path, copies the base template to the node folder when the
        /// node has no file yet, then loads the file into the manager. It always returns true,
        /// because a missing template is handled by building new settings instead.
        /// </summary>
        private bool Read()
        {
            IsSettingsChanged = false;

            // Ids "0" and "-1" become empty, so the path collapses to the base folder's own config
            // file.
            if (_nodeId.Equals("0") || _nodeId.Equals("-1"))
                _nodeId = String.Empty;

            // For example, base "C:\Cfg" with node "12" gives
            // C:\Cfg\12\obmetro_SyncTransport.dll.config, while SynchronizationMT mode gives
            // C:\Cfg\obmetro_SyncTransport.dll.config.
            var pathConfigFile = (_deMode == DEMode.SynchronizationMT)
                ? System.IO.Path.Combine(_basePath, _fileConfigFileName)
                : System.IO.Path.Combine(_basePath, _nodeId, _fileConfigFileName);
            try
            {
                if (!File.Exists(pathConfigFile))
                {
                    if (!Directory.Exists(System.IO.Path.Combine(_basePath, _nodeId)))
                    {
                        Directory.CreateDirectory(System.IO.Path.Combine(_basePath, _nodeId));
                    }
                    // Each new node starts as a copy of the base template file.
                    File.Copy(System.IO.Path.Combine(_basePath, _fileConfigFileName), pathConfigFile);
                }
                _settingsManager.Read(pathConfigFile);
            }
            catch (FileNotFoundException)
            {
                if (_deMode != DEMode.SynchronizationMT)
                {
                    var directory = System.IO.Path.Combine(_basePath, _nodeId);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }

                CreateNewSettings(pathConfigFile);
                IsSettingsChanged = true;
            }
            return true;
        }

        /// <summary>
        /// Collects every public property not marked NonSettingProperty into a name-to-text map.
        /// Each value comes through the property's getter, so empty entries turn into that getter's
        /// default. The map is then handed to the manager to create the file.
        /// </summary>
        private void CreateNewSettings(string filePath)
        {
            var settings = new Dictionary<string, string>();
            var settingsProperties = GetType().GetProperties();
            foreach (PropertyInfo property in settingsProperties)
            {
                if (!Attribute.IsDefined(property, typeof(NonSettingProperty)))
                {
                    // String arrays are joined with ';' and empty items are skipped, so {"a", "",
                    // "b"} becomes "a;b".
                    if (property.PropertyType == typeof(string[]))
                    {
                        var properties = (string[])property.GetValue(this, null);

                        var result = string.Empty;
                        if (properties != null)
                            foreach (var item in properties)
                            {
                                if (item != string.Empty)
                                {
                                    if (result != string.Empty)
                                        result += ";";
                                    result += item;
                                }
                            }
                        settings.Add(property.Name, result);
                    } 
                    else if (property.PropertyType == typeof(Dictionary<string, DateTime>))
                    {
                        var properties = (Dictionary<string, DateTime>)property.GetValue(this, null);

                        var result = string.Empty;
                        if (properties != null)
                            foreach (var item in properties)
                            {
                                if (result != string.Empty)
                                    result += ";";
                                result += item.Key + ";" + item.Value;
                            }
                        settings.Add(property.Name, result);
                    }
                    else if (property.PropertyType == typeof(Dictionary<string, string>))
                    {
                        var properties = (Dictionary<string, string>)property.GetValue(this, null);

                        var result = string.Empty;
                        if (properties != null)
                            foreach (var item in properties)
                            {
                                if (result != string.Empty)
                                    result += ";";
                                result += item.Key + ";" + item.Value;
                            }
                        settings.Add(property.Name, result);
                    }
                    else if(property.Name == "RetentionPeriod")
                    {
                        var value = (TimeSpan) property.GetValue(this, null);
                        settings.Add(property.Name, value.Days.ToString());
                    }
                    else
                    {
                        var value = property.GetValue(this, null);
                        // All other values use ToString, which gives enum names and "True"/"False"
                        // that the enum and bool getters parse back.
                        settings.Add(property.Name, (value != null) ? value.ToString() : string.Empty);
                    }
                }
            }
            _settingsManager.CreateNewSettings(filePath, settings);
        }

        /// <summary>
        /// Builds every pattern from each mask, each of the three delimiters and each of the five
        /// time suffixes. {0} takes the delimiter and {1} takes the time suffix.
        /// </summary>
        private string[] GenerateDateFormat(string[] formatMask)
        {
            /* Разделитель:                 . / -  */
            var delimiter = new[]{ "-", ".", "/"};

            /* Календарный тип формата:     dd/MM/yy, dd/MM/yyyy */

            /* Определяем массив масок времени */
            var masks = new[]
                               {
                                   string.Empty,
                                   " H:mm:ss",
                                   " H:mm:ss.fff",
                                   " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.ToString(),
                                   " " + CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern.ToString()
                               };

            // Exact size: masks × 3 × 5. The default two masks give 30 entries.
            var result = new string[(formatMask.Length * delimiter.Length * masks.Length)];

            /* Формируем варианты формата */
            int idx = -1;
            // Grouped by delimiter first. For "dd{0}MM{0}yy{1}", the first entries are "dd-MM-yy",
            // "dd-MM-yy H:mm:ss" and "dd-MM-yy H:mm:ss.fff", followed by the culture's short and
            // long time patterns.
            foreach (var t in delimiter)
            {
                foreach (var t1 in formatMask)
                {
                    result[++idx] = string.Format(t1, t, masks[0]);
                    result[++idx] = string.Format(t1, t, masks[1]);
                    result[++idx] = string.Format(t1, t, masks[2]);
                    result[++idx] = string.Format(t1, t, masks[3]);
                    result[++idx] = string.Format(t1, t, masks[4]);
                }
            }
            return result;
        }
    }
}
