/*
 * Records routed packages and their paths in a dedicated log4net log, and on a timer deletes the
 * oldest of those log files along with the directories they mention. The single instance is
 * created on first access. Its constructor reads the appender's file path and an optional
 * MaxLogFiles value from a log4net XML config, creates the log folder and starts the timer.
 * LogPackage wraps each path in PathPrefix and PathPostfix so that the timer handler can find it
 * again. Stop halts the timer.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using log4net;
using System.Timers;
using OBMETRO.SharedInterfaces.Realization;

namespace SharedInterfaces.Realization
{
    public class MtPackageLogger
    {
        #region Const

        private const string PathPrefix = @"@Path=""";
        private const string PathPostfix = @"""";

        #endregion Const

        #region Static Field

        private static MtPackageLogger _instance;

        #endregion Static Field

        #region Fields

        private ILog _log;

        private string _filePrefix = string.Empty;

        /// <summary>
        /// Kept as 30 unless the config has a MaxLogFiles value that parses as an integer.
        /// </summary>
        private int _maxLogFiles = 30;

        private System.Timers.Timer _addTimer;
        /// <summary>
        /// 1000 * 60 * 60 * 4 = 14,400,000 ms. The first check runs one interval after
        /// construction, not at once.
        /// </summary>
        private double _checkInterval = 1000 * 60 * 60 * 4;   // раз в 4 часа

        #endregion Fields

        #region Constructor

        private MtPackageLogger()
        {
            _log = LogManager.GetLogger("mtPackagesLogger");
                
            // Инициализируем настройки удаления логов для решений

            string configPath = ObmetroHelper.GetConfigPath() + "\\cyroBex.dll.log4net";
            XmlDocument doc = new XmlDocument();
            doc.Load(configPath);

            // The config must contain this appender with a file element that has a value
            // attribute, or the constructor throws here or on the next line.
            XmlNode node = doc.SelectSingleNode("/log4net/appender[@name='mtPackagesRFA']/file");
            string _logFolder = Path.GetDirectoryName(node.Attributes["value"].Value);

            // Создаем папку, если её пока не существует. Если папка уже существует, то метод выполнится без результата
            if (!Directory.Exists(_logFolder))
            {
                Directory.CreateDirectory(_logFolder);
            }

            // The file name part is used as a wildcard prefix, so every file in the folder whose
            // name starts with it is counted.
            _filePrefix = Path.GetFileName(node.Attributes["value"].Value);

            node = doc.SelectSingleNode("/log4net/appender[@name='mtPackagesRFA']/MaxLogFiles");
            if (!(node is null))
            {
                if (int.TryParse(node.Attributes["value"].Value, out int maxLogFiles))
                {
                    _maxLogFiles = maxLogFiles;
                }
            }

            _addTimer = new System.Timers.Timer(_checkInterval);

            // Задача по удалению старых логов для решений. 
            // Делаем новый поток, чтобы не тормозить процесс основной нарезки
            _addTimer.Elapsed += (c, e) =>
            {
                try
                {
                    // Sorted oldest first by creation time. With 33 matching files and a limit of
                    // 30, indices 0 to 2 are processed and deleted.
                    var fileInfos = new DirectoryInfo(_logFolder).GetFiles($"{ _filePrefix }*").OrderBy(f => f.CreationTime).ToArray();
                    if (fileInfos is null || fileInfos.Length <= _maxLogFiles)
                    {
                        return;
                    }

                    var dt = DateTime.Now;

                    for (int i = 0; i < fileInfos.Length - _maxLogFiles; i++)
                    {
                        using (StreamReader sr = new StreamReader(fileInfos[i].Open(FileMode.Open)))
                        {
                            var line = string.Empty;
                            // Reading stops at the end of the file or at the first empty line, so
                            // paths after a blank line are never reached.
                            while (!string.IsNullOrEmpty(line = sr.ReadLine()))
                            {
                                int start = line.IndexOf(PathPrefix);
                                if (start < 0)
                                {
                                    continue;
                                }
                                start += PathPrefix.Length;
                                int end = line.IndexOf(PathPostfix, start);
                                if (end < 0)
                                {
                                    continue;
                                }
                                var path = line.Substring(start, end - start);
                                // Only directories that still exist are emptied, so a path logged
                                // twice or already removed is skipped.
                                if (Directory.Exists(path))
                                {
                                    ObmetroHelper.EmptyDir(path, true, null);
                                }
                            }
                        }
                        // The file is deleted only after its reader is disposed by the using
                        // block.
                        fileInfos[i].Delete();
                    }
                    // Reports how long the whole cleanup pass took.
                    LogAdapter.Log(LogLevel.Info, "obmetro_SharedInterfaces", string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "LogMtPackageDeletingInfo", true), DateTime.Now - dt));
                }
                catch (Exception ex)
                {
                    LogAdapter.Log(LogLevel.Error, "obmetro_SharedInterfaces", ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "LogMtPackageDeletingError", true), ex);
                }
            };
            _addTimer.Start();
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// The first access runs the constructor, which loads the config and starts the timer.
        /// </summary>
        public static MtPackageLogger Instance => _instance ?? (_instance = new MtPackageLogger());

        #endregion Properties

        #region Methods

        public void LogPackage(string route, string path)
        {
            try
            {
                // The resource pattern receives the current time, the route and the marked path as
                // arguments 0, 1 and 2.
                _log.Info(string.Format(
                    ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "LogMtPackageInfoPattern", true),
                    DateTime.Now, route,
                    string.Format("{0}{1}{2}", PathPrefix, path, PathPostfix)));
            }
            catch (Exception ex)
            {
                // A failure to write is turned into a warning and does not reach the caller.
                LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces", string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "LogMtPackageInfoError", true), ex.Message));
            }
        }

        public void Stop()
        {
            // Stopping keeps the instance, and Instance returns that same instance, so the cleanup
            // does not resume after this call.
            if (!(this._addTimer is null) && this._addTimer.Enabled)
            {
                this._addTimer.Stop();
            }
        }

        #endregion Methods
    }
}
