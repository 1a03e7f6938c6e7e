/*
 * Reads the accounting system's per-user list of databases for version 8.1 or 8.2 and builds
 * script files for a connection test and for data exchange. It fills template files found under
 * BasePath with values from an ASDbConnectionSettings. RunCheckConnection and CreateExchangeFile
 * both go through CreateFileFromTemplate, which writes the script and, for the test, runs it under
 * wscript.exe through a callback. CreateExchangeFile also saves the settings as XML so
 * GetLastSettings can restore them later. BasePath is shared by these methods and should be set
 * before any of them is called; while it stays empty, every file resolves against the current
 * working directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using SharedInterfaces.Realization;
using System.Xml.Serialization;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Provides unified access to manipulation with AS 8.1 and AS 8.2 features.
    /// Contains common methods
    /// </summary>
    public static class AccountSystemUtils
    {
        /// <summary>
        /// Resource group under which every localized message of this class is looked up.
        /// </summary>
        public const string LocalizationObject = "wizard_MtSyncForm";

        /// <summary>
        /// Source name attached to every warning this class writes through LogAdapter.
        /// </summary>
        private const string SourceName = "SettingsWizardPlugin";

        //в домашнем каталоге текущего пользователя
        private static string _appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        /// <summary>
        /// Per-user database list files for each platform version; GetDbListByServer picks one of
        /// these two by version.
        /// </summary>
        private static string _settings_8_1_Path = Path.Combine(_appDataPath, @"1C\1Cv81\ibases.v8i");
        private static string _settings_8_2_Path = Path.Combine(_appDataPath, @"1C\1CEStart\ibases.v8i");
        /// <summary>
        /// A template is found by putting _templatePrefix before the output name, so the test
        /// script is generated from the file named _templatePrefix + _testConnectionFile in
        /// BasePath.
        /// </summary>
        private static string _testConnectionFile = "test_conn_1c.js";
        private static string _templatePrefix = "template_";
        /// <summary>
        /// The trailing space is removed with Trim before the name is passed to ProcessStartInfo.
        /// </summary>
        private static string runCheckSettingsCommand = "wscript.exe ";
        /// <summary>
        /// Output names of the generated exchange script and of the XML file holding the settings
        /// of the last CreateExchangeFile call; most methods combine them with BasePath, but
        /// CreateEmptyExchangeFile and DeleteLastExchangeSettings use them as bare relative names.
        /// </summary>
        public static string _exchangeFile = "obmetro_1C_exhange.js";
        public static string _lastExchangeSettings = "obmetro_1C_exhange_settings.xml";
        /// <summary>
        /// Set only through the write-only BasePath property; Path.Combine with this empty default
        /// yields the bare file name.
        /// </summary>
        private static string _basePath = string.Empty;

        /// <summary>
        /// Gets list of db connections
        /// </summary>
        /// <param name="serverVersion"></param>
        public static List<ASDbConnectionSettings> GetDbListByServer(AccountSystemVersion serverVersion)
        {
            // Any version other than 8.1 or 8.2 throws ArgumentException with a localized message
            // before any file is touched; a missing list file simply gives an empty list.
            string settingsFile = string.Empty;

            switch (serverVersion)
            {
                case AccountSystemVersion.V_8_1:
                {
                    settingsFile = _settings_8_1_Path;
                    break;
                }
                case AccountSystemVersion.V_8_2:
                {
                    settingsFile = _settings_8_2_Path;
                    break;
                }
                default:
                {
                    throw new ArgumentException(ResourcesManager.Instance().GetMember(AccountSystemUtils.LocalizationObject, "ErrorServerASMustBeVersion8orLater", true));
                }
            }

            List<ASDbConnectionSettings> result = new List<ASDbConnectionSettings>();
            if (File.Exists(settingsFile))
            {
                // The file is read in the system ANSI code page unless a byte order mark says
                // otherwise.
                using (StreamReader sr = new StreamReader(settingsFile, System.Text.Encoding.Default, true))
                {
                    string line = string.Empty;
                    string path = string.Empty;
                    string name = string.Empty;
                    string version = string.Empty;
                    // The loop ends at end of file and also at the first empty line, so sections
                    // after a blank line are not read.
                    while (!string.IsNullOrEmpty(line = sr.ReadLine()))
                    {
                        line = line.Trim();
                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            name = line.Substring(1, line.Length - 2);
                            path = string.Empty;
                            // For 8.1 the version is fixed to "V81" at the section header, since
                            // Version= lines are read only for 8.2; for 8.2 it must come from a
                            // Version= line in the same section.
                            if (serverVersion == AccountSystemVersion.V_8_2)
                                version = string.Empty;
                            else
                                version = "V81";
                        }
                        else if (line.StartsWith(@"Connect=", StringComparison.OrdinalIgnoreCase))
                        {
                            path = line.Substring("Connect=".Length);
                            // Backslashes become forward slashes before double quotes are escaped,
                            // so the escaping backslashes are not turned into slashes; for example
                            // File="C:\Db"; becomes File=\"C:/Db\";.
                            path = path.Replace('\\', '/');
                            path = path.Replace("\"", "\\\"");
                        }
                        else if (line.StartsWith(@"Version=", StringComparison.OrdinalIgnoreCase) && serverVersion == AccountSystemVersion.V_8_2)
                        {
                            version = line.Substring("Version=".Length);
                            // Dots are dropped and "V" is prefixed, so Version=8.2.19 gives
                            // "V8219".
                            version = version.Replace(".", string.Empty);
                            version = "V" + version;
                        }
                        // An entry is added as soon as name, path and version are all set,
                        // whatever the order of the Connect and Version lines, and then all three
                        // are cleared; later lines of the same section cannot add a second entry
                        // because name stays empty until the next header.
                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(version))
                        {
                            result.Add(new ASDbConnectionSettings(name, path, version, serverVersion));
                            path = string.Empty;
                            name = string.Empty;
                            version = string.Empty;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// set reg key, that need for wscript.exe
        /// </summary>
        public static void SetRegKey()
        {
            // Windows Script Host reads its Enabled value from this key; the value is written only
            // when it is absent or not 1, Registry.SetValue creates the key if needed, and an
            // exception from writing under HKEY_LOCAL_MACHINE is not caught here.
            string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows Script Host\Settings\";
            string value = @"Enabled";
            object res = Registry.GetValue(key, value, null);
            if (res == null || res.ToString() != "1")
            {
                Registry.SetValue(key, value, 1);
            }
        }
        /// <summary>
        /// start test command
        /// </summary>
        public static void RunCheckConnection(ASDbConnectionSettings settings)
        {
            // The callback runs only after the test script was written from its template; if the
            // template is missing nothing runs, and an exception from starting the process is
            // caught and logged by CreateFileFromTemplate.
            CreateFileFromTemplate(_testConnectionFile, settings, delegate
            {
                // The script path is quoted so that a BasePath containing spaces still reaches
                // wscript.exe as one argument.
                ProcessStartInfo cmdStartInfo = new ProcessStartInfo(runCheckSettingsCommand.Trim(), string.Format("\"{0}\"", Path.Combine(_basePath, _testConnectionFile)));
                cmdStartInfo.RedirectStandardOutput = true;
                cmdStartInfo.UseShellExecute = false;
                cmdStartInfo.CreateNoWindow = true;

                Process externalProcess = new Process();
                externalProcess.StartInfo = cmdStartInfo;
                externalProcess.Start();
                // Waits at most 60000 ms, that is 60 seconds; on timeout only a warning is logged
                // and the process is left running.
                if (!externalProcess.WaitForExit(60000))
                {
                    LogAdapter.Log(LogLevel.Warn, SourceName, string.Format(ResourcesManager.Instance().GetMember(LocalizationObject, "ChekingASConnectionNotResponsing",true), _testConnectionFile));
                }
            });
        }


        /// <summary>
        /// Save exchange file from db settings
        /// </summary>
        public static void CreateExchangeFile(ASDbConnectionSettings settings)
        {

            // This call may change settings.DataExchangePath by adding a trailing "/", and the
            // changed value is what gets serialized below; the settings are saved even when the
            // template was missing.
            CreateFileFromTemplate(_exchangeFile, settings, null);

            // The old file is deleted first because FileMode.CreateNew fails when the file already
            // exists.
            if (File.Exists(Path.Combine(_basePath, _lastExchangeSettings)))
            {
                File.Delete(Path.Combine(_basePath, _lastExchangeSettings));
            }

            XmlSerializer serializer = new XmlSerializer(typeof(ASDbConnectionSettings));
            using (FileStream fs = new FileStream(Path.Combine(_basePath, _lastExchangeSettings), FileMode.CreateNew, FileAccess.Write))
            {
                serializer.Serialize(fs, settings);
            }
        }

        public static ASDbConnectionSettings GetLastSettings()
        {
            // Null means no usable saved settings, whether the file is absent, has the wrong root
            // element or fails to deserialize; only InvalidOperationException, which
            // XmlSerializer.Deserialize uses to wrap document errors, is caught.
            if(!File.Exists(Path.Combine(_basePath, _lastExchangeSettings)))
            {
                return null;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(ASDbConnectionSettings));
            using (FileStream fs = new FileStream(Path.Combine(_basePath, _lastExchangeSettings), FileMode.Open, FileAccess.Read))
            {
                System.Xml.XmlReader reader = System.Xml.XmlReader.Create(fs);
                // CanDeserialize checks only that the root element matches ASDbConnectionSettings,
                // not the rest of the document.
                if (serializer.CanDeserialize(reader))
                {
                    try
                    {
                        return (ASDbConnectionSettings)serializer.Deserialize(reader);
                    }
                    catch(System.InvalidOperationException)
                    {
                        LogAdapter.Log(LogLevel.Warn, SourceName, ResourcesManager.Instance().GetMember(LocalizationObject, "ErrorReadingLastDbSettings",true));
                        return null;
                    }
                }
                else
                {
                    LogAdapter.Log(LogLevel.Warn, SourceName, ResourcesManager.Instance().GetMember(LocalizationObject, "ErrorReadingLastDbSettings",true));
                    return null;
                }
                    	    
            }
        }

        /// <summary>
        /// Seting param file from template_*.js files
        /// </summary>
        private static void CreateFileFromTemplate(string fileName, ASDbConnectionSettings settings, processExternalFile process)
        {
            string content = string.Empty;
            // When the template is missing, a warning is logged and neither the output file nor
            // the callback is produced.
            if (File.Exists(Path.Combine(_basePath, _templatePrefix + fileName)))
            {
                using (StreamReader sr = new StreamReader(Path.Combine(_basePath, _templatePrefix + fileName), System.Text.Encoding.Default, true))
                {
                    content = sr.ReadToEnd();
                }

                string TMVersion = GetTradeManagementName(settings.TMVersion);

                // Path.GetFileName is empty when the path already ends in a separator and null for
                // a null path, so the separator is added once: C:\Exchange becomes C:/Exchange/,
                // and a second call leaves it unchanged. A path already ending in a backslash
                // keeps its backslashes. The caller's settings object is changed in place.
                if (!string.IsNullOrEmpty(Path.GetFileName(settings.DataExchangePath)))
                {
                    //Конфигурация АС на платформе 1с требует обязательного наличия символа "/"
                    //после названия каталога, поэтому добавляем его.
                    settings.DataExchangePath = (settings.DataExchangePath + Path.DirectorySeparatorChar).Replace("\\", "/");
                }

                // Placeholders {0} to {3} are DbVersion, Path, User and Password; non-test
                // templates also get {4}, the localized TMVersion name, and {5}, DataExchangePath.
                // Literal braces in a template must be doubled, and a format error is thrown
                // before the try below, so it reaches the caller instead of being logged.
                if (fileName.Contains(_testConnectionFile))
                {
                    //содержимое файла проверки параметров коннекта к базе так же является шаблоном.
                    content = string.Format(content, settings.DbVersion,
                                                  settings.Path,
                                                  settings.User,
                                                  settings.Password);
                }
                else
                {
                    content = string.Format(content, settings.DbVersion,
                                                  settings.Path,
                                                  settings.User,
                                                  settings.Password,
                                                  TMVersion,
                                                  settings.DataExchangePath);
                }

                try
                {
                    // Existing output is deleted and rewritten in the ANSI code page; any failure
                    // here or inside the callback is logged as a warning with its message only and
                    // not rethrown.
                    if (File.Exists(Path.Combine(_basePath, fileName)))
                    {
                        File.Delete(Path.Combine(_basePath, fileName));
                    }
                    using (StreamWriter sw = new StreamWriter(Path.Combine(_basePath, fileName), false, System.Text.Encoding.Default))
                    {
                        sw.Write(content);
                        sw.Flush();
                    }

                    if (process != null)
                    {
                        process();
                    }
                }
                catch (Exception e)
                {
                    LogAdapter.Log(LogLevel.Warn, SourceName, e.Message);
                }
            }
            else
            {
                LogAdapter.Log(LogLevel.Warn, SourceName, ResourcesManager.Instance().GetMember(LocalizationObject, "ChekingASConnectionTemplateFileMissing",true));
            }

        }

        private static string GetTradeManagementName(TradeManagementVersion ver)
        {
            // Every version other than V_10_3 maps to the V_11 name.
            if (ver == TradeManagementVersion.V_10_3)
            {
                return ResourcesManager.Instance().GetMember(LocalizationObject, "TradeManagementVersion_V_10_3",true);
            }
            return ResourcesManager.Instance().GetMember(LocalizationObject, "TradeManagementVersion_V_11", true);
        }

        public static void CreateEmptyExchangeFile()
        {
            try
            {
                // Uses the bare file name, so the empty file is created in the current working
                // directory rather than under BasePath, and an existing file is left as it is.
                if (!File.Exists(_exchangeFile))
                {
                    File.Create(_exchangeFile).Close();
                }
            }
            catch (Exception e)
            {
                LogAdapter.Log(LogLevel.Warn, SourceName, e.Message);
            }
        }

        public static void DeleteLastExchangeSettings()
        {
            try
            {
                // Like CreateEmptyExchangeFile, this resolves the name against the current working
                // directory rather than BasePath; failures are logged, not thrown.
                if (File.Exists(_lastExchangeSettings))
                {
                    File.Delete(_lastExchangeSettings);
                }
            }
            catch (Exception e)
            {
                LogAdapter.Log(LogLevel.Warn, SourceName, e.Message);
            }
        }

        /// <summary>
        /// Callback type for CreateFileFromTemplate, invoked after the generated file has been
        /// written.
        /// </summary>
        private delegate void processExternalFile();

        /// <summary>
        /// Write-only; sets the directory holding the templates, the generated scripts and the
        /// saved settings file.
        /// </summary>
        public static string BasePath
        {
            set
            {
                _basePath = value;
            }

        }

    }
}
