/*
 * Holds the MSSQL transport plugin settings as one lazily created shared instance. Its typed
 * properties convert to and from strings stored in a `KeyValueSettingsManager` under fixed keys.
 * The static constructor fixes `FilePath`. The first access to `Instance` builds the object and
 * calls `Read`, which loads that file. If the file is missing, `Read` writes a new one from the
 * current property values instead. `Save` persists changes through the same manager.
 * `NullingUniqueInstance` drops the instance so the next access rebuilds it and reads the file
 * again.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using log4net;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using SharedInterfaces.Realization;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Класс реализует настройки плагина
    /// Реализован паттерн Singleton, что позволит задать , требования к классу, для существования только одного экземпляра класса за все время.
    /// Обеспечение единственности объекта формально, за счет переопределения конструктора (делаем его закрытым).
    /// </summary>
    public class MSSQLTransportSettings
    {
        /// <summary>
        /// Единственный экземпляр класса
        /// </summary>
        private static MSSQLTransportSettings _uniqueInstance;

        /// <summary>
        /// `Read` uses this path on every call; the static constructor sets it before any member of
        /// the type is used.
        /// </summary>
        public static string FilePath;

        private readonly KeyValueSettingsManager _settingsManager;

        public const string _configExtension = ".config";

        public const string DLL_FILE_NAME = "obmetro_MSSQLTransport.dll";
        /// <summary>
        /// This gives `"obmetro_MSSQLTransport.dll.config"`.
        /// </summary>
        public const string CONFIG_FILE_NAME = DLL_FILE_NAME + _configExtension;        

        /// <summary>
        /// Метод, возвращающий единственный экземпляр класса. Если объект еще не создан, то он создается и читаются настройки.
        /// Если уже создан, то просто возвращается.
        /// </summary>
        [NonSettingProperty]
        public static MSSQLTransportSettings Instance
        {
            // The instance is built and read only when `_uniqueInstance` is null, so later
            // accesses reuse the same object and do not reread the file.
            get
            {
                if (_uniqueInstance == null)
                {
                    _uniqueInstance = new MSSQLTransportSettings();
                    _uniqueInstance.Read();
                }

                return _uniqueInstance;
            }
        }

        /// <summary>
        /// `NonSettingProperty` keeps this property out of the file written by `CreateNewSettings`.
        /// A missing value gives one minute. A present but unparsable value gives `TimeSpan.Zero`,
        /// because `TryParse` sets its out argument to default on failure.
        /// </summary>
        [NonSettingProperty]
        public TimeSpan InsertSyncPacketTime
        {
            get
            {
                TimeSpan newValue = new TimeSpan(0, 1, 0);
                if (!string.IsNullOrEmpty(_settingsManager["InsertSyncPacketTime"]))
                {
                    TimeSpan.TryParse(_settingsManager["InsertSyncPacketTime"],out newValue);
                }
                else
                {
                   LogAdapter.Log(LogLevel.Warn, MssqlConstants.PluginName, ResourcesManager.Instance().GetMember(MssqlConstants.PluginName,"NoWaitNextAttemptTimeSettings"), "obmetro_MSSQLTransport.NoWaitNextAttemptTimeSettings" );
                }

                return newValue;
            }

            set { _settingsManager["InsertSyncPacketTime"] = value.ToString(); }
        }

        /// <summary>
        /// The setter and getter call `CreateConnectionString` with different second arguments, so
        /// the stored text is not what the getter returns. An empty stored value logs an error and
        /// returns an empty string. `ReadOnly(true)` only affects how designers and property grids
        /// show the property.
        /// </summary>
        [Description("ConnStr"), Category("Common"), 
        ReadOnly(true)]
        public string ConnectionStr
        {
            get
            {
                if (string.IsNullOrEmpty(_settingsManager["ConnStr"]))
                {                    
                    LogAdapter.Log(LogLevel.Error, MssqlConstants.PluginName, ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "NoConnStrSettings"), "obmetro_MSSQLTransport.NoConnStrSettings");

                    return string.Empty;
                }
                else
                {
                    return DBHelper.CreateConnectionString(_settingsManager["ConnStr"], false, false);
                }
            }
            set
            {
                _settingsManager["ConnStr"] = DBHelper.CreateConnectionString(value, true, false);

            }
        }

        /// <summary>
        /// A missing value logs a warning and an info message and gives `false`. An unparsable
        /// value also gives `false`, with no log.
        /// </summary>
        [Description("SingleUserMode"), Category("Common")]
        public bool SingleUserMode
        {
            get
            {
                bool newValue = false;
                if (!string.IsNullOrEmpty(_settingsManager["SingleUserMode"]))
                {
                    bool.TryParse(_settingsManager["SingleUserMode"], out newValue);
                }
                else
                {                                        
                    LogAdapter.Log(LogLevel.Warn, MssqlConstants.PluginName, ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "NoSingleUserModeSettings"), "obmetro_MSSQLTransport.NoSingleUserModeSettings");
                    LogAdapter.Log(LogLevel.Info, MssqlConstants.PluginName, ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "SingleUserMode"), "obmetro_MSSQLTransport.SingleUserMode");

                }

                return newValue;
            }

            set { _settingsManager["SingleUserMode"] = value.ToString(); }
        }

        /// <summary>
        /// A missing value gives `true`. An unparsable one such as `"yes"` gives `false`, because
        /// `TryParse` resets `newValue` when it fails.
        /// </summary>
        [Description("ResolveWrongFkeysValue"), 
        Category("Common")]
        public bool ResolveWrongFkeysValue
        {
            get
            {
                bool newValue = true;
                if (!string.IsNullOrEmpty(_settingsManager["ResolveWrongFkeysValue"]))
                {
                    bool.TryParse(_settingsManager["ResolveWrongFkeysValue"], out newValue);
                }
                else
                {
                    LogAdapter.Log( LogLevel.Warn, MssqlConstants.PluginName, ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "NoResolveWrongFkeysValueSettings"), "obmetro_MSSQLTransport.NoResolveWrongFkeysValueSettings");
                    LogAdapter.Log(LogLevel.Info, MssqlConstants.PluginName, ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "ResolveWrongFkeysValue"), "obmetro_MSSQLTransport.ResolveWrongFkeysValue");
                }

                return newValue;
            }

            set { _settingsManager["ResolveWrongFkeysValue"] = value.ToString(); }
        }

        /// <summary>
        /// A missing value gives `300` with logs. An unparsable value such as `"abc"` gives `0`.
        /// The setter writes digits in invariant culture so they parse back the same way.
        /// </summary>
        [Description("CommandTimeOut"), Category("Common")]
        public int CommandTimeOut
        {
            get
            {
                int newValue = 300;
                if (!string.IsNullOrEmpty(_settingsManager["CommandTimeOut"]))
                {
                    Int32.TryParse(_settingsManager["CommandTimeOut"], out newValue);
                }
                else
                {                    
                    LogAdapter.Log(LogLevel.Warn, MssqlConstants.PluginName, ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "NoCommandTimeOutSettings"), "obmetro_MSSQLTransport.NoCommandTimeOutSettings");
                    LogAdapter.Log(LogLevel.Info, MssqlConstants.PluginName, ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "CommandTimeOutDSefValue"), "obmetro_MSSQLTransport.CommandTimeOutDSefValue");
                }

                return newValue;
            }

            set { _settingsManager["CommandTimeOut"] = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// A missing value logs a warning; both a missing and an unparsable value give
        /// `TimeSpan.Zero`.
        /// </summary>
        [Description("InsertPacketTime"), 
        Category("Common")]
        public TimeSpan InsertPacketTime
        {
            get
            {
                TimeSpan newValue = TimeSpan.Zero;
                if (!string.IsNullOrEmpty(_settingsManager["InsertPacketTime"]))
                {
                    TimeSpan.TryParse(_settingsManager["InsertPacketTime"], out newValue);
                }
                else
                {                    
                    LogAdapter.Log(LogLevel.Warn, MssqlConstants.PluginName, ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "NoInsertPacketTimeSettings"), "obmetro_MSSQLTransport.NoInsertPacketTimeSettings");
                }

                return newValue;
            }

            set { _settingsManager["InsertPacketTime"] = value.ToString(); }
        }

        /// <summary>
        /// This follows the same rules as `InsertPacketTime`: zero when missing or unparsable, with
        /// a warning only when missing.
        /// </summary>
        [Description("WaitNextAttemptTime"), 
        Category("Common")]
        public TimeSpan WaitNextAttemptTime
        {
            get
            {
                TimeSpan newValue = TimeSpan.Zero;
                if (!string.IsNullOrEmpty(_settingsManager["WaitNextAttemptTime"]))
                {
                    TimeSpan.TryParse(_settingsManager["WaitNextAttemptTime"], out newValue);
                }
                else
                {                    
                    LogAdapter.Log(LogLevel.Warn, MssqlConstants.PluginName,ResourcesManager.Instance().GetMember(MssqlConstants.PluginName,"NoWaitNextAttemptTimeSettings"), "obmetro_MSSQLTransport.NoWaitNextAttemptTimeSettings");
                }

                return newValue;
            }

            set { _settingsManager["WaitNextAttemptTime"] = value.ToString(); }
        }

        /// <summary>
        /// Any parse failure, including a missing key, returns `1024` without logging. No range
        /// check applies, so `"-5"` gives `-5`.
        /// </summary>
        [Description("SyncPageSize"), 
        Category("Common")]
        public int SyncPageSize
        {
            get
            {
                int newValue;
                if (int.TryParse(_settingsManager["SyncPageSize"], out newValue))
                {
                    return newValue;
                }

                return 1024;
            }

            set { _settingsManager["SyncPageSize"] = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Missing or unparsable values give `true` without logging; only text `bool.TryParse`
        /// accepts, such as `"False"`, turns this off.
        /// </summary>
        [Description("DeliverDocument"), 
        Category("Common")]
        public bool DeliverDocument
        {
            get
            {
                bool newValue;
                if (bool.TryParse(_settingsManager["DeliverDocument"], out newValue))
                {
                    return newValue;
                }

                return true;
            }

            set { _settingsManager["DeliverDocument"] = value.ToString();}
        }

        /// <summary>
        /// Missing or unparsable values give `1` without logging; no lower bound is enforced.
        /// </summary>
        [Description("MaxRestsCountPerTransaction"), 
        Category("Common")]
        public int MaxRestsCountPerTransaction
        {
            get
            {
                int newValue;
                if (int.TryParse(_settingsManager["MaxRestsCountPerTransaction"], out newValue))
                {
                    return newValue;
                }

                return 1;
            }

            set { _settingsManager["MaxRestsCountPerTransaction"] = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The stored string is returned as is, with no default or log.
        /// </summary>
        [Description("MTScriptGet"), 
        Category("Common")]
        public string MTScriptGet
        {
            get
            {
                return _settingsManager["MTScriptGet"];
            }

            set { _settingsManager["MTScriptGet"] = value; }
        }

        /// <summary>
        /// Missing or unparsable values give `false` without logging.
        /// </summary>
        [Description("AmountFromDocument"), Category("Common")]
        public  bool AmountFromDocument
        {
            get
            {
                bool newValue;
                if (!bool.TryParse(_settingsManager["AmountFromDocument"], out newValue))
                {
                    return false;
                }

                return newValue;
            }
            set { _settingsManager["AmountFromDocument"] = value.ToString(); }
        }

        /// <summary>
        /// Конструктор класса закрытый, так как мы реализуем шаблон единственного класса
        /// </summary>
        private MSSQLTransportSettings()
        {
            // Element and attribute names are fixed here. The manager is created empty and holds
            // no values until `Read` runs.
            KeyValueSettingsStructure structure = new KeyValueSettingsStructure("configuration", "asmSettings", "add", "key", "value");
            _settingsManager = new KeyValueSettingsManager(structure, MssqlConstants.PluginName);
        }

        /// <summary>
        /// Runs once before the type is first used. It points `FilePath` at `CONFIG_FILE_NAME`
        /// inside the folder from `ObmetroHelper.GetConfigPath()`.
        /// </summary>
        static MSSQLTransportSettings()
        {
            FilePath = string.Empty;

            if (string.IsNullOrEmpty(FilePath))
            {                
                FilePath = Path.Combine(ObmetroHelper.GetConfigPath(), CONFIG_FILE_NAME);
            }
        }

        /// <summary>
        /// Only `FileNotFoundException` is handled, by writing a default file. Any other failure
        /// from the manager reaches the caller.
        /// </summary>
        public void Read()
        {
            try
            {
                _settingsManager.Read(FilePath);
            }
            catch (FileNotFoundException)
            {
                CreateNewSettings(FilePath);
            }
        }
        

        /// <summary>
        /// Создание файла с настройками по умолчанию, если он не существует.
        /// </summary>
        private void CreateNewSettings(string filePath)
        {
            // Reflection picks every public property not marked `NonSettingProperty` and stores
            // its current getter result under the property name. The file has just been found
            // missing, so each getter falls back to its default and may log. For example,
            // `CommandTimeOut` gives `"300"`, `SyncPageSize` gives `"1024"` and `ConnectionStr`
            // gives `""`. A null value is stored as an empty string.
            var propertiesDictionary = new System.Collections.Generic.Dictionary<string, string>();
            PropertyInfo[] properties = GetType().GetProperties();

            foreach (PropertyInfo information in properties)
            {
                if (!Attribute.IsDefined(information, typeof(NonSettingProperty)))
                {
                    object val = information.GetValue(this, null);

                    string stringValue;

                    if (val != null)
                    {
                        stringValue = val.ToString();
                    }
                    else
                    {
                        stringValue = string.Empty;
                    }

                    propertiesDictionary.Add(information.Name, stringValue);
                }
            }

            // The manager receives the collected name-value pairs together with the target path.
            _settingsManager.CreateNewSettings(filePath, propertiesDictionary);
           
        }


        /// <summary>
        /// Сохраняет настройки
        /// </summary>
        public bool Save()
        {
            // Returns whatever result the manager reports for the save.
            return _settingsManager.Save();
        }        

        /// <summary>
        /// Only the static reference is cleared. The next `Instance` access builds a new object and
        /// reads `FilePath` again.
        /// </summary>
        public static void NullingUniqueInstance()
        {
            _uniqueInstance = null;
        }
    }



}
