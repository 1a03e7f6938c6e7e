/*
 * Serves as the remotable entry point that connects a data layer and a business layer to plugins
 * loaded from configuration, and runs replication or synchronization tasks through them. The
 * constructor builds both layers, attaches to the shared publisher and, when loadAllPlugins is
 * true, loads plugins with no mode. InitPlugin then picks the source, destination and business
 * plugins for one mode. StartReplication takes a named cross-process mutex and the static busy
 * flag, dispatches to the business layer, and afterwards unloads plugins and releases both locks.
 * The static _busy and _busyFromForm flags, guarded by _syncObj, are shared with
 * BeginChangeSettings and EndChangeSettings, so settings edits and tasks exclude each other. Log
 * output leaves as publisher states, and Update forwards "Progress" states to LogMessage
 * subscribers asynchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using OBMETRO.CyroBex.Specification;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using SharedInterfaces.Realization;

namespace OBMETRO.CyroBex.Realization
{
    public sealed class CyroBexFacade : MarshalByRefObject, IObserver
    {
        /// <summary>
        /// Static lock for _busy and _busyFromForm. Because the lock and both flags are static,
        /// every facade in the AppDomain shares them, so tasks of different instances wait on each
        /// other.
        /// </summary>
        private static object _syncObj = new Object();
        public HostEnviroment Host = new HostEnviroment();
        /// <summary>
        /// Mirrors the business layer's Error, which StartReplication resets to empty at the start
        /// of each task.
        /// </summary>
        public string Error { get { return _businessLayer.Error; } }
        /// <summary>
        /// Set by the constructor. When it is not DateTime.MinValue, StartReplication measures task
        /// runtime from this moment instead of the call time and skips the start performance mark.
        /// </summary>
        private DateTime _clientStart = DateTime.MinValue;
        /// <summary>
        /// Stays true until LoadPlugins succeeds. InitPlugin reloads while it is true and all
        /// plugins are in use.
        /// </summary>
        private bool _needReInit = true;
        /// <summary>
        /// Busy flag taken by CreateMutex for tasks and by BeginChangeSettings for form sessions.
        /// It is polled under _syncObj, never waited on with a signal.
        /// </summary>
        private static bool _busy = false;
        /// <summary>
        /// True only while a BeginChangeSettings session holds _busy, which lets InitPlugin go on
        /// without waiting for that session.
        /// </summary>
        private static bool _busyFromForm = false;
        /// <summary>
        /// Static, and set by every constructor, so the last facade created decides for all
        /// instances whether plugins load once for all modes or per mode.
        /// </summary>
        private static bool _loadAllPlugins;
        /// <summary>
        /// Holds the task's named mutex, and is non-null only between a successful CreateMutex and
        /// the finally block of StartReplication.
        /// </summary>
        private Mutex _processMutex;
        private BusinessLayer _businessLayer;
        private DataLayer _dataLayer;
        /// <summary>
        /// Loaded plugins keyed by their configured Name. InitPlugin looks up the names that
        /// CyroBexDllConfig lists for a mode.
        /// </summary>
        private ListDictionary _pluginsCollection;
        /// <summary>
        /// Nothing is ever added to this list; Update uses it only as the lock object that
        /// serializes forwarding.
        /// </summary>
        private readonly List<ISubjectState> _logMessageQueue = new List<ISubjectState>(100);
        private readonly ObmetroPublisher _publish;
        private readonly LogAdapter _logadapter;
        public EnabledSystems Systems;
        /// <summary>
        /// Stored by InitPlugin so that StartReplication can choose what a DEMode.None task does,
        /// since that mode carries no other input.
        /// </summary>
        private CyroBexActionMode _lastInitPluginsActionMode;
        private FileSystemWatcher _configFileWatcher;

        /// <summary>
        /// Plugins load here only when loadAllPlugins is true; otherwise InitPlugin loads the set
        /// for each mode. sDateTime becomes _clientStart, so passing DateTime.MinValue makes every
        /// task time itself from its own start.
        /// </summary>
        public CyroBexFacade(DateTime sDateTime, bool loadAllPlugins = true)
        {
            _publish = ObmetroPublisher.Instance;
            _logadapter = LogAdapter.Instance;

            _loadAllPlugins = loadAllPlugins;
            _clientStart = sDateTime;

            Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "ConfigPath"), ObmetroHelper.GetConfigPath()));

            // The data layer must be registered before the business layer is built, because the
            // BusinessLayer constructor receives _dataLayer, which RegisterSubsystem sets.
            var datalayer = new DataLayer(_publish);
            RegisterSubsystem(datalayer);

            var businesslayer = new BusinessLayer(_publish, _dataLayer, this);
            RegisterSubsystem(businesslayer);

            _pluginsCollection = new ListDictionary();
            // Attaching makes Update run for states set on the publisher, including the states
            // this facade's own Log method publishes.
            _publish.Attach(this);
            if (_loadAllPlugins)
            {
                LoadPlugins(null);
            }

            // Watches LastWrite changes of *.config files under the config path and its
            // subdirectories. The handler is empty; BeginChangeSettings and EndChangeSettings
            // switch raising off and on around settings edits.
            _configFileWatcher = new FileSystemWatcher
            {
                Path = ObmetroHelper.GetConfigPath(),
                IncludeSubdirectories = true,
                Filter = "*.config",
                NotifyFilter = NotifyFilters.LastWrite
            };
            _configFileWatcher.Changed += new FileSystemEventHandler(_configFileWatcher_Changed);
            _configFileWatcher.EnableRaisingEvents = true;
        }

        void _configFileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Prepares the layers for one run. It makes sure plugins are loaded, waits for the busy
        /// flag unless checkBusy is false, then wires the first two data layer plugins for the
        /// action mode as source and destination, plus every configured business plugin that loads.
        /// It logs and returns false on a missing, unloadable or rejecting plugin, or on any
        /// exception.
        /// </summary>
        public bool InitPlugin(CyroBexActionMode initPluginsActionMode, DEMode initMode, bool checkBusy = true)
        {
            Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "InitPluginsForMode"),
                        initPluginsActionMode));
            // Reloads on every call when plugins load per mode, using initMode. In load-all mode
            // it reloads only until one load has succeeded; after that this step is skipped.
            if (_needReInit && _loadAllPlugins || !_loadAllPlugins)
            {
                if (false == LoadPlugins(!_loadAllPlugins ? initMode : (DEMode?)null))
                {
                    return false;
                }
            }

            _lastInitPluginsActionMode = initPluginsActionMode;

            bool fl = true;
            // Polls once a second while a task holds _busy; a form session does not hold up this
            // wait. Nothing here takes the flag, since CreateMutex does that later inside
            // StartReplication.
            while (fl && checkBusy)
            {
                lock (_syncObj)
                {
                    fl = _busy && !_busyFromForm;
                }
                if (!fl) break;
                Thread.Sleep(1000);
            }

            // For DEMode.None no plugins are wired; only the action mode is stored below.
            if (initMode != DEMode.None)
            {
                try
                {
                    // Any action other than GetAndUpdate selects the MakeAndSend plugin list, e.g.
                    // MTSyncWizard gets the MakeAndSend source and destination.
                    string mode = initPluginsActionMode ==
                                  CyroBexActionMode.GetAndUpdate
                                      ? CyroBexActionMode.GetAndUpdate.ToString()
                                      : CyroBexActionMode.MakeAndSend.ToString();
                    List<string> initDataLayerPlugins =
                        CyroBexDllConfig.Instance(initMode).CurrentDLPluginsByActionMode(mode);

                    // The list must name a source at index 0 and a destination at index 1; entries
                    // past the second are not used here.
                    if (initDataLayerPlugins.Count < 2)
                    {
                        Log(LogLevel.Error,
                            string.Format(ResourcesManager.Instance().GetMember("cyroBex", "CountOfPlagins"), mode));
                        return false;
                    }

                    // A missing name triggers one reload for the same mode. Names still missing
                    // afterwards are logged below, and the call returns false.
                    if (!_pluginsCollection.Contains(initDataLayerPlugins[0]) || !_pluginsCollection.Contains(initDataLayerPlugins[1]))
                    {
                        LoadPlugins(!_loadAllPlugins ? initMode : (DEMode?)null);
                    }

                    if (!_pluginsCollection.Contains(initDataLayerPlugins[0]))
                    {
                        Log(LogLevel.Error,
                            ResourcesManager.Instance().GetMember("cyroBex", "PluginNotFound") + initDataLayerPlugins[0] + ".");
                    }
                    if (!_pluginsCollection.Contains(initDataLayerPlugins[1]))
                    {
                        Log(LogLevel.Error,
                            ResourcesManager.Instance().GetMember("cyroBex", "PluginNotFound") + initDataLayerPlugins[1] + ".");
                    }

                    if (_pluginsCollection.Contains(initDataLayerPlugins[0]) && _pluginsCollection.Contains(initDataLayerPlugins[1]))
                    {
                        // The source is set first and then the destination. If SetPlugin rejects
                        // either one, the call stops before the business plugins are touched, and
                        // any source already set stays set.
                        if (!_dataLayer.SetPlugin(_pluginsCollection[initDataLayerPlugins[0]], PluginType.Source))
                        {
                            return false;
                        }

                        if (!_dataLayer.SetPlugin(_pluginsCollection[initDataLayerPlugins[1]],
                                                  PluginType.Destination))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }

                    // Business plugins are cleared and rebuilt on every call. With an empty
                    // configured list nothing is set and the call still succeeds. With a non-empty
                    // list at least one plugin must be found and accepted; e.g. two names, one
                    // missing and one accepted, still gives true.
                    _businessLayer.ClearBusinessPlugins();
                    if (CyroBexDllConfig.Instance(initMode).CurrentBLPlugins().Count > 0)
                    {
                        bool anySucceeded = false;
                        foreach (string BLplugin in CyroBexDllConfig.Instance(initMode).CurrentBLPlugins())
                        {
                            // Each missing name triggers a full reload for the mode, so a list
                            // with several unknown names reloads once per name.
                            if (!_pluginsCollection.Contains(BLplugin))
                            {
                                LoadPlugins(!_loadAllPlugins ? initMode : (DEMode?)null);
                            }
                            if (_pluginsCollection.Contains(BLplugin))
                            {
                                anySucceeded |= _businessLayer.SetPlugin(_pluginsCollection[BLplugin],
                                                                         PluginType.None);
                            }
                        }
                        if (!anySucceeded)
                        {
                            Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "BLPluginNotInit"));
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorInitPluginForConcreteMode") + string.Format(ResourcesManager.Instance().GetMember("cyroBex", "FunctionParams"),
                        initPluginsActionMode, initMode), ex);
                    return false;
                }
            }

            // The action mode is stored even for DEMode.None, where no plugins are wired;
            // StartReplication then branches on _lastInitPluginsActionMode.
            _businessLayer.ActionMode = initPluginsActionMode;
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "InitPluginForConcreteMode"));
            return true;
        }

        /// <summary>
        /// Wraps the arguments in a ReplicationSyncTask and always passes autoloadConfirms as true,
        /// after pointing the log context at contextNodeId. mode must not be SynchronizationMT or
        /// SynchronizationSTDB, whose path casts the task to ReplicationSyncMtTask.
        /// </summary>
        public ObmetroErrorCode StartReplication(CyroBexActionMode action, string groupName, DEMode mode, long contextNodeId,
                                             bool infiniteTimeout, string settings, string syncProtocolRulesPath,
                                             string mappingRulePath, string dbVersion)
        {
            LogAdapter.ContextID = Convert.ToInt64(contextNodeId);
            return StartReplication(new ReplicationSyncTask(action, mode, infiniteTimeout, groupName, contextNodeId, settings),
                                    syncProtocolRulesPath, mappingRulePath, dbVersion, true);
        }

        /// <summary>
        /// Runs one task. It builds a mutex name from the task, takes the mutex and busy flag
        /// unless the mode is None, and dispatches by mode to the business layer. It always unloads
        /// plugins, releases the mutex and logs runtime. It returns the business layer's code,
        /// CreateMutex's failure code, or UndefinedError when the dispatch throws.
        /// </summary>
        public ObmetroErrorCode StartReplication(ReplicationTask task, string syncProtocolRulesPath, string mappingRulePath,
                                             string dbVersion, bool autoloadConfirms)
        {
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("cyroBex", "ReplVersion"), Assembly.GetExecutingAssembly().GetName().Version));
            _businessLayer.Error = string.Empty; // Сбрасываем на всякий случай

            // When _clientStart is set, the logged runtime covers the time since the client
            // started, not just this task.
            DateTime startExecutingTask = (_clientStart == DateTime.MinValue) ? DateTime.Now : _clientStart;
            if (_clientStart == DateTime.MinValue)
            {
                LogAdapter.LogPerformance(PerformanceStatus.Start, "StartExecutingTask", "Старт выполнения задания.");
            }

            string mutexID = string.Empty;
            ReplicationSyncMtTask mtTask = null;
            ReplicationSyncTask syncTask = null;

            ObmetroErrorCode returned = ObmetroErrorCode.NoError;
            // MT and STDB modes require a ReplicationSyncMtTask, and other non-None modes a
            // ReplicationSyncTask. A task of the other type makes the cast throw before any lock
            // is taken.
            if (task.Mode == DEMode.SynchronizationMT || task.Mode == DEMode.SynchronizationSTDB)
            {
                mtTask = (ReplicationSyncMtTask)task;
                mutexID = mtTask.ContextID;
                // Example: action GetAndUpdate with ContextID "42" gives
                // "SynchronizationMT/GetAndUpdate/42" before CreateMutexString runs. An empty
                // ContextID gives "SynchronizationMT/get" whatever the action.
                if (!string.IsNullOrEmpty(mtTask.ContextID))
                {
                    long contextNodeId;
                    // A ContextID that is not a number still names the mutex, but it leaves the
                    // log context unchanged.
                    if (long.TryParse(mtTask.ContextID, out contextNodeId))
                        LogAdapter.ContextID = contextNodeId;
                    mutexID = "SynchronizationMT/" + mtTask.Action + "/" + mutexID;
                }
                else
                {
                    mutexID = "SynchronizationMT/get";
                }
                mutexID = ObmetroLocker.CreateMutexString(mutexID, false, true);
            }
            else if (task.Mode != DEMode.None)
            {
                syncTask = (ReplicationSyncTask)task;
                LogAdapter.ContextID = Convert.ToInt64(syncTask.ContextNodeID);
                // ExchangeCO keys the mutex only on our node and the context node, e.g. "7/-1" for
                // node 7 when called from GetFromCO. Other modes add the group and mode, e.g.
                // "5/Main/<mode name>", so different groups of one node do not share a mutex.
                if (task.Mode == DEMode.ExchangeCO)
                {
                    mutexID = ObmetroHelper.OurNodeId + "/" + syncTask.ContextNodeID.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    mutexID = syncTask.ContextNodeID.ToString(CultureInfo.InvariantCulture) + "/" + syncTask.GroupName +
                              "/" + task.Mode;
                }
                Log(LogLevel.Info,
                    string.Format(ResourcesManager.Instance().GetMember("cyroBex", "GroupNameDistrContext"),
                                  syncTask.GroupName, syncTask.ContextNodeID, ObmetroHelper.OurNodeId,
                                  Environment.UserName, task));
                if (!string.IsNullOrEmpty(mutexID))
                {
                    mutexID = ObmetroLocker.CreateMutexString(mutexID, true, true);
                }
            }

            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "StartExecutingTask"));
            Log(LogLevel.Info, "Захват мютекса " + mutexID);
            // DEMode.None takes neither the mutex nor the busy flag, so a wizard run can overlap
            // other tasks.
            if (task.Mode != DEMode.None)
            {
                returned = CreateMutex(task, mutexID);
                // CreateMutex returns NoError on success. A timeout code returns here with no
                // mutex held and _busy untouched, so nothing needs releasing.
                if (returned != 0)
                {
                    return returned;
                }
            }

            // Preset so that an exception in the dispatch below, which is caught and logged,
            // yields UndefinedError instead of NoError.
            returned = ObmetroErrorCode.UndefinedError;

            try
            {
                switch (task.Mode)
                {
                    case DEMode.ExchangeCO:
                        returned = _businessLayer.StartReplication(syncTask.GroupName, task.Mode, syncTask.ContextNodeID,
                                    syncTask.Settings, syncProtocolRulesPath, mappingRulePath, dbVersion);
                        break;
                    case DEMode.SynchronizationMT:
                        switch (mtTask.Action)
                        {
                            case CyroBexActionMode.UpdateMTLocalStorage: // Обновление локального хранилища для Sprut3
                                returned = _businessLayer.UpdateMtLocalStorage();
                                break;
                            case CyroBexActionMode.UpdateMTExtensions: // Обновление дополнений
                                returned = _businessLayer.UpdateMtExtensions();
                                break;
                            default:
                                returned = _businessLayer.StartSynchronizationMt(mtTask.Action, mtTask.Version,
                                                                                mtTask.ContextID, mtTask.InPath,
                                                                                mtTask.OutPath);
                                break;
                        }
                        break;
                    case DEMode.SynchronizationSTDB:
                        returned = _businessLayer.StartSynchronizationDB(mtTask.Action, mtTask.Version, mtTask.ContextID,
                                                                         mtTask.InPath, mtTask.OutPath);
                        break;
                    case DEMode.None:
                        // The None mode acts on the action stored by the last InitPlugin call. Any
                        // action other than MTSyncWizard throws NotImplementedException, which the
                        // catch turns into UndefinedError.
                        switch (_lastInitPluginsActionMode)
                        {
                            case CyroBexActionMode.MTSyncWizard:
                                returned = _businessLayer.ShowMTSyncWizard();
                                break;
                            default:
                                throw new NotImplementedException();
                        }
                        break;
                    default:
                        // Only this default branch passes autoloadConfirms to the business layer;
                        // ExchangeCO and the MT modes leave its current value.
                        _businessLayer.AutoloadConfirms = autoloadConfirms;
                        returned = _businessLayer.StartReplication(syncTask.GroupName, task.Mode, syncTask.ContextNodeID,
                                    syncTask.Settings, syncProtocolRulesPath, mappingRulePath, dbVersion);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Выход по ошибке засылем в лог
                Log(LogLevel.Error, ex.Message, ex);
            }
            finally
            {
                // One pass unloads the loaded plugins. An exception is swallowed and ends the pass
                // (the plugins after it stay loaded), so the task still releases the mutex and the
                // busy flag.
                while (_pluginsCollection != null && _pluginsCollection.Values.Count > 0)
                {
                    try
                    {
                        foreach (IPlugin p in from IPlugin pl in _pluginsCollection.Values where pl != null select pl)
                        {
                            p.UnLoad();
                        }
                        break;
                    }
                    catch
                    {
                        break;
                    }
                }
                // Release happens here, in the same call and thread that took the mutex in
                // CreateMutex, which ReleaseMutex requires because a Mutex is owned by a thread.
                if (_processMutex != null)
                {
                    _processMutex.ReleaseMutex();
                    _processMutex.Close();
                    _processMutex.Dispose();
                    _processMutex = null;
                }

                Log(LogLevel.Info,
                    String.Format(ResourcesManager.Instance().GetMember("cyroBex", "TaskRuntime"), task.Mode,
                                  DateTime.Now - startExecutingTask));
                LogAdapter.LogPerformance(PerformanceStatus.Finish, "StartExecutingTask", "Старт выполнения задания.");
                LogAdapter.CreatePerformanceReport(); // Запись статистики в таблицу perflog
            }

            // Cleared after finally and outside it, so an exception thrown from the finally block
            // leaves _busy set. A Business-mode task never took it, so it leaves it alone.
            if (task.Mode != DEMode.None)
                lock (_syncObj) { _busy = false; }

            return returned;
        }

        /// <summary>
        /// Takes the named system mutex for the task, then the in-process busy flag. The access
        /// rule grants full control to the World SID, so processes under other accounts can open
        /// the same name. Returns FacadeTimeOutError if the mutex stays held past the wait.
        /// </summary>
        private ObmetroErrorCode CreateMutex(ReplicationTask task, string mutexId)
        {
            MutexSecurity mutexSecurity = new MutexSecurity();
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var rule = new MutexAccessRule(everyone,
                                           MutexRights.FullControl,
                                           AccessControlType.Allow);
            mutexSecurity.AddAccessRule(rule);
            while (true)
            {
                try
                {
                    bool createdNew;
                    _processMutex = new Mutex(false, mutexId, out createdNew, mutexSecurity);
                    // A 1 ms probe takes ownership at once if the mutex is free. Only when another
                    // holder has it does the code log a warning and wait for real.
                    if (!_processMutex.WaitOne(1))
                    {
                        int timeout;
                                            // InfiniteTimeout gives -1, which waits without limit;
                                            // otherwise the wait is 60 000 ms, one minute.
                                            if (task.InfiniteTimeout)
                        {
                            timeout = -1;
                            Log(LogLevel.Warn,
                                ResourcesManager.Instance().GetMember("cyroBex", "ExpectCompletionOfThisProcess"));
                        }
                        else
                        {
                            timeout = 60*1000;
                            Log(LogLevel.Warn,
                                String.Format(ResourcesManager.Instance().GetMember("cyroBex", "ExpectCompletionOfThisProcessIn60Sec"),
                                              mutexId));
                        }

                        // On timeout the handle is closed and the field cleared, so no later
                        // release is tried on a mutex this thread never owned.
                        if (!_processMutex.WaitOne(timeout, false))
                        {
                            Log(LogLevel.Error,
                                ResourcesManager.Instance().GetMember("cyroBex", "TimeOutCompletionOfProcess"));
                            Log(LogLevel.Info, "");
                            _processMutex.Close();
                            _processMutex = null;
                            return ObmetroErrorCode.FacadeTimeOutError;
                        }

                        Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "AnotherProcessCompleted"));
                    }
                }
                catch (AbandonedMutexException e)
                {
                    if (e.Mutex != null)
                        e.Mutex.ReleaseMutex();
                    continue;
                }
                break;
            }

            // After the cross-process mutex, this waits for the in-process busy flag, which a form
            // session or another task may hold, and then takes it. StartReplication clears
            // it.
            bool f = true;
            while (f)
            {
                lock (_syncObj) { f = _busy; }
                if (!f) break;
                Thread.Sleep(1000);
            }
            lock (_syncObj) { _busy = true; }
            return ObmetroErrorCode.NoError;
        }

        /// <summary>
        /// Запрос в ЦО
        /// </summary>
        public ObmetroErrorCode GetFromCO(string group, string url, int timeout)
        {
            // Asks the remote scheduler service to prepare replicas for our node and group, then
            // applies them locally with an ExchangeCO GetAndUpdate task for context node -1. Any
            // failure of the remote call returns RemoteTaskError. Once the remote call succeeds,
            // the method returns NoError whatever the local task returns.
            DateTime requestStart = DateTime.Now;
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "RequestCOSendReplic"));
            try
            {
                var address = new EndpointAddress(url);
                var wsb = new WSHttpBinding();
                wsb.Security.Mode = SecurityMode.None;
                // timeout is in minutes and bounds both sending and receiving, e.g. 5 gives five
                // minutes each way. The binding is set to SecurityMode.None.
                wsb.ReceiveTimeout = wsb.SendTimeout = new TimeSpan(0, timeout, 0);

                var client = new ShedulerClient(address, wsb);
                client.dexGetReplic(ObmetroHelper.OurNodeId, group);
            }
            catch (FaultException faultEx)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorFaultCO"), faultEx);
                return ObmetroErrorCode.RemoteTaskError;
            }
            catch (TimeoutException)
            {
                Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "ErrorTimeoutCO"));
                return ObmetroErrorCode.RemoteTaskError;
            }
            catch (CommunicationException cEx)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorExchangeCO"), cEx);
                return ObmetroErrorCode.RemoteTaskError;
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorFaultCO"), ex);
                return ObmetroErrorCode.RemoteTaskError;
            }

            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "COReplicsUploaded"));
            // Switches the business layer to ExchangeCO for our own node, with empty settings and
            // paths, before the local task.
            SetDEMode(DEMode.ExchangeCO, Convert.ToInt64(ObmetroHelper.OurNodeId.ToString(CultureInfo.InvariantCulture)), "");
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "Attempt2GetReplic"));
            StartReplication(CyroBexActionMode.GetAndUpdate, string.Empty, DEMode.ExchangeCO, -1, false, "", "", "", "");
            Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "OperationComplete"), (DateTime.Now - requestStart).ToString()));
            return ObmetroErrorCode.NoError;
        }

        /// <summary>
        /// Выгрузка в ЦО
        /// </summary>
        public ObmetroErrorCode SendToCO(string group, string url, int timeout)
        {
            // Runs in the reverse order of GetFromCO: it first builds and sends local replicas
            // through an ExchangeCO MakeAndSend task, then notifies the remote service through
            // dexSendReplic. The local task's code is not checked, so the remote call runs even
            // after a local failure.
            DateTime requestStart = DateTime.Now;
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "Attempt2CreateReplic"));
            SetDEMode(DEMode.ExchangeCO, Convert.ToInt64(ObmetroHelper.OurNodeId.ToString(CultureInfo.InvariantCulture)), "");
            //рассылка из РЦ generate and send
            StartReplication(CyroBexActionMode.MakeAndSend, string.Empty, DEMode.ExchangeCO, -1, false, "", "", "", "");
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "RequestCOGetReplic"));
            try
            {
                var address = new EndpointAddress(url);
                var wsb = new WSHttpBinding();
                wsb.Security.Mode = SecurityMode.None;
                wsb.ReceiveTimeout = wsb.SendTimeout = new TimeSpan(0, timeout, 0);

                var client = new ShedulerClient(address, wsb);
                client.dexSendReplic(ObmetroHelper.OurNodeId, group);
            }
            catch (FaultException faultEx)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorFaultCO"), faultEx);
                return ObmetroErrorCode.RemoteTaskError;
            }
            catch (TimeoutException)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorTimeoutCO"));
                return ObmetroErrorCode.RemoteTaskError;
            }
            catch (CommunicationException cEx)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorExchangeCO"), cEx);
                return ObmetroErrorCode.RemoteTaskError;
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorFaultCO"), ex);
                return ObmetroErrorCode.RemoteTaskError;
            }

            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "OurReplicAccepted"));
            Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "OperationComplete"), (DateTime.Now - requestStart).ToString()));
            return ObmetroErrorCode.NoError;
        }

        /// <summary>
        /// Starts a settings session. It takes the busy flag only if nobody holds it, marks the
        /// flag as form-owned and stops config file events. It returns false and changes nothing
        /// when a task or another session holds the flag.
        /// </summary>
        public bool BeginChangeSettings()
        {
            bool value = false;
            lock (_syncObj)
            {
                if (!_busy)
                {
                    _busy = true;
                    _busyFromForm = true;
                    value = true;
                }
            }
            if (value)
                this._configFileWatcher.EnableRaisingEvents = false;
            return value;
        }

        public bool EndChangeSettings()
        {
            // Clears both flags when _busy is set, then reloads plugins with no mode while still
            // under the lock. It returns true only if the flag was set and the reload succeeded.
            // Watcher events resume in every case.
            bool value = false;
            lock (_syncObj)
            {
                if (_busy)
                {
                    _busy = false;
                    _busyFromForm = false;
                    value = true;
                }
                value &= LoadPlugins(null);
            }
            this._configFileWatcher.EnableRaisingEvents = true;
            return value;
        }

        /// <summary>
        /// Read under _syncObj; true during a task or a settings session.
        /// </summary>
        public bool Busy { get { lock (_syncObj) { return _busy; } } }

        private void RegisterSubsystem(object subsystem)
        {
            // Matches the exact runtime type, so a subclass of either layer is ignored and leaves
            // its field null.
            if (typeof(DataLayer).Equals(subsystem.GetType()))
            {
                _dataLayer = (DataLayer)subsystem;
            }
            else if (typeof(BusinessLayer).Equals(subsystem.GetType()))
            {
                _businessLayer = (BusinessLayer)subsystem;
            }
        }
        /// <summary>
        /// Логировать
        /// </summary>
        /// <param name="Level">LogLevel</param>
        /// <param name="Message">Сообщение</param>
        public void Log(LogLevel Level, string Message)
        {
            Log(Level, Message, null);
        }
        /// <summary>
        /// Логировать
        /// </summary>
        /// <param name="Level">LogLevel</param>
        /// <param name="Message">Сообщение</param>
        /// <param name="Ex">Exception</param>
        public void Log(LogLevel Level, string Message, Exception Ex)
        {
            // Log entries are published as states, not written directly. Attached observers
            // receive them, and this facade's own Update drops them because their DstName is
            // "Log", not "Progress".
            var tmpState = new SubjectState();
            tmpState.SetAttribute("SrcName", "Facade");
            tmpState.SetAttribute("DstName", "Log");
            tmpState.SetAttribute("Level", Level);
            tmpState.SetAttribute("Message", Message);
            if (Ex != null) tmpState.SetAttribute("Exception", Ex);
            _publish.SetState(tmpState);
        }

        public object Version { get { return Assembly.GetAssembly(typeof(CyroBexFacade)).GetName().Version; } }

        public ListDictionary Plugins { get { return _pluginsCollection; } }

        public IPublishSubject Publisher { get { return _publish; } }

        /// <summary>
        /// Shorter overload that passes empty strings for the protocol rules path, mapping path and
        /// db version.
        /// </summary>
        public void SetDEMode(DEMode mode, long NodeID, string settings)
        {
            _businessLayer.SetDEMode(mode, NodeID.ToString(), settings, "", "", "");
        }

        /// <summary>
        /// Устанавливает режим работы РПЛ
        /// </summary>
        public void SetDEMode(DEMode mode, long NodeID, string settings, string syncProtocolRulesPath, string mappingRulePath,
                              string dbVersion)
        {
            SetDEMode(mode, NodeID.ToString(), settings, syncProtocolRulesPath, mappingRulePath, dbVersion);
        }

        /// <summary>
        /// Устанавливает режим работы РПЛ
        /// </summary>
        public void SetDEMode(DEMode mode, string NodeID, string settings, string syncProtocolRulesPath,
                              string mappingRulePath, string dbVersion)
        {
            _businessLayer.SetDEMode(mode, NodeID, settings, syncProtocolRulesPath, mappingRulePath, dbVersion);
        }

        public void SendMessageToLog(bool showDebug)
        {
            // Publishes a state bound for Log that carries only the ShowDebug flag, with no level
            // or message.
            var state = new SubjectState();
            state.SetAttribute("DstName", "Log");
            state.SetAttribute("SrcName", "Facade");
            state.SetAttribute("ShowDebug", showDebug);
            _publish.SetState(state);
        }

        public SyncOutputMode SyncOuterMode
        {
            get
            {
                // Side effect: if a plugin named "Sync transport" is loaded, it becomes the data
                // layer's destination, and the business layer reads its protocol version, which is
                // discarded, before the setting is read. Without such a plugin, only the stored
                // setting is returned.
                foreach (
                    DictionaryEntry item in
                        Plugins.Cast<DictionaryEntry>().Where(de => de.Key.ToString() == "Sync transport"))
                {
                    _dataLayer.SetPlugin(item.Value, PluginType.Destination);
                    _businessLayer.GetProtocolVersion(PluginType.Destination);
                    break;
                }

                return Settings.Instance<SyncTransportSettings>().SyncOutputMode;
            }
        }

        public void QueryValidatingData(Group group, BusinessObject bo)
        {
            _businessLayer.QueryValidatingData(group, bo);
        }

        public DataSet GetQueryValidatingDataSet()
        {
            return _businessLayer.GetQueryValidatingDataSet;
        }

        public void FormNotObmetroObjects()
        {
            _businessLayer.FormNotObmetroObjects();
        }

        public bool ChooseGroup(string groupName, DEMode mode)
        {
            return _businessLayer.ChooseGroup(groupName, mode);
        }

        public DETCollection DETCollection
        {
            // The getter returns a clone, so edits to it change nothing until the collection is
            // assigned back through the setter.
            get { return _businessLayer.DETCollection.Clone(); }
            set { _businessLayer.DETCollection = value; }
        }

        public DataSet SQLData
        {
            get { return _businessLayer.SqlData; }
        }

        public ArrayList FiltersTemplate
        {
            get { return null; }
            set { throw new NotImplementedException(); }
        }

        public XmlDocument ReplTree
        {
            get { return _businessLayer.ObmetroTree; }
        }

        public DataSet ReplicationTree { get { return _businessLayer.ReplicationTree; } set { _businessLayer.ReplicationTree = value; } }
        public bool IsValidatingDataSuccessfully { get { return _businessLayer.IsValidatingDataSuccessfully; } }

        /// <summary>
        /// Rebuilds the plugin collection. It detaches observer plugins from Host.publisher, clears
        /// the collection, and creates data layer and then business layer plugins from the
        /// configuration for initMode. It then initializes each with Host and recomputes Systems.
        /// It returns false only on an exception; a plugin that fails to create is simply absent.
        /// </summary>
        private bool LoadPlugins(DEMode? initMode)
        {
            try
            {
                //unsubscribe
                foreach (IPlugin p in _pluginsCollection.Values)
                {
                    IObserver o = p as IObserver;
                    if (o != null)
                    {
                        Host.publisher.Detach(o);
                    }
                }
                //clean list plugin
                if (_pluginsCollection.Count > 0)
                {
                    _pluginsCollection.Clear();
                }

                // Data layer plugins are added first. A business plugin sharing a name with one of
                // them makes Add throw inside CreatePlugin, which ends the business layer load.
                CreatePlugin(CyroBexDllConfig.Instance(initMode).DataLayerPlugins, ref _pluginsCollection, "Data Layer");
                CreatePlugin(CyroBexDllConfig.Instance(initMode).BusinessLayerPlugins, ref _pluginsCollection, "Business Layer");

                foreach (IPlugin plugin in from IPlugin plugin in _pluginsCollection.Values where plugin != null select plugin)
                {
                    plugin.Init(Host);
                }

                CheckPlugins();
                // Cleared only on success, so after a failed load, InitPlugin in load-all mode
                // tries again.
                _needReInit = false;

                return true;
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorLoadingPlugins"), ex);
                return false;
            }
        }

        /// <summary>
        /// Compares the full type names of loaded plugins with two required sets, and a set counts
        /// only when all its types are present. E.g. MSSQLTransport, FTPTransport and SyncTransport
        /// without MappingPlugin gives Repl; an empty collection gives None.
        /// </summary>
        private void CheckPlugins()
        {
            string[] obmetroTypes = new[] {
                                       "OBMETRO.MSSQLTransport.Realization.MSSQLTransport",
                                       "OBMETRO.FTPTransport.Realization.FTPTransport"
                                   };
            string[] syncTypes = new[] {
                                       "OBMETRO.MSSQLTransport.Realization.MSSQLTransport",
                                       "OBMETRO.SyncTransport.Realization.SyncTransport",
                                       "OBMETRO.MappingPlugin.Realization.MappingPlugin"
                                   };
            bool checkObmetro = obmetroTypes.Select(obmetroType => _pluginsCollection.
                                                           Cast<DictionaryEntry>().
                                                           Where(obmetroPlugin => obmetroPlugin.Value != null).
                                                           Any(obmetroPlugin => obmetroType == obmetroPlugin.Value.GetType().FullName)).
                                                           All(isFind => isFind);
            bool checkSync = syncTypes.Select(syncType => _pluginsCollection.
                                                           Cast<DictionaryEntry>().
                                                           Where(syncPlugin => syncPlugin.Value != null).
                                                           Any(syncPlugin => syncType == syncPlugin.Value.GetType().FullName)).
                                                           All(isFind => isFind);
            // Both sets present gives ReplAndSync, only the first gives Repl, only the second
            // gives Sync.
            if (checkObmetro)
            {
                if (checkSync)
                {
                    Systems = EnabledSystems.ReplAndSync;
                    return;
                }
            }
            if (checkObmetro)
            {
                Systems = EnabledSystems.Repl;
                return;
            }
            if (checkSync)
            {
                Systems = EnabledSystems.Sync;
                return;
            }
            Systems = EnabledSystems.None;
        }

        /// <summary>
        /// Creates each configured plugin through the shared factory and stores it under its
        /// configured Name. An exception stops the loop and returns false, but plugins added before
        /// it stay in the collection; LoadPlugins ignores the result.
        /// </summary>
        public bool CreatePlugin(List<PluginElement> initPluginsData, ref ListDictionary pluginCollection, string subsysName)
        {
            try
            {
                var factory = PluginFactory.GetUniqueInstance();
                Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("cyroBex", "LoadingPlugins"), subsysName));
                foreach (var cfgItem in initPluginsData)
                {
                    object obj = factory.CreatePlugin(cfgItem.Type, cfgItem.Path);
                    // A plugin that fails to load is not stored, so InitPlugin reports its name as
                    // not found instead of wiring a null transport. A duplicate name makes Add throw
                    // and ends this subsystem's load with false.
                    if (obj != null)
                    {
                        pluginCollection.Add(cfgItem.Name, obj);
                        Log(LogLevel.Info,
                            string.Format(ResourcesManager.Instance().GetMember("cyroBex", "PluginMameTypeVersion"),
                                          ((IPlugin)obj).Name, ((IPlugin)obj).Type, ((IPlugin)obj).Version));
                    }
                    else
                    {
                        Log(LogLevel.Warn,
                            string.Format(ResourcesManager.Instance().GetMember("cyroBex", "PluginTypeVersionNotFound"),
                                          cfgItem.Name, cfgItem.Type));
                    }
                }
            }
            catch (Exception ex)
            {
                Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "ErrorInitPlugins"), subsysName), ex);
                return false;
            }
            return true;
        }

        public bool? NeedInterval(string GroupName)
        {
            return _businessLayer.NeedInterval(GroupName);
        }

        public DateTime FromDate
        {
            get { return _businessLayer.FromDate; }
            set { _businessLayer.FromDate = value; }
        }

        public DateTime ToDate
        {
            get { return _businessLayer.ToDate; }
            set { _businessLayer.ToDate = value; }
        }

        public DateTime GetLastDate(string GroupName)
        {
            return _businessLayer.GetLastDate(GroupName);
        }

        public bool IsCentralOffice
        {
            get { return _businessLayer.IsCenralOffice; }
        }

        public bool IsRecursion
        {
            // This is the only forwarding member that checks _businessLayer for null; it returns
            // false instead of throwing.
            get { return _businessLayer != null && _businessLayer.IsRecursion; }
        }

        public event LogDelegate LogMessage
        {
            add
            {
                _logadapter.LogAddMessage += value;
            }
            remove
            {
                _logadapter.LogAddMessage -= value;
            }
        }

        private void OnLogMessage(ISubjectState state)
        {
            // Each subscriber runs on a thread-pool thread through delegate BeginInvoke, so a slow
            // handler does not hold up Update; completion is not awaited here.
            var all = _logadapter.LogAddMessageSubscribes();
            if (all == null) return;
            foreach (LogDelegate handler in all)
            {
                handler.BeginInvoke(state, MyAsyncCallback, null);
            }
        }

        private void MyAsyncCallback(IAsyncResult ar)
        {
            // The AsyncResult cast recovers the invoked delegate, so EndInvoke runs on it and
            // surfaces any exception the handler threw.
            AsyncResult ar1 = (AsyncResult)ar;
            LogDelegate _delegate = (LogDelegate)ar1.AsyncDelegate;
            try
            {
                _delegate.EndInvoke(ar);
            }
            catch (Exception)
            {
                // A handler that threw is unsubscribed, so it gets no further messages.
                LogMessage -= _delegate;
            }
        }

        public void Update()
        {
            // Reads the publisher's current state instead of receiving it as an argument; with no
            // state there is nothing to forward.
            ISubjectState state = _publish.GetState();
            if (state == null) return;

            bool lockTaken = false;
            try
            {
                // The lock keeps forwarding of one state from interleaving with another. Only
                // states addressed to "Progress" are stamped with the time and passed on; all
                // others return here.
                Monitor.Enter(_logMessageQueue, ref lockTaken);

                if (state.GetAttribute("DstName").ToString() != "Progress") return;
                state.SetAttribute("DateTime", DateTime.Now);
                OnLogMessage(state);
            }
            finally
            {
                if (lockTaken) { Monitor.Exit(_logMessageQueue); }
            }
        }

        public Filials FilialsTasks
        {
            get { return _businessLayer.FilialsTasks; }
            set
            {
                _businessLayer.FilialsTasks = value;
            }
        }

        /// <summary>
        /// Получение задачи и её параметров по мтагентам
        /// Актуальная задача с самой новой датой обновления
        /// </summary>
        public Filial Mt3AgentsTasks
        {
            get
            {
                // Finds the filial for our node whose first task has group type SynchronizationMT,
                // ignoring case. Filials with no tasks never match.
                return FilialsTasks.Find(
                    f =>
                    f.tasks.Length > 0 && f.id == ObmetroHelper.OurNodeId &&
                    f.tasks[0].groupType.Equals(DEMode.SynchronizationMT.ToString(), StringComparison.OrdinalIgnoreCase));
            }
            set
            {
                // Replaces rather than merges: every matching filial for our node is removed, and
                // value is added, with its id forced to our node, only if it has tasks. A value
                // with null or empty tasks therefore just clears the entry.
                var filials = _businessLayer.FilialsTasks;
                filials.RemoveAll(
                    f =>
                    f.tasks.Length > 0 && f.id == ObmetroHelper.OurNodeId &&
                    f.tasks[0].groupType.Equals(DEMode.SynchronizationMT.ToString(), StringComparison.OrdinalIgnoreCase));
                if (value.tasks != null && value.tasks.Length > 0)
                {
                    value.id = ObmetroHelper.OurNodeId;
                    filials.Add(value);
                }
                _businessLayer.FilialsTasks = filials;
            }
        }

        public BusinessObjectCollection GetAllBusinessObjects()
        {
            return _businessLayer.GetAllBusinessObjects();
        }

        public DETCollection GetDafaultDETCollection()
        {
            return _businessLayer.GetDafaultDETCollection();
        }

        public ObmetroLogs GetObmetroLogs()
        {
            return _businessLayer.GetObmetroLogs();
        }

        public ObmetroHistory GetObmetroHistory()
        {
            // History comes from the LogAdapter singleton, not from the business layer.
            return LogAdapter.Instance.ReadHistory();
        }

        public string GetNodeNameById(long nodeID)
        {
            return _businessLayer.GetNodeNameById(nodeID);
        }

        public void LoadObmetroTree()
        {
            _businessLayer.LoadObmetroTree();
        }

        public override object InitializeLifetimeService()
        {
            //MarshalByRefObject требует бесконечную "аренду" (лизинга) объекта для "общения" с другими доменами по умолчанию (via ILease.InitializeLifetimeService)
            //Это означает, что если ваш класс наследуется от MarshalByRefObject то лизинг объекта должен быть бесконечным. Решение заключалось в переопределении метода InitializeLifetimeService данного класса так, чтобы она возвращает null, что и означает бесконечное лизинг.
            return null;
        }

        public string ScanForMTClientDb()
        {
            return _businessLayer.ScanMtClientDb();
        }

        public string GetSyncProtocolPath()
        {
            // Passes the request name "GetProtocolRulesPath" with flag true, wrapped in nested
            // object arrays under index 0. A non-string result makes the cast throw.
            return (string)_businessLayer.GetResultFromDL(0, new object[] { new object[] { "GetProtocolRulesPath", true }, null });
        }
    }
}
