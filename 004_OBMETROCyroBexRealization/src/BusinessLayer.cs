using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using OBMETRO.CyroBex.Specification;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.CyroBex.Realization
{
    /// <summary>
    /// Represents class BusinessLayer
    /// </summary>
    public sealed partial class BusinessLayer : IObserver
    {
        #region Variables
        /// <summary>
        /// A constant flag. Branches that test it are decided when the code is compiled and can
        /// never run.
        /// </summary>
        private const bool IsRulesReceived = false;
        //Constants for Optimization
        private bool _errorAnalyse;

        private bool _mainLDEisUpdted;

        /* Represents objects of datalayer classes */
        // Represents object of class ObmetroLogs 
        ObmetroLogs _obmetroLogs;

        // Represents object of class ObmetroLog 
        ObmetroLog _ourObmetroLog;

        // Represents object of class ObmetroLogs 
        ObmetroLogs _buildUpObmetroLogs = new ObmetroLogs();

        // Represents object of class ObmetroLogs 
        ObmetroLogs _buildDownObmetroLogs = new ObmetroLogs();

        // Represents object of class DataLayer 
        DataLayer _dataLayer;

        // Represents object of class PluginFactory 
        IPluginFactory _pluginFactory;

        // Represents object of class PublishSubject 
        IPublishSubject _publishSubject;

        // Represents object of class Rules 
        Group _rules;

        // Represents object of class ObmetroObjects 
        ObmetroObjects _obmetroObjects;

        // Holds CyroBex action mode state 
        private CyroBexActionMode _actionMode;

        // holds the name of sync setting 
        private string _settings;

        // Represents object of class SubjectState 
        SubjectState _subjectState;

        // Holds the value of ConvertKeyId well-known AppSettings value getting from config file 
        private bool _convertKeyId = false;

        // Represents object of class NotObmetroTables 
        private NotObmetroTables _notObmetroTables;

        // Represents object of class XmlDocument 
        XmlDocument _obmetroTree;

        // Represents object of class Groups 
        Groups _groups;

        // Holds the name of Group class object 
        String _groupName;

        // Represents object of class DETCollection 
        DETCollection _DETCollection;

        // Represents object of class DataExchangeType 
        DataExchangeType _typeDE;

        // Represents object of class DataSet 
        DataSet _sqlData;

        // Holds direction Up value 
        bool _forUpDirection;

        // Holds direction Down value 
        bool _forDownDirection;

        // Holds flag of erroneous business object 
        bool _catchError;

        // Holds value of all erroneous transactions 
        private string _allError;

        // Holds value of first erroneous transaction 
        private string _error;
        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }

        // Holds value of Rplcode for first erroneous transaction 
        private ObmetroErrorCode _obmetroErrorCode = ObmetroErrorCode.UndefinedError;
        private readonly List<string> _logErrors = new List<string>();
        private string _parallelConcurrentThreads = "";
        /// <summary>
        /// An AutoResetEvent goes back to non-signalled after releasing one waiter, so each Set
        /// wakes exactly one waiting thread.
        /// </summary>
        private readonly EventWaitHandle _signalConcurrentThreads = new AutoResetEvent(false);
        // Holds value of ResponceMessage after rollback transaction 
        private bool _responceRollback;

        // Holds value of is set in Core 
        private bool _rollbackNoError;

        // Represents object of class IMappingPlugin 
        IMappingPlugin _mappingPlugin;

        /* holds the Data Exchange Mode */
        // holds CyroBex and/or Transport mode 
        DEMode _DEMode;

        // Holds index of business object
        int _indexBO;

        // Holds value of type Exception 
        Exception _exceptionOfBL;

        // Holds count of business objects for import in current package
        private int _countOfBOforImportInCurentPac;

        // Date from 
        public DateTime FromDate = DateTime.MinValue;

        // Date to 
        public DateTime ToDate;

        // Represents the MT session 
        private DataRow _mtSession;

        /// <summary>
        /// This outer code ties the insert and update audit entries of the main exchange together.
        /// It must hold the same value from InsertLDEAuditSync until UpdateLDEAuditSync.
        /// </summary>
        private string _syncOuterCode = string.Empty;
        // Temp value of OuterCode for LDESync

        private string _syncGetConfirmationOuterCode = string.Empty;
        // Temp value of OuterCode for LDESync

        private string _syncSendConfirmationOuterCode = string.Empty;
        // Temp value of OuterCode for LDESync

        private bool _allSyncExportObjectsEmpty = true;

        /// <summary>
        /// Holds the sizes reported by ResponseSyncFileSize, joined with ';'. It is cleared only
        /// when a MakeAndSend exchange starts.
        /// </summary>
        private string _syncFileSize = string.Empty;

        private string _syncFileSizeErrorMessage = string.Empty;

        private bool _isValidatingDataSuccessfully = true;

        private DateTime _lastDate = DateTime.MinValue;

        static XmlSerializer _rulesSerializer = null;

        // serializer for ObmetroLogs
        private static XmlSerializer _logSerializer;

        // serializer for AllBusinessObjects
        private static XmlSerializer _allBusinessObjectsSerializer;

        // serializer for FilialsTasks
        static XmlSerializer _filialsTasksSerializer;
        #endregion

        #region Fields

        private readonly CyroBexFacade _facade;
        private List<long> _syncDistrList;

        private DateTime _startTime;
        private Dictionary<string, string> _lastDBTSByGroups;
        private string _newLastDBTS;

        /// <summary>
        /// Gets and getAndUpdateTranspor function. Sets false in signature function.
        /// </summary>
        public bool AutoloadConfirms = true;

        #endregion

        /// <summary>
        /// Initializes a new instance of the BusinessLayer class
        /// </summary>    
        public BusinessLayer(IPublishSubject publishSubject, DataLayer dataLayer, CyroBexFacade facade)
            : this(publishSubject, dataLayer)
        {
            // This is set after the chained constructor has finished, so nothing in that
            // constructor can use the facade.
            _facade = facade;
        }
        #region Constructor
        /// <summary>
        /// The instance is attached to the publish subject before its fields are assigned. If the
        /// node settings or the disk check fail, the object stays attached even though the
        /// constructor throws.
        /// </summary>
        public BusinessLayer(IPublishSubject publishSubject, DataLayer dataLayer)
        {
            // attaches class of any type for notification within task 
            publishSubject.Attach(this);
            /* Instantitates classes for notification */
            /* class BusinessLayer is attached to publish subject 
		 * and subscribes to notifications from all subscribing classes */
            // assings an object of type PublishSubject as observer
            _publishSubject = publishSubject;

            // assings an object of type DataLayer 
            _dataLayer = dataLayer;

            // The settings file is found next to the executing assembly, under the assembly file
            // name followed by ".config".
            string cyroBexConfigPath = ObmetroHelper.GetConfigPath(Assembly.GetExecutingAssembly().Location + ".config");

            // Every failure while reading the settings or checking the disks is logged once more
            // below and then rethrown. The constructor therefore never completes with a missing
            // node id or with too little disk space.
            try
            {
                Log(
                    LogLevel.Debug,
                    ResourcesManager.Instance().GetMember("cyroBex", "GettingNodeIdFormConfigFile", true) +
                    cyroBexConfigPath);

                // read ObmetroNodeId from config file
                XmlDocument doc = new XmlDocument();
                doc.Load(cyroBexConfigPath);
                // The settings are read from a custom asmSettings section, not from appSettings.
                XmlNode node = doc.SelectSingleNode("/configuration/asmSettings/add[@key='ObmetroNodeId']");
                if (node != null && node.Attributes != null)
                {
                    // long.Parse throws on a missing or non-numeric value. The exception reaches
                    // the catch below and stops construction.
                    ObmetroHelper.OurNodeId = long.Parse(node.Attributes["value"].Value);
                    Log(LogLevel.Debug, "Node ID = " + ObmetroHelper.OurNodeId.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    Log(
                        LogLevel.Error,
                        ResourcesManager.Instance().GetMember("cyroBex", "ErrorReadingParamObmetroNodeId", true));
                    // A missing ObmetroNodeId is fatal because every identifier conversion and every
                    // audit source or destination depends on it.
                    throw new Exception(ResourcesManager.Instance().GetMember(
                        "cyroBex",
                        "ErrorReadingParamObmetroNodeId",
                        true));
                }

                // read ConvertKeyId from config file
                node = doc.SelectSingleNode("/configuration/asmSettings/add[@key='ConvertKeyId']");
                // A missing ConvertKeyId only causes a warning and falls back to false. A value
                // that is present but is not "true" or "false" makes bool.Parse throw and stops
                // construction.
                if (node != null && node.Attributes != null)
                {
                    _convertKeyId = bool.Parse(node.Attributes["value"].Value);
                    Log(LogLevel.Debug, "ConvertKeyId = " + _convertKeyId);
                }
                else
                {
                    Log(
                        LogLevel.Warn,
                        ResourcesManager.Instance().GetMember("cyroBex", "ErrorReadingParamConvertKeyId", true));
                    _convertKeyId = false;
                }

                // Both the working directory and the temp directory must have room, because
                // exchange files may be written to either of them.
                string[] dirs = {
                    Environment.CurrentDirectory,
                    ObmetroHelper.GetTempPath()
                };
                DriveInfo disk = null;
                foreach (string dir in dirs)
                {
                    // Paths that start with a backslash, such as UNC shares, are skipped, because
                    // DriveInfo cannot be built from a network path.
                    if (!dir.StartsWith(@"\"))
                    {
                        DriveInfo disk1 = new DriveInfo(dir);
                        // With only two directories, this break skips the second check when both
                        // are on the same drive as the one already checked.
                        if (disk != null && disk.Name == disk1.Name)
                        {
                            break;
                        }
                        Log(
                            LogLevel.Debug,
                            string.Format(
                                ResourcesManager.Instance().GetMember("cyroBex", "AvailableFreeDiskSpaceInfo", true),
                                disk1.Name,
                                disk1.TotalFreeSpace));
                        // Integer division rounds down to whole gigabytes, so anything under 1 GB
                        // gives 0 and throws. For example, 900 MB free gives 0 and fails, while
                        // 1.5 GB free gives 1 and passes.
                        if (disk1.TotalFreeSpace / (1024L * 1024 * 1024) < 1) // less than 1GB is free
                        {
                            Log(
                                LogLevel.Error,
                                ResourcesManager.Instance().GetMember("cyroBex", "NotAvailableFreeDiskSpace", true));
                            throw new Exception(ResourcesManager.Instance().GetMember(
                                "cyroBex",
                                "NotAvailableFreeDiskSpace",
                                true));
                        }
                        // Remembers the last drive checked so that the next directory can be
                        // compared with it.
                        disk = disk1;
                    }
                }
            }
            catch (Exception ex)
            {
                Log(
                    LogLevel.Error,
                    ResourcesManager.Instance().GetMember("cyroBex", "ErrorReadingParamsFromConfigFile", true),
                    ex);
                // The original exception is rethrown with its stack trace after being logged.
                throw;
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// This function is called from publish subject when some class 
        /// notifies about it's state and publish subject calls that class's function
        /// </summary>
        public void Update()
        {
            // gets state from publish subject
            ISubjectState state = _publishSubject.GetState();

            // check if there is DstName as property in state object
            if (state.GetAttribute("DstName") != null)
            {
                // checks if DstName is BusinessLayer
                if (((string)(state.GetAttribute("DstName"))) == "BusinessLayer")
                {
                    // Each request attribute is tested on its own, so one message can trigger
                    // several responses. Only the early returns below stop the remaining checks.
                    if (state.GetAttribute("GetLDEAttributes") != null)
                    {
                        string source;
                        try
                        {
                            // Audit attributes fall back to "unknown" when a node name cannot be
                            // resolved, so a lookup failure never blocks the response.
                            source = ObmetroHelper.GetDistrNameByID(ObmetroHelper.ContextId);
                        }
                        catch
                        {
                            source = "unknown";
                        }
                        string destination;
                        try
                        {
                            destination = ObmetroHelper.GetDistrNameByID(ObmetroHelper.OurNodeId);
                        }
                        catch
                        {
                            destination = "unknown";
                        }
                        var res = new ListDictionary {
                            {"source", source},
                            {"destination", destination},
                            {"eventType", AEventTypeForImport}
                        };

                        _publishSubject.ResponseMessage(res);
                    }

                    if (state.GetAttribute("CountOfBOforImport") != null)
                    {
                        _countOfBOforImportInCurentPac = (int)state.GetAttribute("CountOfBOforImport");
                        // A negative count is treated as a signal that nothing changed. The main
                        // audit entry is then closed as successful with a "data is not changed"
                        // message.
                        if (_countOfBOforImportInCurentPac < 0)
                        {
                            SendLDESyncUpdateMessage(
                                _syncOuterCode,
                                AuditState.Audit_State_Success,
                                DateTime.Now,
                                ResourcesManager.Instance().GetMember("cyroBex", "DataIsNotChanged", true),
                                AuditReason.Audit_Reason_NotDataForImport);
                        }
                    }
                    // checks in subject state object
                    // a request for replic.tables as array list
                    if (state.GetAttribute("RequestNotObmetroTables") != null)
                    {
                        // checks in subject state object for direction as attribute
                        string direct;
                        // Without a Direction attribute, this return skips every request that is
                        // checked after this one in the same message.
                        if (state.GetAttribute("Direction") != null)
                        {
                            // holds local direction 
                            direct = (string)state.GetAttribute("Direction");
                        }
                        else
                        {
                            Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "RequiredAttributeDirection", true));
                            return;
                        }

                        // holds reference to ArrayList
                        ArrayList result = new ArrayList();

                        // The stored list is cloned so that the entries added below never end up
                        // in _notObmetroTables itself.
                        if (_notObmetroTables != null)
                            result = (ArrayList)_notObmetroTables.Clone();

                        // filters NotObmetroTables by direction
                        switch (direct)
                        {
                            // "Up" and "Down" add only the non-replicated rule objects whose
                            // action matches that direction.
                            case "Up":
                                {
                                    if (_rules != null && _rules.NotObmetroObjects != null)
                                        foreach (ObmetroObject item in _rules.NotObmetroObjects)
                                        {
                                            // passes only objects with Up action
                                            if (item.Action == ObmetroObjectAction.Up)
                                            {
                                                var notObmetroTable = new NotObmetroTable
                                                {
                                                    Name = item.TableName,
                                                    Description = item.Name
                                                };
                                                result.Add(notObmetroTable);
                                            }
                                        }
                                    break;
                                }
                            case "Down":
                                {
                                    if (_rules != null && _rules.NotObmetroObjects != null)
                                        foreach (ObmetroObject item in _rules.NotObmetroObjects)
                                        {
                                            // passes only objects with Down action
                                            if (item.Action == ObmetroObjectAction.Down)
                                            {
                                                var notObmetroTable = new NotObmetroTable
                                                {
                                                    Name = item.TableName,
                                                    Description = item.Name
                                                };
                                                result.Add(notObmetroTable);
                                            }
                                        }
                                    break;
                                }
                            // "All" adds every non-replicated rule object whose table is not
                            // already among the replicated objects. It reads _obmetroObjects, so that
                            // collection must be set.
                            case "All":
                                {
                                    if (_rules != null && _rules.NotObmetroObjects != null)
                                        foreach (ObmetroObject item in _rules.NotObmetroObjects)
                                        {
                                            // passes only objects except already added in ArrayList
                                            if (!_obmetroObjects.ContainsObject(item.TableName))
                                            {
                                                var notObmetroTable = new NotObmetroTable
                                                {
                                                    Name = item.TableName,
                                                    Description = item.Name
                                                };
                                                result.Add(notObmetroTable);
                                            }
                                        }
                                    break;
                                }
                            // Any other Direction value is logged and ends processing of this
                            // message without sending a response.
                            default:
                                {
                                    // writes messege to log
                                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "IncorrecctAttributeDirection", true));
                                    return;
                                }
                        }

                        // responds with ArrayList of ObmetroObjects to publish subject
                        _publishSubject.ResponseMessage(result);
                    }


                    // checks for a request for local table names
                    // used by MSSQL transport class to get local tables from Rules class
                    if (state.GetAttribute("RequestLocalTables") != null)
                    {
                        // responds with ArrayList of LocalObjects to publish subject
                        _publishSubject.ResponseMessage(_groups._localObjects);

                        // writes message to log
                        Log(
                            LogLevel.Debug,
                            ResourcesManager.Instance().GetMember("cyroBex", "GiveLocalTablesеToMSSQLTranspor", true));
                    }

                    // Check for RollBack request
                    // checks if there is Rollback as property
                    if (state.GetAttribute("Rollback") != null)
                    {
                        // calls Rollbaсk function
                        Rollback((long)state.GetAttribute("Rollback"));
                    }

                    // Check for CyroBex mode request
                    // checks if there is QueryCyroBexMode as property
                    if (state.GetAttribute("QueryCyroBexMode") != null)
                    {
                        try
                        {
                            // sends response back
                            _publishSubject.ResponseMessage(_DEMode);
                        }
                        catch (Exception ex)
                        {
                            // writes message to log
                            Log(
                                LogLevel.Error,
                                String.Format(
                                    ResourcesManager.Instance().GetMember("cyroBex", "ErrorSendingResponseTo", true),
                                    state.GetAttribute("SrcName")),
                                ex);
                            return;
                        }
                    }
                    if (state.GetAttribute("SendSyncConf") != null)
                    {
                        ExportConfirmations((DataSet)(state.GetAttribute("SendSyncConf")));
                    }
                    // Check for CyroBex DET request
                    // checks if there is QueryDET as property
                    if (state.GetAttribute("QueryDET") != null)
                    {
                        try
                        {
                            // sends response back
                            _publishSubject.ResponseMessage(_DETCollection);
                        }
                        catch (Exception ex)
                        {
                            // writes message to log
                            Log(
                                LogLevel.Error,
                                String.Format(
                                    ResourcesManager.Instance().GetMember(
                                        "cyroBex",
                                        "ErrorSendingDETCollection",
                                        true),
                                    state.GetAttribute("SrcName")),
                                ex);
                            return;
                        }
                    }

                    // checks for a request for IsCenralOffice well-known value
                    if (state.GetAttribute("RequestIsCO") != null)
                    {
                        // The returned value is unboxed as a bool, so IsCenralOffice must yield a
                        // boolean.
                        _publishSubject.ResponseMessage((bool)IsCenralOffice);
                    }

                    if (state.GetAttribute("ResponseSyncFileSize") != null)
                    {
                        // Several transport responses may arrive for one exchange. Their sizes are
                        // joined with ';', for example "120;75". Only the last error message is
                        // kept.
                        if (_syncFileSize != string.Empty)
                            _syncFileSize += ";";

                        _syncFileSize += (string)state.GetAttribute("ResponseSyncFileSize");
                        _syncFileSizeErrorMessage = (string)state.GetAttribute("SyncFileSizeErrorMessage");
                    }

                    if (state.GetAttribute("RequestInsertLDEAuditSync") != null)
                    {
                        // Opens the main audit entry for the current mode and action. It must come
                        // before RequestUpdateLDEAuditSync, because that update reuses the outer
                        // code created here.
                        InsertLDEAuditSync(_DEMode, _actionMode);
                    }

                    if (state.GetAttribute("RequestInsertLDEAuditConfirmationSync") != null)
                    {
                        var auditType = (AuditEventType)state.GetAttribute("AuditType");
                        InsertLDEAuditConfirmationSync(auditType);
                    }

                    if (state.GetAttribute("RequestUpdateLDEAuditConfirmationSync") != null)
                    {
                        bool sendMode = (bool)state.GetAttribute("SendMode");
                        bool result = (bool)state.GetAttribute("Result");
                        string fileSize = (string)state.GetAttribute("FileSize");
                        string errorMessage = (string)state.GetAttribute("ErrorMessage");
                        UpdateLDEAuditConfirmationSync(sendMode, result, fileSize, errorMessage);
                    }

                    if (state.GetAttribute("ResponseZeroSyncFileCount") != null)
                    {
                        // An empty download is closed as successful only while this node is
                        // receiving data in CyroBex mode.
                        if (_DEMode == DEMode.Synchronization && _actionMode == CyroBexActionMode.GetAndUpdate)
                        {
                            SendLDESyncUpdateMessage(
                                _syncOuterCode,
                                AuditState.Audit_State_Success,
                                DateTime.Now,
                                ResourcesManager.Instance().GetMember("cyroBex", "NoDataForDownloading", true),
                                AuditReason.Audit_Reason_NotDataForImport);
                        }
                    }

                    if (state.GetAttribute("RequestUpdateLDEAuditSync") != null)
                    {
                        bool result = (bool)state.GetAttribute("Result");
                        // Records whether the main audit entry was closed as successful.
                        _mainLDEisUpdted = result;
                        UpdateLDEAuditSync(_DEMode, _actionMode, result);
                    }

                    if (state.GetAttribute("RecursionMessage") != null)
                    {
                        IsRecursion = (bool)(state.GetAttribute("Recursion"));
                    }
                }

                // checks if catch error for one Business Object is allowed  
                if (_catchError && (string)state.GetAttribute("DstName") == "Log")
                {
                    // checks if Level property exists
                    if (state.GetAttribute("Level") != null)
                    {
                        // gets value of Logs Level property
                        LogLevel level = (LogLevel)state.GetAttribute("Level");

                        // check if this log is an error
                        if (level == LogLevel.Error)
                        {
                            // these variables store just a part error of the current business object
                            string message = string.Empty;
                            string exception = string.Empty;
                            if (state.GetAttribute("Message") != null)
                            {
                                message = state.GetAttribute("Message").ToString();
                            }
                            if (state.GetAttribute("Exception") != null)
                                exception = ((Exception)state.GetAttribute("Exception")).Message;

                            // the error part is combined into a full error of current business object
                            var fullError = message + (String.IsNullOrEmpty(exception) ? "" : "(" + exception + ")") + "; ";
                            // if a full error does not exists yet, it is added in a list of aggregated errors
                            if (!_logErrors.Contains(fullError))
                                _logErrors.Add(fullError);
                        }
                    }
                }

                // checks if catch error for business object is allowed  
                if (_catchError && (string)state.GetAttribute("DstName") == "Log")
                {
                    // check if property exists
                    if (state.GetAttribute("Level") != null)
                    {
                        // gets value of Logs Level property
                        LogLevel level = (LogLevel)state.GetAttribute("Level");

                        // check if this log is an error
                        if (level == LogLevel.Error)
                        {
                            string message = string.Empty;

                            // check if property exists
                            if (state.GetAttribute("SrcName") != null)
                            {
                                // The source module name is put in front, for example "[Transport]
                                // ", so the combined text shows where each error came from.
                                message += string.Format("[{0}] ", state.GetAttribute("SrcName"));
                            }
                            // check if property exists
                            if (state.GetAttribute("Message") != null)
                            {
                                message += state.GetAttribute("Message").ToString();
                            }
                            // check if property exists
                            if (state.GetAttribute("Exception") != null)
                            {
                                message += state.GetAttribute("Exception").ToString();
                            }
                            _allError += message + Environment.NewLine;
                            // The first error is kept only while Error equals the empty string.
                            // Later errors are added to _allError only.
                            if (Error == string.Empty)
                                Error = message;
                            if (state.GetAttribute("ObmetroErrorCode") != null)
                            {
                                _obmetroErrorCode = (ObmetroErrorCode)state.GetAttribute("ObmetroErrorCode");
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// To be able to analyze incoming and outgoing BO tables
        /// </summary>
        /// <param name="objects">incoming or outgoing Business Object</param>
        /// <returns>if incoming or outgoing Business Object not empty</returns>
        private bool IsReplicsTable(Object objects)
        {
            // writes message to log
            Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("cyroBex", "StartingAnalyseReplicatedObjects", true));

            // holds reference to BusinessObject
            DataSet businessObject = (DataSet)objects;

            // checks if number of records contained within BusinessObject are more than zero
            bool tablesLengGreaterThanZero = false;
            // A null or non-DataSet argument also ends up here and returns false instead of
            // throwing.
            try
            {
                foreach (DataTable table in businessObject.Tables)
                {
                    // A single non-empty table is enough to make the result true. The loop does
                    // not stop early.
                    if (table.Rows.Count > 0)
                    {
                        tablesLengGreaterThanZero = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // writes message to log
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorGettingObjects", true), ex);
                return false;
            }

            // writes message to log 
            Log(LogLevel.Info, (tablesLengGreaterThanZero ? ResourcesManager.Instance().GetMember("cyroBex", "AnalysisObjectsForUpDownNodes", true) : ResourcesManager.Instance().GetMember("cyroBex", "NoObjectsForUpDownNodes", true)));

            // returns result of the check
            return tablesLengGreaterThanZero;
        }

        /// <summary>
        /// Converts local Id of business objetc to round Exchange identifier 
        /// </summary>
        /// <param name="ds">business object for the adjustment</param>
        /// <returns>true - the process is successful, false - an error</returns>
        private Boolean MakeLocalId(DataSet ds)
        {
            // writes message to log
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "StartCreationLocalIds", true));

            // goes throug all tables in DataSet
            foreach (DataTable table in ds.Tables)
            {
                // The log table and the deleted-records table carry no business identifiers and
                // are left unchanged.
                if (table.TableName != "obmetroLog" & table.TableName != "DeletedRecords")
                {
                    // Exchange identifiers keep the publishing node id in bits 48 and above and
                    // the local id in the low 48 bits. Only rows published by this node are
                    // reduced to their local id, by masking with 2^48 - 1. For example, with node
                    // 3 and local id 42, the exchange id is 3 * 2^48 + 42 = 844424930132010, and
                    // the mask gives back 42. Rows from other nodes keep their full value. The id
                    // column must hold a long, or the cast throws and the method returns false.
                    try
                    {
                        // checks if calculated value of current publisher node id is equal to our ObmetroNodeId value from config file
                        foreach (var row in from DataRow dr in table.Rows where ((long)dr["id"] >> 48) == ObmetroHelper.OurNodeId select dr)
                        {
                            // sets Id property value of current record to calculated one 
                            row["id"] = (long)row["id"] & 281474976710655;
                        }
                    }
                    catch (Exception ex)
                    {
                        // writes message to log
                        Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorCreationOfLocalIds", true) + table.TableName, ex);
                        // Returns on the first failing table. Tables converted before it stay
                        // converted.
                        return false;
                    }
                }
            }

            // writes message to log
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "CreationOfCompositeIdFinished", true));
            return true;
        }

        private Boolean HasDirectionFilials(string direction)
        {
            // Get filials to be sync

            var result = new ObmetroLogs();

            // The log direction is matched without regard to case.
            foreach (var item in _obmetroLogs.OfType<ObmetroLog>().Where(
                                log => direction.Equals(log.Action, StringComparison.OrdinalIgnoreCase)))
            {
                result.Add(item);
            }

            // Only an exact lowercase "u" fills the upload list. Any other value, including "U",
            // replaces the download list.
            if (direction == "u")
            {
                _buildUpObmetroLogs = result;
            }
            else
            {
                _buildDownObmetroLogs = result;
            }

            // The chosen list is always replaced, even with an empty one, so a previous build does
            // not carry over.
            return result.Count > 0;
        }

        /// <summary>
        /// Inserts the synchronization audit record for the current exchange
        /// </summary>
        /// <param name="mode">data exchange mode</param>
        /// <param name="coreActioin">CyroBex action mode</param>
        private void InsertLDEAuditSync(DEMode mode, CyroBexActionMode coreActioin)
        {
            if (mode == DEMode.Synchronization)
            {
                // MakeAndSend starts a new export entry and also clears the size and error data
                // gathered for the previous exchange.
                if (coreActioin == CyroBexActionMode.MakeAndSend)
                {
                    // assign an outercode
                    _syncOuterCode = Guid.NewGuid().ToString();
                    // send this syncinfo to mt
                    var auditType = AEventTypeForExport;
                    SendLDESyncInsertMessage(_syncOuterCode, auditType);

                    _syncFileSize = string.Empty;
                    _syncFileSizeErrorMessage = string.Empty;
                    _allSyncExportObjectsEmpty = true;

                }
                // GetAndUpdate starts a new import entry but keeps the collected file size data.
                if (coreActioin == CyroBexActionMode.GetAndUpdate)
                {
                    // assign an outercode
                    _syncOuterCode = Guid.NewGuid().ToString();
                    // send this syncinfo to mt
                    var auditType = AEventTypeForImport;
                    SendLDESyncInsertMessage(_syncOuterCode, auditType);
                }
            }
        }

        private void InsertLDEAuditConfirmationSync(AuditEventType auditType)
        {
            if (auditType == AuditEventType.Audit_Type_Get_Confirmations)
            {
                // Confirmations that are received and confirmations that are sent each get their
                // own outer code, so both can be open at the same time.
                _syncGetConfirmationOuterCode = Guid.NewGuid().ToString();
                SendLDESyncInsertMessage(_syncGetConfirmationOuterCode, auditType);
            }

            if (auditType == AuditEventType.Audit_Type_Send_Confirmations)
            {
                _syncSendConfirmationOuterCode = Guid.NewGuid().ToString();
                SendLDESyncInsertMessage(_syncSendConfirmationOuterCode, auditType);
            }
        }

        // Update LDE
        private void UpdateLDEAuditSync(DEMode mode, CyroBexActionMode coreActioin, bool result = false)
        {
            if (mode == DEMode.Synchronization)
            {
                string tempMessage = string.Empty;
                AuditReason reason;
                AuditState state;
                // The success flag decides only the audit state. The reason comes from the file
                // size and error data below.
                if (result)
                {
                    state = AuditState.Audit_State_Success;
                }
                else
                {
                    state = AuditState.Audit_State_Fail;
                }
                if (coreActioin == CyroBexActionMode.MakeAndSend)
                {
                    // Rules for the reason: an error message gives NoObjects with the error as the
                    // text. Sizes without an error give NoErrors with the sizes as the text.
                    // Neither gives NoObjects with an empty text.
                    if (_syncFileSizeErrorMessage == string.Empty)
                    {
                        if (_syncFileSize != string.Empty)
                        {
                            tempMessage = _syncFileSize;
                            reason = AuditReason.Audit_Reason_Success;
                        }
                        else
                        {
                            reason = AuditReason.Audit_Reason_NoDataForObject;
                        }
                    }
                    else
                    {
                        reason = AuditReason.Audit_Reason_NoDataForObject;
                        tempMessage = _syncFileSizeErrorMessage;
                    }

                    SendLDESyncUpdateMessage(_syncOuterCode, state, DateTime.Now, tempMessage, reason);
                }
                if (coreActioin == CyroBexActionMode.GetAndUpdate)
                {
                    if (_syncFileSizeErrorMessage == string.Empty)
                    {
                        if (_syncFileSize != string.Empty)
                        {
                            tempMessage = _syncFileSize;
                            reason = AuditReason.Audit_Reason_Success;
                        }
                        else
                        {
                            reason = AuditReason.Audit_Reason_NoDataForObject;
                        }
                    }
                    else
                    {
                        reason = AuditReason.Audit_Reason_NoDataForObject;
                        tempMessage = _syncFileSizeErrorMessage;
                    }

                    SendLDESyncUpdateMessage(_syncOuterCode, state, DateTime.Now, tempMessage, reason);
                }
            }
        }

        // Update LDE confirmation. Маркер синхронизации о подтверждении обмена
        private void UpdateLDEAuditConfirmationSync(bool sendMode, bool result, string fileSize, string errorMessage)
        {
            string tempMessage = string.Empty;
            AuditReason reason;
            AuditState state;
            if (result)
            {
                state = AuditState.Audit_State_Success;
            }
            else
            {
                state = AuditState.Audit_State_Fail;
            }
            // The same reason rules as for the main exchange, applied to the size and error
            // message passed in by the caller.
            if (errorMessage == string.Empty)
            {
                if (fileSize != string.Empty)
                {
                    tempMessage = fileSize;
                    reason = AuditReason.Audit_Reason_Success;
                }
                else
                {
                    reason = AuditReason.Audit_Reason_NoDataForObject;
                }
            }
            else
            {
                reason = AuditReason.Audit_Reason_NoDataForObject;
                tempMessage = errorMessage;
            }

            // sendMode chooses which confirmation entry is closed. It must match the type used
            // when that entry was opened.
            SendLDESyncUpdateMessage(
                sendMode ? _syncSendConfirmationOuterCode : _syncGetConfirmationOuterCode,
                state,
                DateTime.Now,
                tempMessage,
                reason);
        }

        // Insert an LDE
        private void SendLDESyncInsertMessage(string outercode, AuditEventType eventType)
        {
            string src, dst;
            // For received confirmations the other node is the source. For every other event type
            // this node is the source.
            switch (eventType)
            {
                case AuditEventType.Audit_Type_Get_Confirmations:
                    src = ObmetroHelper.GetDistrNameByID(ObmetroHelper.ContextId);
                    dst = ObmetroHelper.GetDistrNameByID(ObmetroHelper.OurNodeId);
                    break;
                default:
                    src = ObmetroHelper.GetDistrNameByID(ObmetroHelper.OurNodeId);
                    dst = ObmetroHelper.GetDistrNameByID(ObmetroHelper.ContextId);
                    break;
            }

            AuditReason auditReason = AuditReason.Audit_Reason_Success;

            AuditState state = AuditState.Audit_State_Progress;

            // Outside Transport mode this reads _rules.Name, so the rules must be loaded before
            // any CyroBex audit entry is opened.
            string message = _DEMode == DEMode.Transport ? "Confirmation" : (_rules.Name + "//");

            // A null end time marks an entry that is still in progress.
            var logDataExchange = new LogDataExchangeAudit(state, eventType, DateTime.Now, null, src, dst, outercode, message, auditReason);

            SendSaveLogDataExchangeAudit(logDataExchange);
        }
        // Insert an LDE
        private void SendLDESyncInsertMessage(
            DateTime startTime, DateTime endTime, string currBO, List<string> logError, string outercode,
            int coutOfBOforImp, bool updateFlag = false, bool noData = false)
        {

            string message = string.Empty;
            AuditReason auditReason = AuditReason.Audit_Reason_Success;
            AuditState state = AuditState.Audit_State_Fail;
            // Priority: collected errors first, then a successful update, then the no-data case.
            // Without errors or an update, and with noData false, the entry is left in progress.
            if (logError.Count > 0)
            {
                message = string.Format("{0}//{1}//", _groupName, currBO);
                // Each error gets a ';' added after it, for example "grp//obj//err1; ;err2; ;".
                message = logError.Aggregate(message, (current, err) => current + (err + ";"));
                auditReason = AuditReason.Audit_Reason_NoDataForObject;
            }
            else
                if (updateFlag)
                {
                    state = AuditState.Audit_State_Success;
                    message = string.Format("count of BO :{0}", coutOfBOforImp);
                }
                else
                {
                    message = string.Format("{0}//{1}//", _groupName, currBO);
                    if (noData)
                    {
                        state = AuditState.Audit_State_Success;
                        message += ";" + ResourcesManager.Instance().GetMember("cyroBex", "NoDataForDownloading", true);
                        auditReason = AuditReason.Audit_Reason_NoConnect;
                    }
                    else
                        state = AuditState.Audit_State_Progress;
                }
            // Import entries always name the other node as the source and this node as the
            // destination.
            var src = ObmetroHelper.GetDistrNameByID(ObmetroHelper.ContextId);
            var dst = ObmetroHelper.GetDistrNameByID(ObmetroHelper.OurNodeId);


            var logDataExchange = new LogDataExchangeAudit(
                state, AEventTypeForImport, startTime, endTime, src, dst, outercode, message, auditReason);

            SendSaveLogDataExchangeAudit(logDataExchange);
        }
        #endregion
    }
}
