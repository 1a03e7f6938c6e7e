using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.CyroBex.Realization
{
    /// <summary>
    /// Messaging, rules and exchange steps of the business layer that its other parts call.
    /// </summary>
    public sealed partial class BusinessLayer : IObserver
    {
        #region Work with log

        public void Log(LogLevel level, string message)
        {
            Log(level, message, null);
        }

        public void Log(LogLevel level, string message, Exception ex)
        {
            var blSubjectState = new SubjectState();
            blSubjectState.SetAttribute("SrcName", "BusinessLayer");
            blSubjectState.SetAttribute("DstName", "Log");
            blSubjectState.SetAttribute("Level", level);
            blSubjectState.SetAttribute("Message", message);
            if (ex != null)
            {
                blSubjectState.SetAttribute("Exception", ex);
            }
            _publishSubject.SetState(blSubjectState);
        }

        #endregion

        /// <summary>
        /// Sends a state stamped with SrcName "BusinessLayer" and the given attributes, routed as
        /// GetResult routes its requests, but without waiting for an answer.
        /// </summary>
        private void SendMessage(CyroBexSubsystems rcptSubsystem, PluginType pluginType, HybridDictionary attributes)
        {
            var state = new SubjectState();
            state.SetAttribute("SrcName", "BusinessLayer");
            foreach (DictionaryEntry entry in attributes)
            {
                state.SetAttribute(entry.Key.ToString(), entry.Value);
            }

            switch (rcptSubsystem)
            {
                case CyroBexSubsystems.DataLayer:
                    _dataLayer.SendMessageToTransport(state, pluginType);
                    break;
                case CyroBexSubsystems.BusinessLayer:
                    if (pluginType == PluginType.Mapping && _mappingPlugin != null)
                    {
                        state.SetAttribute("DstName", ((IPlugin)_mappingPlugin).Name);
                        _publishSubject.SetState(state);
                    }
                    break;
                case CyroBexSubsystems.General:
                    state.SetAttribute("DstName", pluginType.ToString());
                    _publishSubject.SetState(state);
                    break;
                default:
                    _publishSubject.SetState(state);
                    break;
            }
        }

        /// <summary>
        /// Writes data through the destination transport.
        /// </summary>
        private bool SetData(object data)
        {
            return _dataLayer.SetData(data);
        }

        /// <summary>
        /// Asks the transport for the last timestamps of the groups (the sync transport answers
        /// RequestProtocolVersion with them) and returns the protocol version of its settings.
        /// </summary>
        public SyncProtocolVersion GetProtocolVersion(PluginType pluginType)
        {
            _lastDBTSByGroups = GetResultFromDL(pluginType, new object[] { "RequestProtocolVersion", true }, null) as Dictionary<string, string>;
            return Settings.Instance<SyncTransportSettings>().ProtocolVersion;
        }

        private void SendProtocolVersion(SyncProtocolVersion protocolVersion)
        {
            SendMessageToMapping(new object[] { "ProtocolVersion", protocolVersion });
        }

        /// <summary>
        /// Closes the exchange state of both transports. With saveLastDate the end of the current
        /// date interval is stored as the group's last date.
        /// </summary>
        private void SendSyncReset(bool saveLastDate = false)
        {
            var lastDate = saveLastDate && _groupName != null
                               ? new object[] { "LastDate", new Dictionary<string, DateTime> { { _groupName, ToDate } } }
                               : null;
            SendMessageToDL(PluginType.Source, new object[] { "SyncReset", true }, lastDate);
            SendMessageToDL(PluginType.Destination, new object[] { "SyncReset", true }, lastDate);
        }

        /// <summary>
        /// Moves one portion of the group's data from the source to the destination. False ends
        /// the export: no more data, or a failure, which is marked for the audit.
        /// </summary>
        private bool GetAndSend()
        {
            object data = _dataLayer.GetData(_rules.BusinessObjects);
            if (data == null)
            {
                return false;
            }
            if (data is bool)
            {
                _errorAnalyse = !(bool)data;
                return false;
            }
            if (_mappingPlugin != null && data is DataSet)
            {
                _mappingPlugin.SetDstDataSet(SqlData);
                data = _mappingPlugin.TransformData(data, MappingMode.InternalToExternal);
                if (data == null)
                {
                    return true;
                }
            }
            if (!SetData(data))
            {
                _errorAnalyse = true;
                return false;
            }
            _allSyncExportObjectsEmpty = false;
            return true;
        }

        /// <summary>
        /// Reads the confirmations the sync transport holds and writes them to the database side.
        /// When sending, the sync transport is the destination, so the transports are swapped for
        /// the time of the import.
        /// </summary>
        private void ImportConfirmations()
        {
            bool swap = _actionMode != CyroBexActionMode.GetAndUpdate;
            if (swap)
            {
                _dataLayer.SwapTransport();
            }
            try
            {
                SendMessageToDL(PluginType.Source, new object[] { "SetSyncMode", SyncMode.Confirmation }, null);
                object confirmations = _dataLayer.GetData(null);
                if (confirmations != null && SetData(confirmations))
                {
                    SendMessageToDL(PluginType.Source, new object[] { "UpdateConfirmationLog", true }, null);
                }
                SendMessageToDL(PluginType.Source, new object[] { "SetSyncMode", SyncMode.Data }, null);
            }
            finally
            {
                if (swap)
                {
                    _dataLayer.SwapTransport();
                }
            }
        }

        /// <summary>
        /// Writes confirmations of the database side through the sync transport.
        /// </summary>
        private void ExportConfirmations(DataSet confirmations)
        {
            bool swap = _actionMode == CyroBexActionMode.GetAndUpdate;
            if (swap)
            {
                _dataLayer.SwapTransport();
            }
            try
            {
                SendMessageToDL(PluginType.Destination, new object[] { "SetSyncMode", SyncMode.Confirmation }, null);
                SetData(confirmations);
                SendMessageToDL(PluginType.Destination, new object[] { "SetSyncMode", SyncMode.Data }, null);
            }
            finally
            {
                if (swap)
                {
                    _dataLayer.SwapTransport();
                }
            }
        }

        /// <summary>
        /// Sends the full data of the group to the nodes up and down the tree that are marked for
        /// it, one file set per direction.
        /// </summary>
        private void SendFullReplica()
        {
            CreateOurObmetroLog(true);
            foreach (ObmetroLogs nodes in new[] { _forUpDirection ? _buildUpObmetroLogs : null, _forDownDirection ? _buildDownObmetroLogs : null })
            {
                if (nodes == null)
                {
                    continue;
                }
                SendMessageToDL(PluginType.Source, new object[] { "Mode", "GetFullDataMode" }, null);
                SendMessageToDL(PluginType.Destination, new object[] { "MakeFileName", _ourObmetroLog }, new object[] { "DestFilials", nodes });
                object data;
                while ((data = _dataLayer.GetData(_rules.BusinessObjects)) != null)
                {
                    if (data is bool || !SetData(data))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the replica counters of the nodes whose NewNode flag equals isNew into the
        /// replication history that the graphs are drawn from.
        /// </summary>
        public void CheckReplicsLog(bool isNew)
        {
            foreach (ObmetroLog obmetroLog in _obmetroLogs.GetLogs(isNew))
            {
                var state = new SubjectState();
                state.SetAttribute("SrcName", "BusinessLayer");
                state.SetAttribute("DstName", "Log");
                state.SetAttribute("Level", LogLevel.CheckReplica);
                state.SetAttribute("Message", obmetroLog.ObmetroLastID.ToString(CultureInfo.InvariantCulture));
                state.SetAttribute("NodeID", obmetroLog.ID);
                state.SetAttribute("DateTime", DateTime.Now);
                _publishSubject.SetState(state);
            }
        }

        /// <summary>
        /// Audits an exchange that failed because the other side could not be reached.
        /// </summary>
        private void SendDataForFailLogDataExchangeAuditNoConnect()
        {
            var audit = new LogDataExchangeAudit(AuditState.Audit_State_Fail,
                                                 _actionMode == CyroBexActionMode.MakeAndSend ? AEventTypeForExport : AEventTypeForImport,
                                                 _startTime, DateTime.Now,
                                                 ObmetroHelper.GetDistrNameByID(ObmetroHelper.OurNodeId),
                                                 ObmetroHelper.GetDistrNameByID(ObmetroHelper.ContextId),
                                                 Guid.NewGuid().ToString(), _groupName + "//", AuditReason.Audit_Reason_NoConnect);
            SendSaveLogDataExchangeAudit(audit);
        }

        /// <summary>
        /// Reads the data of one business object of the group from the source for checking.
        /// </summary>
        public void QueryValidatingData(Group group, BusinessObject bo)
        {
            try
            {
                SendMessageToDL(PluginType.Source, new object[] { "GroupName", group.Name }, null);
                var bos = new BusinessObjectCollection();
                bos.Add(bo);
                GetQueryValidatingDataSet = _dataLayer.GetData(bos) as DataSet;
                _isValidatingDataSuccessfully = GetQueryValidatingDataSet != null;
            }
            catch (Exception ex)
            {
                _exceptionOfBL = ex;
                _isValidatingDataSuccessfully = false;
                Log(LogLevel.Error, ex.Message, ex);
            }
        }

        #region Replication rules

        private DETCollection ReadObmetroRules(out Exception exception)
        {
            DETCollection detCollection = null;
            exception = null;
            try
            {
                using (var file = new FileStream(ObmetroHelper.GetConfigPath() + "ReplicationRules.xml", FileMode.Open, FileAccess.Read))
                {
                    detCollection = (DETCollection)RulesSerializer.Deserialize(file);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            return detCollection;
        }

        /// <summary>
        /// Loads the replication rules; a file that can't be read throws.
        /// </summary>
        private void GetReplicationRules()
        {
            Exception exception;
            var detCollection = ReadObmetroRules(out exception);
            if (exception != null)
            {
                throw exception;
            }
            _DETCollection = detCollection;
        }

        private void StoreReplicationRules()
        {
            using (var file = new FileStream(ObmetroHelper.GetConfigPath() + "ReplicationRules.xml", FileMode.Create, FileAccess.Write))
            {
                RulesSerializer.Serialize(file, _DETCollection);
            }
        }

        #endregion
    }
}
