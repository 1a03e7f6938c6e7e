/*
 * Routes log calls through a publish/subscribe subject to log4net. The static Log overloads build
 * a SubjectState addressed to "Log" and publish it through ObmetroPublisher. The singleton
 * instance attaches itself to that publisher in its constructor and receives each state in Update.
 * Update either writes the message at once (flush) or queues it for a dedicated worker thread, and
 * a one-second timer drains the queue and flushes buffering appenders once no message has been
 * queued for 60 seconds. The constructor must finish first: it loads the log4net XML, rewrites the
 * log file path for the current process and mode, and configures log4net before the timer and
 * thread start. Separately, the static LogPerformance and CreatePerformanceReport build a tree of
 * timed operations and write it to its own logger.
 */
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Xml;
using System;
using System.Reflection;
using OBMETRO.SharedInterfaces.Realization;
using log4net;
using log4net.Util;
using log4net.Appender;
using System.IO;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SharedInterfaces;

namespace SharedInterfaces.Realization
{
    /// <summary>
    /// Singleton observer of the publisher. The private constructor does all setup, so the first
    /// access to Instance or the first static Log call configures log4net and starts the worker
    /// thread.
    /// </summary>
    public sealed class LogAdapter : IObserver
    {
        /// <summary>
        /// Created lazily by Instance or by the static Log overloads. Creating it attaches the
        /// adapter to the publisher, so it must exist before a published "Log" state can reach
        /// Update.
        /// </summary>
        private static LogAdapter _instance;
        /// <summary>
        /// Filled by Update and emptied by the worker thread, the flush path, the timer, Dispose
        /// and the finalizer, each through TryDequeue.
        /// </summary>
        private MessagesQueueWrapper _logMessages;
        /// <summary>
        /// AutoResetEvent that wakes the worker after it found the queue empty and blocked; each
        /// Set releases one wait.
        /// </summary>
        private EventWaitHandle _wh;
        public static LogAdapter Instance
        {
            get
            {
                return _instance ?? (_instance = new LogAdapter());
            }
        }
        /// <summary>
        /// Read only in the constructor, so it must be set before the instance is created. When
        /// true, the config is taken from the assembly's folder, the setup log name is used and
        /// buffering appenders get buffer size 1.
        /// </summary>
        public static bool IsSetup { get; set; }

        /// <summary>
        /// When set, it is both the path of the log4net config file and the base for the log file,
        /// which goes into a "Log" folder beside it. It overrides IsSetup for both choices.
        /// </summary>
        public static string PathVariable { get; set; }

        #region Variables
        private ILog _log;
        private IPublishSubject _publishSubject;
        public static long ContextID = 0;

        /// <summary>
        /// Foreground while it drains signalled work and background while idle. A foreground thread
        /// keeps the process alive until its pass ends.
        /// </summary>
        private Thread _logThread;

        private System.Timers.Timer _timer;

        /// <summary>
        /// Set for each queued message and compared by OnTimerElapsed. Until the first queued
        /// message it keeps its default minimum value, so the timer drains on every tick until
        /// then.
        /// </summary>
        private DateTime _lastMessageTime;

        #endregion
        #region Events

        /// <summary>
        ///  Событие списка создаваемых последних сообщений и ошибок
        /// </summary>
        public event LogDelegate LogAddMessage;

        #endregion

        #region Static Method

        /// <summary>
        /// Only this overload replaces a null or empty source with the executing assembly's name;
        /// the others pass the source through as given.
        /// </summary>
        public static void Log(LogLevel level, string source, string message)
        {
            Log(level, string.IsNullOrEmpty(source) ? Assembly.GetExecutingAssembly().GetName().Name : source, message, null,false);
        }

        public static void Log(LogLevel level, string source, string message, Exception ex)
        {
            Log(level, source, message, ex, false);
        }

        
        public static void Log(LogLevel level, string source, string message, bool flush)
        {
            Log(level, source, message, null, flush);
        }

        
        public static void Log(LogLevel level, string source, string message, string code)
        {
            Log(level, source, message, null, false, code);
        }

        public static void Log(LogLevel level, string source, string message, Exception ex, bool flush)
        {
            Log(level, source, message, ex, flush, null);
        }
        
        public static void Log(LogLevel level, string source, string message, string code, Exception ex)
        {
            Log(level, source, message, ex, false, code);
        }

        /// <summary>
        /// Every non-params overload ends here. The code is always stored, even when null, while
        /// Exception and SyncCall are added only when present. SyncCall is set only for flush =
        /// true and is left out rather than set to false.
        /// </summary>
        public static void Log(LogLevel level, string source, string message, Exception ex, bool flush, string code)
        {
            // Creates the adapter so that it is attached to the publisher before the state is
            // published.
            if (_instance == null)
            {
                _instance = new LogAdapter(); 
            }
            var subjState = new SubjectState();
            subjState.SetAttribute("SrcName", source);
            subjState.SetAttribute("DstName", "Log");
            subjState.SetAttribute("Level", level);
            subjState.SetAttribute("Message", message);
            subjState.SetAttribute("MsgCode", code);
            if (ex != null)
            {
                subjState.SetAttribute("Exception", ex);
            }
            if (flush)
            {
                subjState.SetAttribute("SyncCall", true);
            }
            // Publishing hands the state to the attached observers; Update reads it back through
            // GetState.
            ObmetroPublisher.Instance.SetState(subjState);
        }


        /// <summary>
        /// Formats the message with par before publishing. No MsgCode and no flush flag are set on
        /// this path.
        /// </summary>
        public static void Log(LogLevel level, string source, string message, Exception ex, params string[] par)
        {
            if (_instance == null)
            {
                _instance = new LogAdapter();
            }
            var subjState = new SubjectState();
            subjState.SetAttribute("SrcName", source);
            subjState.SetAttribute("DstName", "Log");
            subjState.SetAttribute("Level", level);
            string msg;
            try
            {
                msg = string.Format(message, par);
            }
            catch
            {
                // Any exception from Format lands here. For example, "File {0} in {1}" with a
                // single argument throws, and the logged text becomes the resource template filled
                // with the raw, unformatted message.
                msg = string.Format(ResourcesManager.Instance().GetMember("obmetro_FileTransport", "LogMessageError", true), message);
                // This extra state carries only the source, the destination and the Error level,
                // with no Message attribute. It is published before the main state.
                var newsubjState = new SubjectState();
                newsubjState.SetAttribute("SrcName", source);
                newsubjState.SetAttribute("DstName", "Log");
                newsubjState.SetAttribute("Level", LogLevel.Error);
                ObmetroPublisher.Instance.SetState(newsubjState);
            }
            subjState.SetAttribute("Message", msg);
            if (ex != null)
            {
                subjState.SetAttribute("Exception", ex);
            }
            ObmetroPublisher.Instance.SetState(subjState);
        }

        #endregion

        #region interface IObserver Members


        /// <summary>
        /// Called by the publisher for each state it publishes. It ignores states not addressed to
        /// "Log" and states whose Level attribute is missing or not a LogLevel.
        /// </summary>
        public void Update()
        {
            var subjState = _publishSubject.GetState();
            if (subjState.GetAttribute("DstName") == null ||
                    subjState.GetAttribute("DstName").ToString() != "Log")
                return;

            if (subjState.GetAttribute("Level") == null ||
                (!(subjState.GetAttribute("Level") is LogLevel))) 
                return;

            // Replica and CheckReplica levels go to the history handling and are never written to
            // log4net here.
            var logLevel = (LogLevel)subjState.GetAttribute("Level");
            switch (logLevel)
            {
                case LogLevel.Replica:
                    ProcessReplicaMessage(ObmetroLogType.InReplica, subjState);
                    break;
                case LogLevel.CheckReplica:
                    ProcessReplicaMessage(ObmetroLogType.OutReplica, subjState);
                    break;
                default:
                    var message = new ReplicationLogMessage(subjState);
                    // Draining the queue first writes every earlier message before this one, so
                    // order is kept. The flushed message is then written on the calling thread
                    // rather than the worker.
                    if (message.Flush)
                    {
                        ProcessSingleOrAllMessages();
                        ProcessSingleOrAllMessages(message);
                        break;
                    }
                    else
                    {
                        _lastMessageTime = DateTime.Now;
                        // The worker is woken and made foreground only when
                        // AllFilteredItemsIsClosed reports true. Otherwise the message stays
                        // queued until the worker's current pass or the timer takes it.
                        _logMessages.Enqueue(message);
                        if (_logMessages.AllFilteredItemsIsClosed)
                        {
                            _logThread.IsBackground = false;
                            _wh.Set();
                        }
                       
                    }
                    break;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// The order matters: the queue and event exist before attaching, because Update may be
        /// called as soon as Attach returns. log4net is configured before _log is taken and before
        /// the timer and thread can write.
        /// </summary>
        private LogAdapter()
        {
            _logMessages = new MessagesQueueWrapper();
            _wh = new AutoResetEvent(false);
            var subject = ObmetroPublisher.Instance;
           
            // Process-wide log4net property that layouts can reference as "pid".
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            subject.Attach(this);
            _publishSubject = subject;

            // Used only to report a configuration failure in the catch block below.
            var eventLog = new EventLog { Log = "Application", MachineName = ".", Source = "obmetro_Sheduler" };

            // -1 means no node id was stored in the AppDomain, and the node part is then left out
            // of the file name.
            long contextNodeId = -1;
            if (AppDomain.CurrentDomain.GetData("contextNodeId") != null)
                contextNodeId = (long)AppDomain.CurrentDomain.GetData("contextNodeId");

            DEMode _deMode = DEMode.None;
            if (AppDomain.CurrentDomain.GetData("DEMode") != null)
                _deMode = (DEMode)AppDomain.CurrentDomain.GetData("DEMode");

            // The process kind is taken from the executable's file name, compared
            // case-insensitively. It picks the scheduler file name and the unbuffered appender
            // setup.
            var bSheduler =
                Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).Equals(
                    "obmetro_Sheduler.exe", StringComparison.OrdinalIgnoreCase);

            var uiProcess = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).Equals(
                    "obmetro_GUI.exe", StringComparison.OrdinalIgnoreCase);

            try
            {
                var logPath = string.Empty;
                
                if (string.IsNullOrEmpty(PathVariable))
                {
                    if (IsSetup)
                    {
                        logPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                                               "cyroBex.dll.log4net");
                    }
                    else
                    {
                        logPath = ObmetroHelper.GetConfigPath() + @"\cyroBex.dll.log4net";
                    }
                }
                else
                {
                    logPath = LogAdapter.PathVariable;
                }
                XmlDocument configDoc;
                configDoc = new XmlDocument();
                configDoc.Load(logPath);
                // The LogFileAppender's file element is required. If the node is missing, reading
                // its attributes throws, and the catch block logs the error and rethrows.
                XmlNode logPathNode = configDoc.SelectSingleNode("/log4net/appender[@name='LogFileAppender']/file");
                var path = Path.GetDirectoryName(logPathNode.Attributes["value"].Value);
                // A relative directory is placed under the config path. For example, a value
                // "Logs\a.log" gives the directory "Logs", which becomes the config path followed
                // by "\Logs".
                if (!Path.IsPathRooted(path))
                {
                    path = ObmetroHelper.GetConfigPath() + Path.DirectorySeparatorChar + path;
                }
                // Adding the separator before GetFullPath makes the result end in one, so a file
                // name can be appended directly.
                path = Path.GetFullPath(path + Path.DirectorySeparatorChar);
                // When this node is absent, the flag stays null. LogPerformance then still records
                // timings, but CreatePerformanceReport writes nothing.
                var perfLogNode = configDoc.SelectSingleNode("/log4net/appender[@name='PerformanceAppender']/enablePerformanceLogging");
                if (perfLogNode != null)
                {
                    _enablePerformanceLogging = Boolean.Parse(perfLogNode.Attributes["value"].Value);
                }

                string fileName;
                // Example with user "svc": DEMode SynchronizationMT and node 5 give
                // "MT_5_svc_cyroBex.dll.log". No DEMode and no node give
                // "Obmetro_svc_cyroBex.dll.log". The scheduler always uses "She_cyroBex.dll.log".
                if (IsSetup)
                    fileName = Path.Combine(Environment.CurrentDirectory, "Obmetro_" + Environment.UserName + "_ReplicationSetup.log");
                else
                   if (!bSheduler)
                       fileName = path + (_deMode == DEMode.SynchronizationMT ? "MT" : "Obmetro") +
                                      (contextNodeId == -1 ? string.Empty : "_" + contextNodeId) + "_" +
                                      Environment.UserName + "_cyroBex.dll.log";
                    else
                        fileName = path + "She_cyroBex.dll.log";

                // Overrides every name chosen above. For example, PathVariable "C:\cfg\a.log4net"
                // and user "svc" give "C:\cfg\Log\Obmetrosvc_PathVariable.log", with no separator
                // between the prefix and the user name.
                if (!string.IsNullOrEmpty(PathVariable))
                {
                    fileName = Path.Combine(Path.GetDirectoryName(PathVariable),
                                                               "Log\\") + "Obmetro" + Environment.UserName + "_PathVariable.log";

                }

                // Only the in-memory document is changed; log4net is configured from that element,
                // and the file on disk is not saved.
                if (logPathNode.Attributes["value"].Value != fileName)
                {
                    logPathNode.Attributes["value"].Value = fileName;
                }
                log4net.Config.XmlConfigurator.Configure(configDoc.DocumentElement);
             }
            catch (Exception ex)
            {
                // Any configuration failure goes to the Application event log under source
                // "obmetro_Sheduler" and is rethrown, so creating the instance fails.
                try
                {
                    
                    eventLog.WriteEntry(ex.Message + ex.StackTrace.ToString(), EventLogEntryType.Error);
                }
                finally 
                {
                    throw ex;
                }
            }
            // The logger is named after this class, so every message written by this adapter
            // shares one logger name.
            _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
            // Buffer size 1 makes buffering appenders pass on each event as soon as it is logged
            // in setup, scheduler and GUI processes.
            if (IsSetup || bSheduler || uiProcess)
            {
                foreach (var appender in _log.Logger.Repository.GetAppenders())
                    if (appender is BufferingAppenderSkeleton)
                        ((BufferingAppenderSkeleton)appender).BufferSize = 1;
            }
            
            // Ticks every second; the 60-second idle rule is applied in OnTimerElapsed.
            _timer = new System.Timers.Timer(1000);
            _timer.Elapsed += OnTimerElapsed;
            _timer.Start();
            _logThread = new Thread(ProcessMessagesBackground);
            // Gives the start-up entry a timestamp. Each processed message later overwrites the
            // value with its own creation time.
            GlobalContext.Properties["Rdate"] = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.ffff");

            _logThread.Start();
            _log.Info("Start logging.");

        }

        
        /// <summary>
        /// Drains and writes what is still queued and flushes buffering appenders before stopping
        /// the worker and timer. Errors from stopping them are ignored.
        /// </summary>
        ~LogAdapter()
        {
            ProcessSingleOrAllMessages();
            FlushLog4NetBuffers();
            try
            {
                _logThread.Abort();
                _timer.Stop();
            }
            catch
            { }
        }
        /// <summary>
        /// Stops the worker and timer first so that they no longer compete for the queue, then
        /// writes the rest on the caller's thread. The _disposed flag makes repeated calls return
        /// at once.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            try
            {
                _logThread.Abort();
                _timer.Stop();
            }
            catch 
            {  
            }
            ProcessSingleOrAllMessages();
            FlushLog4NetBuffers();
            GC.SuppressFinalize(this);
            _disposed = true;
        }
        private bool _disposed = false;

        /// <summary>
        /// Событие по добавлению текущего сообщения
        /// </summary>
        /// <param name="subjState">состояние</param>
        public void OnLogAddMessage(ISubjectState subjState)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot make the invocation null.
            LogDelegate handler = LogAddMessage;
            if (handler != null) handler(subjState);
        }

        /// <summary>
        /// Чтение списка подписок на событие LogAddMessage. 
        /// Возвращает внутренний объект, что позволит в дальнейшем отписатся от событий.
        /// </summary>
        public List<LogDelegate> LogAddMessageSubscribes()
        {
            // Returns a separate list of the current handlers, empty when there are none. Later
            // subscriptions do not change it, and its entries can be used to unsubscribe.
            var invList = new List<LogDelegate>();
            if (LogAddMessage != null)
                invList.AddRange(LogAddMessage.GetInvocationList().Cast<LogDelegate>());
            return invList;
        }

        /// <summary>
        /// Dequeues and writes one message per pass. Only when the queue is both empty and reports
        /// a zero count does it become background and block on _wh until Update signals.
        /// </summary>
        private void ProcessMessagesBackground()
        {
            while (true)
            {
                ReplicationLogMessage item;
                if (_logMessages.TryDequeue(out item))
                {
                    ProcessSingleOrAllMessages(item);
                }
                else if (_logMessages.Count == 0)
                {
                    Thread.CurrentThread.IsBackground = true;
                    _wh.WaitOne();
                }
            }
        }
        /// <summary>
        /// With no argument it drains everything queued at this moment into a list and writes it in
        /// dequeue order. With a message it writes only that one and leaves the queue alone.
        /// </summary>
        private void ProcessSingleOrAllMessages(ReplicationLogMessage message = null)
        {
            var messagesToBeProcessed = new List<ReplicationLogMessage>();
            if (message == null)
            {
                bool success;
                do
                {
                    ReplicationLogMessage item;
                    success = _logMessages.TryDequeue(out item);
                    if (success)
                    {
                        messagesToBeProcessed.Add(item);
                    }
                }
                while (success);
            }
            else
            {
               messagesToBeProcessed.Add(message);
            }

            foreach (var messageItem in messagesToBeProcessed)
            {
                // Example: source "Sync", message "done", level Error and a working set of
                // 209,715,200 bytes give "[Sync] done  Used mem:200 MB.", because integer division
                // by 1,048,576 drops the fraction.
                var messageText = string.Empty;
                if (!string.IsNullOrEmpty(messageItem.SrcName))
                    messageText = "[" + messageItem.SrcName + "] ";
                if (!string.IsNullOrEmpty(messageItem.Message))
                    messageText += messageItem.Message;
                if (messageItem.Level == LogLevel.Error)
                {
                    messageText += "  Used mem:" + Convert.ToString(Environment.WorkingSet /(1024 * 1024)) + " MB.";
                }
                if (messageItem.Exception != null)
                {
                    if (messageItem.Exception.InnerException != null)
                    {
                        AddInnerExceptionText(messageText, messageItem.Exception.InnerException);
                    }
                    // Appends the exception's ToString text and then its StackTrace, each on a new
                    // CRLF line.
                    messageText += "\r\n" + messageItem.Exception + "\r\n" + messageItem.Exception.StackTrace;
                }
                // GlobalContext is process-wide, so this value is the one set most recently by
                // whichever thread is writing. It is set before the call so the entry being
                // written can use the message's own creation time.
                GlobalContext.Properties["Rdate"] = messageItem.CrDate.ToString("dd.MM.yyyy HH:mm:ss.ffff");
                // Levels other than these four produce no log4net entry, but LogAddMessage is
                // still raised for the message below.
                switch (messageItem.Level)
                {
                    case LogLevel.Debug:
                        _log.Debug(messageText);
                        break;
                    case LogLevel.Warn:
                        _log.Warn(messageText);
                        break;
                    case LogLevel.Error:
                        _log.Error(messageText);
                        break;
                    case LogLevel.Info:
                        _log.Info(messageText);
                        break;
                    default:
                        break;
                }
                OnLogAddMessage(messageItem.BaseSubject);
            }
        }

        /// <summary>
        /// Recurses to the innermost exception first, then handles each level's message and stack
        /// trace on the way back out.
        /// </summary>
        private void AddInnerExceptionText(string message, Exception exception)
        {
            if (exception.InnerException != null)
            {
                AddInnerExceptionText(message, exception.InnerException);
            }
            message += "\r\n" + exception.Message;
            message += "\r\n" + exception.StackTrace;
        }


        /// <summary>
        /// Flushes every buffering appender except the one named "PerformanceAppender", matched
        /// case-insensitively. The result is true after every call that does not throw.
        /// </summary>
        public bool FlushLog4NetBuffers()
        {
            var appenders = _log.Logger.Repository.GetAppenders();

            foreach (var appender in appenders) 
            {
                if (appender is BufferingAppenderSkeleton)
                {
                    if (!appender.Name.Equals("PerformanceAppender", StringComparison.OrdinalIgnoreCase))
                        (appender as BufferingAppenderSkeleton).Flush();
                }
            }
            return true;
        }


        /// <summary>
        /// Its name, as a string, is compared with the Group field of history items.
        /// </summary>
        internal enum ObmetroLogType
        {
            InReplica, OutReplica
        }

        /// <summary>
        /// Builds a history item from the state. For InReplica, the text before the first dot of
        /// the file name is the node id, so "17.pkg" gives 17 and "abc.pkg" makes Convert.ToInt64
        /// throw. For OutReplica, the date, node and exception come from the state.
        /// </summary>
        private void ProcessReplicaMessage(ObmetroLogType group, ISubjectState subjectState)
        {
            var item = new ItemObmetroHistory();

            if (subjectState.GetAttribute("Message") != null)
                item.FileName = subjectState.GetAttribute("Message").ToString();

            if (subjectState.GetAttribute("Status") != null)
                item.Status = subjectState.GetAttribute("Status").ToString();

            if (subjectState.GetAttribute("VersionDB") != null)
                item.VersionDB = subjectState.GetAttribute("VersionDB").ToString();

            if (subjectState.GetAttribute("ErrorCode") != null)
                item.ErrorCode = (ObmetroErrorCode)(Int32)subjectState.GetAttribute("ErrorCode");

            if (group == ObmetroLogType.InReplica)
            {
                item.DateTime = DateTime.Now.ToString();
                int posDot;
                if ((posDot = item.FileName.IndexOf(".")) != -1)
                {
                    item.NodeID = Convert.ToInt64(item.FileName.Substring(0, posDot));
                }
                else if (item.FileName.ToLower() == "configfiles")
                {
                    // For "configfiles" the business layer is asked, via an OurNodeID request, for
                    // the local node, and ObmetroHelper.OurNodeId is read after that.
                    var msg = new SubjectState();
                    msg.SetAttribute("SrcName", "Log");
                    msg.SetAttribute("DstName", "BusinessLayer");
                    msg.SetAttribute("OurNodeID", "true");
                    _publishSubject.SetState(msg);
                    item.NodeID = ObmetroHelper.OurNodeId;
                }

                // Incoming items get an empty exception text; in the match below, a null text on
                // the item would match any stored exception.
                item.Exception = string.Empty;
            }
            else
            {
                if (subjectState.GetAttribute("DateTime") != null)
                    item.DateTime = subjectState.GetAttribute("DateTime").ToString();
                if (subjectState.GetAttribute("NodeID") != null)
                    item.NodeID = Convert.ToInt64(subjectState.GetAttribute("NodeID").ToString());
                if (subjectState.GetAttribute("Exception") != null)
                    item.Exception = subjectState.GetAttribute("Exception").ToString();
            }

            ObmetroHistory obmetroHistory = ReadHistory();

            if (obmetroHistory != null)
            {
                // The non-short-circuit & evaluates every comparison. An entry counts as a
                // duplicate only when all fields agree, and the method returns at the first match.
                foreach (ItemObmetroHistory rItem in obmetroHistory)
                    if (rItem.Group == group.ToString() &
                        rItem.DateTime == item.DateTime &
                        rItem.FileName == item.FileName &
                        rItem.VersionDB == item.VersionDB &
                        rItem.Status == item.Status &
                        rItem.NodeID.ToString() == item.NodeID.ToString() &
                        (item.Exception == null || rItem.Exception == item.Exception) &
                        rItem.ErrorCode.ToString() == item.ErrorCode.ToString())
                        return;
            }
        }

        public ObmetroHistory ReadHistory()
        {
            return null;
        }

        #endregion  

        #region Performance log

        /// <summary>
        /// Null means not configured, either because the config has no performance node or because
        /// no instance has read it yet. Recording is skipped only when it is explicitly false, and
        /// the report is written only when it is explicitly true.
        /// </summary>
        private static Boolean? _enablePerformanceLogging = null;
        /// <summary>
        /// The finished-operation text contains this marker; LogPerformanceTree prints only nodes
        /// that have it.
        /// </summary>
        private const String RunTimeString = "Время выполнения";
        /// <summary>
        /// Stopwatches of operations that have started but not stopped, keyed by operation key. It
        /// also serves as the lock for all performance state.
        /// </summary>
        private static Dictionary<string, Stopwatch> _operationTime = new Dictionary<string, Stopwatch>();

        private static List<TreeNode<string>> _performanceTree = new List<TreeNode<string>>();

        /// <summary>
        /// Cursor into the tree; a Start places the new node relative to it and a Stop moves it to
        /// the node it finishes.
        /// </summary>
        private static TreeNode<string> _curPerformanceNode = null;

        /// <summary>
        /// Метод запуска замера производительности операции 
        /// </summary>
        /// <param name="uniqOperationKey">Уникальный ключ (Название) операции</param>
        /// <param name="operationDesc">Описание операции</param>
        /// <param name="isChield">Будет ли измеряемая операция вложенной в вышестоящую операцию(если все верно, лучше производительнее 
        /// не указывать, это используется при специфичной выборке, в которой необходимо, к примеру, указать формирование 
        /// от общей формирование для хоста, в данном случае, метод запустится до того, как завершится формировние для хоста,
        /// если метод закончит формирование раньше, чем метод который ожидает завершения формирования для хоста запуститься, 
        /// то измеренная производительность будет записана в корень, но не как вложенная операция) </param>
        public static void LogPerformance(PerformanceStatus status, string uniqOperationKey, string operationDesc, bool isChield = false)
        {
            if (_enablePerformanceLogging.HasValue && !_enablePerformanceLogging.Value)
            {
                return;
            }

            lock (_operationTime)
            {
                if (status == PerformanceStatus.Start)
                {
                    var isNew = true;
                    if (_operationTime.ContainsKey(uniqOperationKey))
                    {
                        isNew = false;
                        _operationTime[uniqOperationKey].Reset();
                    }
                    else
                    {
                        _operationTime.Add(uniqOperationKey, new Stopwatch());
                    }
                    var nodeValue = string.Format("Операция '{0}'. ", operationDesc);
                    if (!isNew && _curPerformanceNode.Key.Equals(uniqOperationKey, StringComparison.OrdinalIgnoreCase))
                    {
                        _curPerformanceNode.Value = nodeValue;
                    }
                    else if (isChield && _curPerformanceNode != null)
                    {
                        // A child start is attached beneath the current node; with none it
                        // starts a new root below.
                        _curPerformanceNode = _curPerformanceNode.AddChild(uniqOperationKey, nodeValue);
                    }
                    else if (_curPerformanceNode != null && _curPerformanceNode.Parent != null)
                    {
                        _curPerformanceNode = _curPerformanceNode.Parent.AddChild(uniqOperationKey, nodeValue);
                    }
                    else
                    {
                        _curPerformanceNode = new TreeNode<string>(uniqOperationKey, nodeValue);
                        _performanceTree.Add(_curPerformanceNode);
                    }
                    // The stopwatch starts after the tree is updated, so tree bookkeeping is not
                    // part of the measured time.
                    _operationTime[uniqOperationKey].Start();
                }
                else
                {
                    // A Stop for a key that was never started, or was already stopped, is ignored.
                    if (!_operationTime.ContainsKey(uniqOperationKey))
                    {
                        return;
                    }

                    _operationTime[uniqOperationKey].Stop();
                    var runTime = Math.Round(_operationTime[uniqOperationKey].Elapsed.TotalSeconds, 5).ToString();
                    // Rounding to 5 decimals can still give scientific notation: 0.00001 s prints
                    // as "1E-05", so any text containing "E" is written as "0".
                    var message = string.Format("Операция '{0}'. {1} {2} сек.", operationDesc, RunTimeString, runTime.Contains("E") ? "0" : runTime);
                    // When the cursor is on another key, the node with this key is looked up
                    // through FindParentNode and becomes the cursor. The key is then removed, so a
                    // later Start creates a fresh stopwatch and a new node.
                    if (!_curPerformanceNode.Key.Equals(uniqOperationKey, StringComparison.OrdinalIgnoreCase))
                    {
                        var parentNode = FindParentNode(_curPerformanceNode, uniqOperationKey);
                        if (parentNode != null)
                        {
                            _curPerformanceNode = parentNode;
                        }
                    }
                    _curPerformanceNode.Value = message;
                    _operationTime.Remove(uniqOperationKey);
                }
            }
        }

        /// <summary>
        /// Метод построения дерева вложенных выпоплнения замеров производительности
        /// </summary>
        public static void CreatePerformanceReport()
        {
            // The whole tree is written as one Info entry through the logger named
            // "PerformanceLogger".
            if (_enablePerformanceLogging.HasValue && _enablePerformanceLogging.Value)
            {
                var log = LogManager.GetLogger("PerformanceLogger");
                var strBuilder = new StringBuilder();
                LogPerformanceTree(_performanceTree, strBuilder, "");
                log.Info(strBuilder.ToString());
            }
        }

        /// <summary>
        /// Метод поиска родительской ноды
        /// </summary>
        /// <param name="curNode">Текущая нода</param>
        /// <param name="uniqOperationKey">Ключ нужной ноды</param>
        private static TreeNode<string> FindParentNode(TreeNode<string> curNode, string uniqOperationKey)
        {
            if (curNode == null)
            {
                return null;
            }

            // Если есть родительский элемент и в нём уже есть дочерняя нафигация с таким же именем
            if (curNode.Parent != null && curNode.Parent.Children.Count(t => t.Key.Equals(uniqOperationKey, StringComparison.OrdinalIgnoreCase)) > 0)
            {
                return
                    curNode.Parent.Children.Last(
                        t => t.Key.Equals(uniqOperationKey, StringComparison.OrdinalIgnoreCase));
            }
            if (curNode.Parent == null)
            {
                // Если родитель нулл то и в корне то этого элемента нет, вернём его последнее вхождение
                return
                    _performanceTree.Last(
                        t => t.Key.Equals(uniqOperationKey, StringComparison.OrdinalIgnoreCase));
            }
            return FindParentNode(curNode.Parent, uniqOperationKey);
        }

        /// <summary>
        /// Метод формирования дерева для вывода в лог
        /// </summary>
        /// <param name="nodes">Список нод для обхода</param>
        /// <param name="textBuilder">Общая строка</param>
        /// <param name="appender">Отступ для текущего уровня вложенности</param>
        private static void LogPerformanceTree(List<TreeNode<string>> nodes, StringBuilder textBuilder, string appender = "")
        {
            foreach (var item in nodes)
            {
                if (item.Value.Contains(RunTimeString))
                {
                    textBuilder.AppendLine(appender + item.Value);
                    if (item.Children.Count > 0)
                    {
                        LogPerformanceTree(item.Children, textBuilder, appender + "\t");
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs on a thread-pool thread each second. Once 60 seconds have passed since the last
        /// queued message, every tick drains and flushes until a new message is queued.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs args)
        {
            if ((DateTime.Now - _lastMessageTime).TotalSeconds >= 60)
            {
                ProcessSingleOrAllMessages();
                FlushLog4NetBuffers();
            }
        }
    }
}
