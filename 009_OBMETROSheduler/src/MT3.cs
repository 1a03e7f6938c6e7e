/*
 * Serves exchange requests for one login (route) at a time: difference exchanges, full downloads,
 * service uploads, full-download completion and presentation archives. Each request takes a
 * session number under a named lock and clears out any running process for the same route. It
 * registers the login in MTRequests, which makes a second concurrent request for that login fail,
 * and unregisters it in a finally block. The work is a one-off Task, run either with Task.WaitTask
 * (blocking) or with Task.AsyncTask plus polling. Export goes through sendHandler, which first
 * obtains data from an external tool or a message queue in Xml mode and then runs a conversion or
 * export task. Init must run before any request, because it sets the queue, the tool path, the
 * version string and the sync folder. AsSessions carries the queue session id from a begin request
 * to the matching end or failed status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Threading;
using System.Windows.Forms;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;
using System.ServiceModel;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Holds no instance state: the configuration set by Init, the session counter and AsSessions
    /// are shared by every concurrent call.
    /// </summary>
    public static class MT3
    {
        private static SheduleWorker _sheduleWorker;
        /// <summary>
        /// An empty value means no queue is used: sendHandler only logs TaskEndNoQueue, and
        /// TrySendMessageToAS skips its queue step.
        /// </summary>
        private static string _queuePath = "";
        /// <summary>
        /// Seconds, turned into new TimeSpan(0, 0, _queueTimeout) for queue messages; the default
        /// of 100 gives a 100-second timeout.
        /// </summary>
        private static int _queueTimeout = 100;
        /// <summary>
        /// Executable path of the external tool; it is used only when the file existed at the time
        /// Init ran.
        /// </summary>
        private static string _pathASexchange = "";
        /// <summary>
        /// Seconds to wait for the external tool in sendHandler; multiplied by 1000 for
        /// WaitForExit, so the default 120 becomes 120000 ms.
        /// </summary>
        private static int _timeoutASexchange = 120;
        /// <summary>
        /// Set to true by Init only when _pathASexchange names an existing file; a later Init call
        /// with a missing file does not set it back to false.
        /// </summary>
        private static bool _outerASexchange = false;
        /// <summary>
        /// Compared as a string with "2.0" and "3.0". Any other value follows the non-"2.0"
        /// branches, but not the asynchronous import, which needs exactly "3.0".
        /// </summary>
        private static string _mtVersion = "3.0";
        /// <summary>
        /// Sync folder taken from MtExhangeUtils.SyncFolderMT at Init. The per-login subfolder
        /// (this path + '\\' + login) is the Xml-mode output and export input.
        /// </summary>
        private static string _ASexchangePath = "";
        /// <summary>
        /// Request counter; each request adds one to it and logs its own number as thisSession.
        /// </summary>
        private static ulong _session = 0UL;
        /// <summary>
        /// Таймаут ожидания конца исполнения задания при работе с МТ3.
        /// </summary>
        private static readonly int ProcessTimeout = SheduleSettings.Instance.MT3ProcessTimeout*60*1000;
        /// <summary>
        /// Список сессий в АС с ключом по логину.
        /// </summary>
        public static Dictionary<string, KeyValuePair<string, DateTime>> AsSessions = new Dictionary<string, KeyValuePair<string, DateTime>>();
        /// <summary>
        /// Флаг - писать сообщение в лог или нет (о том что не посылаем статусы на мобильную часть, тк они выключены в конфиге).
        /// </summary>
        private static bool _logDoNotSendStatusesToAs = true;

        /// <summary>
        /// Stores configuration for all later requests and resolves the sync folder; it must be
        /// called before any request method.
        /// </summary>
        public static void Init(SheduleWorker sheduleWorker, string queuePath, int timeout, string pathASexchange, int timeoutASexchange, string MTVersion)
        {
            _sheduleWorker = sheduleWorker;
            _queuePath = queuePath;
            _queueTimeout = timeout;
            _pathASexchange = pathASexchange;
            _timeoutASexchange = timeoutASexchange;
            _mtVersion = MTVersion;
            // Only a path naming an existing file turns on the external tool; a missing file, an
            // empty path or a folder leaves the queue as the only route.
            if (!String.IsNullOrEmpty(_pathASexchange) && File.Exists(_pathASexchange))
            {
                _outerASexchange = true;
            }
            // The sync folder is resolved only here, so requests use the folder as it was found at
            // Init.
            _ASexchangePath = MtExhangeUtils.SyncFolderMT();
        }

        /// <summary>
        /// Status selects the work: TRANSACTION_BEGIN runs a get (import) and then an export
        /// through exchangeHandler. TRANSACTION_END and TRANSACTION_FAILED only notify in Xml mode.
        /// STATUS_END runs send_end and then clears the login's AsSessions entry. STATUS_FAILED
        /// runs send_fail. Any other status returns after registering, and the finally block
        /// unregisters it again.
        /// </summary>
        public static void diffExchange(string loginId, string folderIn, string folderOut, string status, string clientVersion)
        {
            // Runs before registration: it kills a process still running for this route, and it
            // throws for version "2.0" combined with the Chicago exchange type.
            CheckMTRequestParams(loginId);
            UInt64 thisSession = 0;
            // Only the increment is inside the "sessionId" lock; the number read into thisSession
            // then tags every log line and error of this request.
            using (ObmetroLocker.Create("sessionId"))
            {
                _session += 1;
            }
            thisSession = _session;
            bool marked = false;
            bool createdSyncFolders = false;
            LogDataExchangeAudit exchangeLog = null;
            try
            {
                SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DexOnlineRequest"), thisSession, status, folderIn, folderOut, loginId));
                //Если данный тип запроса contextText = DIFFERENCE или FULL_DOWNLOAD, и обрабатывается другой запрос с контекстом dexBefore или difference,
                //то необходимо ждать его окончания перед текущим запросом и копировать результаты предыдущего запроса во фронт - контроллер.
                if (ProcessNextRequestOnConnectionInterrupt(ExchangeType.Difference, thisSession, loginId, folderOut, folderIn, status))
                {
                    return;
                }
                // Only one registered request per login: a second concurrent one throws here, and
                // the catch below re-wraps the error with the DexOnlineError text.
                if (MTRequests.Contains(loginId))
                {
                    throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorCantRunMoreThanOneRequestWithSameContext"), thisSession));
                }
                // The folderOut registered here is what a later retried request copies from in
                // ProcessNextRequestOnConnectionInterrupt. The third argument is false only for
                // TRANSACTION_BEGIN.
                MTRequests.Register(loginId, ExchangeType.Difference, status != "TRANSACTION_BEGIN", folderOut);
                // Set only after Register succeeds, so the finally block unregisters only a
                // registration this call made.
                marked = true;
                Task task = new Task();
                switch (status)
                {
                    case "TRANSACTION_BEGIN":
                        {
                            task.action = ActionType.get;
                            break;
                        }
                    case "TRANSACTION_END":
                        {
                            // In Xml mode the status is forwarded, and for versions other than
                            // "2.0" a blocking send_end task follows. In Chicago mode nothing
                            // runs. Both cases return before the package log and the handlers.
                            if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Xml)
                            {
                                TrySendMessageToAS(loginId, folderIn, folderOut, status, clientVersion, thisSession);
                                if (_mtVersion != "2.0")
                                {
                                    RunTaskForSendEnd(loginId, thisSession);
                                }
                            }
                            return;
                        }
                    case "TRANSACTION_FAILED":
                        {
                            // Only the status is forwarded; no task runs for a failed transaction.
                            if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Xml)
                            {
                                TrySendMessageToAS(loginId, folderIn, folderOut, status, clientVersion, thisSession);
                            }
                            return;
                        }
                    case "STATUS_END":
                        {
                            task.action = ActionType.send_end;
                            break;
                        }
                    case "STATUS_FAILED":
                        {
                            task.action = ActionType.send_fail;
                            break;
                        }
                    default:
                        return;
                }
                // The audit record exists only for the Chicago exchange type; it is marked as
                // succeeded or failed at the end of this method.
                if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Chicago)
                {
                    exchangeLog = MtExhangeUtils.CreateAndSendLogAudit(AuditEventType.Audit_Type_MT_to_Chicago_Online_Res, loginId, task.action);
                }
                task.creatorId = 0;
                // The schedule fields describe a one-off run; the task is then handed directly to
                // Task.AsyncTask or Task.WaitTask below.
                task.FromDate = DateTime.Now.AddMinutes(1);
                task.ToDate = task.FromDate;
                task.period = new Period();
                task.period.periodicity = Periodicity.once;
                task.period.writeOnceTime(System.DateTime.Now);
                task.isRemoute = false;
                // clientVersion must parse as a Version such as "3.1.0"; otherwise the constructor
                // throws and the request fails through the catch below.
                if (clientVersion != null)
                {
                    task.MTVersion = new Version(clientVersion);
                }
                // Version "2.0" imports with a non-empty input folder go through an STDB
                // conversion into a fresh temp folder; its result is copied back over folderIn
                // further down.
                if ((task.action == ActionType.get) && (_mtVersion == "2.0") && !String.IsNullOrEmpty(folderIn))
                {
                    task.groupType = "SynchronizationSTDB";
                    task.inpath = folderIn;
                    // Warns when the configured temp path is the same as the system temp folder.
                    if (ObmetroHelper.GetTempPath().Equals(Path.GetTempPath()))
                    {
                        SheduleWorker.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorGetTempPath"), ObmetroHelper.GetTempPath()));
                    }
                    // The random file name gives each request its own temp folder under the
                    // configured temp path.
                    task.outpath = ObmetroHelper.GetTempPath() + Path.GetRandomFileName();
                    Directory.CreateDirectory(task.outpath);

                }
                else
                {
                    task.groupType = "SynchronizationMT";
                    task.inpath = folderIn;
                    // Xml output goes to the login's subfolder of the sync folder (for example,
                    // sync folder + "\\route1"); Chicago output goes to the caller's folderOut.
                    // Any other exchange type fails the request.
                    switch (ObmetroHelper.MtExchangeType)
                    {
                        case ObmetroHelper.MTExchangeType.Xml:
                            task.outpath = _ASexchangePath + '\\' + loginId;
                            break;
                        case ObmetroHelper.MTExchangeType.Chicago:
                            task.outpath = folderOut;
                            break;
                        default:
                            throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "UnknownOutPath"), thisSession));
                    }
                }
                task.groupName = null;
                task.ContextNodeID = new List<ContextNode>();
                task.ContextNodeID.Add(new ContextNode(loginId, ""));
                ObmetroProcess procGet = null;
                // Only a Chicago TRANSACTION_BEGIN get on version "3.0" starts the import without
                // waiting. sendHandler later runs the export alongside it and watches both
                // processes. The login's sync data is cleared before the start and again in
                // finally.
                if (status == "TRANSACTION_BEGIN" && (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Chicago) && (task.action == ActionType.get) && _mtVersion == "3.0")
                {
                    createdSyncFolders = true;
                    MtExhangeUtils.ClearSyncProcData(loginId);
                    // ProcessExited writes the finish log once the import process exits; a null
                    // result means the process could not be started.
                    procGet = Task.AsyncTask(task, loginId, thisSession, task.MTVersion, ProcessExited);
                    if (procGet == null)
                    {
                        throw new FaultException(ResourcesManager.Instance().GetMember(ObmetroErrorCode.UndefinedError));
                    }
                }
                else
                {
                    // Every other case blocks for up to ProcessTimeout; a non-zero return code is
                    // turned into the message for that ObmetroErrorCode value.
                    int retCode = Task.WaitTask(task, loginId, thisSession, task.MTVersion, ProcessTimeout);
                    if (retCode != 0)
                    {
                        throw new FaultException(ResourcesManager.Instance().GetMember((ObmetroErrorCode)retCode));
                    }
                }
                // Logs the input folder for a get and the output folder otherwise; for the
                // asynchronous import, the process may still be reading that folder.
                MtPackageLogger.Instance.LogPackage(loginId, task.action == ActionType.get ? task.inpath : task.outpath);
                // task.inpath is folderIn here, so both EmptyDir calls clear the same folder. The
                // converted temp output is then copied into folderIn, and the temp folder is
                // cleared.
                if (task.groupType == "SynchronizationSTDB")
                {
                    ObmetroHelper.EmptyDir(task.inpath, false);
                    ObmetroHelper.EmptyDir(folderIn, false);
                    ObmetroHelper.CopyDir(task.outpath, folderIn, true);
                    ObmetroHelper.EmptyDir(task.outpath, true);
                }
                // The handlers below export to the caller's folderOut, not to the temp or sync
                // folder used for the import.
                task.outpath = folderOut;
                // TRANSACTION_BEGIN exports with the running import process (or null); STATUS_END
                // clears the login's queue session; STATUS_FAILED has nothing further to do.
                switch (status)
                {
                    case "TRANSACTION_BEGIN":
                        exchangeHandler(null, task, thisSession, procGet);
                        break;
                    case "STATUS_END":
                        sendEndHandler(null, task);
                        break;
                    case "STATUS_FAILED":
                        sendFailHandler(null, task);
                        break;
                    default:
                        return;
                }
                // Reached only when no step above threw.
                if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Chicago)
                {
                    MtExhangeUtils.LogSuccessExchange(exchangeLog, loginId);
                }
            }
            catch (Exception ex)
            {
                if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Chicago)
                {
                    MtExhangeUtils.LogFailExchange(exchangeLog, loginId, ex.Message);
                }
                SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DexOnlineError"), thisSession, status, folderIn, folderOut, loginId, ex.Message));
                throw new FaultException(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DexOnlineError"), thisSession, status, folderIn, folderOut, loginId, ex.Message));
            }
            finally
            {
                // Order in finally: unregister the login, clear the sync data if this call
                // prepared it, then start the stored procedures.
                if (marked)
                {
                    MTRequests.UnRegisterIfExists(loginId);
                }
                if (createdSyncFolders)
                {
                    MtExhangeUtils.ClearSyncProcData(loginId);
                }
                // After every Chicago TRANSACTION_BEGIN (success, failure or early return) with a
                // database connection, the stored procedures run on a new thread with the login as
                // argument; the request does not wait for them.
                if (status.Equals("TRANSACTION_BEGIN") && ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Chicago && SheduleWorker.MsSqlDb != null)
                {
                    // The anonymous delegate captures loginId and passes it as the
                    // stored-procedure argument.
                    ThreadStart spCaller = delegate { ExecChicagoSpOnMt3Exchange(loginId); };
                    new Thread(spCaller).Start();
                }
            }
        }

        /// <summary>
        /// Acts only for version "2.0"; for any other version the call returns at once without
        /// registering anything. It runs one blocking STDB get task that converts FolderIn in
        /// place.
        /// </summary>
        public static void serviceUpload(string loginID, string FolderIn)
        {
            if (_mtVersion == "2.0")
            {
                CheckMTRequestParams(loginID);
                UInt64 thisSession = 0;
                using (ObmetroLocker.Create("sessionId"))
                {
                    _session += 1;
                }
                thisSession = _session;
                bool marked = false;
                try
                {
                    // Errors already wrapped as FaultException, including the duplicate-request
                    // one, are logged and rethrown unchanged. Any other exception is wrapped with
                    // the DexAfterUploadError text.
                    try
                    {
                        SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DexAfterUploadRequest"), thisSession, FolderIn, loginID));
                        if (MTRequests.Contains(loginID))
                        {
                            throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorCantRunMoreThanOneRequestWithSameContext"), thisSession));
                        }
                        MTRequests.Register(loginID, ExchangeType.ServiceUpload, false, null);
                        marked = true;
                        ContextNode context = new ContextNode(loginID, "");
                        Task task = new Task();
                        task.creatorId = 0;
                        task.FromDate = DateTime.Now.AddMinutes(1);
                        task.ToDate = task.FromDate;
                        task.period = new Period();
                        task.period.periodicity = Periodicity.once;
                        task.period.writeOnceTime(System.DateTime.Now);
                        task.isRemoute = false;
                        task.groupType = "SynchronizationSTDB";
                        task.groupName = null;
                        task.ContextNodeID = new List<ContextNode>();
                        task.ContextNodeID.Add(context);
                        task.inpath = FolderIn;
                        // Input and output are the same folder, so the conversion result replaces
                        // what the device uploaded.
                        task.outpath = FolderIn;
                        task.action = ActionType.get;
                        task.exitHandler = emptyHandler;
                        // No client version is passed for this conversion.
                        int retCode = Task.WaitTask(task, loginID, thisSession, null, ProcessTimeout);
                        if (retCode != 0)
                        {
                            throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "TaskRetCode"), thisSession, task.ToString(loginID), retCode));
                        }
                    }
                    catch (FaultException fe)
                    {
                        SheduleWorker.Log(LogLevel.Error, fe.Message);
                        throw;
                    }
                    catch (Exception e)
                    {
                        string msg = String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DexAfterUploadError"), thisSession, FolderIn, loginID, e.Message);
                        SheduleWorker.Log(LogLevel.Error, msg);
                        throw new FaultException(msg);
                    }
                }
                finally
                {
                    if (marked)
                    {
                        MTRequests.UnRegisterIfExists(loginID);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the full data set for a login. Data already prepared for the route is used when
        /// MtDatatKeeper.CopyTaskDataForRoute copies it into folderOut. Otherwise a full_send task
        /// runs through sendFullHandler and blocks until the export ends.
        /// </summary>
        public static void fullDownload(string loginId, string folderIn, string folderOut, string clientVersion)
        {
            CheckMTRequestParams(loginId);
            LogDataExchangeAudit exchangeLog = null;
            UInt64 thisSession = 0;
            using (ObmetroLocker.Create("sessionId"))
            {
                _session += 1;
            }
            thisSession = _session;
            bool marked = false;
            try
            {
                SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DexBeforeDownloadRequest"), thisSession, folderIn, folderOut, loginId));
                //Если данный тип запроса contextText = DIFFERENCE или FULL_DOWNLOAD, и обрабатывается другой запрос с контекстом dexBefore или difference,
                //то необходимо ждать его окончания перед текущим запросом и копировать результаты предыдущего запроса во фронт - контроллер.
                if (ProcessNextRequestOnConnectionInterrupt(ExchangeType.FullDownload, thisSession, loginId, folderOut))
                {
                    return;
                }
                if (MTRequests.Contains(loginId))
                {
                    throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorCantRunMoreThanOneRequestWithSameContext"), thisSession));
                }
                MTRequests.Register(loginId, ExchangeType.FullDownload, false, folderOut);
                marked = true;
                // When the prepared data was copied, no task runs and no audit record is created.
                if (!MtDatatKeeper.CopyTaskDataForRoute(loginId, folderOut))
                {
                    if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Chicago)
                    {
                        exchangeLog = MtExhangeUtils.CreateAndSendLogAudit(AuditEventType.Audit_Type_Chicago_to_MT_Manual, loginId, ActionType.full_send);
                    }
                    Task task = new Task();
                    task.creatorId = 0;
                    task.action = ActionType.full_send;
                    task.exitHandler = emptyHandler;
                    task.FromDate = DateTime.Now.AddMinutes(1);
                    task.ToDate = task.FromDate;
                    task.period = new Period();
                    task.period.periodicity = Periodicity.once;
                    task.period.writeOnceTime(System.DateTime.Now);
                    task.isRemoute = false;
                    task.groupType = "SynchronizationMT";
                    task.groupName = null;
                    task.ContextNodeID = new List<ContextNode>();
                    task.ContextNodeID.Add(new ContextNode(loginId, ""));

                    task.inpath = folderIn;
                    task.outpath = folderOut;
                    if (clientVersion != null)
                    {
                        task.MTVersion = new Version(clientVersion);
                    }
                    // Runs sendHandler with full_send and no import process; it throws on queue,
                    // tool or export failure.
                    sendFullHandler(null, task, thisSession);
                    if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Chicago)
                    {
                        MtExhangeUtils.LogSuccessExchange(exchangeLog, loginId);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Chicago && exchangeLog != null)
                {
                    MtExhangeUtils.LogFailExchange(exchangeLog, loginId, ex.Message);
                }
                SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DexBeforeDownloadError"), thisSession, folderIn, folderOut, loginId, ex.Message));
                throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DexBeforeDownloadError"), thisSession, folderIn, folderOut, loginId, ex.Message));
            }
            finally
            {
                if (marked)
                {
                    MTRequests.UnRegisterIfExists(loginId);
                }
            }
        }

        /// <summary>
        /// Confirms a finished full download: it registers the login as FullDownloadComplete and
        /// runs a blocking full_send_end task. That task also clears the login's AsSessions entry.
        /// Every error is rethrown with a fixed "dexAfterDownload Exception" prefix and is not
        /// logged here.
        /// </summary>
        public static void dexAfterDownload(AfterDownloadParams request)
        {
            bool marked = false;
            try
            {
                UInt64 thisSession = 0;
                using (ObmetroLocker.Create("sessionId"))
                {
                    _session += 1;
                }
                thisSession = _session;
                CheckMTRequestParams(request.LoginID);
                if (MTRequests.Contains(request.LoginID))
                {
                    throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorCantRunMoreThanOneRequestWithSameContext"), thisSession));
                }
                MTRequests.Register(request.LoginID, ExchangeType.FullDownloadComplete, true, null);
                marked = true;
                SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DexAfterDownloadRequest"), thisSession, request.LoginID));
                // false selects ActionType.full_send_end instead of send_end.
                RunTaskForSendEnd(request.LoginID, thisSession, false);
            }
            catch (Exception ex)
            {
                throw new FaultException(String.Format("dexAfterDownload Exception: {0}", ex.Message));
            }
            finally
            {
                if (marked)
                {
                    MTRequests.UnRegisterIfExists(request.LoginID);
                }
            }
        }

        /// <summary>
        /// Exit callback for processes started with Task.AsyncTask. The sender must be an
        /// ObmetroProcess, or the cast throws. The finish log is written with code 0 whatever the
        /// exit code was.
        /// </summary>
        private static void ProcessExited(object sender, Task e)
        {
            ObmetroProcess p = (ObmetroProcess)sender;
            Task.FinishLog(p, 0);
        }

        /// <summary>
        /// Removes every double quote and trailing backslash, then wraps the value in quotes. For
        /// example, `my "route"\` becomes `"my route"`, and null becomes `""`. A trailing backslash
        /// would otherwise escape the closing quote under Windows argument parsing.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? String.Empty).Replace("\"", String.Empty).TrimEnd('\\') + "\"";
        }

        /// <summary>
        /// Exports data for the login in three stages. In Xml mode it first obtains data from the
        /// external tool, or from the queue when the tool is missing or timed out. It then stores
        /// any queue session in AsSessions. Finally it either runs a "2.0" STDB conversion over the
        /// output, or starts the export process and watches it together with the optional import
        /// process until both end or time out.
        /// </summary>
        private static void sendHandler(object sender, Task etask, ActionType action, UInt64 session, ObmetroProcess procGet = null)
        {
            // The login is the first context node, so etask must carry at least one.
            String login = etask.ContextNodeID[0].ContextNodeID;
            Boolean success = false;
            String sessionId = String.Empty;
            if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Xml)
            {
                SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ASTransformEnd"), session, login));
                // The tool gets the quoted login and the action name, for example `"route1" send`.
                // A timeout kills the tool and leaves success false, so the queue is tried next.
                // An exception while starting or waiting fails the request for every version.
                if (_outerASexchange)
                {
                    try
                    {
                        Process conv = new Process();
                        conv.StartInfo.FileName = _pathASexchange;
                        conv.StartInfo.Arguments = QuoteArgument(login) + " " + action.ToString();
                        string spawn = Path.GetDirectoryName(_pathASexchange);
                        // GetDirectoryName returns an empty string for a bare file name; the
                        // working directory is then left as it is.
                        if (!String.IsNullOrEmpty(spawn))
                        {
                            conv.StartInfo.WorkingDirectory = spawn;
                        }
                        conv.Start();
                        SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StartRequestExtCommand"), session, _pathASexchange, login, conv.Id));
                        if (conv.WaitForExit(_timeoutASexchange * 1000))
                        {
                            success = true;
                            SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "EndRequestExtCommand"), session));
                        }
                        else
                        {
                            SheduleWorker.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "TimeoutExtCommand"), session));
                            if (!conv.HasExited)
                            {
                                conv.Kill();
                                SheduleWorker.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "TimeoutCommandKilled"), session));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorExtCommand"), session, ex.Message));
                        throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorExtCommand"), session, ex.Message));
                    }
                }
                // The queue is used only when the external tool is absent, timed out, or did not
                // start.
                if (!success)
                {
                    if (!String.IsNullOrEmpty(_queuePath))
                    {
                        Message msg = null;
                        QueueBuffer mq = null;
                        try
                        {
                            // The output folder in the message is the login's sync subfolder for
                            // Xml on versions other than "2.0", and etask.outpath otherwise. The
                            // status is REQUEST_DOWNLOAD for full_send and TRANSACTION_BEGIN for
                            // everything else.
                            msg = new Message(login, etask.inpath, (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Xml && _mtVersion != "2.0") ? (_ASexchangePath + '\\' + etask.ContextNodeID[0].ContextNodeID.ToString()) : etask.outpath, action == ActionType.full_send ? "REQUEST_DOWNLOAD" : "TRANSACTION_BEGIN", new TimeSpan(0, 0, _queueTimeout));
                            // The session id is captured at creation, so it can be restored on the
                            // cancel messages below and recorded in AsSessions.
                            sessionId = msg.Session;
                            mq = QueueBuffer.Create(_queuePath);
                            msg.Timeout = new TimeSpan(0, 0, _queueTimeout);
                            // Throughout this block, version "2.0" only logs a queue problem and
                            // carries on; other versions throw. FaultExceptions thrown inside the
                            // try are caught by the general catch below, so the caller sees them
                            // wrapped in the QueueException text.
                            if (mq == null)
                            {
                                success = false;
                                SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueNotAvail"), session, _queuePath));
                                if (_mtVersion != "2.0")
                                {
                                    throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueNotAvail"), session, _queuePath));
                                }
                            }
                            else
                            {
                                if (!mq.Add(msg))
                                {
                                    success = false;
                                    SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueBusy"), session, _queuePath));
                                    if (_mtVersion != "2.0")
                                    {
                                        throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueBusy"), session, _queuePath));
                                    }
                                }
                                else
                                {
                                    SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueRequestSent"), session, _queuePath, msg.ToString()));
                                    // Blocks until the queue answers. A null or empty answer is
                                    // answered back with TRANSACTION_FAILED under the original
                                    // session id, with both folders cleared.
                                    String answer = mq.WaitResponse(msg);
                                    if ((answer == null) || (answer.Length == 0))
                                    {
                                        success = false;
                                        SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueEmptyAnswer"), session, _queuePath, msg.ToString()));
                                        msg.Status = "TRANSACTION_FAILED";
                                        msg.Inbox = null;
                                        msg.Outbox = null;
                                        msg.Session = sessionId;
                                        mq.SendMessage(msg);
                                        if (_mtVersion != "2.0")
                                        {
                                            throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueEmptyAnswer"), session, _queuePath, msg.ToString()));
                                        }
                                    }
                                    else
                                    {
                                        SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueAnswered1"), session, _queuePath, answer));
                                        // Only the exact answer "ANSWER=SUCCESS" counts. The
                                        // message's Outbox folder must then exist and hold at
                                        // least one top-level file; otherwise TRANSACTION_FAILED
                                        // is sent back.
                                        if (answer == "ANSWER=SUCCESS")
                                        {
                                            if (!Directory.Exists(msg.Outbox))
                                            {
                                                success = false;
                                                SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueAnswered2"), session, _queuePath, msg.Outbox));
                                                msg.Status = "TRANSACTION_FAILED";
                                                msg.Inbox = null;
                                                msg.Outbox = null;
                                                msg.Session = sessionId;
                                                mq.SendMessage(msg);
                                                if (_mtVersion != "2.0")
                                                {
                                                    throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueAnswered2"), session, _queuePath, msg.Outbox));
                                                }
                                            }
                                            else
                                            {
                                                // Only files directly in Outbox are counted; a
                                                // folder holding only subfolders counts as empty.
                                                String[] files = Directory.GetFiles(msg.Outbox, "*.*", SearchOption.TopDirectoryOnly);
                                                if (files.Length == 0)
                                                {
                                                    success = false;
                                                    SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueExportEmpty"), session, msg.Outbox));
                                                    msg.Status = "TRANSACTION_FAILED";
                                                    msg.Inbox = null;
                                                    msg.Outbox = null;
                                                    msg.Session = sessionId;
                                                    mq.SendMessage(msg);
                                                    if (_mtVersion != "2.0")
                                                    {
                                                        throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueExportEmpty"), session, msg.Outbox));
                                                    }
                                                }
                                                else
                                                {
                                                    success = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            success = false;
                                            SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueExportFailed"), session));
                                            if (_mtVersion != "2.0")
                                            {
                                                throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueExportFailed"), session));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (ArgumentException argEx)
                        {
                            success = false;
                            SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueArgumentException"), session, _queuePath, argEx.Message));
                            if (_mtVersion != "2.0")
                            {
                                throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueArgumentException"), session, _queuePath, argEx.Message));
                            }
                        }
                        catch (MessageQueueException msgqEx)
                        {
                            success = false;
                            SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueMessageException"), session, _queuePath, msgqEx.Message, msgqEx.MessageQueueErrorCode));
                            if (_mtVersion != "2.0")
                            {
                                throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueMessageException"), session, _queuePath, msgqEx.Message, msgqEx.MessageQueueErrorCode));
                            }
                        }
                        catch (Exception ex)
                        {
                            success = false;
                            SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueException"), session, _queuePath, ex.Message));
                            if (mq != null && msg != null)
                            {
                                try
                                {
                                    if (!mq.Remove(msg))
                                    {
                                        msg.Status = "TRANSACTION_FAILED";
                                        msg.Inbox = null;
                                        msg.Outbox = null;
                                        msg.Session = sessionId;
                                        mq.SendMessage(msg);
                                        SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueTransactionCancel"), session, _queuePath, msg.ToString()));
                                    }
                                }
                                catch { };
                            }
                            if (msg != null)
                            {
                                msg.Abort();
                            }
                            if (_mtVersion != "2.0")
                            {
                                throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueException"), session, _queuePath, ex.Message));
                            }
                        }
                        success = true;
                    }
                    else
                    {
                        // With neither a queue nor a working tool, only a log line is written, and
                        // the export stage still follows.
                        SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "TaskEndNoQueue"), session, login));
                    }
                }
            }
            // sessionId is non-empty only when a queue message was created. The entry is added or
            // overwritten with the current time, so the later TRANSACTION_END or
            // TRANSACTION_FAILED, or STATUS_END, finds it.
            if (!String.IsNullOrEmpty(sessionId))
            {
                lock (AsSessions)
                {
                    if (!AsSessions.ContainsKey(login))
                    {
                        AsSessions.Add(login, new KeyValuePair<string, DateTime>(sessionId, DateTime.Now));
                    }
                    else
                    {
                        AsSessions[login] = new KeyValuePair<string, DateTime>(sessionId, DateTime.Now);
                    }
                }
            }
            // Version "2.0" converts the exported folder with an STDB task through a temp folder
            // and returns before the export process stage.
            if (_mtVersion == "2.0")
            {
                if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Xml && String.IsNullOrEmpty(_queuePath) && !_outerASexchange)
                {
                    // With no queue and no external tool the output may be empty or missing; the
                    // device then gets an empty template database instead, in the output folder
                    // made if need be.
                    if ((Directory.Exists(etask.outpath) && Directory.GetFiles(etask.outpath).Count() == 0) || !Directory.Exists(etask.outpath))
                    {
                        SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "EmptyASExchange"), Application.StartupPath + "\\MT\\MT_Protocols\\template_Send.db3", etask.outpath + "\\stmobile.db3"));
                        Directory.CreateDirectory(etask.outpath);
                        // The target folder was empty or has just been created, so File.Copy
                        // without overwrite finds no existing stmobile.db3 unless another file of
                        // that name appears in between.
                        File.Copy(Application.StartupPath + "\\MT\\MT_Protocols\\template_Send.db3", etask.outpath + "\\stmobile.db3");
                        return;
                    }
                }
                Task task = new Task();
                task.creatorId = 0;
                task.FromDate = DateTime.Now.AddMinutes(1);
                task.ToDate = task.FromDate;
                task.period = new Period();
                task.period.periodicity = Periodicity.once;
                task.period.writeOnceTime(System.DateTime.Now);
                task.isRemoute = false;
                task.groupType = "SynchronizationSTDB";
                task.groupName = null;
                task.ContextNodeID = new List<ContextNode>();
                task.ContextNodeID.Add(new ContextNode(etask.ContextNodeID[0].ContextNodeID, ""));
                task.inpath = etask.outpath;
                // Warns when the configured temp path is the same as the system temp folder.
                if (ObmetroHelper.GetTempPath().Equals(Path.GetTempPath()))
                {
                    SheduleWorker.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorGetTempPath"), ObmetroHelper.GetTempPath()));
                }
                task.outpath = ObmetroHelper.GetTempPath() + Path.GetRandomFileName();
                Directory.CreateDirectory(task.outpath);
                task.action = action;
                task.exitHandler = emptyHandler;
                // Blocks for up to ProcessTimeout; a non-zero code is turned into the matching
                // ObmetroErrorCode message.
                int retCode = Task.WaitTask(task, login, session, etask.MTVersion, ProcessTimeout);
                if (retCode != 0)
                {
                    throw new FaultException(ResourcesManager.Instance().GetMember((ObmetroErrorCode)retCode));
                }
                if (action == ActionType.full_send)
                {
                    // Повторное обращение к серверу на полную выгрузку - не очищаем файл решений
                    ObmetroHelper.EmptyDir(task.inpath, false, new List<string> { "storagerests.db" });
                }
                else
                {
                    // A packet export clears the whole folder before the converted files are
                    // copied in.
                    ObmetroHelper.EmptyDir(task.inpath, false);
                }
                // The converted files from the temp folder replace the export folder's content,
                // and the temp folder is then cleared.
                ObmetroHelper.CopyDir(task.outpath, task.inpath, true);
                ObmetroHelper.EmptyDir(task.outpath, true);
                return;
            }

            //проверяем код возврата процесса
            if (procGet != null)
            {
                if (procGet.HasExited && procGet.ExitCode != 0)
                {
                    throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ImportStoppedError"), procGet.Id, procGet.ExitCode, session));
                }
            }

            // Export task. Its input is the caller's input folder for Chicago, and the login's
            // sync subfolder that the tool or queue filled for Xml. Its output is the caller's
            // folder.
            Task task2 = new Task();
            task2.creatorId = 0;
            task2.FromDate = DateTime.Now.AddMinutes(1);
            task2.ToDate = task2.FromDate;
            task2.period = new Period();
            task2.period.periodicity = Periodicity.once;
            task2.period.writeOnceTime(System.DateTime.Now);
            task2.isRemoute = false;
            task2.groupType = "SynchronizationMT";
            task2.groupName = null;
            task2.ContextNodeID = new List<ContextNode>();
            task2.ContextNodeID.Add(new ContextNode(etask.ContextNodeID[0].ContextNodeID, ""));
            switch (ObmetroHelper.MtExchangeType)
            {
                case ObmetroHelper.MTExchangeType.Chicago:
                    task2.inpath = etask.inpath;
                    break;
                case ObmetroHelper.MTExchangeType.Xml:
                    task2.inpath = _ASexchangePath + '\\' + etask.ContextNodeID[0].ContextNodeID;
                    break;
                default:
                    throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "UnknownOutPath"), session));
            }
            task2.outpath = etask.outpath;
            task2.action = action;
            task2.exitHandler = emptyHandler;
            // The export starts without waiting; the one-second pause comes before the first time
            // check.
            ObmetroProcess procSend = Task.AsyncTask(task2, login, session, etask.MTVersion, ProcessExited);
            Thread.Sleep(1000);

            // Each process is measured against its own StartTime, so the import and export limits
            // can run out at different moments.
            var remainedTime = GetRemainedTimeOfProcess(procSend);
            if (procGet != null)
            {
                var remainedTimeGet = GetRemainedTimeOfProcess(procGet);
                // Polls once a second while either process is still running within its own limit.
                // CheckMt3ProcOnError stops the request as soon as either one exits with a
                // non-zero code. For example, with a 600,000 ms limit and an import started 20 s
                // before the export, the import's limit runs out 20 s earlier.
                while ((remainedTimeGet > 0 && !procGet.HasExited) || (remainedTime > 0 && !procSend.HasExited))
                {
                    Thread.Sleep(1000);
                    CheckMt3ProcOnError(session, procGet, procSend);
                    remainedTimeGet = GetRemainedTimeOfProcess(procGet);
                    remainedTime = GetRemainedTimeOfProcess(procSend);
                }
                // One more check after the loop catches exit codes set during the last sleep.
                CheckMt3ProcOnError(session, procGet, procSend);

                // A process still alive after the loop has run out its own time limit, so it is
                // killed and the request failed, also while the other one's limit has not run out.
                if ((remainedTimeGet <= 0 || remainedTime <= 0) && !(procGet.HasExited && procSend.HasExited))
                {
                    if (!procGet.HasExited)
                    {
                        procGet.Kill();
                        throw new FaultException(String.Format("Процесс импорта pid={0} был прерван из-за превышения таймаута в {1} секунд. Обработка задания {2} прервана.", procGet.Id, ProcessTimeout/1000, session));
                    }
                    if (!procSend.HasExited)
                    {
                        procSend.Kill();
                        throw new FaultException(String.Format("Процесс импорта pid={0} был прерван из-за превышения таймаута в {1} секунд. Обработка задания {2} прервана.", procSend.Id, ProcessTimeout/1000, session));
                    }
                }
            }
            else
            {
                // Without an import, polls the export once a second until it exits or its time
                // runs out.
                while (remainedTime > 0 && !procSend.HasExited)
                {
                    Thread.Sleep(1000);
                    remainedTime = GetRemainedTimeOfProcess(procSend);
                }

                if (remainedTime <= 0 && !procSend.HasExited)
                {
                    procSend.Kill();
                    throw new FaultException(String.Format("Процесс импорта pid={0} был прерван из-за превышения таймаута в {1} секунд. Обработка задания {2} прервана.", procSend.Id, ProcessTimeout/1000, session));
                }

                // Reached only after the export has exited, so ExitCode can be read; any non-zero
                // code fails the request.
                if (procSend.ExitCode != 0)
                {
                    throw new FaultException(String.Format("Процесс импорта pid={0} завершился с кодом {1}. Обработка задания {2} прервана. См.лог для выяснения причин.", procSend.Id, procSend.ExitCode, session));
                }
            }
            // Logs the export's output folder only after the export has succeeded.
            MtPackageLogger.Instance.LogPackage(login, task2.outpath);
        }

        /// <summary>
        /// Milliseconds left of ProcessTimeout since the process started; the value turns negative
        /// once the limit has passed. For example, a 1,800,000 ms limit and a start 600,000 ms ago
        /// give 1,200,000.
        /// </summary>
        private static int GetRemainedTimeOfProcess(ObmetroProcess process)
        {
            return ProcessTimeout - Convert.ToInt32((DateTime.Now - process.StartTime).TotalMilliseconds);
        }

        /// <summary>
        /// Called only with both processes present. The import is checked first, so when both have
        /// failed, the import's code decides the error.
        /// </summary>
        private static void CheckMt3ProcOnError(UInt64 session, ObmetroProcess procGet, ObmetroProcess procSend)
        {
            // A failed import always fails the request with its exit code as an error code, also
            // when the export has already exited; a still-running export is killed first.
            if (procGet.HasExited && procGet.ExitCode != 0)
            {
                if (!procSend.HasExited)
                {
                    LogAdapter.Log(LogLevel.Warn, "МТ3", String.Format("Процесс импорта pid={0} завершен принудительно. Прерываем обработку всего задания {1}.", procGet.Id, session));
                    procSend.Kill();
                }
                throw new FaultException(ResourcesManager.Instance().GetMember((ObmetroErrorCode)procGet.ExitCode));
            }

            // A failed export kills a still-running import, and the export's exit code is put into
            // the message text rather than mapped through ObmetroErrorCode.
            if (procSend.HasExited && procSend.ExitCode != 0)
            {
                if (!procGet.HasExited)
                {
                    LogAdapter.Log(LogLevel.Warn, "МТ3", String.Format("Процесс экспорта pid={0} завершен принудительно. Прерываем обработку всего задания {1}.", procSend.Id, session));
                    procGet.Kill();
                }
                throw new FaultException(String.Format("Процесс импорта pid={0} завершился с кодом {1}. Обработка задания {2} прервана. См.лог для выяснения причин.", procSend.Id, procSend.ExitCode, session));
            }
        }

        /// <summary>
        /// A packet export (send); p is the import process still running from diffExchange, or
        /// null.
        /// </summary>
        private static void exchangeHandler(object sender, Task etask, UInt64 session, ObmetroProcess p = null)
        {
            sendHandler(sender, etask, ActionType.send, session, p);
        }

        /// <summary>
        /// A full export (full_send) with no import process to watch.
        /// </summary>
        private static void sendFullHandler(object sender, Task etask, UInt64 session)
        {
            sendHandler(sender, etask, ActionType.full_send, session);
        }

        /// <summary>
        /// Drops the login's recorded queue session, but only when its id is non-empty; an entry
        /// with an empty id is kept.
        /// </summary>
        private static void sendEndHandler(object sender, Task args)
        {
            lock (AsSessions)
            {
                if (AsSessions.ContainsKey(args.ContextNodeID[0].ContextNodeID))
                {
                    if (!String.IsNullOrEmpty(AsSessions[args.ContextNodeID[0].ContextNodeID].Key))
                    {
                        AsSessions.Remove(args.ContextNodeID[0].ContextNodeID);
                    }
                }
            }
        }

        /// <summary>
        /// Leaves AsSessions untouched, so after STATUS_FAILED a recorded session stays for a later
        /// status message.
        /// </summary>
        private static void sendFailHandler(object sender, Task task)
        {
        }

        /// <summary>
        /// Exit handler that ignores the event, for tasks whose result the caller checks itself
        /// after waiting or polling.
        /// </summary>
        private static void emptyHandler(object sender, Task args)
        {
            return;
        }

        /// <summary>
        /// Writes each row's Body to HTTP\task_id\idPacket\file under the sync folder, zips the
        /// task folder to HTTP\task_id.zip, and returns that path. It fails at once without a
        /// database connection.
        /// </summary>
        public static string Presenters(List<string> imageIds, string task_id, string route_code)
        {
            if (SheduleWorker.MsSqlDb == null)
            {
                throw new Exception("Не могу отдать файлы презентаций, т.к. нет соединения с БД");
            }
            DataTable presentersTable = SheduleWorker.MsSqlDb.Presenters(imageIds, task_id, route_code);
            string httpDir = Path.Combine(MtExhangeUtils.SyncFolderMT(), "HTTP");
            string dir = Path.Combine(httpDir, task_id);
            string arcFullName = Path.Combine(httpDir, task_id + ".zip");
            // Identifiers that resolve outside the HTTP folder are refused; for example,
            // "..\\other" points beside HTTP, while "42" gives HTTP\42 and HTTP\42.zip, which both
            // pass.
            if (!IsInsideFolder(httpDir, dir) || !IsInsideFolder(httpDir, arcFullName))
            {
                throw new Exception(String.Format("Недопустимый идентификатор задания: {0}", task_id));
            }
            Directory.CreateDirectory(dir);
            foreach (DataRow presenter in presentersTable.Rows)
            {
                // An empty FileName falls back to the row id. Path.GetFileName below drops any
                // directory part, so "a\\b.png" is written as "b.png".
                string fileName = presenter["FileName"].ToString();
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = presenter["id"].ToString();
                }
                // The packet id becomes a subfolder and gets the same containment check against
                // the task folder.
                string topicDir = Path.Combine(dir, presenter["idPacket"].ToString());
                if (!IsInsideFolder(dir, topicDir))
                {
                    throw new Exception(String.Format("Недопустимый идентификатор пакета: {0}", presenter["idPacket"]));
                }
                if (!Directory.Exists(topicDir))
                {
                    Directory.CreateDirectory(topicDir);
                }
                // FileMode.Create overwrites, so two rows with the same name in the same packet
                // leave only the last body.
                using (FileStream fs = new FileStream(Path.Combine(topicDir, Path.GetFileName(fileName)), FileMode.Create))
                {
                    fs.Write(presenter["Body"] as byte[], 0, (presenter["Body"] as byte[]).Length);
                    fs.Close();
                }
            }
            Archiver zip = new Archiver();
            zip.arcFullName = arcFullName;
            zip.CompressDirectory(dir, true);
            return zip.arcFullName;
        }

        private static bool IsInsideFolder(string baseDir, string path)
        {
            // Appending the separator makes the check exact by folder. For base C:\s\HTTP, the
            // root is "C:\s\HTTP\": C:\s\HTTP\42 passes, while C:\s\HTTP2\x and the base folder
            // itself do not. The comparison ignores case.
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Version "2.0" with the Chicago exchange type is always refused. A process still running
        /// for the route is killed, given 100 ms, and the data kept for the route is removed. If
        /// the kill fails, the request fails.
        /// </summary>
        private static void CheckMTRequestParams(string route)
        {
            if (_mtVersion == "2.0")
            {
                if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.Chicago)
                {
                    SheduleWorker.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorMt2CanNotRunWithChicago"));
                    throw new FaultException(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorMt2CanNotRunWithChicago"));
                }
            }
            var ctx = new TaskContext(route, String.Empty);
            if (ProcessManager.Instance.ContainsProcess(ctx))
            {
                if (ProcessManager.Instance.KillByContext(ctx))
                {
                    System.Threading.Thread.Sleep(100);
                    MtDatatKeeper.RemoveTaskDataForRoute(route);
                }
                else
                {
                    SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorCantKillProcessWithSameContext"), route));
                    throw new FaultException(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorCantKillProcessWithSameContext"), route));
                }
            }
        }

        /// <summary>
        /// Forwards TRANSACTION_END or TRANSACTION_FAILED to the queue and to the external tool.
        /// Failures are only logged and never thrown, so the caller's request goes on. Nothing is
        /// sent while the SendAllRequestStatusesToAs setting is off.
        /// </summary>
        private static void TrySendMessageToAS(string loginId, string folderIn, string folderOut, string status, string clientVersion, UInt64 session)
        {
            if (!SheduleSettings.Instance.SendAllRequestStatusesToAs)
            {
                if (_logDoNotSendStatusesToAs)
                {
                    SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DoNotSendStatusesToAs"), session));
                    _logDoNotSendStatusesToAs = false;
                }
                return;
            }
            if (!String.IsNullOrEmpty(_queuePath))
            {
                // The message has a one-second timeout, and no answer is waited for.
                Message msg = new Message(loginId, folderIn, folderOut, status, new TimeSpan(0, 0, 1));
                lock (AsSessions)
                {
                    // The session recorded at begin is attached and removed, so each recorded
                    // session is forwarded at most once.
                    if (AsSessions.ContainsKey(loginId))
                    {
                        KeyValuePair<string, DateTime> val = AsSessions[loginId];
                        if (!String.IsNullOrEmpty(val.Key))
                        {
                            msg.Session = AsSessions[loginId].Key.ToString();
                            AsSessions.Remove(loginId);
                        }
                    }
                }
                QueueBuffer mq = QueueBuffer.Create(_queuePath);
                if (mq == null)
                {
                    SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueNotAvail"), session, _queuePath));
                    return;
                }
                else
                {
                    if (!mq.Add(msg))
                    {
                        SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueBusy"), session, _queuePath));
                        return;
                    }
                    else
                    {
                        SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "QueueRequestSent"), session, _queuePath, msg.ToString()));
                    }
                }
            }
            // The tool is started with send_end or send_fail and not waited for; any other status
            // would pass only the quoted login.
            if (_outerASexchange)
            {
                try
                {
                    string arguments = String.Empty;
                    if (status.Equals("TRANSACTION_END", StringComparison.OrdinalIgnoreCase))
                    {
                        arguments = "send_end";
                    }
                    else if (status.Equals("TRANSACTION_FAILED", StringComparison.OrdinalIgnoreCase))
                    {
                        arguments = "send_fail";
                    }
                    Process conv = new Process();
                    conv.StartInfo.FileName = _pathASexchange;
                    conv.StartInfo.Arguments = QuoteArgument(loginId) + " " + arguments;
                    string spawn = Path.GetDirectoryName(_pathASexchange);
                    if (!String.IsNullOrEmpty(spawn))
                    {
                        conv.StartInfo.WorkingDirectory = spawn;
                    }
                    conv.Start();
                    SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StartRequestExtCommand"), session, _pathASexchange, loginId, conv.Id));
                }
                catch (Exception ex)
                {
                    SheduleWorker.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorExtCommand"), session, ex.Message));
                }
            }
        }

        /// <summary>
        /// Runs a blocking send_end task, or full_send_end when isPackegeMode is false, with no
        /// input or output folder, then drops the login's AsSessions entry. diffExchange calls it
        /// after TRANSACTION_END; dexAfterDownload calls it in full mode.
        /// </summary>
        private static void RunTaskForSendEnd(string loginId, UInt64 session, Boolean isPackegeMode = true)
        {
            Task task = new Task();
            task.creatorId = 0;
            task.FromDate = DateTime.Now.AddMinutes(1);
            task.ToDate = task.FromDate;
            task.period = new Period();
            task.period.periodicity = Periodicity.once;
            task.period.writeOnceTime(System.DateTime.Now);
            task.isRemoute = false;
            task.groupName = null;
            task.groupType = "SynchronizationMT";
            task.action = isPackegeMode ? ActionType.send_end : ActionType.full_send_end;
            task.ContextNodeID = new List<ContextNode>();
            task.ContextNodeID.Add(new ContextNode(loginId, ""));
            int retCode = Task.WaitTask(task, loginId, session, task.MTVersion, ProcessTimeout);
            if (retCode != 0)
            {
                throw new FaultException(ResourcesManager.Instance().GetMember((ObmetroErrorCode)retCode));
            }
            sendEndHandler(null, task);
        }

        /// <summary>
        /// Данный метод дожидается обработки другого запроса от МТ и если он завершится успешно,
        /// то копируем результат его выполнения во фронт.
        /// </summary>
        /// <param name="requestType">Тип запроса.</param>
        /// <param name="session">ид. сессии.</param>
        /// <param name="routeContext">Контекст маршрута.</param>
        /// <param name="folderOut">Папка для экспорта данных с сервера.</param>
        /// <param name="folderIn">Папка для импорта данных с мобильного МТ.</param>
        /// <param name="requestStatus">Статус запроса (TRANSACTION_BEGIN, TRANSACTION_END ...)</param>
        /// <returns>true: если нет необходимости в последующих действиях по отправке данных.</returns>
        private static bool ProcessNextRequestOnConnectionInterrupt(ExchangeType requestType, UInt64 session, string routeContext,
                                                                   string folderOut, string folderIn = null, string requestStatus = null)
        {
            // Waiting happens only when a request of the same type is registered for the login.
            // For Difference it also needs a TRANSACTION_BEGIN whose existing input folder holds
            // no *.db3 file, i.e. a begin with no new data. It also needs a non-empty registered
            // output folder.
            if (requestType == ExchangeType.Difference || requestType == ExchangeType.FullDownload)
            {
                if (MTRequests.IsSameRequestTypeForContext(routeContext, requestType))
                {
                    if (requestType == ExchangeType.FullDownload ||
                        ((folderIn != null && Directory.Exists(folderIn)) && (Directory.GetFiles(folderIn, "*.db3") == null || Directory.GetFiles(folderIn, "*.db3").Length == 0)
                            && (requestStatus != null && requestStatus.Equals("TRANSACTION_BEGIN", StringComparison.OrdinalIgnoreCase))))
                    {
                        string outPath = MTRequests.GetRequestOutPath(routeContext);
                        if (!String.IsNullOrEmpty(outPath))
                        {
                            //ждем окончания обработки предыдущего запроса
                            SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "WaitingWhenPreviousRequestEnds"), session, routeContext));
                            // Polls every 5 seconds with no limit until the earlier request
                            // unregisters; whether that request succeeded is not checked.
                            while (MTRequests.Contains(routeContext))
                            {
                                Thread.Sleep(5*1000);
                            }
                            //копируем результаты обработки предыдущего запроса во фронт, если запрос был DIFFERENCE, либо просто оставляем ссылку на архив данных, если произошел breakConnection
                            if (requestType == ExchangeType.Difference)
                            {
                                SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "CopyingPreviousRequestData"), session, outPath, folderOut, routeContext));
                                try
                                {
                                    // A failed copy returns false, so the caller goes on to
                                    // register and run its own request; by then the earlier
                                    // request is no longer registered.
                                    ObmetroHelper.CopyDir(outPath, folderOut, true);
                                }
                                catch (Exception ex)
                                {
                                    SheduleWorker.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorDuringCopyDataFromPrevRequest"), session, routeContext), ex);
                                    //Таким образом мы не учитываем исключения в тех местах, где копирование может произойти без ошибок, но сам запрос обработан в результате обработки
                                    //предыдущего запроса от МТ. Например, так бывает при связке FULL_DOWNLOAD + transit.dll.
                                    return false;
                                }
                            }
                            SheduleWorker.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "RequestThatWaitPrevRequestSucceed"), session, routeContext));
                            // true tells the caller to return without running anything.
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the stored procedure named in settings, if one is set, and then always the
        /// notification procedure, each with the login as argument; it is called on its own thread
        /// from diffExchange.
        /// </summary>
        private static void ExecChicagoSpOnMt3Exchange(object spArg)
        {
            if (SheduleSettings.Instance.ExecuteChicagoSpOnMt3Exchange != null && !string.IsNullOrEmpty(SheduleSettings.Instance.ExecuteChicagoSpOnMt3Exchange))
            {
                SheduleWorker.MsSqlDb.ExecSP(SheduleSettings.Instance.ExecuteChicagoSpOnMt3Exchange, spArg);
            }
            SheduleWorker.MsSqlDb.ExecSP("sp_sendNotificationsAboutProcessChangesByCode", spArg);
        }

    }
}
