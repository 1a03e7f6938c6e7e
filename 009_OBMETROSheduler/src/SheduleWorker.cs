using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// The work of the scheduler service: the WCF service of the mobile terminals, the Remoting
    /// channel that takes tasks handed over by clients, and the timer that starts the tasks of
    /// Sheduler.xml when they are due, each by running obmetro_Client.exe with its command line.
    /// </summary>
    public class SheduleWorker
    {
        private const string LogSource = "Sheduler";
        private const string SheduleFileName = "Sheduler.xml";
        private const string ClientFileName = "obmetro_Client.exe";

        private static EventLog _eventLog;
        private static int _taskNumber;

        private ServiceHost _host;
        private Timer _timer;
        private DateTime _lastMinute = DateTime.MinValue;

        /// <summary>
        /// The central database; null when none is configured, and the code then skips what needs
        /// it.
        /// </summary>
        public static IMsSqlDb MsSqlDb { get; set; }

        public SheduleWorker()
        {
        }

        public SheduleWorker(EventLog eventLog)
        {
            _eventLog = eventLog;
        }

        public void StartWork()
        {
            WriteToEventLog(string.Format("Планировщик {0} запускается.", SheduleSettings.Instance.ServiceName));
            MT3.Init(this, SheduleSettings.Instance.QueuePath, SheduleSettings.Instance.QueueTimeout,
                SheduleSettings.Instance.PathASexchange, SheduleSettings.Instance.TimeoutASexchange, SheduleSettings.Instance.MTVersion);
            // The base address comes from the service's .config; the binding is the one the
            // clients use.
            _host = new ServiceHost(typeof(WebService));
            _host.AddServiceEndpoint(typeof(IWebService), new WSHttpBinding(SecurityMode.None), "");
            _host.Open();
            RemotingConfiguration.Configure(ObmetroHelper.GetConfigPath(SheduleSettings.SERVICE_CONFIG_FILE_NAME), false);
            _timer = new Timer(OnTimer, null, 0, 1000);
            WriteToEventLog(string.Format("Планировщик запущен: WCF {0}, Remoting порт {1}.", SheduleSettings.Instance.BaseAddress, SheduleSettings.Instance.RemotingPort));
        }

        public void StopWork()
        {
            if (_timer != null)
                _timer.Dispose();
            if (_host != null)
                _host.Close();
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
                ChannelServices.UnregisterChannel(channel);
            QueueBuffer.Free();
            WriteToEventLog("Планировщик остановлен.");
        }

        public void CustomCommand(CustomCommands command)
        {
            if (command == CustomCommands.StopProcesses)
                ProcessManager.Instance.KillAll();
        }

        /// <summary>
        /// Called when the main .config can't be read: the reserve copy is put in its place, so
        /// the settings are read from it from now on.
        /// </summary>
        public static void UseReserveConfig()
        {
            File.Copy(ObmetroHelper.GetConfigPath(SheduleSettings.SERVICE_BAK_CONFIG_FILE_NAME),
                ObmetroHelper.GetConfigPath(SheduleSettings.SERVICE_CONFIG_FILE_NAME), true);
            SheduleSettings.NullingUniqueInstance();
        }

        public static void WriteToEventLog(string message)
        {
            WriteToEventLog(message, EventLogEntryType.Information);
        }

        /// <summary>
        /// Writes to the service's event log, where there is one, and to the scheduler's log file.
        /// </summary>
        public static void WriteToEventLog(string message, EventLogEntryType type)
        {
            Log(type == EventLogEntryType.Error ? LogLevel.Error : type == EventLogEntryType.Warning ? LogLevel.Warn : LogLevel.Info, message);
            try
            {
                if (_eventLog != null)
                    _eventLog.WriteEntry(message, type);
            }
            catch (Exception)
            {
            }
        }

        public static void Log(LogLevel level, string message)
        {
            LogAdapter.Log(level, LogSource, message);
        }

        public static void Log(LogLevel level, string message, Exception ex)
        {
            LogAdapter.Log(level, LogSource, message, ex);
        }

        /// <summary>
        /// Hands the audit record to whoever stores the audit (the database side), as the engine
        /// does.
        /// </summary>
        public static void SendSaveLogDataExchangeAudit(LogDataExchangeAudit audit, string routeCode)
        {
            Log(LogLevel.Debug, string.Format("[{0}] {1} {2} {3}", routeCode, audit.EventType, audit.State, audit.ID));
            var state = new SubjectState();
            state.SetAttribute("DstName", "Log");
            state.SetAttribute("SaveLogDataExchangeAudit", audit);
            ObmetroPublisher.Instance.SetState(state);
        }

        /// <summary>
        /// Starts the task for the context through a CommandLauncher; with wait, blocks until the
        /// client exits and returns whether it succeeded, otherwise returns whether it started.
        /// </summary>
        internal static bool RunTask(Task task, string contextId, bool wait)
        {
            int limit = SheduleSettings.Instance.MaxProcessLimit;
            if (limit > 0 && ProcessManager.Instance.Count >= limit)
            {
                Log(LogLevel.Warn, string.Format("Задание {0} не запущено: уже запущено процессов {1}.", task.ToString(contextId), limit));
                return false;
            }
            var process = new ObmetroProcess();
            process.StartInfo.FileName = ObmetroHelper.GetConfigPath(ClientFileName);
            process.StartInfo.UseShellExecute = false;
            process.EnableRaisingEvents = true;
            var launcher = new CommandLauncher(process, new TaskWrapper(task, Interlocked.Increment(ref _taskNumber)), contextId);
            ProcessManager.Instance.Add(process, new TaskContext(contextId, task.groupName));
            bool result = wait ? launcher.ExecuteTask() : launcher.StartTask();
            if (!process.Started)
                ProcessManager.Instance.ReturnAppProcess(process);
            return result;
        }

        /// <summary>
        /// Once a minute: kills clients running longer than allowed and starts the tasks due in
        /// this minute, each for every context node it names.
        /// </summary>
        private void OnTimer(object state)
        {
            DateTime now = DateTime.Now;
            DateTime minute = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            lock (this)
            {
                if (minute == _lastMinute)
                    return;
                _lastMinute = minute;
            }
            try
            {
                ProcessManager.Instance.KillExpired(SheduleSettings.Instance.ProcessLifeTime);
                foreach (Filial filial in ReadShedule())
                    foreach (Task task in filial.tasks ?? new Task[0])
                        if (task.ContextNodeID != null && task.GetIsTaskForTime(minute))
                            foreach (ContextNode node in task.ContextNodeID)
                            {
                                string contextId = node.ContextNodeID;
                                // The delayed start waits before the client starts, so each task
                                // starts on its own thread.
                                Task copy = (Task)task.Clone();
                                ThreadPool.QueueUserWorkItem(delegate { RunTask(copy, contextId, false); });
                            }
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, ex.Message, ex);
            }
        }

        /// <summary>
        /// The schedule, read anew each minute; the lists a task is checked against are built from
        /// its time mask, and a task whose mask can't be read is left out.
        /// </summary>
        private static Filials ReadShedule()
        {
            string path = ObmetroHelper.GetConfigPath(SheduleFileName);
            if (!File.Exists(path))
                return new Filials();
            Filials filials;
            using (var reader = new StreamReader(path))
                filials = (Filials)new XmlSerializer(typeof(Filials)).Deserialize(reader);
            foreach (Filial filial in filials)
                foreach (Task task in filial.tasks ?? new Task[0])
                {
                    try
                    {
                        task.period.readCronTimeMask(task.period.timeMask);
                    }
                    catch (Exception ex)
                    {
                        Log(LogLevel.Warn, string.Format("Задание расписания пропущено: {0}", ex.Message));
                        task.period.periodicity = Periodicity.never;
                    }
                }
            return filials;
        }
    }
}
