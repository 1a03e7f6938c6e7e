using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml.XPath;
using System.Reflection;
using OBMETRO.SharedInterfaces.Specification;
using System.ComponentModel;
using System.IO;
using System.Web;
using GalriTec.Utils;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets a caller in another application domain use an instance
    /// through a proxy, so every call runs on the object in the domain that created it.
    /// </summary>
    public class FTPTransportSettings : MarshalByRefObject, IInstanceable
    {
        /// <summary>
        /// Passed as the second argument to every Crypt.Encrypt and Crypt.Decrypt call here, so
        /// values written with it can be read back only with the same constant.
        /// </summary>
        private const string INIT_VECTOR = "34A2CB67";
        /// <summary>
        /// Static, so it is shared by all instances. Only the constructor reads it, which means
        /// setting BasePath affects objects built afterwards and leaves existing ones unchanged.
        /// </summary>
        private static string _basePath = string.Empty;
        /// <summary>
        /// "0" or null selects the shared Replication folder and any other value selects a
        /// subfolder of the distribution path. Read and Save change this field for a moment.
        /// </summary>
        private string _nodeId;
        private string _baseCOPath;
        private string _baseDistrPath;
        private string _fileConfigFileName;
        /// <summary>
        /// Holds the parsed file with its base group and additional groups. Every property reads
        /// and writes through its indexer.
        /// </summary>
        private readonly DifferenceWithBaseSettingsManager _settingsManager;

        /// <summary>
        /// NonSettingProperty keeps this flag out of the reflection loops in SaveSettingsFromTable
        /// and SaveSettingsFromFile, so it is never imported as a stored key.
        /// </summary>
        [NonSettingProperty]
        public bool CheckSettings { get;  set; }
        //Выставляется в dfsrg_TransportPlugins. Используется для задания пути, когда ставится MarshalByRefObject на другой домен приложения. Должен быть ИНИЦИАЛИЗИРОВАН только co centr!!!
        [NonSettingProperty]
        public static string BasePath { set { _basePath = value; } }

        //Создает инстанцию настроек
        public IInstanceable Instance(string nodeId="", DEMode mode=DEMode.None)
        {
            // The mode argument is ignored. The new object reads its file in its constructor, so
            // this call can create folders and copy the seed file.
            return new FTPTransportSettings(nodeId);
        }

        //Индекс текущей группы настроек
        [NonSettingProperty]
        public int CurrentSettingGroupIndex
        {
            get
            {
                // Index 0 is the base group and 1..N are the additional groups. The import methods
                // rely on this when they set the index to the length of the additional list to
                // reach the group they just added.
                return _settingsManager.CurrentSettingIndex;
            }
            set
            {
                _settingsManager.CurrentSettingIndex = value;
            }
        }

        //Количество имеющихся групп настроек
        [NonSettingProperty]
        public int CurrentSettingGroupCount
        {
            get
            {
                // The +1 counts the base group, so a file with two additional groups gives 3.
                return _settingsManager.GetAdditionalGroupsList().Length + 1;
            }
        }

        //Возвращает путь до текущего файла настроек
        public string GetCurrentSettingsPath()
        {
            // Null and "0" both map to the Replication folder. An empty id goes to the other
            // branch, and Path.Combine with an empty second part returns just _baseDistrPath.
            if (_nodeId == null || _nodeId.Equals("0"))
            {
                return _baseCOPath;
            }
            // For example, node id "15" resolves to the Config folder plus "15".
            return Path.Combine(_baseDistrPath, _nodeId);
        }


        //Список нод,на которых есть настройки транспорта(имя папки,в которой есть файл obmetro_FTPTransport.dll.config). Возвращает инты, так как имя папки - номер машины.
        public List<long> GetDistrList()
        {
            // Stays empty when the distribution folder does not exist, so callers get an empty
            // list rather than an exception.
            var res = new List<long>();
            if (Directory.Exists(_baseDistrPath))
            {
                foreach (var dir in Directory.GetDirectories(_baseDistrPath))
                {
                    long num;

                    // Only folders whose whole name parses as a long are counted. A folder named
                    // "abc" is skipped, while "12" goes on to the file check.
                    if (long.TryParse(new DirectoryInfo(dir).Name, out num) == false)
                    {
                        continue;
                    }

                    // A numeric folder counts only if it holds the transport config file. "13"
                    // with no file inside is left out, and "12" with the file adds 12.
                    if (File.Exists(dir + Path.DirectorySeparatorChar + _fileConfigFileName))
                    {
                        res.Add(num);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Leaves the node id, both paths and the manager unset. Instance still works on such an
        /// object because it builds a fully initialised one.
        /// </summary>
        public FTPTransportSettings(){}

        //Конструктор. Принимает номер ноды, на которой запущен экземпляр.
        public FTPTransportSettings(string nodeId="")
        {
            _nodeId = nodeId;
            // When BasePath has been set, both folders are placed under it. Otherwise the
            // Replication folder sits next to the running assembly and the Config folder under
            // ObmetroHelper.GetConfigPath().
            if (!string.IsNullOrEmpty(_basePath))
            {
                _baseCOPath = Path.Combine(_basePath, "Replication");
                _baseDistrPath = Path.Combine(_basePath, "Synchronization", "Config");
            }
            else
            {
                _baseCOPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Replication");
                _baseDistrPath = Path.Combine(ObmetroHelper.GetConfigPath(), "Synchronization", "Config");
            }

            _fileConfigFileName = "obmetro_FTPTransport.dll.config";

            // The base structure and the additional-group structure use the same root, item and
            // key/value names. They differ in the section name, and the additional structure also
            // has an id name to tell its groups apart.
            var baseSettings = new KeyValueSettingsStructure("configuration", "asmSettings", "add", "key", "value");
            var addSettings = new AdditionalKeyValueSettingsStructure("configuration", "asmAddSettings", "settingsId", "add", "key", "value");

            _settingsManager = new DifferenceWithBaseSettingsManager(baseSettings, addSettings, "obmetro_FTPTransport");
            // Reads the node's own file rather than the Replication file, so properties can be
            // used right after construction.
            Read(false);
        }

        //Прочитать настройки
        //fromReplicationDir - брать настройки из директрии Replication на диске(это настройки, которые раздаются на все ноды. Если ставится, то возвращает к исходному состоянию при выходе из метода)
        public void Read(bool fromReplicationDir = false)
        {
            // The old id is saved so that the finally block can restore it, even when reading
            // fails.
            string oldNodeId = _nodeId;
            if (fromReplicationDir)
            {
                _nodeId = "0";
            }

            // The config path is fixed here, while the id may still be "0", so a replication read
            // always targets the Replication file.
            string config = Path.Combine(GetCurrentSettingsPath(), _fileConfigFileName);

            try
            {
                // Only per-node folders are created. The Replication folder is expected to exist
                // already.
                if (!_nodeId.Equals("0") && !Directory.Exists(GetCurrentSettingsPath()))
                {
                    Directory.CreateDirectory(GetCurrentSettingsPath());
                }

                // A node with no file of its own gets a copy of the Replication file, so its first
                // read starts from the shared settings.
                if (!File.Exists(config))
                {
                    File.Copy(Path.Combine(_baseCOPath, _fileConfigFileName), config);
                }

                _settingsManager.Read(config);
            }
            catch (Exception e)
            {
                // Any failure from creating the folder, copying or parsing comes back as a plain
                // Exception. It keeps the original message and the original's inner exception.
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                // Runs on success and on failure, so the object never stays pointed at node "0"
                // after a replication read.
                if (fromReplicationDir)
                {
                    _nodeId = oldNodeId;
                }
            }
        }

        //Записать настройки
        //toReplicationDir - true - писать сразу в Replication (это будут общие настройки для всех нод)
        public bool Save(bool toReplicationDir = false)
        {
            string oldNodeId = _nodeId;
            if (toReplicationDir)
            {
                _nodeId = "0";
            }

            // The target folder is created when missing, including the Replication folder when
            // toReplicationDir is true.
            if (!Directory.Exists(GetCurrentSettingsPath()))
            {
                Directory.CreateDirectory(GetCurrentSettingsPath());
            }

            // The result comes straight from the manager's Save and is returned after the id has
            // been restored.
            var res = _settingsManager.Save(Path.Combine(GetCurrentSettingsPath(), _fileConfigFileName));
            if (toReplicationDir)
            {
                // Restores the node id so that later reads and saves go to the node's own file
                // again.
                _nodeId = oldNodeId;
            }

            return res;
        }

        //Добавление новой группы настроек
        public bool Add(string settingId)
        {
            // Group ids are unique. A duplicate returns false and leaves the groups unchanged.
            if (_settingsManager.ContainsGroup(settingId))
            {
                return false;
            }
            _settingsManager.AddNewAdditionalSetting(settingId);
            return true;
        }

        //Удаление текущей группы настроек
        public bool Del()
        {
            // Always returns true, whatever the manager did.
            _settingsManager.DeleteCurrentAdditionalGroup();
            return true;
        }

        //Возвращает список имеющихся групп
        public List<string> GetSettingsList()
        {
            // "0" stands for the base group and comes first, so a list position matches
            // CurrentSettingGroupIndex. With additional groups "a" and "b" the list is "0", "a",
            // "b".
            var list = new List<string> { "0" };
            list.AddRange(_settingsManager.GetAdditionalGroupsList());
            return list;
        }

        //Делает текущую группу на входе группой по умолчанию(группа "0"), таблицу вырезает
        public void SetCurrenAsDefault()
        {
            _settingsManager.SetCurrentSettingAsDefault();
        }

        //Сохранить настройки из таблицы в текущем конфиге
        public void SaveSettingsFromTable(DataTable tbl)
        {
            // GetProperties returns the public properties, including the static BasePath. The
            // NonSettingProperty check below filters that one out, along with the other helper
            // properties.
            PropertyInfo[] propInfo = typeof(FTPTransportSettings).GetProperties();

            //Перебор по строкам таблицы. Добавление каждой строки в конфиг как доп. настройки
            foreach (DataRow row in tbl.Rows)
            {
                // Each row becomes a new additional group. Existing groups are never overwritten
                // by a row.
                _settingsManager.AddEmptyAdditionalSetting();
                // After the add, the list length equals the new group's index, so making that
                // group current means the property setters below write into it.
                _settingsManager.CurrentSettingIndex = _settingsManager.GetAdditionalGroupsList().Length;

                //Перебор по полям таблицы, если такое поле в конфиге есть - присвоение его к конфигу
                foreach(PropertyInfo pInfo in propInfo)
                {
                    if (Attribute.IsDefined(pInfo, typeof (NonSettingProperty)) == false)
                    {
                        string columnName;

                        // A column matches by exact property name first and then with an "id"
                        // prefix. Host matches "Host" or "idHost", and a property with neither
                        // column keeps the new group's empty value.
                        if (tbl.Columns.Contains(pInfo.Name))
                        {
                            columnName = pInfo.Name;
                        }
                        else
                        {
                            if (tbl.Columns.Contains("id" + pInfo.Name))
                            {
                                columnName = "id" + pInfo.Name;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        // The cell value is set through the property setter, so it must match the
                        // property type, such as an int for ControlPort. Password setters encrypt
                        // the plain text on the way in.
                        pInfo.SetValue(this, row[columnName], null);
                    }
                }
            }
            // Persists all imported rows to the node's own file, not to the Replication file.
            Save(false);
        }

        //Сохранить настройки из файла в текущем конфиге
        public void SaveSettingsFromFile(string fileName)
        {
            var baseSettings = new KeyValueSettingsStructure("configuration", "asmSettings", "add", "key", "value");
            var addSettings = new AdditionalKeyValueSettingsStructure("configuration", "asmAddSettings", "settingsId", "add", "key", "value");
            // A separate manager holds the imported file, so reading it leaves the current groups
            // and index of this object untouched.
            var currentSettings = new DifferenceWithBaseSettingsManager(baseSettings, addSettings, "obmetro_FTPTransport");
            currentSettings.Read(fileName);

            //Перебор всех групп конфига
            if (currentSettings.GetAdditionalGroupsList().Length == 0)
            {
                // A file with only a base group imports nothing. Its base values are never copied.
                return;
            }
            PropertyInfo[] propInfo = typeof(FTPTransportSettings).GetProperties();

            for (int i = 0; i < currentSettings.GetAdditionalGroupsList().Length; i++)
            {
                _settingsManager.AddEmptyAdditionalSetting();
                _settingsManager.CurrentSettingIndex = _settingsManager.GetAdditionalGroupsList().Length;
                // In the source file, additional groups run from index 1, so i = 0 reads its first
                // additional group.
                currentSettings.CurrentSettingIndex = i + 1;
                //Перебор по полям конфига
                foreach (PropertyInfo pInfo in propInfo)
                {
                    if (Attribute.IsDefined(pInfo, typeof(NonSettingProperty)) == false)
                    {
                        // Copies raw stored strings through the indexers and skips the property
                        // setters. Encrypted values therefore move across as they are, and a key
                        // missing from the source becomes an empty string.
                        _settingsManager[pInfo.Name] = currentSettings[pInfo.Name] ?? string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Nothing here writes the file. Imported groups stay in memory until Save is called.
        /// </summary>
        [Category("Common"), Description("Host")]
        public string Host
        {
            get
            {
                string value = _settingsManager["Host"];
                if (!string.IsNullOrEmpty(value) && value.StartsWith("ftp://"))
                {
                    return value.Substring("ftp://".Length);    
                }
                return value;
            }
            set { _settingsManager["Host"] = value; }

        }

        [Category("Common"), Description("User")]
        public string User
        {
            get { return _settingsManager["User"]; }
            set { _settingsManager["User"] = value; }

        }

        [TypeConverter(typeof(PasswordStringConverter))]
        [CustomUIAttr("PasswordEditor")]
        [Category("Common"), Description("Password")]
        public string Password
        {
            get
            {
                // A null or empty stored value is returned without decryption. Anything else is
                // decrypted, so the property grid and callers see plain text.
                string value = _settingsManager["Password"];
                if (string.IsNullOrEmpty(value))
                    return value;

                return Crypt.Decrypt(value, INIT_VECTOR);
            }
            set
            {
                // Every assigned value is encrypted before it is stored, so the file never holds
                // the plain password written through this setter.
                _settingsManager["Password"] = Crypt.Encrypt(value, INIT_VECTOR);
            }
        }

        [Category("Common"), Description("UpDir")]
        public string UpDir
        {
            get { return _settingsManager["UpDir"]; }
            set { _settingsManager["UpDir"] = value; }
        }

        [Category("Common"), Description("DownDir")]
        public string DownDir
        {
            get { return _settingsManager["DownDir"]; }
            set { _settingsManager["DownDir"] = value; }
        }

        [Category("Common"), Description("ControlPort")]
        public int ControlPort
        {
            get
            {
                // Port 21 is used when the key is empty. Non-numeric text makes int.TryParse set
                // the value to 0, so "abc" gives 0, not 21.
                int value = 21;
                if (!string.IsNullOrEmpty(_settingsManager["ControlPort"]))
                    int.TryParse(_settingsManager["ControlPort"], out value);
                return value;
            }
            set { _settingsManager["ControlPort"] = value.ToString(); }
        }

        [Category("Common"), Description("LowPort"), UsageClient(FTPClient.EDTFtpPro)]
        public int LowPort
        {
            get
            {
                // Empty gives 1024. The same TryParse rule applies, so unparsable text gives 0.
                int value = 1024;
                if (!string.IsNullOrEmpty(_settingsManager["LowPort"]))
                    int.TryParse(_settingsManager["LowPort"], out value);
                return value;
            }
            set { _settingsManager["LowPort"] = value.ToString(); }
        }

        [Category("Common"), Description("HighPort"), UsageClient(FTPClient.EDTFtpPro)]
        public int HighPort
        {
            get
            {
                // Empty gives 65535, and unparsable text gives 0.
                int value = 65535;
                if (!string.IsNullOrEmpty(_settingsManager["HighPort"]))
                    int.TryParse(_settingsManager["HighPort"], out value);
                return value;
            }
            set { _settingsManager["HighPort"] = value.ToString(); }
        }

        [Category("Common"), Description("Timeout")]
        public int Timeout
        {
            get
            {
                // Empty gives 10000, and unparsable text gives 0.
                int value = 10000;
                if (!string.IsNullOrEmpty(_settingsManager["Timeout"]))
                    int.TryParse(_settingsManager["Timeout"], out value);
                return value;
            }
            set { _settingsManager["Timeout"] = value.ToString(); }
        }

        [Category("Common"), Description("ConnectMode")]
        public FTPConnectMode ConnectMode
        {
            get
            {
                // PASV applies when the key is empty. An unknown name makes Enum.TryParse set the
                // enum's zero value, not PASV.
                FTPConnectMode value = FTPConnectMode.PASV;
                if (!string.IsNullOrEmpty(_settingsManager["ConnectMode"]))
                    Enum.TryParse(_settingsManager["ConnectMode"], out value);
                return value;
            }
            set { _settingsManager["ConnectMode"] = value.ToString(); }
        }

        [Category("Common"), Description("CountAttempts")]
        public int CountAttempts
        {
            get
            {
                // While CheckSettings is true the stored count is ignored and 2 is returned, so a
                // settings check stays short.
                if(CheckSettings)
                {
                    return 2;
                }
                // Empty gives 5, and unparsable text gives 0.
                int value = 5;
                if (!string.IsNullOrEmpty(_settingsManager["CountAttempts"]))
                    int.TryParse(_settingsManager["CountAttempts"], out value);
                return value;
            }
            set { _settingsManager["CountAttempts"] = value.ToString(); }
        }

        [Category("Common"), Description("SleepTime")]
        public int SleepTime
        {
            get
            {
                // Empty gives 10, and unparsable text gives 0.
                int value = 10;
                if (!string.IsNullOrEmpty(_settingsManager["SleepTime"]))
                    int.TryParse(_settingsManager["SleepTime"], out value);
                return value;
            }
            set { _settingsManager["SleepTime"] = value.ToString(); }
        }

       [Category("Archive"), Description("ArchivePassword"),
        TypeConverter(typeof (PasswordStringConverter)), CustomUIAttr("PasswordEditor")]
        public string ArchivePassword
        {
            get
            {
                string value = _settingsManager["ArchivePassword"];
                if (string.IsNullOrEmpty(value))
                    return value;

                return Crypt.Decrypt(value, INIT_VECTOR);
            }
            set
            {
                // Null is turned into an empty string before encryption, so Crypt.Encrypt never
                // receives null from this setter.
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;

                _settingsManager["ArchivePassword"] = Crypt.Encrypt(value, INIT_VECTOR);
            }
        }

        [Category("FTPS"), Description("UseFTPS")]
        public bool UseFTPS
        {
            get
            {
                // Every bool getter here works the same way: an empty key gives the stated
                // default, and text bool.TryParse rejects, such as "yes", gives false.
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["UseFTPS"]))
                {
                    bool.TryParse(_settingsManager["UseFTPS"], out value);
                }
                return value;
            }
            set { _settingsManager["UseFTPS"] = value.ToString(); }
        }

        [Category("FTPS"), Description("DisableControlSSLClosure"), UsageClient(FTPClient.EDTFtpPro)]
        public bool DisableControlSSLClosure
        {
            get
            {
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["DisableControlSSLClosure"]))
                {
                    bool.TryParse(_settingsManager["DisableControlSSLClosure"], out value);
                }
                return value;
            }
            set { _settingsManager["DisableControlSSLClosure"] = value.ToString(); }
        }

        [Category("FTPS"), Description("DisableControlWaitOnClose"), UsageClient(FTPClient.EDTFtpPro)]
        public bool DisableControlWaitOnClose
        {
            get
            {
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["DisableControlWaitOnClose"]))
                {
                    bool.TryParse(_settingsManager["DisableControlWaitOnClose"], out value);
                }
                return value;
            }
            set { _settingsManager["DisableControlWaitOnClose"] = value.ToString(); }
        }

        [Category("FTPS"), Description("DisableDataSSLClosure"), UsageClient(FTPClient.EDTFtpPro)]
        public bool DisableDataSSLClosure
        {
            get
            {
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["DisableDataSSLClosure"]))
                {
                    bool.TryParse(_settingsManager["DisableDataSSLClosure"], out value);
                }
                return value;
            }
            set { _settingsManager["DisableDataSSLClosure"] = value.ToString(); }
        }

        [Category("FTPS"), Description("DisableDataWaitOnClose"), UsageClient(FTPClient.EDTFtpPro)]
        public bool DisableDataWaitOnClose
        {
            get
            {
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["DisableDataWaitOnClose"]))
                {
                    bool.TryParse(_settingsManager["DisableDataWaitOnClose"], out value);
                }
                return value;
            }
            set { _settingsManager["DisableDataWaitOnClose"] = value.ToString(); }
        }

        /// <summary>
        /// Browsable(false) hides this property from the property grid, but the reflection imports
        /// still copy it.
        /// </summary>
        [Category("FTPS"), Description("SecureDataChannels"), Browsable(false)]
        public bool SecureDataChannels
        {
            get
            {
                // The default is true. Note that unparsable text still gives false.
                bool value = true;
                if (!string.IsNullOrEmpty(_settingsManager["SecureDataChannels"]))
                {
                    bool.TryParse(_settingsManager["SecureDataChannels"], out value);
                }
                return value;
            }
            set { _settingsManager["SecureDataChannels"] = value.ToString(); }
        }

        [Category("FTPS"), Description("SecurityMechanism"), UsageClient(FTPClient.EDTFtpPro)]
        public SecurityMechanism SecurityMechanism
        {
            get
            {
                // Empty gives SSL. An unknown name gives the enum's zero value.
                SecurityMechanism value = SecurityMechanism.SSL;
                if (!string.IsNullOrEmpty(_settingsManager["SecurityMechanism"]))
                    Enum.TryParse(_settingsManager["SecurityMechanism"], out value);
                return value;
            }
            set { _settingsManager["SecurityMechanism"] = value.ToString(); }
        }

        [Category("FTPS"), Description("ServerValidation"), UsageClient(FTPClient.EDTFtpPro)]
        public SecureFTPServerValidationType ServerValidation
        {
            get
            {
                // Empty gives AutomaticNoNameCheck.
                SecureFTPServerValidationType value = SecureFTPServerValidationType.AutomaticNoNameCheck;
                if (!string.IsNullOrEmpty(_settingsManager["ServerValidation"]))
                    Enum.TryParse(_settingsManager["ServerValidation"], out value);
                return value;
            }
            set { _settingsManager["ServerValidation"] = value.ToString(); }
        }

        /// <summary>
        /// StringConverterNotEdit blocks text entry in the grid, so the file name is set through
        /// the named custom editor.
        /// </summary>
        [Category("ClientValidation"), Description("CertFileName"), TypeConverter(typeof(StringConverterNotEdit)), CustomUIAttr("CertFileNameEditor"), UsageClient(FTPClient.EDTFtpPro)]
        public string CertFileName
        {
            get { return _settingsManager["CertFileName"]; }
            set { _settingsManager["CertFileName"] = value; }
        }

        [Category("ClientValidation"), Description("PKFileName"), TypeConverter(typeof(StringConverterNotEdit)), CustomUIAttr("PKFileNameEditor"), UsageClient(FTPClient.EDTFtpPro)]
        public string PKFileName
        {
            get { return _settingsManager["PKFileName"]; }
            set { _settingsManager["PKFileName"] = value; }
        }

        [Category("ClientValidation"), Description("PasswordPK"), TypeConverter(typeof(PasswordStringConverter)), CustomUIAttr("PasswordEditor"), UsageClient(FTPClient.EDTFtpPro)]
        public string PasswordPK
        {
            // Stored and returned as given, with no Crypt call, unlike the other password
            // properties. The grid still shows it masked.
            get { return _settingsManager["PasswordPK"]; }
            set { _settingsManager["PasswordPK"] = value; }
        }

        [Category("ClientValidation"), Description("UseClientValid"), UsageClient(FTPClient.EDTFtpPro)]
        public bool UseClientValid
        {
            get
            {
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["UseClientValid"]))
                {
                    bool.TryParse(_settingsManager["UseClientValid"], out value);
                }
                return value;
            }
            set { _settingsManager["UseClientValid"] = value.ToString(); }
        }

        [Category("FTPS"), Description("IsImplicitFTPS"), UsageClient(FTPClient.EDTFtpPro)]
        public bool IsImplicitFTPS
        {
            get
            {
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["IsImplicitFTPS"]))
                {
                    bool.TryParse(_settingsManager["IsImplicitFTPS"], out value);
                }
                return value;
            }
            set { _settingsManager["IsImplicitFTPS"] = value.ToString(); }
        }

        [Category("Common"), Description("SaveLocalFile")]
        public bool SaveLocalFile
        {
            get
            {
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["SaveLocalFile"]))
                {
                    bool.TryParse(_settingsManager["SaveLocalFile"], out value);
                }
                return value;
            }
            set { _settingsManager["SaveLocalFile"] = value.ToString(); }
        }

        [Category("Proxy"), Description("ProxyType")]
        public ProxyType ProxyType
        {
            get
            {
                // Empty gives UseSettingsLocalOS.
                ProxyType value = ProxyType.UseSettingsLocalOS;
                if (!string.IsNullOrEmpty(_settingsManager["ProxyType"]))
                {
                    Enum.TryParse(_settingsManager["ProxyType"], out value);
                }
                return value;
            }
            set { _settingsManager["ProxyType"] = value.ToString(); }
        }

        [Category("Proxy"), Description("ProxyUser")]
        public string ProxyUser
        {
            get { return _settingsManager["ProxyUser"]; }
            set { _settingsManager["ProxyUser"] = value; }
        }

        [Category("Proxy"), Description("ProxyPassword"), TypeConverter(typeof(PasswordStringConverter)), CustomUIAttr("PasswordEditor")]
        public string ProxyPassword
        {
            get
            {
                // Decrypted in the same way as Password: an empty stored value is returned as is.
                string value = _settingsManager["ProxyPassword"];
                if (string.IsNullOrEmpty(value))
                    return value;

                return Crypt.Decrypt(value, INIT_VECTOR);
            }
            set
            {
                _settingsManager["ProxyPassword"] = Crypt.Encrypt(value, INIT_VECTOR);
            }
        }

        [Category("Proxy"), Description("ProxyAddress")]
        public string ProxyAddress
        {
            get
            {
                // Reading this property writes an empty string into the current group when no
                // value is stored, so a read alone changes the manager's state.
                if (string.IsNullOrEmpty(_settingsManager["ProxyAddress"]))
                {
                    _settingsManager["ProxyAddress"] = string.Empty;
                }
                return _settingsManager["ProxyAddress"];
            }
            set
            {
                _settingsManager["ProxyAddress"] = value;
            }
        }

        [Category("Proxy"), Description("ProxyPort")]
        public int ProxyPort
        {
            get
            {
                // Empty gives 1080, and unparsable text gives 0.
                int value = 1080;
                if (!string.IsNullOrEmpty(_settingsManager["ProxyPort"]))
                    int.TryParse(_settingsManager["ProxyPort"], out value);
                return value;
            }
            set { _settingsManager["ProxyPort"] = value.ToString(); }
        }

        [Category("Proxy"), Description("PublicProxyAddress"), UsageClient(FTPClient.EDTFtpPro)]
        public string PublicProxyAddress
        {
            get { return _settingsManager["PublicProxyAddress"]; }
            set { _settingsManager["PublicProxyAddress"] = value; }
        }

        [Category("Common"), Description("LazySend")]
        public bool LazySend
        {
            get
            {
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["LazySend"]))
                    bool.TryParse(_settingsManager["LazySend"], out value);
                return value;
            }
            set { _settingsManager["LazySend"] = value.ToString(); }
        }

        [Category("Common"), Description("ReceiveConfigFiles")]
        public bool ReceiveConfigFiles
        {
            get
            {
                // The default is true, and unparsable text gives false.
                bool value = true;
                if (!string.IsNullOrEmpty(_settingsManager["ReceiveConfigFiles"]))
                    bool.TryParse(_settingsManager["ReceiveConfigFiles"], out value);
                return value;
            }
            set { _settingsManager["ReceiveConfigFiles"] = value.ToString(); }
        }

        [Category("Common"), Description("FTPCatalogStructure")]
        public FTPCatalogStruct FtpCatalogStruct
        {
            get
            {
                // Empty gives UpDownDirFirst.
                FTPCatalogStruct value = FTPCatalogStruct.UpDownDirFirst;
                if (!string.IsNullOrEmpty(_settingsManager["FtpCatalogStruct"]))
                    Enum.TryParse(_settingsManager["FtpCatalogStruct"], out value);
                return value;
            }
            set { _settingsManager["FtpCatalogStruct"] = value.ToString(); }
        }

       /// <summary>
       /// Hidden from the grid. It picks which client the UsageClient tags on other properties
       /// refer to.
       /// </summary>
       [Browsable(false)]
        public FTPClient FtpClient
        {
            get
            {
                // Empty gives KellermanFTP.
                FTPClient value = FTPClient.KellermanFTP;
                if (!string.IsNullOrEmpty(_settingsManager["FtpClient"]))
                    Enum.TryParse(_settingsManager["FtpClient"], out value);
                return value;

            }
            set
            {
                _settingsManager["FtpClient"] = value.ToString();
            }
        }

        [Category("Common"), Description("KeepAliveIdle"), UsageClient(FTPClient.EDTFtpPro)]
        public bool KeepAliveIdle
        {
            get
            {
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["KeepAliveIdle"]))
                    bool.TryParse(_settingsManager["KeepAliveIdle"], out value);
                return value;
            }
            set { _settingsManager["KeepAliveIdle"] = value.ToString(); }

        }

        [Category("Common"), Description("KeepAlivePeriodSecs"), UsageClient(FTPClient.EDTFtpPro)]
        public int KeepAlivePeriodSecs
        {
            get
            {
                // Empty gives 30, and unparsable text gives 0.
                int value = 30;
                if (!string.IsNullOrEmpty(_settingsManager["KeepAlivePeriodSecs"]))
                    int.TryParse(_settingsManager["KeepAlivePeriodSecs"], out value);
                return value;
            }
            set { _settingsManager["KeepAlivePeriodSecs"] = value.ToString(); }

        }

        [Category("Common"), Description("KeepAliveTransfer"), UsageClient(FTPClient.EDTFtpPro)]
        public bool KeepAliveTransfer
        {
            get
            {
                bool value = false;
                if (!string.IsNullOrEmpty(_settingsManager["KeepAliveTransfer"]))
                    bool.TryParse(_settingsManager["KeepAliveTransfer"], out value);
                return value;
            }
            set { _settingsManager["KeepAliveTransfer"] = value.ToString(); }

        }

        [Category("Common"), Description("ReceiveObmetroNew")]
        public bool ReceiveObmetroNew 
    {
            get
            {
                // The default is true. For example, "yes" gives false and "False" gives false.
                bool value = true;
                if (!string.IsNullOrEmpty(_settingsManager["ReceiveObmetroNew"]))
                    bool.TryParse(_settingsManager["ReceiveObmetroNew"], out value);
                return value;
            }
            set { _settingsManager["ReceiveObmetroNew"] = value.ToString(); }
        }

        [Category("Common"), Description("RetentionPeriod"), TypeConverter(typeof(RetentionPeriodConverter))]
        public TimeSpan RetentionPeriod
        {
            get
            {
                // Ten days when the key is missing or does not parse as a number. No empty check
                // is needed because double.TryParse returns false for null or empty text.
                var value = TimeSpan.Parse("10.00:00:00");
                double val = -1;
                if (double.TryParse(_settingsManager["RetentionPeriod"], out val))
                {
                    // The stored number is a count of days and may be fractional when read, for
                    // example "2.5" gives 2 days 12 hours. Parsing follows the current culture's
                    // decimal separator.
                    value = TimeSpan.FromDays(val);
                }
                return value;
            }
            // Only whole days are stored, so assigning 1 day 12 hours writes "1" and reads back as
            // 1 day.
            set { _settingsManager["RetentionPeriod"] = value.Days.ToString(); }
        }

        [Category("Common"), Description("ReSendPeriod")]
        public int ReSendPeriod
        {
            get
            {
                // Empty gives 48, and unparsable text gives 0.
                int value = 48;
                if (!string.IsNullOrEmpty(_settingsManager["ReSendPeriod"]))
                    int.TryParse(_settingsManager["ReSendPeriod"], out value);
                return value;
            }
            set { _settingsManager["ReSendPeriod"] = value.ToString(); }
        }

        [Category("Common"), Description("ObmetroInSavePeriod"), TypeConverter(typeof(RetentionPeriodConverter))]
        public TimeSpan ObmetroInSavePeriod
        {
            get
            {
                 // Defaults to zero. It uses the same day-count parsing as RetentionPeriod.
                 var value = TimeSpan.Parse("00:00:00");
                double val = -1;
                if (double.TryParse(_settingsManager["ObmetroInSavePeriod"], out val))
                {
                    value = TimeSpan.FromDays(val);
                }
                return value;
            }
            // Fractional days are dropped in the same way as RetentionPeriod.
            set { _settingsManager["ObmetroInSavePeriod"] = value.Days.ToString(); }
        }

        [Category("Common"), Description("FileNameFormat")]
        public FileNameFormat FileNameFormat
        {
            get
            {
                // Empty gives SenderNumDirection.
                FileNameFormat value = FileNameFormat.SenderNumDirection;
                if (!string.IsNullOrEmpty(_settingsManager["FileNameFormat"]))
                    Enum.TryParse(_settingsManager["FileNameFormat"], out value);
                return value;
            }
            set { _settingsManager["FileNameFormat"] = value.ToString(); }
        }
    }

    /// <summary>
    /// Marks a property or field with the FTP client it applies to, so UI code can tell which
    /// settings matter for the selected client.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class UsageClientAttribute : Attribute
    {
        private FTPClient _client;
        public UsageClientAttribute(FTPClient client)
        {
            _client = client;
        }

        public FTPClient UsageClient
        {
            get { return _client; }
        }

        public override string ToString()
        {
            // Returns the enum member name, for example "EDTFtpPro".
            return UsageClient.ToString();
        }
    }

    /// <summary>
    /// Used by the password properties: the grid shows a mask, and typed text is not converted
    /// back.
    /// </summary>
    public class PasswordStringConverter : StringConverter
    {

       public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
       {
           // Returning false for every source type stops the grid from converting typed text into
           // a value.
           return false;
       }

       public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
       {
           // Shows one asterisk per character of the value, so "abc" shows as "***" and null shows
           // as an empty string. The value is cast to string whatever destination type is asked
           // for.
           return string.Empty.PadLeft(((string)value ?? string.Empty).Length, '*');
       }
    }

    public class StringConverterNotEdit : StringConverter
    {
        //здесь я наследуюсь от StringConverter, потому что предполагаю, что управлять мы будем строковым параметром

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Text entry is refused, so the value changes only through the property's custom
            // editor.
            return false;
        }

        /// <summary>
        /// The value is returned unconverted, whatever destination type is requested.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // при переводе нам наоборот важно сохранить значение

            return value;
        }
    }

}
