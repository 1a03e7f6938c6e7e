/*
 * Holds the SQLiteTransport plugin settings as a lazily created singleton backed by a
 * KeyValueSettingsManager. The static constructor fixes the config and reserve file paths under
 * the MT folder of the configuration path. The first Instance access builds the manager and reads
 * the file; a missing file is replaced by one filled with defaults reflected from the public
 * properties not marked NonSettingProperty. Each property reads or writes its key through the
 * manager and falls back to a built-in default, mostly with a warning log, when the stored text is
 * empty or unusable. CreateRouteIndex keeps a cross-process counter in a cache file in the same
 * folder.
 */
using System.IO;
using System.Collections.Generic;
using OBMETRO.SharedInterfaces.Specification;
using System.Reflection;
using System;
using c = System.ComponentModel;
using SharedInterfaces.Realization;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Специальные настройки для SQLiteTransport
    /// </summary>
    public class SQLiteTransportSettings
    {
        #region Класс синглтона

        /// <summary>
        /// Экземпляр класса настроек
        /// </summary>
        private static SQLiteTransportSettings _uniqueInstance;

        /// <summary>
        /// Путь к файлу конфигурации библиотеки плагина
        /// </summary>
        private static string _filePath;

        /// <summary>
        /// Путь к резервному файлу конфигурации библиотеки плагина
        /// </summary>
        private static readonly string _reserveFilePath;

        /// <summary>
        /// Объект осуществляющий работу с настройками
        /// </summary>
        private KeyValueSettingsManager _settingsManager;

        /// <summary>
        /// Конструктор
        /// </summary>
        static SQLiteTransportSettings()
        {
            // _basePath is cleared first, so the check below always builds it from
            // ObmetroHelper.GetConfigPath(), giving "<config>\MT\" with the platform separator on
            // both sides of MT.
            _basePath = string.Empty;
            if (string.IsNullOrEmpty(_basePath))
                _basePath = string.Format(@"{0}{1}MT{1}", ObmetroHelper.GetConfigPath(), Path.DirectorySeparatorChar);
            // File names are fixed constants, for example
            // "<config>\MT\obmetro_SQLiteTransport.dll.config". The reserve file gets an extra ".bak".
            _filePath = Path.Combine(_basePath, CONFIG_FILE_NAME);
            _reserveFilePath = Path.Combine(_basePath, BAK_CONFIG_FILE_NAME);
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        private SQLiteTransportSettings()
        {
            // Структура сеттинг
            KeyValueSettingsStructure keyValueStructure = new KeyValueSettingsStructure("configuration", "asmSettings", "add", "key", "value");
            // Only the manager is built here; no file is touched until Read runs from Instance.
            _settingsManager = new KeyValueSettingsManager(keyValueStructure, "obmetro_SQLiteTransport");
        }

        /// <summary>
        /// Экземпляр класса настроек
        /// </summary>
        [NonSettingProperty]
        public static SQLiteTransportSettings Instance
        {
            get
            {
                // Created on first access and read once; later calls return the same object until
                // NullingUniqueInstance clears it. Read runs after construction because it needs
                // _settingsManager.
                if (_uniqueInstance == null)
                {
                    _uniqueInstance = new SQLiteTransportSettings();
                    _uniqueInstance.Read();
                }
                return _uniqueInstance;
            }
        }
        #endregion

        /// <summary>
        /// путь к mt/temp
        /// </summary>
        private static string _basePath;

        /// <summary>
        /// Путь к хранилищу данных/настроек
        /// </summary>
        [NonSettingProperty]
        public static string BasePath
        {
            // Write-only. It rebuilds _filePath, but the readonly _reserveFilePath keeps the path
            // chosen in the static constructor. Read runs only when Instance first creates the
            // singleton, so a new base path affects reading only if set before that first access
            // or after NullingUniqueInstance; CreateRouteIndex uses it at once.
            set 
            {
                _basePath = value;
                _filePath = Path.Combine(_basePath, CONFIG_FILE_NAME);
            }
        }

        /// <summary>
        /// Конфиг файл
        /// </summary>
        public const string _configExtension = ".config";

        /// <summary>
        /// Расширение резервного и архивного файла
        /// </summary>
        public const string _bakExtension = ".bak";

        ///<summary>
        ///Имя файла библиотеки плагина
        ///</summary>
        public const string DLL_FILE_NAME = "obmetro_SQLiteTransport.dll";

        ///<summary>
        ///Имя файла конфигурации библиотеки плагина
        ///</summary>
        public const string CONFIG_FILE_NAME = DLL_FILE_NAME + _configExtension;

        ///<summary>
        ///Имя резервного файла конфигурации библиотеки плагина
        ///</summary>
        public const string BAK_CONFIG_FILE_NAME = CONFIG_FILE_NAME + _bakExtension;

        /// <summary>
        /// Путь к шаблону GoodsBody
        /// </summary>
        [NonSettingProperty]
        public static string GoodsBodyTemplate
        {
            get
            {
                // Resolved next to the executing assembly, in its MT subfolder, independent of
                // _basePath.
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "MT", "template_GoodsBody.html");
            }
        }
        
        /// <summary>
        /// Записать настройки в файл
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            // Delegates to the manager and returns its success flag.
            return _settingsManager.Save();
        }

        /// <summary>
        /// Обнулить уникальный экземпляр. Только для юнит-теста
        /// </summary>
        public static void NullingUniqueInstance()
        {
            // The next Instance access then creates a new object and rereads the settings file.
            _uniqueInstance = null;
        }


        /// <summary>
        /// Static and marked NonSettingProperty, so CreateNewSettings skips it; it stays null in a
        /// process until CreateRouteIndex succeeds, then holds the last index issued.
        /// </summary>
        [NonSettingProperty]
        public static long? RouteIndex { get; private set; }
        /// <summary>
        /// Issues the next number of a counter persisted in RouteCount.caсhe under _basePath,
        /// serialized across processes by a named mutex. The file is read to the end, reopened with
        /// Truncate and overwritten with the incremented value: "41" becomes 42, and a new or empty
        /// file yields 1.
        /// </summary>
        public long CreateRouteIndex()
        {
            
            string filePath = Path.Combine(_basePath, "RouteCount.caсhe");
            // Directory separators are replaced so the mutex name holds the whole path without
            // them; every process using the same file path opens the same mutex.
            string mutexName = filePath.Replace(Path.DirectorySeparatorChar, '_');
            var mutexFile = new System.Threading.Mutex(false, mutexName);
            bool acquired = false;
            try
            {
                // Waits up to 60 seconds; on timeout nothing is read and FileLoadException is
                // thrown.
                if (mutexFile.WaitOne(60000))
                {
                    // Set only after the wait succeeds, so finally releases only a mutex this
                    // thread owns; ReleaseMutex on an unowned mutex throws.
                    acquired = true;
                    long result = 0;
                    string strIndex = string.Empty;
                    // OpenOrCreate creates the file empty if it is missing, which reads as an
                    // empty string; FileShare.None keeps other handles out while it is open.
                    using (var fStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))   
                        strIndex = new StreamReader(fStream).ReadToEnd();
                    
                    using (var fStream = new FileStream(filePath, FileMode.Truncate, FileAccess.ReadWrite, FileShare.None))
                    {
                        // The check runs after Truncate has already emptied the file, so text that
                        // is not a long leaves the file empty when InvalidDataException is thrown.
                        if (!string.IsNullOrEmpty(strIndex) && !long.TryParse(strIndex, out result))
                            throw new InvalidDataException("Данные в RouteCount.cash невалидны.");
                        result++;
                        var sWriter = new StreamWriter(fStream);
                        sWriter.Write(result.ToString());
                        // Both flushes push the text to disk before the stream is disposed and the
                        // mutex released, so the next holder reads the new value.
                        sWriter.Flush();
                        fStream.Flush();
                    }
                    RouteIndex = result;
                    return result;
                }
                throw new FileLoadException("Нет доступа RouteCount.cash больше 1 минуты.");
            }
            finally
            {
                if (acquired)
                    mutexFile.ReleaseMutex();
                // Close runs whether or not the wait succeeded, disposing this handle to the
                // mutex.
                mutexFile.Close();
            }
        }

        /// <summary>
        /// Загрузить настройки
        /// </summary>
        private void Read()
        {
            // Если файл сеттингов не найден, создать файл сеттингов с дефолтными значениями
            try
            {
                // Only FileNotFoundException is handled; other read errors propagate out of
                // Instance, and since _uniqueInstance is already set, later Instance calls return
                // the object without rereading.
                _settingsManager.Read(_filePath);
            }
            catch (FileNotFoundException)
            {
                CreateNewSettings(_filePath);
            }
        }

        /// <summary>
        /// Создает новый сеттинг с дефолтными значениями
        /// </summary>
        /// <param name="filePath">Путь къ файлу сеттингов</param>
        private void CreateNewSettings(string filePath)
        {
            // Collects defaults by reflection. GetProperties() returns public instance and static
            // properties; the NonSettingProperty ones are skipped, which matters because BasePath
            // has no getter and Instance would call back into itself. Each remaining getter runs
            // before any file content is loaded, so where the manager has no value its fallback
            // becomes the stored text, such as "stmobile", "00:02:00", "True" or "2", and the
            // missing-value warnings are logged along the way. A null value is stored as an empty
            // string.
            var settings = new Dictionary<string, string>();

            // Получаем список свойств для которых нужно сделать записи с дефолтными значениями
            PropertyInfo[] properties = this.GetType().GetProperties();
            foreach (PropertyInfo prop in properties)
            {
                // Если свойство не определяется как специальное
                if (!Attribute.IsDefined(prop, typeof(NonSettingProperty)))
                    // Создаем новую пару свойство/значение. Значение определяется предопределенным оператором по умолчанию)
                    settings.Add(prop.Name, (prop.GetValue(this, null) ?? "").ToString());
            }
            // Создаем новый сеттинг и заполняем его данными по умолчанию
            _settingsManager.CreateNewSettings(filePath, settings);
        }

        #region свойства MT

        /// <summary>
        /// Имя базы данных, в которую будут экспортироваться данные
        /// </summary>
        public string DestDBName
        {
            get
            {
                // Empty or missing text falls back to "stmobile" and logs a warning carrying a
                // localized message and a message key; the other string properties below follow
                // the same pattern with their own defaults.
                var resStr = _settingsManager["DestDBName"];
                if (string.IsNullOrEmpty(resStr))
                {
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "NoDestDBNameInConfig", true),"obmetro_SQLiteTransport.NoDestDBNameInConfig" );
                    return "stmobile";
                }
                else
                    return resStr;
            }
            // Stored as given; null or empty text reads back as the default.
            set { _settingsManager["DestDBName"] = value; }
        }

        /// <summary>
        /// Расширение имени базы данных, в которую будут экспортироваться данные
        /// </summary>
        public string DestDBExtension
        {
            get
            {
                var resStr = _settingsManager["DestDBExtension"];
                if (string.IsNullOrEmpty(resStr))
                {
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "NoDestDBExtensionInConfig", true), "obmetro_SQLiteTransport.NoDestDBExtensionInConfig");
                    return ".db3";
                }
                else
                    return resStr;
            }
            set { _settingsManager["DestDBExtension"] = value; }
        }


        /// <summary>
        /// Имя пустой базы данных, которая будет использоваться как основа для новой базы на МТ
        /// </summary>
        public string EmptyDBName
        {
            get
            {
                var resStr = _settingsManager["EmptyDBName"];
                if (string.IsNullOrEmpty(resStr))
                {
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "NoEmptyDBNameInConfig", true), "obmetro_SQLiteTransport.NoEmptyDBNameInConfig");
                    // Shares the "stmobile" default with DestDBName, so with neither key set the
                    // template and the export target have the same base name and differ only by
                    // extension (".dbt" and ".db3").
                    return "stmobile";
                }
                else
                    return resStr;
            }
            set { _settingsManager["EmptyDBName"] = value; }
        }

        /// <summary>
        /// Расширение имени пустой базы данных, которая будет использоваться как основа для новой базы на МТ
        /// </summary>
        public string EmptyDBExtension
        {
            get
            {
                var resStr = _settingsManager["EmptyDBExtension"];
                if (string.IsNullOrEmpty(resStr))
                {
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "NoEmptyDBExtensionInConfig", true), "obmetro_SQLiteTransport.NoEmptyDBExtensionInConfig");
                    return ".dbt";
                }
                else
                    return resStr;
            }
            set { _settingsManager["EmptyDBExtension"] = value; }
        }

        /// <summary>
        /// Папка, где будут храниться входящие файлы изображений на МТ
        /// </summary>
        public string InputAdditionalFilesFolder
        {
            get
            {
                var resStr = _settingsManager["InputAdditionalFilesFolder"];
                if (string.IsNullOrEmpty(resStr))
                {
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "NoInputAdditionalFilesFolderInConfig", true), "obmetro_SQLiteTransport.NoInputAdditionalFilesFolderInConfig");
                    return "photos";
                }
                else
                    return resStr;
            }
            set { _settingsManager["InputAdditionalFilesFolder"] = value; }
        }

        /// <summary>
        /// Папка, где будут храниться исходящие файлы изображений для МТ
        /// </summary>
        public string OutputAdditionalFilesFolder
        {
            get
            {
                var resStr = _settingsManager["OutputAdditionalFilesFolder"];
                if (string.IsNullOrEmpty(resStr))
                {
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "NoOutputAdditionalFilesFolderInConfig", true), "obmetro_SQLiteTransport.NoOutputAdditionalFilesFolderInConfig");
                    return "images";
                }
                else
                    return resStr;
            }
            set { _settingsManager["OutputAdditionalFilesFolder"] = value; }
        }
        #endregion

        #region Параметры,требующиеся в MTInstall

        /// <summary>
        /// [MT.Settings] Идентификатор компании
        /// </summary>
        [UsedInMTInstall]
        [c::Category("MTSettings")]
        [c::Description("CompanyID")]
        public string CompanyID
        {
            get
            {
                var resStr = _settingsManager["CompanyID"];
                if (string.IsNullOrEmpty(resStr))
                {
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "NoCompanyIDInConfig", true), "obmetro_SQLiteTransport.NoCompanyIDInConfig");
                    return string.Empty;
                }
                // Surrounding spaces are removed on read as well as on write, so a hand-edited "
                // 123 " reads as "123".
                return resStr.Trim();
            }
            set
            {
                // Null and empty both store an empty string, so the getter then logs the warning
                // and returns empty.
                if (!string.IsNullOrEmpty(value))
                    _settingsManager["CompanyID"] = value.Trim();
                else
                    _settingsManager["CompanyID"] = string.Empty;
            }
        }

        [UsedInMTInstall]
        [c::Category("MTSettings")]
        [c::Description("MT_MarkingPhotosOnPDA")]
        public string MtMarkingPhotosOnPda
        {
            get
            {
                // Unlike CompanyID, an empty value is returned without logging a warning.
                if (string.IsNullOrEmpty(_settingsManager["MT_MarkingPhotosOnPDA"]))
                    return string.Empty;

                return _settingsManager["MT_MarkingPhotosOnPDA"].Trim();
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    _settingsManager["MT_MarkingPhotosOnPDA"] = value.Trim();
                else
                    _settingsManager["MT_MarkingPhotosOnPDA"] = string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// [Db.Settings] Таймаут подключения к базе
        /// </summary>
        public TimeSpan DBConnectionTimeout
        {
            get
            {
                // Default of two minutes, used when the key is missing or unparsable.
                TimeSpan minutes = new TimeSpan(0, 2, 0);
                if (!string.IsNullOrEmpty(_settingsManager["DBConnectionTimeout"]))
                {
                    // TryParse sets the output to TimeSpan.Zero on failure, so the default is
                    // restored: "00:05:00" gives five minutes, "abc" gives two. Only a missing
                    // value is logged, not an unparsable one.
                    if (!TimeSpan.TryParse(_settingsManager["DBConnectionTimeout"], out minutes))
                        minutes = new TimeSpan(0, 2, 0);
                }
                else
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "NoDBConnectionTimeout", true), "obmetro_MSSQLTransport.NoDBConnectionTimeout");
                return minutes;
            }
            // TimeSpan.ToString writes text such as "00:02:00", which TryParse reads back.
            set { _settingsManager["DBConnectionTimeout"] = value.ToString(); }
        }

        /// <summary>
        /// Путь к папке контейнера базы данных на клиенте мобильной торговли
        /// </summary>
        public string MTClientDBPath
        {
            get
            {
                var resStr = _settingsManager["MTClientDBPath"];
                if (string.IsNullOrEmpty(resStr))
                {
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "NoMTClientDBPathInConfig", true), "obmetro_SQLiteTransport.NoMTClientDBPathInConfig");
                    // Relative default path ending in a backslash.
                    return @"STMobile\db\";
                }
                else
                    return resStr;
            }
            set { _settingsManager["MTClientDBPath"] = value; }
        }

        /// <summary>
        /// Нужно ли отправлять изображения на МТ
        /// </summary>
        public bool SendImagesToMT
        {
            get
            {
                var resStr = _settingsManager["SendImagesToMT"];
                // Missing or unparsable text means true; bool.TryParse accepts "True" or "false"
                // in any letter case, which matches what the setter writes.
                if (string.IsNullOrEmpty(resStr))
                    return true;
                bool res;
                if (!bool.TryParse(resStr, out res))
                    return true;
                return res;
            }
            set { _settingsManager["SendImagesToMT"] = value.ToString(); }
        }

        /// <summary>
        /// [Db.Settings] Режим работы ведения журнала DB.PRAGMA synchronous : 0 - выключен; 1 - nornal; 2 - full
        /// </summary>
        public int DbPragmaSynchronous
        {
            get
            {
                // Full mode is the default. TryParse leaves mode at 0 on failure, hence the reset;
                // values outside 0..2 also give 2, so "1" stays 1 while "5" or "x" give 2, with no
                // warning logged.
                int mode = 2;
                if (!string.IsNullOrEmpty(_settingsManager["DbPragmaSynchronous"]))
                    if (!int.TryParse(_settingsManager["DbPragmaSynchronous"], out mode) || mode < 0 || mode > 2)
                        mode = 2;
                return mode;

            }
            // Stores any int; out-of-range values are corrected only when read.
            set { _settingsManager["DbPragmaSynchronous"] = value.ToString(); }
        }
    }


}
