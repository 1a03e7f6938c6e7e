using System;
using System.IO;
using System.Xml;
using System.Reflection;
using log4net;
using log4net.Core;
using log4net.Repository;

namespace SoftwareUpdateLogging
{
    /// <summary>
    /// Log level enumeration.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Log level debug.
        /// </summary>
        Debug,

        /// <summary>
        /// Log level info.
        /// </summary>
        Info,

        /// <summary>
        /// Log level warn.
        /// </summary>
        Warn,

        /// <summary>
        /// Log level error.
        /// </summary>
        Error,

        /// <summary>
        /// Log level replica.
        /// </summary>
        Replica,

        /// <summary>
        /// Log level check replica.
        /// </summary>
        CheckReplica
    }

    /// <summary>
    /// Adapter class for our logging system.
    /// </summary>
    public sealed class LogAdapter
    {
        #region Attributes

        /// <summary>
        /// Stores the instance of the log adapter.
        /// </summary>
        private static LogAdapter _instance = null;

        /// <summary>
        /// Stores the instance of log4net log class.
        /// </summary>
        private readonly ILog _log = null;

        #endregion Attributes

        #region Properties

        /// <summary>
        /// Get/set the path of the log configuration file.
        /// </summary>
        public static String PathVariable
        {
            get;
            set;
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Log a message.
        /// </summary>
        /// <param name="level">The log level of the message to be printed out.</param>
        /// <param name="source">The name of the entity, which wants to log something.</param>
        /// <param name="message">The message which needs to be printed out into the log file</param>
        public static void Log(LogLevel level, String source, String message)
        {
            Log(level, source, message, null);
        }

        /// <summary>
        /// Log a message with an exception.
        /// </summary>
        /// <param name="level">The log level of the message to be printed out.</param>
        /// <param name="source">The name of the entity, which wants to log something.</param>
        /// <param name="message">The message which needs to be printed out into the log file</param>
        /// <param name="ex">The exception that is to be logged.</param>
        public static void Log(LogLevel level, String source, String message, Exception ex)
        {
            // check if an instance for this class has been already created
            // if not create one
            if (_instance == null)
            {
                // The first Log call creates the instance, which reads PathVariable, so
                // PathVariable must be set before any logging. The check is not locked, so two
                // threads logging for the first time can each build an adapter and configure
                // log4net twice.
                _instance = new LogAdapter();
            }

            // build string message
            String strLog = String.Empty;
            if (source != null)
            {
                strLog = "[" + source + "] ";
            }
            if (message != null)
            {
                strLog += message;
            }

            // add information about used memory if its an error log
            if(level == LogLevel.Error)
            {
                // Working set is in bytes; dividing by 1024 twice gives whole megabytes, so
                // 52,428,800 bytes shows as 50 MB.
                strLog = strLog + "  Used mem:" + Convert.ToString(Environment.WorkingSet / 1024 / 1024) + " MB.";
            }

            // add exception to string if exception was given
            if (ex != null)
            {
                // The exception's ToString already includes its stack trace, so the trace appears
                // twice in the entry.
                strLog += "\r\n" + ex;
                strLog += "\r\n" + ex.StackTrace;
            }

            // log message into log file
            switch (level)
            {
                // Replica and CheckReplica have no case here, so messages at those levels are
                // built but never written.
                case LogLevel.Debug:
                    _instance._log.Debug(strLog);
                    break;
                case LogLevel.Warn:
                    _instance._log.Warn(strLog);
                    break;
                case LogLevel.Error:
                    _instance._log.Error(strLog);
                    break;
                case LogLevel.Info:
                    _instance._log.Info(strLog);
                    break;
            }
        }

        #endregion Public methods

        #region Constructor / Destructor

        /// <summary>
        /// Class constructor.
        /// </summary>
        private LogAdapter()
        {
            // Read xml log configuration file
            XmlDocument doc = new XmlDocument();
            // Throws if PathVariable is null or the file cannot be read or parsed; the exception
            // reaches the caller of Log and no instance is kept.
            doc.Load(PathVariable);

            // Change the path/filename of the log file to a per-user file in the Logs folder
            // read XML-Nodes
            XmlNode node = doc.SelectSingleNode("/log4net/appender[@name='LogFileAppender']/file");

            // Builds the per-user log path: the config file's folder, then "Logs\", then "Obmetro" +
            // user name + "_SoftwareUpdate.log". For a config in C:\App and user "anna" this gives
            // C:\App\Logs\Rplanna_SoftwareUpdate.log, so each Windows user writes to a separate
            // file.
            String newPath = Path.Combine(Path.GetDirectoryName(PathVariable), "Logs\\") + "Obmetro" + Environment.UserName + "_SoftwareUpdate.log";
            
            // change value
            if(node.Attributes["value"].Value != newPath)
            {
                // Only the in-memory document is changed; the configuration file on disk keeps its
                // original path.
                node.Attributes["value"].Value = newPath;
            }

            // configure log4net with xml file
            log4net.Config.XmlConfigurator.Configure(doc.DocumentElement);

            // configure logging
            _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            // Write log file headline
            _log.Info("Start logging.");
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~LogAdapter()
        {
            // The finalizer can run on an instance whose constructor threw before _log was
            // assigned.
            if (_log == null)
            {
                return;
            }

            // Flush buffered appender
            foreach (var a in _log.Logger.Repository.GetAppenders())
            {
                // Buffered appenders hold events in memory until flushed; without this, entries
                // still in the buffer at shutdown would be lost.
                if (a is log4net.Appender.BufferingAppenderSkeleton)
                {
                    (a as log4net.Appender.BufferingAppenderSkeleton).Flush();
                }
            }
        }

        #endregion Constructor / Destructor
    }
}
