/*
 * Maps business-object datasets between an application and a sync protocol, working as a plugin
 * attached to a host publisher and talking to other plugins only through SubjectState messages
 * routed by SrcName and DstName. Messages addressed to this plugin's Name arrive in Update and
 * pick the protocol version, which builds the AbstractVersion object that does the real mapping.
 * SortData pairs incoming datasets with rule business objects, and TransformData fixes the mapping
 * direction, finds the destination dataset and hands the data to that version object. Init must
 * run before anything that publishes, and a version message must arrive before SortData or
 * TransformData, because both use the version object. New ids, the CO flag and field lookups come
 * from other plugins on request, and ids are cached in batches.
 */
namespace OBMETRO.MappingPlugin.Realization
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;

    using OBMETRO.SharedInterfaces.Realization;
    using OBMETRO.SharedInterfaces.Specification;

    /// <summary>
    /// Implements the plugin, observer and mapping interfaces at once, so the host can load it,
    /// notify it and call it for mapping; deriving from MarshalByRefObject lets calls reach it by
    /// reference across application domains.
    /// </summary>
    public class MappingPlugin : MarshalByRefObject, IPlugin, IObserver, IMappingPlugin
    {
        #region Constants and Fields

        /// <summary>
        /// Number of ids asked for in each refill request; callers use one id per call until the
        /// batch runs out.
        /// </summary>
        private const int _countNewIds = 100;

        /// <summary>
        /// Taken from the assembly name and used as SrcName on every outgoing message; Update only
        /// handles messages whose DstName equals it.
        /// </summary>
        private readonly string _name = Assembly.GetAssembly(typeof(MappingPlugin)).GetName().Name;

        /// <summary>
        /// Null until InitVersion runs for a known protocol version; SortData and TransformData
        /// read it without a check.
        /// </summary>
        private AbstractVersion _version;

        private IPublishSubject _publishSubject;

        /// <summary>
        /// Holds the target set by SetDstDataSet for incoming mapping, but an outgoing
        /// TransformData replaces it with the ArrayList of protocol datasets from the transport.
        /// </summary>
        private object _dstDataSet;

        /// <summary>
        /// Cached batch of ids, also filled by GetNewIdsByTable; null means the next request must
        /// refill it.
        /// </summary>
        private DataTable _newIds;

        private DataTable _newIdsByCO;

        private string _mappingRulePath = "";

        /// <summary>
        /// Null means unknown, so IsCO asks the business layer again; InitVersion resets it.
        /// </summary>
        private bool? _isCO = null;

        /// <summary>
        /// One id batch per table name; an entry is removed once its last row is used.
        /// </summary>
        private readonly Dictionary<string, DataTable> _newIdsDictionary = new Dictionary<string, DataTable>();

        #endregion

        #region Properties

        public SyncProtocolVersion ProtocolVersion { get; private set; }

        public bool IsCrossProtocolMapping { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Offers no configuration object to the host.
        /// </summary>
        public object Configure(object owner)
        {
            return null;
        }

        /// <summary>
        /// Keeps the publisher for all later messages and attaches this observer so the publisher
        /// can call Update; a null host leaves the plugin without a publisher.
        /// </summary>
        public void Init(IHostEnviroment host)
        {
            if (host != null)
            {
                this._publishSubject = host.publisher;
                host.publisher.Attach(this);
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
        }

        public DataTable ClassifierTypes { get; set; }

        /// <summary>
        /// Keeps the order of Rules: for each rule business object it takes the first dataset whose
        /// name equals the mapped name, ignoring case, and skips rules that have no match. For
        /// example, rules A and B with only B's mapped dataset present give a one-item list. The
        /// MainTable and Action tags are added only when missing, so values already set on a
        /// dataset are kept.
        /// </summary>
        public object SortData(object Data, object Rules, MappingMode MapMode)
        {
            this.Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("galneVia", "StartSortingData"), "galneVia.StartSortingData");
            var retObject = new ArrayList();

            this._version.InternalMappingMode = MapMode;

            foreach (BusinessObject bo in (BusinessObjectCollection)Rules)
            {
                var boMappedName = this._version.Mapper.GetMappedBONames(bo.Name);
                foreach (DataSet dataSet in (ArrayList)Data)
                {
                    if (dataSet.DataSetName.ToLower() == boMappedName.ToLower())
                    {
                        // The main table name comes from mapping the dataset's first table and
                        // taking the first name returned.
                        var tableName = this._version.Mapper.GetMappedBOTablesNames(dataSet.Tables[0].TableName, boMappedName.ToLower())[0];

                        if (!dataSet.ExtendedProperties.ContainsKey("MainTable"))
                        {
                            dataSet.ExtendedProperties.Add("MainTable", tableName);
                        }

                        if (!dataSet.ExtendedProperties.ContainsKey("Action"))
                        {
                            dataSet.ExtendedProperties.Add("Action", bo.Action);
                        }

                        retObject.Add(dataSet);

                        break;
                    }
                }
            }

            // An empty result is logged as a warning rather than debug, but the empty list is
            // still returned.
            this.Log(retObject.Count > 0 ? LogLevel.Debug : LogLevel.Warn, ResourcesManager.Instance().GetMember("galneVia", retObject.Count > 0 ? "DataSortedSuccessfully" : "DataNotSorted"), retObject.Count > 0 ? "galneVia.DataSortedSuccessfully" : "galneVia.DataNotSorted");

            return retObject;
        }

        /// <summary>Transform data</summary>
        /// <param name="Data">Data</param>
        /// <param name="MapMode">Mapping mode</param>
        /// <returns>Transformed data</returns>
        public object TransformData(object Data, MappingMode MapMode)
        {
            this.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("galneVia", "StartTransformationData"), "galneVia.StartTransformationData");
            try
            {
                // Both confirm modes fold into their base direction here, and the confirm part is
                // kept separately in MapConfirm; any other mode leaves the direction set by an
                // earlier call.
                switch (MapMode)
                {
                        // DATA BY PROTOCOL ==> APPLICATION
                    case MappingMode.ExternalToInternalConfirm:
                    case MappingMode.ExternalToInternal: 
                       this._version.InternalMappingMode = MappingMode.ExternalToInternal;
                        break;

                        // DATA BY APPLICATION ==> PROTOCOL
                    case MappingMode.InternalToExternal:
                    case MappingMode.InternalToExternalConfirm:
                        this._version.InternalMappingMode = MappingMode.InternalToExternal;
                        break;
                }

                this._version.MapConfirm = MapMode == MappingMode.InternalToExternalConfirm || MapMode == MappingMode.ExternalToInternalConfirm;

                switch (this._version.InternalMappingMode)
                {
                    case MappingMode.ExternalToInternal:
                        {
                            // Incoming data is written into the dataset given earlier through
                            // SetDstDataSet.
                            this._version.DstDataSet = this._dstDataSet;

                            // This is a special case. When the user have renamed/deleted BO for all nodes,
                            // we can take name or id from package.
                            this._version.Mapper.CurrentBOName = ((DataSet)Data).DataSetName;
                        
                            break;
                        }
                    
                    case MappingMode.InternalToExternal:
                        {
                            // Asks the sync transport for its whole collection of protocol
                            // datasets on every outgoing call, then picks the one named like the
                            // source business object.
                            var msg = new SubjectState();
                            msg.SetAttribute("SrcName", this.Name);
                            msg.SetAttribute("DstName", "obmetro_SyncTransport");
                            msg.SetAttribute("RequestDSCollection", true);

                            this._dstDataSet = this._publishSubject.GetResult(msg);
                            this._version.DstDataSet = null;

                            foreach (DataSet ds in (ArrayList)this._dstDataSet)
                            {
                                var boName = ((DataSet)Data).DataSetName;
                                string boMappedName;

                                // In confirm mode the data's own name is compared without mapping;
                                // otherwise the mapped business object name is used.
                                if (MapMode == MappingMode.InternalToExternalConfirm)
                                {
                                    boMappedName = boName;
                                }
                                else
                                {
                                    boMappedName = this._version.Mapper.GetMappedBONames(boName);
                                }

                                var boDstName = ds.DataSetName;
                                if (boDstName.ToLower() == boMappedName.ToLower())
                                {
                                    this._version.DstDataSet = ds;
                                    this._version.Mapper.CurrentBOName = boName;

                                    break;
                                }
                            }

                            // With no matching protocol dataset the error is logged and null is
                            // returned, so no transformation happens.
                            if (this._version.DstDataSet == null)
                            {
                                this.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("galneVia", "BOIsAbsentInProtocol"), ((DataSet)Data).DataSetName), "galneVia.BOIsAbsentInProtocol");
                                return null;
                            }

                            break;
                        }
                }

                ((DataSet)this._version.DstDataSet).CaseSensitive = true;
                ((DataSet)Data).CaseSensitive = true;

                // The version object's result replaces Data and is what the caller gets back.
                Data = this._version.TransformData(Data);
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast or a missing version object, is logged
                // with the mode name and turned into null, so callers get null for both failure
                // paths.
                this.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("galneVia", "TransformDataComparingDataError") + MapMode.ToString() + ". ", "galneVia.TransformDataComparingDataError", ex);
                return null;
            }

            this.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("galneVia", "DataComparedSuccessfully"), "galneVia.DataComparedSuccessfully");
            
            return Data;
        }

        /// <summary>
        /// Takes effect for the next incoming TransformData unless an outgoing call replaces the
        /// field first.
        /// </summary>
        public void SetDstDataSet(object Data)
        {
            this._dstDataSet = Data;
        }

        public string Type
        {
            get
            {
                return this.GetType().ToString();
            }
        }

        public void UnLoad()
        {
            // NO OPERATION REQUIRED
        }

        /// <summary>
        /// Each attribute is checked on its own in a fixed order, so one message may set the
        /// version, the rule path and the cross-protocol flag together.
        /// </summary>
        public void Update()
        {
            // INCOMING MESSAGE STATE OBJECT CONTAIN FOLLOWING ATTRIBUTES:
            // SRC - SOURCE (PLUGIN FROM WHICH IS THIS MESSAGE/MESSAGE CAME)
            // DST - DESTINATIONE (PLUGIN/ASSEBLY TO WHICH IS MESSAGE/MESSAGE SENDED).
            if (this._publishSubject == null)
            {
                return;
            }

            ISubjectState state = this._publishSubject.GetState();

            if (state.GetAttribute("DstName") != null && (string)state.GetAttribute("DstName") == this.Name)
            {
                if (state.GetAttribute("ProtocolVersion") != null)
                {
                    this.ProtocolVersion = (SyncProtocolVersion)state.GetAttribute("ProtocolVersion");
                    // Only version 3.0.1 rebuilds the version object right away; for other
                    // versions that waits for a SetContextNodeId message.
                    if (this.ProtocolVersion == SyncProtocolVersion.Version_3_0_1)
                    {
                        this.InitVersion();
                    }
                }

                // Rebuilds the version object for the current ProtocolVersion, which also clears
                // the cached CO flag and id batch.
                if (state.GetAttribute("SetContextNodeId") != null)
                {
                    this.InitVersion();
                }

                // The path is used only by the next InitVersion; because it is read after the
                // version attributes, a path sent in the same message does not reach their
                // rebuild.
                if (state.GetAttribute("SetMappingRulePath") != null)
                {
                    this._mappingRulePath = (string)state.GetAttribute("SetMappingRulePath");
                }

                // Any non-null value sets the flag to true; nothing here sets it back to false.
                if (state.GetAttribute("SetIsCrossProtocolMapping") != null)
                {
                    this.IsCrossProtocolMapping = true;
                }
            }
        }

        /// <summary>
        /// Protocol values other than the two listed leave the current version object in place.
        /// Only the CO flag and the general id batch are reset; the CO batch and the per-table
        /// batches are kept.
        /// </summary>
        private void InitVersion()
        {
            switch (this.ProtocolVersion)
            {
                case SyncProtocolVersion.Version_1_2_1:
                    this._version = new Version1_2_1();
                    this._version.Init(this, this._mappingRulePath, ObmetroHelper.ContextId);
                    break;
                case SyncProtocolVersion.Version_3_0_1:
                    this._version = new Version_3_0();
                    this._version.Init(this, this._mappingRulePath);
                    break;
            }

            this._isCO = null;
            this._newIds = null;
        }

        #endregion

        public object Version
        {
            get
            {
                Assembly ass = Assembly.GetAssembly(this.GetType());
                return ass.GetName().Version;
            }
        }

        /// <summary>
        /// Falls back to a dot when the transport settings give no separator.
        /// </summary>
        public string DecimalSeparator
        {
            get
            {
                var decimalSeparator = Settings.Instance<SyncTransportSettings>().GetDecimalSeparator();
                if (string.IsNullOrEmpty(decimalSeparator))
                {
                    return ".";
                }

                return decimalSeparator; 
            }
        }

        /// <summary>
        /// Looks up a value without asking for a new one to be generated.
        /// </summary>
        public object GetFieldValue(string tableName, string colName, string resColName, object value)
        {
            return this.GetFieldValue(tableName, colName, resColName, value, false);
        }

        /// <summary>
        /// The lookup goes to the SQLite transport for protocol 3.0.1 and to the MSSQL transport
        /// otherwise. A single value is wrapped in a one-row table whose only column is colName.
        /// The reply row whose colName equals that value gives the resColName cell, or null when no
        /// row matches; for example, value 5 returns the result column of the row holding 5. A
        /// DataTable passed in is sent as it is, and the raw reply is returned.
        /// </summary>
        public object GetFieldValue(string tableName, string colName, string resColName, object value, bool genNew, string classifierCodeKey = "")
        {
            var msg = new SubjectState();
            msg.SetAttribute("SrcName", this.Name);
            msg.SetAttribute("DstName", this.ProtocolVersion == SyncProtocolVersion.Version_3_0_1 ? "obmetro_SQLiteTransport" : "obmetro_MSSQLTransport");
            msg.SetAttribute("RequestSQLValue", true);
            msg.SetAttribute("TableName", tableName);
            msg.SetAttribute("SearchCol", colName);
            msg.SetAttribute("ResCol", resColName);
            if (!(value is DataTable))
            {
                var tbl = new DataTable();
                var col = new DataColumn(colName);
                tbl.Columns.Add(col);

                DataRow row = tbl.NewRow();

                row[colName] = value;
                tbl.Rows.Add(row);

                msg.SetAttribute("SearchValue", tbl);
            }
            else
            {
                msg.SetAttribute("SearchValue", value);
            }

            msg.SetAttribute("GenNew", genNew);
            msg.SetAttribute("classifierCodeKey", classifierCodeKey);

            var retVal = this._publishSubject.GetResult(msg);
            if (!(value is DataTable))
            {
                var dRow = ((DataTable)retVal).AsEnumerable().FirstOrDefault(c => c[colName].Equals(value));
                retVal = dRow != null ? dRow[resColName] : null;
            }
            return retVal;
        }

        /// <summary>
        /// The distributor batch for the given flag is refilled when empty even if a table name is
        /// given, and then the table batch is used. Each call takes and removes the first row, so
        /// with a batch of 100 the 101st call starts a new request.
        /// </summary>
        public object GetNewIdsByDistr(bool isCODistr, string tableName = "")
        {
            if (!isCODistr && this._newIds == null)
            {
                this.GenerateRequestNewIdByDistr(isCODistr);
            }

            if (isCODistr && this._newIdsByCO == null)
            {
                this.GenerateRequestNewIdByDistr(isCODistr);
            }

            object value;
            if (!string.IsNullOrEmpty(tableName)) 
            {
                if (!this._newIdsDictionary.ContainsKey(tableName))
                {
                    this.GenerateRequestNewIdByDistrAndTable(tableName);
                }

                // Removing the entry once it is empty makes the next call for this table request a
                // new batch.
                value = this._newIdsDictionary[tableName].Rows[0]["id"];
                this._newIdsDictionary[tableName].Rows.RemoveAt(0);
                if (this._newIdsDictionary[tableName].Rows.Count == 0)
                {
                    this._newIdsDictionary.Remove(tableName);
                }
                return value;
            }

            if (isCODistr)
            {
                value = this._newIdsByCO.Rows[0]["id"];
                this._newIdsByCO.Rows.RemoveAt(0);
                if (this._newIdsByCO.Rows.Count == 0)
                {
                    this._newIdsByCO = null;
                }
            }
            else
            {
                value = this._newIds.Rows[0]["id"];
                this._newIds.Rows.RemoveAt(0);
                if (this._newIds.Rows.Count == 0)
                {
                    this._newIds = null;
                }
            }
            
            return value;
        }

        /// <summary>
        /// Shares the general id batch with GetNewIdsByDistr(false) but fills it from the SQLite
        /// transport, so ids fetched by one method can be handed out by the other until the batch
        /// is used up.
        /// </summary>
        public object GetNewIdsByTable()
        {
            if (this._newIds == null)
            {
                var msg = new SubjectState();
                msg.SetAttribute("SrcName", this.Name);
                msg.SetAttribute("DstName", "obmetro_SQLiteTransport");
                msg.SetAttribute("RequestNewIdsForMT", true);
                msg.SetAttribute("Count", _countNewIds);

                this._newIds = (DataTable)this._publishSubject.GetResult(msg);
            }

            var value = this._newIds.Rows[0]["id"];
            this._newIds.Rows.RemoveAt(0);
            if (this._newIds.Rows.Count == 0)
            {
                this._newIds = null;
            }

            return value;
        }

        /// <summary>
        /// The flag chooses which cache the reply fills and is sent so the transport knows which
        /// kind of ids to make.
        /// </summary>
        private void GenerateRequestNewIdByDistr(bool isCODistr)
        {
            var msg = new SubjectState();
            msg.SetAttribute("SrcName", this.Name);
            msg.SetAttribute("DstName", "obmetro_MSSQLTransport");
            msg.SetAttribute("RequestNewIdsByDistr", true);
            msg.SetAttribute("Count", _countNewIds);
            msg.SetAttribute("isCODistributor", isCODistr);
            if (isCODistr)
            {
                this._newIdsByCO = (DataTable)this._publishSubject.GetResult(msg);
            }
            else
            {
                this._newIds = (DataTable)this._publishSubject.GetResult(msg);
            }
        }

        /// <summary>
        /// The request is published with SetState and then sent with GetResult, and only the table
        /// from the final GetResult is kept. An existing empty entry gets the rows copied in and
        /// accepted; a missing entry is added as returned; an entry that still has rows is left
        /// unchanged.
        /// </summary>
        private void GenerateRequestNewIdByDistrAndTable(string tableName)
        {
            var msg = new SubjectState();
            msg.SetAttribute("SrcName", this.Name);
            msg.SetAttribute("DstName", "obmetro_MSSQLTransport");
            msg.SetAttribute("GetNewIdsByTableName", true);
            msg.SetAttribute("TableName", tableName);
            msg.SetAttribute("Count", _countNewIds);

            this._publishSubject.SetState(msg);
            this._publishSubject.GetResult(msg);
            var res = (DataTable)this._publishSubject.GetResult(msg);

            if(this._newIdsDictionary.ContainsKey(tableName))
            {
                if (this._newIdsDictionary[tableName].Rows.Count == 0)
                {
                    foreach (DataRow row in res.Rows)
                    {
                        var dataRow = this._newIdsDictionary[tableName].NewRow();
                        dataRow.BeginEdit();
                        foreach (DataColumn col in res.Columns)
                        {
                            dataRow[col.ColumnName] = row[col.ColumnName];
                        }

                        dataRow.EndEdit();
                        this._newIdsDictionary[tableName].Rows.Add(dataRow);
                    }
                    this._newIdsDictionary[tableName].AcceptChanges();

                    return;
                }
            }
            else
            {
                this._newIdsDictionary.Add(tableName, res);
            }
        }

        /// <summary>
        /// The business layer is asked once; the answer is cached until InitVersion clears it.
        /// </summary>
        public bool IsCO()
        {
            if (this._isCO == null)
            {
                var msg = new SubjectState();
                msg.SetAttribute("SrcName", this.Name);
                msg.SetAttribute("DstName", "BusinessLayer");
                msg.SetAttribute("RequestIsCO", true);

                this._isCO = (bool)this._publishSubject.GetResult(msg);
            }

            return this._isCO.Value;
        }

        /// <summary>
        /// Publishes the entry to the "Log" destination; the exception is attached only when one is
        /// given.
        /// </summary>
        public void Log(LogLevel level, string message, string code, Exception ex)
        {
            var msg = new SubjectState();
            msg.SetAttribute("SrcName", this.Name);
            msg.SetAttribute("DstName", "Log");
            msg.SetAttribute("Level", level);
            msg.SetAttribute("Message", message);
            msg.SetAttribute("MsgCode", code);
            if (ex != null)
            {
                msg.SetAttribute("Exception", ex);
            }

            this._publishSubject.SetState(msg);
        }

        /// <summary>
        /// Publishes the message without waiting for a reply.
        /// </summary>
        public void SendMessage(SubjectState msg)
        {
            this._publishSubject.SetState(msg);
        }

        /// <summary>
        /// Sends the message and returns whatever the receiving plugin answers.
        /// </summary>
        public object GetResult(SubjectState msg)
        {
            return this._publishSubject.GetResult(msg);
        }

        /// <summary>
        /// Shortcut for log entries that carry no exception.
        /// </summary>
        private void Log(LogLevel logLevel, string message, string code)
        {
            this.Log(logLevel, message, code, null);
        }
    }
}
