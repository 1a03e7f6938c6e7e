/*
 * Plugs a data-exchange transport into a publish/subscribe host and lets it switch between sync
 * protocol versions. The host calls Init, which attaches the object as an observer. After that,
 * Update reads each published state. Messages addressed to this plugin's assembly name set modes,
 * rebuild the protocol version object, or ask it for data. Error log messages from any source can
 * raise the error flag. ITransport calls (GetData, SendData) go to the current version object
 * according to _syncMode. The internal request helpers send SubjectState messages to the SQLite or
 * MSSQL transport and unpack what GetResult returns. SetContextNodeId must have built _syncVersion
 * before any call that goes to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Specialized;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.SyncTransport.Realization
{
    using System.Reflection;
    /// <summary>
    /// Deriving from MarshalByRefObject lets the host reach this plugin by reference across
    /// application-domain boundaries.
    /// </summary>
    public class SyncTransport : MarshalByRefObject, IPlugin, ITransport, IObserver
    {
        /// <summary>
        /// Serves as Name, so an incoming message is handled as a command only when its DstName
        /// equals this assembly's simple name.
        /// </summary>
        public static readonly string AssemblyName = Assembly.GetAssembly(typeof(SyncTransport)).GetName().Name;

        #region private fields
        /// <summary>
        /// Assigned only when a DataSession message arrives, and exposed through GroupName.
        /// </summary>
        private string _groupName;
        /// <summary>
        /// Set by Update when an error log message mentions a timeout or deadlock. Nothing shown
        /// resets it, and while it is set, SyncReset leaves LastDBTS unchanged.
        /// </summary>
        private bool _hasError;
        private bool _scriptBeforeExec;
        /// <summary>
        /// Zero means the length has not been fetched yet; GetOutercodeLength fills it on first
        /// use.
        /// </summary>
        private int _maxOutercodeLength;
        /// <summary>
        /// Zero means not fetched; RequestIdBPStatusAttribute fills it lazily.
        /// </summary>
        private long _idBPStatusAttribute;
        /// <summary>
        /// Cache for AllDistr; it is refetched whenever it is null or has no rows.
        /// </summary>
        DataTable _dtAllDistr;
        /// <summary>
        /// Static, so every instance shares the publisher given to the most recent Init call.
        /// </summary>
        private static IPublishSubject _publishSubject;
        private IHostEnviroment _hostEnvinrovment;
        /// <summary>
        /// Set by SetSyncMode messages; it picks the branch taken in GetData, SendData and
        /// ClearLog.
        /// </summary>
        private SyncMode _syncMode;

        /// <summary>
        /// Версия синхронизации.
        /// </summary>
        private AbstractVersion _syncVersion;

        /// <summary>
        /// Селектор для обеспечения корректного маршрутоа при смене значений в конфиг файле при работе синхронизации из Дпм/Дпо.
        /// </summary>
        private String _lastContextNodeID;

        /// <summary>
        /// Селектор для обеспечения корректного маршрутоа при смене значений в конфиг файле при работе синхронизации из Дпм/Дпо.
        /// </summary>
        private String _lastSettingName;

        /// <summary>
        /// Нужно ли кешировать путь к файлу регистров.
        /// </summary>
        private bool _separatedFileRegsValue;

        /// <summary>
        /// Путь к файлу с правилами синхронизации.
        /// </summary>
        private String _syncProtocolRulesPath = "";

        /// <summary>
        /// Three states: -1 means not yet asked, then 1 or 0 once the database has answered whether
        /// the column exists.
        /// </summary>
        private int _isHashInOutercodesTable = -1;
        /// <summary>
        /// Filled by CheckIfDBTSinDB; GetProtocolVersion reads it to choose between the database
        /// copy and the settings file copy of the last timestamps.
        /// </summary>
        private bool _isDBTSinDB = false;
        /// <summary>
        /// Per-group last timestamps read from the database; it stays null until a
        /// GetLastDBTSfromDB message arrives.
        /// </summary>
        private Dictionary<string, string> _lastDBTS;

        #endregion

        #region public properties
        public bool HasError
        {
            get { return _hasError; }
        }
        /// <summary>
        /// Holds the boolean answer from the last ResponseScriptBefore call.
        /// </summary>
        public bool ScriptBeforeRes { get; private set; }
        public bool ScriptBeforeExec
        {
            get { return _scriptBeforeExec; }
            set { _scriptBeforeExec = value; }
        }
        public bool IsHashInOutercodesTable
        {
            get
            {
                // The database is asked only once per instance. For example, a true answer becomes
                // 1 through Convert.ToInt16, and Convert.ToBoolean(1) returns true on every later
                // read without another request.
                if (_isHashInOutercodesTable == -1)
                {
                    // The unboxing cast requires GetResult to return a boxed bool; null or any
                    // other type throws.
                    _isHashInOutercodesTable = Convert.ToInt16((bool) IfTableHasColumn("refOutercodes", "hash"));
                }
                return Convert.ToBoolean(_isHashInOutercodesTable);
            }
        }

        public List<String> RegistersObjects { get; set; }
        /// <summary>
        /// Changed only by a SetIsFullSendMode message.
        /// </summary>
        public bool IsFullSend { get; private set; }

        public string GetCurrentPackegePath
        {
            // Dereferences _syncVersion, so it needs SetContextNodeId to have run first.
            get{ return _syncVersion.GetCurrentPackegePath(); }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Observer callback that reads the publisher's current state. Each attribute check below
        /// is independent, so one message can carry several commands, and they run in the order
        /// written.
        /// </summary>
        public void Update()
        {
            ISubjectState state = _hostEnvinrovment.publisher.GetState();
            // Messages without a destination are ignored; this also keeps the ToString calls below
            // from hitting null.
            if (state.GetAttribute("DstName") == null) return;

            // Commands are handled only when the message is addressed to this plugin's Name.
            if (state.GetAttribute("DstName").ToString() == Name)
            {
                if(state.GetAttribute("MergeLog") != null)
                {
                    var sourcePath = (string)state.GetAttribute("sourcePath");
                    var distPath = (string)state.GetAttribute("distPath");

                    // The version object is rebuilt for our own numeric node id only when no
                    // context is set yet or the current context already is that node. A different
                    // node's context stays in place.
                    if (String.IsNullOrEmpty(_lastContextNodeID) ||
                      _lastContextNodeID.Equals(ObmetroHelper.OurNodeId.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase))
                    {
                      SetContextNodeId(ObmetroHelper.OurNodeId.ToString(CultureInfo.InvariantCulture), String.Empty, false, DEMode.Synchronization);
                    }
                    // MergeLog forwards to _syncVersion, so the context check above has to come
                    // first.
                    MergeLog(sourcePath, distPath);

                }

                if (state.GetAttribute("CheckOldFilesbyFileMask") != null)
                {
                    this.CheckOldFilesbyFileMask();
                }


                if (state.GetAttribute("RequestReplicationFolder") != null)
                {
                    ResponseReplicationFolder();
                }

                if (state.GetAttribute("ScriptBeforeExec") != null)
                {
                    // Unboxing the attribute needs a boxed bool.
                    _scriptBeforeExec = (bool)state.GetAttribute("ScriptBeforeExec");
                }

                if (state.GetAttribute("RequestProtocolVersion") != null)
                {
                    GetProtocolVersion();
                }

                if (state.GetAttribute("SetSyncMode") != null)
                {
                    // The attribute must hold a boxed SyncMode value (an unboxing cast); later
                    // mode-dependent calls use this value.
                    _syncMode = (SyncMode)state.GetAttribute("SetSyncMode");
                }
                if (state.GetAttribute("UpdateConfirmationLog") != null)
                {
                    // Passes the message's Exception attribute through; it is null when no
                    // exception was attached.
                    this.ClearLog(state.GetAttribute("Exception"));
                }

                if (state.GetAttribute("RequestDSCollection") != null)
                {
                    // Replies with the schema of the current protocol version.
                    _publishSubject.ResponseMessage(_syncVersion.GetSchema());
                }

                if (state.GetAttribute("SyncReset") != null)
                {
                    // The current version object is closed before the stored dates and timestamps
                    // are changed.
                    ResetState();
                    if (state.GetAttribute("LastDate") != null)
                    {
                        Dictionary<string, DateTime> tmp = (Dictionary<string, DateTime>) state.GetAttribute("LastDate");
                        // The getter builds a new dictionary on every call, so the dates are set
                        // on one copy that is then stored back.
                        Dictionary<string, DateTime> lastToDateTime = SettingsGetUniqueInstance().LastToDateTime;
                        // Merges the incoming dates into the stored ones: existing keys are
                        // overwritten and new keys are added. Stored keys missing from the message
                        // are kept.
                        foreach (KeyValuePair<string, DateTime> pair in tmp)
                        {
                            if (lastToDateTime.ContainsKey(pair.Key))
                            {
                                lastToDateTime[pair.Key] = pair.Value;
                            }
                            else
                            {
                                lastToDateTime.Add(pair.Key, pair.Value);
                            }
                        }
                        // Writing the property back is what stores the merged dictionary in the
                        // settings.
                        SettingsGetUniqueInstance().LastToDateTime = lastToDateTime;
                    }
                    // if state contains NewLastDBTS - update LastDBTS
                    if (state.GetAttribute("NewLastDBTS") != null)
                    {
                        string newLastTS = (string)state.GetAttribute("NewLastDBTS");
                        string group = (string)state.GetAttribute("GroupName");
                        // While the error flag is set, the group's last timestamp is not moved
                        // forward.
                        if (!_hasError)
                        {
                            Dictionary<string, string> lastDBTS = SettingsGetUniqueInstance().LastDBTS;
                            if (lastDBTS.ContainsKey(group))
                            {
                                lastDBTS[group] = newLastTS;
                            }
                            else
                            {
                                lastDBTS.Add(group, newLastTS);
                            }
                            SettingsGetUniqueInstance().LastDBTS = lastDBTS;
                        }
                        // Save is reached only when NewLastDBTS is present, and it runs whether or
                        // not the timestamp was updated.
                        SettingsGetUniqueInstance().Save();
                    }
                }

                if (state.GetAttribute("SetContextNodeId") != null)
                {
                    // The message must also carry SetContextNodeSettings, CheckSyncDirectory and
                    // DEMode. Without them, the ToString call or the unboxing casts throw.
                    SetContextNodeId(
                        state.GetAttribute("SetContextNodeId").ToString(),
                        state.GetAttribute("SetContextNodeSettings").ToString(),
                        (bool)state.GetAttribute("CheckSyncDirectory"),
                        (DEMode)state.GetAttribute("DEMode")
                    );
                }
                if (state.GetAttribute("SetSyncProtocolRulesPath") != null)
                {
                    // This is processed after the SetContextNodeId branches, so a path sent in the
                    // same message is applied only at the next version rebuild.
                    _syncProtocolRulesPath = (string)state.GetAttribute("SetSyncProtocolRulesPath");
                }
                if (state.GetAttribute("RequestUsingContextDir") != null)
                {
                    var deMode = (DEMode) state.GetAttribute("DEMode");

                    // On node 1, a positive ContextId takes over. For example, OurNodeId 1 with
                    // ContextId 5 gives 5, while OurNodeId 7 gives 7 whatever the ContextId is.
                    var ourNodeId = ObmetroHelper.OurNodeId == 1
                                          ? (ObmetroHelper.ContextId > 0 ? ObmetroHelper.ContextId : ObmetroHelper.OurNodeId)
                                          : ObmetroHelper.OurNodeId;
                    // Only Synchronization mode uses the numeric id; the other modes use
                    // ContextString as the context key.
                    var contextOurNodeId = deMode.Equals(DEMode.Synchronization)
                                             ? ourNodeId.ToString(CultureInfo.InvariantCulture)
                                             : ObmetroHelper.ContextString;

                    SetContextNodeId(contextOurNodeId,
                        (string)state.GetAttribute("SetContextNodeSettings"),
                        (bool)state.GetAttribute("CheckSyncDirectory"), (DEMode)state.GetAttribute("DEMode")
                    );
                }

                if (state.GetAttribute("DataSession") != null)
                {
                    try
                    {
                        // A GroupName that is not a string makes the cast throw, and the exception
                        // is wrapped in a localized message.
                        _groupName = (String)state.GetAttribute("GroupName");
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ResourcesManager.Instance().GetMember(
                                                                "solriTor", "NotDetermineGrpup", true), ex);

                    }
                }

                // The file log is updated only in SynchronizationMT mode.
                if (state.GetAttribute("UpdateFileLog") != null && CurrentDeMode == DEMode.SynchronizationMT)
                {
                    _syncVersion.UpdateLog((String)state.GetAttribute("UpdateFileLog"));
                }

                if (state.GetAttribute("SetIsFullSendMode") != null)
                {
                    IsFullSend = (bool)state.GetAttribute("SetIsFullSendMode");
                }

                // This check exists only for protocol 3.0 in SynchronizationMT mode and needs the
                // business-object list in the message.
                if (state.GetAttribute("RequestCheckDataForMt") != null && CurrentDeMode == DEMode.SynchronizationMT
                    && _syncVersion is Version_3_0 && state.GetAttribute("BOs") != null)
                {
                    // Replies through the publisher with the result of the 3.0 data check for the
                    // given business objects.
                    _hostEnvinrovment.publisher.ResponseMessage(((Version_3_0)_syncVersion).CheckDataForMT((ArrayList)state.GetAttribute("BOs")));
                }

                if (state.GetAttribute("CloseAndWaitArchiving") != null && _syncVersion is Version_3_0)
                {
                    ((Version_3_0) _syncVersion).CloseAndWaitArchiving();
                }

                // запрос на проверку местоположения lastDBTS (в файле или в бд)
                if (state.GetAttribute("GetLastDBTSfromDB") != null)
                {
                    // Refreshes _isDBTSinDB and _lastDBTS, which a later RequestProtocolVersion
                    // will use.
                    CheckIfDBTSinDB();
                }
                if (state.GetAttribute("SetAlternativeWorkDirectory") != null)
                {
                    // Once this is non-empty, SetContextNodeId skips its sync-directory check.
                    AlternativeWorkDirectory = state.GetAttribute("SetAlternativeWorkDirectory").ToString();
                }
                if (state.GetAttribute("CheckOldFilesInLog") != null)
                {
                    if (String.IsNullOrEmpty(_lastContextNodeID) ||
                        _lastContextNodeID.Equals(ObmetroHelper.OurNodeId.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase))
                    {
                        SetContextNodeId(ObmetroHelper.OurNodeId.ToString(CultureInfo.InvariantCulture), String.Empty, false, DEMode.Synchronization);
                    }
                    // Only the 1.2.1 protocol object supports CheckOldFiles; for other versions
                    // the request does nothing.
                    if (_syncVersion is Version_1_2_1)
                    {
                        ((Version_1_2_1)_syncVersion).CheckOldFiles();
                    }
                }
                // запрос для получения протокола обслуживания
                if (state.GetAttribute("GetProtocolRulesPath") != null)
                {
                    // When no version object exists yet, the reply is an empty string.
                    string path = String.Empty;
                    if (_syncVersion != null)
                    {
                      path = _syncVersion._sprFilePath;
                    }
                    _hostEnvinrovment.publisher.ResponseMessage(path);
                }
            }

            // Apart from commands, only Log and Progress messages go past this point.
            if (state.GetAttribute("DstName").ToString() != "Log" && state.GetAttribute("DstName").ToString() != "Progress") return;

            // Only error-level log entries whose exception text contains "timeout" or "deadlock",
            // compared in lower case, set the error flag.
            if (state.GetAttribute("DstName").ToString() == "Log")
                if (state.GetAttribute("Level") != null && (LogLevel)state.GetAttribute("Level") == LogLevel.Error)
                    if (state.GetAttribute("Exception") != null)
                        if (state.GetAttribute("Exception").ToString().ToLower().Contains("timeout") || state.GetAttribute("Exception").ToString().ToLower().Contains("deadlock"))
                            _hasError = true;
        }

        /// <summary>
        /// Handles RequestReplicationFolder by making sure a version object exists for the current
        /// ContextString context.
        /// </summary>
        private void ResponseReplicationFolder()
        {
            // Here the context is compared with `ObmetroHelper.ContextString`, not with the
            // numeric node id, and the mode passed is `DEMode`'s default value.
            if (String.IsNullOrEmpty(_lastContextNodeID) ||
                _lastContextNodeID.Equals(ObmetroHelper.ContextString, StringComparison.OrdinalIgnoreCase))
            {
                SetContextNodeId(ObmetroHelper.ContextString, String.Empty, false, default(DEMode));
            }
        }

        /// <summary>
        /// Configures the settings for the given context and mode. It builds a new version object
        /// when the context, settings name, mode or SeparatedFileRegisters value differs from the
        /// cached ones. It can then check that the sync directory exists.
        /// </summary>
        private void SetContextNodeId(string contextNodeId, string settings, bool checkDir, DEMode deMode)
        {
            // Runs on every call, so the node settings are applied even when the version object is
            // reused.
            Settings.Instance<SyncTransportSettings>(contextNodeId, deMode).SetNodeSettings(settings);
            // On the first call _lastContextNodeID is null, so the condition is true and a version
            // object is always built.
            if (_lastContextNodeID != contextNodeId ||
                _lastSettingName != settings ||
                CurrentDeMode != deMode ||
                Settings.Instance<SyncTransportSettings>().SeparatedFileRegisters != _separatedFileRegsValue)
            {
                try
                {
                    // Maps the configured protocol to a version class. Any other value is logged
                    // and thrown, so _syncVersion is replaced only for the two supported versions.
                    switch (SettingsGetUniqueInstance().ProtocolVersion)
                    {
                        case SyncProtocolVersion.Version_1_2_1:
                            _syncVersion = new Version_1_2_1(this, contextNodeId);
                            break;
                        case SyncProtocolVersion.Version_3_0_1:
                            _syncVersion = new Version_3_0(this, contextNodeId);
                            break;
                        default:
                            Log(LogLevel.Error, ResourcesManager.Instance().GetMember(
                                "solriTor", "VersionSyncProtocolError", true));
                            throw new Exception(ResourcesManager.Instance().GetMember(
                                "solriTor", "VersionSyncProtocolError", true));
                    }
                    // Init gets the rules path held at this moment; SetSyncProtocolRulesPath only
                    // affects later rebuilds.
                    _syncVersion.Init(_syncProtocolRulesPath);

                }
                catch (Exception ex)
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ConfigFileIsDamage", true), ex);
                    // The failure is rethrown before the cached values below are updated, so the
                    // next call with the same arguments tries the rebuild again.
                    throw;
                }
                // These cached values are updated only after a successful build and Init, and they
                // are what the next call compares against.
                _lastContextNodeID = contextNodeId;
                _lastSettingName = settings;
                CurrentDeMode = deMode;
                _separatedFileRegsValue = Settings.Instance<SyncTransportSettings>().SeparatedFileRegisters;
            }
            // The directory is checked only when the caller asks for it and no alternative work
            // directory has been set.
            if (String.IsNullOrEmpty(AlternativeWorkDirectory) && checkDir )
            {
                string syncDirectory = Settings.Instance<SyncTransportSettings>().Path;
                // An empty path only logs a warning here, but Directory.Exists returns false for
                // it, so the check below still throws.
                if (string.IsNullOrEmpty(syncDirectory) || syncDirectory == "")
                {
                    Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember(
                        "solriTor", "SyncDirNotSpecified", true), contextNodeId, settings, Settings.Instance<SyncTransportSettings>().ConfigPath));
                }
                // A missing directory stops the call with a localized error that includes the
                // path.
                if (!Directory.Exists(syncDirectory))
                {
                    throw new Exception(string.Format(ResourcesManager.Instance().GetMember(
                       "solriTor", "SyncDirNotExist", true), syncDirectory));
                }
            }
        }

        /// <summary>
        /// In Confirmation mode the confirmation log is updated, in Data mode the data log is
        /// cleared, and in any other mode nothing happens.
        /// </summary>
        private void ClearLog(object obj)
        {
            switch (_syncMode)
            {
                case SyncMode.Confirmation:
                    _syncVersion.UpdateConfirmationLog(obj);
                    break;
                case SyncMode.Data:
                    _syncVersion.ClearLog(obj);
                    break;
            }
        }

        private void GetProtocolVersion()
        {
            // Once CheckIfDBTSinDB has found the timestamps in the database, it returns the
            // dictionary read from there; otherwise it returns the one kept in the settings.
            _publishSubject.ResponseMessage(_isDBTSinDB ? (object)_lastDBTS : SettingsGetUniqueInstance().LastDBTS);
        }

        #region IPlugin

            /// <summary>
            /// Returns the form's Type, not an instance; the owner argument is not used.
            /// </summary>
            public object Configure(object owner)
            {
                return typeof(ConfigForm);
            }

            /// <summary>
            /// Must run before anything else: it stores the host, shares its publisher through the
            /// static field, subscribes this object so Update gets called, and creates the register
            /// list.
            /// </summary>
            public void Init(IHostEnviroment host)
            {
                _hostEnvinrovment = host;
                _publishSubject = host.publisher;
                _publishSubject.Attach(this);
                RegistersObjects = new List<string>();
            }

            /// <summary>
            /// Compared with DstName in Update and sent as SrcName on every outgoing message.
            /// </summary>
            public string Name
			{
                get {
					return AssemblyName; 
			}
            }

            public String[] FileMask
            {
                // Semicolons separate the masks, and empty parts are dropped; for example,
                // "*.xml;;*.zip" gives two masks.
                get { return Settings.Instance<SyncTransportSettings>().FileMask.Split(new[]{';'}, StringSplitOptions.RemoveEmptyEntries); }
            }

            public String Type
            {
                get { return GetType().ToString(); }
            }

            public void UnLoad()
            {
            }

            public object Version
            {
                // Reads the version of the assembly that defines the runtime type.
                get { return System.Reflection.Assembly.GetAssembly(GetType()).GetName().Version; }
            }


        #endregion

        #region ITransport
            public string GroupName
            {
                get
                {
                    return _groupName;
                }
            }
            
            /// <summary>
            /// The mode set through SetSyncMode decides whether data, confirmation or schema is
            /// returned. Any other mode returns null.
            /// </summary>
            public Object GetData(object boArray)
            {
                switch (_syncMode)
                {
                    case SyncMode.Data:
                        return _syncVersion.GetData(boArray);
                    case SyncMode.Confirmation:
                        return _syncVersion.GetConformation();
                    case SyncMode.Schema:
                        return _syncVersion.GetSchema();
                    default:
                        return null;
                }
           }

            /// <summary>
            /// In Data mode the buffer goes to the version object. In Confirmation mode it is sent
            /// only under TransportMode output.
            /// </summary>
            public bool SendData(object Buffer)
            {
                switch (_syncMode)
                {
                    case SyncMode.Data:
                        return _syncVersion.SendData(Buffer);
                    case SyncMode.Confirmation:
                        if (SettingsGetUniqueInstance().SyncOutputMode == SyncOutputMode.TransportMode)
                        {
                            return _syncVersion.SendConformation(Buffer);
                        }
                        break;
                }
                // Reached in Schema mode, and in Confirmation mode when output is not
                // TransportMode, so those cases report success without sending anything.
                return true;
            }

            protected ArrayList AnalyseObjectForWrite()
            {
                return null;
            }

            protected ArrayList AnalyseObjects()
            {
                return null;
            }
     
        /// <summary>
        /// Closes the current version but keeps both the reference and the cached selector values,
        /// so SetContextNodeId with unchanged arguments will not build a new object.
        /// </summary>
        protected bool ResetState()
        {
            if (_syncVersion != null)
            {
              _syncVersion.Close();
            }
            return true;
        }

        /// <summary>
            /// Оповещает клиентов о событии.
            /// </summary>
            /// <param name="Level">Уровень оповещения.</param>
            /// <param name="Message">Текст оповещения.</param>
            public virtual void Log(LogLevel Level, string Message)
            {
                // Resolves to the three-parameter overload: C# prefers the candidate that needs no
                // default value filled in.
                Log(Level, Message, null);
            }

            /// <summary>
            /// Оповещает клиентов о событии.
            /// </summary>
            /// <param name="Level">Уровень оповещения.</param>
            /// <param name="Message">Текст оповещения.</param>
            /// <param name="Ex">Объект исключения.</param>
            public virtual void Log(LogLevel Level, string Message, Exception Ex)
            {
                // Builds a Log-addressed message. Its own Update call ignores it unless the level
                // is Error and the exception text matches.
                ISubjectState state = new SubjectState();

                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", "Log");
                state.SetAttribute("Level", Level);
                state.SetAttribute("Message", Message);

                if (Ex != null)
                    state.SetAttribute("Exception", Ex);

                _publishSubject.SetState(state);
            }

            /// <summary>
            /// Same as the overload above, but it always adds MsgCode, which may be null.
            /// </summary>
            public virtual void Log(LogLevel level, string message, Exception ex = null, string exceptionID = null)
            {
                ISubjectState state = new SubjectState();

                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", "Log");
                state.SetAttribute("Level", level);
                state.SetAttribute("Message", message);
                state.SetAttribute("MsgCode", exceptionID);

                if (ex != null)
                    state.SetAttribute("Exception", ex);

                _publishSubject.SetState(state);
            }

            public int GetEnumIdByCodeKey(string codeKey)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("enumCKey", codeKey);
                // The answer must be a boxed int; null makes the unboxing cast throw.
                return (int)_hostEnvinrovment.publisher.GetResult(state);
            }

            /// <summary>
            /// Blocks until the database transport returns a result and stores it in
            /// ScriptBeforeRes. The answer must be a boxed bool.
            /// </summary>
            public void ResponseScriptBefore(string storProcName, bool abortIfFail, string path)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("ScriptBefore", storProcName);
                state.SetAttribute("ScriptBeforePath", path);
                ScriptBeforeRes = (bool)_hostEnvinrovment.publisher.GetResult(state);
            }

            /// <summary>
            /// Sent to the business layer with SetState; no answer is expected.
            /// </summary>
            public void SendCountOfBOforImport(int cuntOfBOforImport)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", "BusinessLayer");
                state.SetAttribute("CountOfBOforImport", cuntOfBOforImport);
                _hostEnvinrovment.publisher.SetState(state);
            }

            /// <summary>
            /// A null answer is returned as an empty string.
            /// </summary>
            public string GetCommandForAS()
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestCommandFromMT", true);
                var result = _publishSubject.GetResult(state);
                return result != null ? result.ToString() : String.Empty;
            }

            /// <summary>
            /// The same state is published with SetState and then used for GetResult. The result is
            /// unboxed to T, so its runtime type must match T exactly.
            /// </summary>
            public T GetConstant<T>(string codeKey)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestConstant", true);
                state.SetAttribute("CodeKey", codeKey);
                state.SetAttribute("Type", typeof(T));
                _publishSubject.SetState(state);
                return (T) _publishSubject.GetResult(state);
            }
        #endregion
        #region public methods
            /// <summary>
            /// Looks up one column value by another through the database transport. With genNew,
            /// the transport is also told it may generate a new value.
            /// </summary>
            internal object GetFieldValue(string tableName,string colName, string resColName, object value, bool genNew=false)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestSQLValue", true);
                state.SetAttribute("TableName", tableName);
                state.SetAttribute("SearchCol", colName);
                state.SetAttribute("ResCol", resColName);
                // A single value is wrapped in a one-column, one-row table named after the search
                // column, because the transport takes a table as the search value.
                if (!(value is DataTable))
                {
                    DataTable table = new DataTable();
                    DataColumn col = new DataColumn(colName);
                    table.Columns.Add(col);
                    DataRow row=table.NewRow();
                    row[colName] = value;
                    table.Rows.Add(row);
                    state.SetAttribute("SearchValue", table);
                }
                else
                {
                    state.SetAttribute("SearchValue", value);
                }
                state.SetAttribute("GenNew", genNew);
                // When a table was passed in, the raw result is returned unchanged.
                object result = _publishSubject.GetResult(state);
                if (!(value is DataTable))
                {
                    EnumerableRowCollection<DataRow> res =
                        ((DataTable) result).AsEnumerable();
                    // Uses object.Equals, so the boxed types must match. For example, a boxed long
                    // 42 in the result does not match an int 42 that was passed in.
                    DataRow val = res.FirstOrDefault(c => c[colName].Equals(value));
                    // No matching row gives 0 instead of null. For example, searching 42 returns
                    // the first matching row's value in the result column.
                    result = (val == null) ? 0 : val[resColName];
                }
                return result;
            }
            
            internal int GetOutercodeLength()
            {
                // If the transport answers 0, the cache stays at its unknown marker and the next
                // call asks again.
                if (_maxOutercodeLength == 0)
                {
                    SubjectState state = new SubjectState();
                    state.SetAttribute("SrcName", Name);
                    state.SetAttribute("DstName", DestTransportName);
                    state.SetAttribute("RequestOutercodeLength", true);
                    object res = _publishSubject.GetResult(state);
                    _maxOutercodeLength = (Int32)res;
                }
                return _maxOutercodeLength;
            }

            /// <summary>
            /// Sends the document table and search column to the database transport and returns its
            /// table answer. A non-table answer becomes null.
            /// </summary>
            internal DataTable GetPDARouteCode(DataTable docs, string searchCol)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestSQLValue", true);
                state.SetAttribute("PDARouteCode", true);
                state.SetAttribute("SearchCol", searchCol);
                state.SetAttribute("SearchValue", docs);
                object res = _publishSubject.GetResult(state);
                return res as DataTable;
            }

            /// <summary>
            /// Asks the database transport to search a table for the given ids; a non-table answer
            /// becomes null.
            /// </summary>
            internal DataTable GetSearchTable(string tableName, string colForSearch, DataTable idsForSearch)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestTableSearch", true);
                state.SetAttribute("TableName", tableName);
                state.SetAttribute("Columns" , colForSearch);
                state.SetAttribute("idsForSearch", idsForSearch);
                object res = _publishSubject.GetResult(state);
                return res as DataTable;
            }         
            
            internal object RequestIdBPStatusAttribute()
            {
                if (_idBPStatusAttribute == 0)
                {
                    SubjectState state = new SubjectState();
                    state.SetAttribute("SrcName", Name);
                    state.SetAttribute("DstName", DestTransportName);
                    state.SetAttribute("RequestIdBPStatusAttribute", true);
                    // The answer must be a boxed long; an answer of 0 leads to another request on
                    // the next call.
                    _idBPStatusAttribute = (long)_publishSubject.GetResult(state);
                }
                return _idBPStatusAttribute;
            }
            
            /// <summary>
            /// Returns the transport's answer as it comes, without casting.
            /// </summary>
            internal object RequestTable(string tableName, string[] cols)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestTable", true);
                state.SetAttribute("TableName", tableName);
                state.SetAttribute("Columns", cols);
                return _publishSubject.GetResult(state);
            }

            /// <summary>
            /// Published with SetState; no result is read.
            /// </summary>
            internal void SendBaseCurrency(string outercode)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("BaseCurrency", outercode);
                _publishSubject.SetState(state);
            }

            /// <summary>
            /// Returns the untyped answer; IsHashInOutercodesTable unboxes it as a bool.
            /// </summary>
            internal object IfTableHasColumn(string tableName, string columnName)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestIfTableHasColumn", true);
                state.SetAttribute("TableName", tableName);
                state.SetAttribute("ColumnName", columnName);
                return _publishSubject.GetResult(state);
            }

            internal DateTime GetOldOpDateForDoc(string outercodeDoc, string docType)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestOldOpDateForDoc", outercodeDoc);
                state.SetAttribute("DocType", docType);
                // The answer must be a boxed DateTime; null throws.
                return (DateTime)_publishSubject.GetResult(state);
            }

            internal void SendLogDataExchangeAuditFail(DateTime beginDate, string description)
            {
                string opName = "DEX";
                string userName = "DEX";
                AuditEventType auditEventType = AuditEventType.Normal;
                AuditReason auditReason = AuditReason.TimeSync;
                DateTime? recordDate = beginDate;
                // The operation and user names are fixed, the record date equals the begin date,
                // and each entry gets a new GUID.
                LogDataExchangeAudit log = new LogDataExchangeAudit(AuditState.Modify, auditEventType, beginDate, recordDate, opName, userName, Guid.NewGuid().ToString(), description, auditReason);

                SendSaveLogDataExchangeAudit(log);
            }

            /// <summary>
            /// This message has no SrcName, so it does not follow the addressing pattern of the
            /// other helpers.
            /// </summary>
            private void SendSaveLogDataExchangeAudit(LogDataExchangeAudit log)
            {
                ISubjectState state = new SubjectState();
                state.SetAttribute("DstName", "Log");
                state.SetAttribute("SaveLogDataExchangeAudit", log);
                _publishSubject.SetState(state);
            }

            internal bool CheckIfDocNotExists(string innercodeDoc)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestCheckIfDocNotExists", innercodeDoc);
                // The answer must be a boxed bool.
                return (bool)_publishSubject.GetResult(state);
            }

            internal DataTable AllDistr
            {
                get
                {
                    // An empty cached table counts as missing, so an empty answer is requested
                    // again on the next access.
                    if (_dtAllDistr == null || _dtAllDistr.Rows.Count.Equals(0))
                    {
                        SubjectState state = new SubjectState();
                        state.SetAttribute("SrcName", Name);
                        state.SetAttribute("DstName", DestTransportName);
                        state.SetAttribute("GetAllDistr", true);
                        _dtAllDistr = (DataTable)_publishSubject.GetResult(state);
                    }
                    return _dtAllDistr;
                }
            }

            // запрос на проверку наличия lastdbts в бд
            private void CheckIfDBTSinDB()
            {
                // Cleared first, so a reply without the IsDBTSinDB key leaves the database copy
                // unused.
                _isDBTSinDB = false;
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestCheckIfDBTSinDB", true);
                // The reply must be a ListDictionary; a null reply throws when Contains is called
                // on it.
                ListDictionary dictionary = (ListDictionary)_publishSubject.GetResult(state);
                if (dictionary.Contains("IsDBTSinDB"))
                {
                    _isDBTSinDB = (bool)dictionary["IsDBTSinDB"];
                }
                // Without the LastDBTSfromDB key, an empty dictionary is stored, so the database
                // branch of GetProtocolVersion returns no groups.
                _lastDBTS = dictionary.Contains("LastDBTSfromDB")
                                ? (Dictionary<string, string>)dictionary["LastDBTSfromDB"]
                                : new Dictionary<string, string>();
            }

            /// <summary>
            /// Published to the database transport with the business-partner outercode.
            /// </summary>
            internal void SendLogDataExchangeAuditBpOutercodeDoubles(string bpOutercode)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("SendLogDataExchangeAuditBpOutercodeDoubles", bpOutercode);
                _publishSubject.SetState(state);
            }

            /// <summary>
            /// Published to the database transport with the business object name.
            /// </summary>
            internal void UpdateTypeSetTable(string boName)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("UpdateTypeSetTable", boName);
                _publishSubject.SetState(state);
            }

            /// <summary>
            /// Publishes a message built by the caller unchanged.
            /// </summary>
            public void SendMessage(ISubjectState msg)
            {
                _publishSubject.SetState(msg);
            }

            public bool CheckRowHasDoubleInOutercodesForDocs(string outercode, string docName)
            {                
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestCheckRowHasDoubleInOutercodesForDocs", true);
                state.SetAttribute("docOutercode", outercode);
                state.SetAttribute("docName", docName);
                var res= _publishSubject.GetResult(state);
                // A null answer is treated as "no duplicate".
                if (res!=null)
                    return (bool)res;
                return false;
            }

            /// <summary>
            /// A null answer counts as "not found".
            /// </summary>
            public bool CheckInnercodeInDb(string innercode, string tableName)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("RequestCheckInnercodeInDb", true);
                state.SetAttribute("innercode", innercode);
                state.SetAttribute("tableName", tableName);
                var res = _publishSubject.GetResult(state);
                if (res != null)
                    return (bool)res;
                return false;
            }

            /// <summary>
            /// Changed only after a successful rebuild in SetContextNodeId. It decides
            /// DestTransportName and whether the MT-only commands run.
            /// </summary>
            public DEMode CurrentDeMode { get; private set; }

            /// <summary>
            /// Set through a SetAlternativeWorkDirectory message; when non-empty it turns off the
            /// sync directory check.
            /// </summary>
            public string AlternativeWorkDirectory { get; private set; }

            /// <summary>
            /// Every settings read and write in this class goes through this accessor.
            /// </summary>
            public SyncTransportSettings SettingsGetUniqueInstance()
            {
                return Settings.Instance<SyncTransportSettings>();
            }

            /// <summary>
            /// Контроль очистки папки от старых файлов по маске
            /// </summary>
            public void CheckOldFilesbyFileMask()
            {
                // Uses the configured sync path and retention period.
                _syncVersion.CheckOldFilesbyFileMask(Settings.Instance<SyncTransportSettings>().Path, Settings.Instance<SyncTransportSettings>().RetentionPeriod);
            }

            /// <summary>
            /// Forwards to the current version object, so SetContextNodeId must have built one.
            /// </summary>
            public void MergeLog(string sourcePath, string distPath)
            {
                _syncVersion.MergeLog(sourcePath, distPath);
            }

            /// <summary>
            /// The hashing is done by the current protocol version.
            /// </summary>
            public byte[] ComputeHashBytes(string input)
            {
                return _syncVersion.ComputeHashBytes(input);
            }
        #endregion
        #region Private methods
            private string DestTransportName
            {
                get
                {
                    // Every database request goes to the SQLite transport in SynchronizationMT mode and to
                    // the MSSQL transport in all other modes.
                    return CurrentDeMode != DEMode.SynchronizationMT
                               ? "obmetro_MSSQLTransport"
                               : "obmetro_SQLiteTransport";
                }
            }
            /// <summary>
            /// Sent to the transport chosen by the current mode.
            /// </summary>
            internal bool TableExists(string tablename)
            {
                SubjectState state = new SubjectState();
                state.SetAttribute("SrcName", Name);
                state.SetAttribute("DstName", DestTransportName);
                state.SetAttribute("TableExists", true);
                state.SetAttribute("tableName", tablename);
                object res = _publishSubject.GetResult(state);
                // Both null and false mean the table does not exist.
                return res != null && (bool) res;
            }
        #endregion
    #endregion
}
}
