/*
 * Runs one replication pass of this business layer, chosen by _actionMode: MakeAndSend exports
 * delta batches through GetAndSend, Full sends a complete replica, and GetAndUpdate imports
 * batches from the data layer. The import path first calls SortBusinessObjects to fetch the schema
 * and order the business objects so parent tables come before their children. It then holds a
 * named lock for each batch while it pulls a data set, maps it and writes it with SetData. It also
 * keeps audit records per table set in shared fields such as _logErrors and
 * _countOfBOforImportInCurentPac. SortBusinessObjectsByDependencies and GetSortedGroup apply
 * further ordering rules to business object collections; GetSortedGroup returns a copy of the
 * rules carrying the new order.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using SharedInterfaces.Realization;

#endregion

namespace OBMETRO.CyroBex.Realization
{
    /// <summary>
    /// Class of the Business Layer subsystem objects
    /// </summary>
    public sealed partial class BusinessLayer : IObserver
    {
        /// <summary>
        /// Starts the synchronization.
        /// </summary>
        /// <param name="priority">Priority</param>
        /// <returns>The result of the replication</returns>
        private bool Synchronization(int priority)
        {
            // Any mode other than the three handled here skips the switch and returns true.
            switch (_actionMode)
            {
                case CyroBexActionMode.MakeAndSend:
                    // The source plugin is switched to GetDataMode first, so every later export
                    // step in this branch runs in that mode.
                    SendMessageToDL(PluginType.Source,
                                    new object[] {new object[] {"Mode", "GetDataMode"}});
                    // Only Synchronization mode prepares a fresh delta; in other modes the loop
                    // below sends whatever GetAndSend still has.
                    if (_DEMode == DEMode.Synchronization)
                    {
                        // The sync state, the business object index and both direction flags are
                        // reset before the delta is built, so nothing from an earlier run is
                        // carried into it.
                        SendSyncReset();
                        _indexBO = 0;
                        _forUpDirection = false;
                        _forDownDirection = false;
                        // The protocol version is read from the destination plugin and passed on
                        // before SendDeltaData runs.
                        var protocolVersion = GetProtocolVersion(PluginType.Destination);
                        SendProtocolVersion(protocolVersion);
                        SendDeltaData();

                        // With nothing queued the run counts as a success: an audit record with
                        // QueueIsEmpty text is sent and the method returns true without entering
                        // the send loop.
                        if (IsQueueEmpty())
                        {
                            Log(LogLevel.Info,
                                ResourcesManager.Instance().GetMember("cyroBex", "QueueIsEmpty"));
                            SendLDESyncUpdateMessage(_syncOuterCode, AuditState.Audit_State_Success, DateTime.Now,
                                                     ResourcesManager.Instance().
                                                         GetMember("cyroBex", "QueueIsEmpty"),
                                                     AuditReason.Audit_Reason_Null);
                            return true;
                        }

                        // When AutoloadConfirms is set, confirmations are imported before the
                        // export loop runs.
                        if (AutoloadConfirms)
                        {
                            ImportConfirmations();
                        }
                    }

                    // GetAndSend is called until it returns false. After each true result, the
                    // source plugin gets a ClearLog request for _groupName.
                    while (true)
                    {
                        if (GetAndSend())
                        {
                            Log(LogLevel.Debug,
                                ResourcesManager.Instance().GetMember("cyroBex", "StartClearLog"));
                            SendMessageToDL(PluginType.Source,
                                            new[]
                                                {
                                                    new object[] {"ClearLog", "true"},
                                                    new object[] {"GroupName", _groupName}
                                                });
                            Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("cyroBex", "ClearLogOk"));
                        }
                        else
                        {
                            break;
                        }
                    }

                    // _errorAnalyse is not set in this method. When it is set, the audit is
                    // updated and the flag is cleared before returning false, so the next run does
                    // not report the same error.
                    if (_errorAnalyse)
                    {
                        UpdateLDEAuditSync(_DEMode, _actionMode);
                        _errorAnalyse = false;
                        return false;
                    }

                    // Есть пустые задания на выгрузку из ФЦ - весь БО не выгружен
                    if (_DEMode == DEMode.Synchronization &&
                        _actionMode == CyroBexActionMode.MakeAndSend && _allSyncExportObjectsEmpty)
                    {
                        // This success record is sent in addition to any earlier ones; the branch
                        // still goes on to the cleanup below and the method returns true.
                        SendLDESyncUpdateMessage(_syncOuterCode, AuditState.Audit_State_Success, DateTime.Now,
                                                 ResourcesManager.Instance().GetMember("cyroBex", "NoDataForExport"),
                                                 AuditReason.Audit_Reason_Null);
                    }

                    // The cached log and subject state are dropped after every MakeAndSend run,
                    // and both plugins are told to flush lazily buffered data.
                    _ourObmetroLog = null;
                    _subjectState = null;
                    SendMessageToDL(PluginType.DestinationAndSource, new object[] {new object[] {"MessagePutLazyData", true}});
                    break;

                case CyroBexActionMode.Full:
                    // Both direction flags are set from HasDirectionFilials with "u" and "d"
                    // before SendFullReplica runs.
                    _forUpDirection = HasDirectionFilials("u");
                    _forDownDirection = HasDirectionFilials("d");
                    SendFullReplica();
                    // ResetNewStatus runs only after the full replica has been sent.
                    ResetNewStatus();
                    _ourObmetroLog = null;
                    _subjectState = null;
                    SendMessageToDL(PluginType.DestinationAndSource,
                                    new[] {new object[] {"MessagePutLazyData", true}});
                    break;
                case CyroBexActionMode.GetAndUpdate:
                    // globalResult is set back to true for every batch, so the method returns
                    // false only when the batch that ended the loop failed to send.
                    bool globalResult = true;
                    object sortedData;

                    // Only Synchronization and Confirmation continue; every other mode returns
                    // false. As a result, the import loop below runs only when _DEMode was
                    // Synchronization at this check.
                    if (_DEMode == DEMode.Synchronization || _DEMode == DEMode.Confirmation)
                    {
                        SendSyncReset();

                        // Confirmation mode always imports confirmations, and then returns true
                        // without importing any data.
                        if (AutoloadConfirms || _DEMode == DEMode.Confirmation)
                        {
                            ImportConfirmations();
                        }

                        if (_DEMode == DEMode.Confirmation)
                        {
                            // Синхронизация с ПЛ
                            return true;
                        }

                        // A null result means the schema could not be read or the data could not
                        // be sorted, so the import is not started.
                        if ((sortedData = SortBusinessObjects(_rules.BusinessObjects)) == null)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }

                    // _catchError stays true for the whole import and is cleared just before the
                    // normal return; the error text and error list start empty.
                    _catchError = true;
                    _allError = string.Empty;
                    _logErrors.Clear();
                    // These locals track audit state across batches: the set name of the previous
                    // batch, the audit GUID for that set, its start times and its running counts.
                    var currentLogErrors = new List<string>();
                    var currentTableSetName = string.Empty;
                    var currentAuditGuid = string.Empty;
                    var currentAuditStart = DateTime.Now;
                    var currentAuditGetAndSendStart = DateTime.Now;
                    var curCount = 0;
                    var finalCount = 0;
                    var finalTablesSetName = new List<string>();
                    // Both plugins are told the import is starting with this priority.
                    // FinishParallelImportSync is sent after the loop, on either break.
                    SendMessageToDL(PluginType.DestinationAndSource, new object[] {new object[] {"InitParallelImportSync", priority}});
                    // firstTry is true only for the first GetData performance entry; it is set to
                    // false after the first data set is received.
                    var firstTry = true;
                    while (true)
                    {
                        // The time before the lock is requested is kept, so the code can tell
                        // whether it had to wait for another import.
                        var timeLockDD = DateTime.Now;
                        try
                        {
                            // Each batch runs inside its own named lock built from the name of
                            // distributor 1 and the context string, with a limit of 600000.
                            // Leaving the block by continue or break disposes the lock.
                            using (var obmetroLockerDD = ObmetroLocker.Create(ObmetroHelper.GetDistrNameByID(1) + "/" +
                                                                      ObmetroHelper.ContextString +
                                                                      "_Synchronization_DataImport", 600000))
                            {
                                //NOTE: "CheckParallelImportSync" - DataLayer plugin request parameter string

                                _parallelConcurrentThreads =
                                    (string) GetResultFromDL(PluginType.DestinationAndSource,
                                                             new object[]
                                                                 {
                                                                     new object[] {"CheckParallelImportSync", priority}
                                                                 }) ??
                                    string.Empty;

                                _signalConcurrentThreads.Set();
                                _signalConcurrentThreads.WaitOne();

                                // A non-empty reply lists other imports that are running at the
                                // same time. TimeSpan.Seconds is only the seconds part of the
                                // wait, so a wait of 0.4 s or 60.4 s both give 0.
                                if (!string.IsNullOrEmpty(_parallelConcurrentThreads))
                                {
                                    var timeSpan = DateTime.Now - timeLockDD;
                                    if (timeSpan.Seconds == 0)
                                    {
                                        Log(LogLevel.Warn,
                                            ResourcesManager.Instance().GetMember("cyroBex",
                                                                                  "ParallelThreadAborted"));
                                    }
                                    else
                                    {
                                        // After a measurable wait the import logs the other
                                        // imports and starts the iteration again; continue
                                        // releases the lock before retrying.
                                        Log(LogLevel.Warn,
                                            String.Format(
                                                ResourcesManager.Instance().GetMember("cyroBex", "ParallelThreadLock"),
                                                _parallelConcurrentThreads));
                                        continue;
                                    }
                                }
                                else
                                {
                                    Log(LogLevel.Info,
                                        ResourcesManager.Instance().GetMember("cyroBex", "ParallelThreadAvail"));
                                }

                                // sortedData is cast to an ArrayList of DataSet objects, which is
                                // the form SortBusinessObjects must return for this branch to
                                // work.
                                var alDataSets = (ArrayList) sortedData;

                                // Each data set gets the group rule for _groupName once. The
                                // ContainsKey filter stops Add from throwing on later passes over
                                // the same sets.
                                foreach (var dr in alDataSets.Cast<DataSet>().Where(dr => !dr.ExtendedProperties.ContainsKey("GroupReplRule")))
                                {
                                    dr.ExtendedProperties.Add("GroupReplRule", _groups.FindGroup(_groupName));
                                }

                                LogAdapter.LogPerformance(PerformanceStatus.Start, "GetData", "Получение данных из УС", firstTry);
                                // GetData receives the whole sorted list and returns the next
                                // batch; null means there are no more batches and ends the loop.
                                var data = _dataLayer.GetData(sortedData);
                                if (data == null)
                                {
                                    break;
                                }
                                LogAdapter.LogPerformance(PerformanceStatus.Finish, "GetData", String.Format("Получено данные: {0} из УС", data), false);
                                firstTry = false;
                                // A Boolean false from the data layer makes the method return
                                // false at once, before FinishParallelImportSync and the audit
                                // records written after the loop.
                                if (data.GetType().FullName == "System.Boolean" && (bool) data == false)
                                {
                                    return false;
                                }
                                // The batch start time is always refreshed, but currentAuditStart
                                // changes only when the set name differs from the previous batch,
                                // so it marks the first batch of each set.
                                currentAuditGetAndSendStart = DateTime.Now;
                                var tableSetName = ((DataSet) data).DataSetName;
                                if (!tableSetName.Equals(currentTableSetName))
                                {
                                    currentAuditStart = DateTime.Now;
                                }

                                globalResult = true;
                                Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "ReplicafromServer"));
                                Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "SendingReplicaToDB"));
                                // На стороне получателя строятся поля ID, то есть с учетом Replica.
                                if (_convertKeyId)
                                {
                                    // When keys must be converted, a failure in MakeLocalId ends
                                    // the whole import with false.
                                    if (!MakeLocalId((DataSet) data))
                                        return false;
                                }

                                var currentBOname = string.Empty;
                                if (_DEMode == DEMode.Synchronization)
                                {
                                    // These three extended properties are read before mapping and
                                    // added back to the mapped data set afterwards.
                                    var positionsOuterCodeChief =
                                        ((DataSet)data).ExtendedProperties.ContainsKey("PositionsOuterCodeChief")
                                            ? (DataTable)((DataSet)data).ExtendedProperties["PositionsOuterCodeChief"]
                                            : null;

                                    var action = ((DataSet)data).ExtendedProperties.ContainsKey("Action")
                                                     ? ((DataSet)data).ExtendedProperties["Action"].ToString()
                                                     : null;
                                    // lastDebt is true only when the key exists and its value is
                                    // true.
                                    var lastDebt = ((DataSet)data).ExtendedProperties.ContainsKey("LastDebt") && (bool)((DataSet)data).ExtendedProperties["LastDebt"];

                                    LogAdapter.LogPerformance(PerformanceStatus.Start, "MapData", "Маппинг данных", false);
                                    // The mapping plugin is pointed at SqlData as its target
                                    // before it transforms the batch from external to internal
                                    // form.
                                    _mappingPlugin.SetDstDataSet(SqlData);
                                    data = _mappingPlugin.TransformData(data, MappingMode.ExternalToInternal);
                                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "MapData", "Маппинг данных", false);
                                    // A null mapping result skips this batch: no data is sent and
                                    // no audit is written for it, and the loop fetches the next
                                    // batch under a new lock.
                                    if (data == null)
                                    {
                                        continue;
                                    }

                                    if (positionsOuterCodeChief != null & !((DataSet) data).ExtendedProperties.ContainsKey("PositionsOuterCodeChief"))
                                    {
                                        ((DataSet) data).ExtendedProperties.Add("PositionsOuterCodeChief",
                                                                                positionsOuterCodeChief);
                                    }

                                    if (!String.IsNullOrEmpty(action))
                                    {
                                        ((DataSet) data).ExtendedProperties.Add("Action", action);
                                    }

                                    if (lastDebt)
                                    {
                                        ((DataSet)data).ExtendedProperties.Add("LastDebt", true);
                                    }

                                    // hasDistrSets is true when any sorted set is named
                                    // distributorsets in any letter case. It is attached only to
                                    // messages and agreementssets batches.
                                    var hasDistrSets = ((ArrayList)sortedData).Cast<DataSet>().Any(ds => ds.DataSetName.ToLower() == "distributorsets");
                                    currentBOname = ((DataSet) data).DataSetName.ToLower();
                                    if ((currentBOname == "messages" || currentBOname == "agreementssets") && hasDistrSets)
                                    {
                                        ((DataSet)data).ExtendedProperties.Add("hasDistrSets", hasDistrSets);
                                    }
                                }

                                // The data layer is switched to Data mode before every SetData
                                // call.
                                SendMessageToDL(PluginType.DestinationAndSource,
                                                new[] { new object[] { "SetSyncMode", SyncMode.Data } });
                                // The batch name appears in the performance message only on the
                                // Synchronization path, because that is the only path that sets
                                // currentBOname.
                                var mapMessage = String.IsNullOrEmpty(currentBOname) ? "Отправка данных в Чикаго" :
                                                 String.Format("Отправка данных в Чикаго по БО: {0}", currentBOname);
                                LogAdapter.LogPerformance(PerformanceStatus.Start, "SendData", mapMessage, false);
                                var sendingFinished = SetData(data);
                                LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendData", mapMessage, false);
                                // When SetData fails, the source gets ClearLog false together with
                                // the collected error text and code. Both are then reset, so the
                                // next failure starts from the general error code and an empty
                                // text.
                                if (!sendingFinished)
                                {
                                    Log(LogLevel.Error,
                                        ResourcesManager.Instance().GetMember("cyroBex", "ErrorSendingReplicaToDB"));
                                    globalResult = false;

                                    var messages = new HybridDictionary(3);
                                    messages.Add("ClearLog", "false");
                                    messages.Add("Exception", _allError);
                                    messages.Add("ObmetroErrorCode", _obmetroErrorCode);

                                    SendMessage(CyroBexSubsystems.DataLayer, PluginType.Source,
                                                messages);

                                    _obmetroErrorCode = ObmetroErrorCode.BusinessLogicGeneralError;
                                    _allError = "";

                                    if (_DEMode == DEMode.Synchronization)
                                    {
                                        // In Synchronization mode the first failed batch stops the
                                        // import. break skips this batch's audit record and leaves
                                        // the while loop.
                                        break;
                                    }
                                }
                                else
                                {
                                    // A batch that was sent makes the source clear its log, and
                                    // the error text is emptied.
                                    SendMessageToDL(PluginType.Source,
                                                    new[] { new object[] { "ClearLog", "true" } });
                                    Log(LogLevel.Info,
                                        ResourcesManager.Instance().GetMember("cyroBex", "SendingReplicaToDBSuccessful"));
                                    _allError = string.Empty;

                                    // Outside Synchronization mode the log with bigger counts is
                                    // saved after every sent batch, and once more after the loop.
                                    if (_DEMode != DEMode.Synchronization)
                                    {
                                        SaveObmetroLogWithBiggerCounts();
                                    }
                                }

                                ((DataSet)data).Clear();
                                // Audit records are grouped by set name. For example, batches
                                // A(10), A(5), B(7) give: A opens GUID g1 with 10; the second A
                                // sends g1 with 15; B sends a closing record for g1 with 15 and
                                // the true flag, then opens g2 with 7.
                                if (!tableSetName.Equals(currentTableSetName))
                                {
                                    finalTablesSetName.Add(tableSetName);
                                    curCount = _countOfBOforImportInCurentPac;
                                    if (!string.IsNullOrEmpty(currentTableSetName))
                                    {
                                        // The closing record for the previous set gets an empty
                                        // error list, because its errors were already reported
                                        // with its own batches.
                                        SendLDESyncInsertMessage(currentAuditGetAndSendStart, DateTime.Now, currentTableSetName,
                                                                 new List<string>(), currentAuditGuid, finalCount, true);
                                        finalCount = 0;
                                    }
                                    currentAuditGuid = Guid.NewGuid().ToString();
                                    SendLDESyncInsertMessage(currentAuditGetAndSendStart, DateTime.Now, tableSetName, _logErrors,
                                                             currentAuditGuid, _countOfBOforImportInCurentPac);
                                    currentTableSetName = tableSetName;
                                    // finalCount holds the total of the current set, ready for the
                                    // closing record when the next set begins.
                                    finalCount = _countOfBOforImportInCurentPac;
                                }
                                else
                                {
                                    // For a further batch of the same set, the counts add up and
                                    // the record is updated under the same GUID with the set's
                                    // first start time.
                                    curCount += _countOfBOforImportInCurentPac;
                                    finalCount = curCount;

                                    SendLDESyncInsertMessage(currentAuditStart, DateTime.Now, tableSetName, _logErrors, currentAuditGuid, curCount);
                                }

                                // This batch's errors are kept in currentLogErrors for the final
                                // record after the loop, and _logErrors is emptied for the next
                                // batch.
                                currentLogErrors.Clear();
                                currentLogErrors.AddRange(_logErrors);
                                _logErrors.Clear();
                            }
                        }
                        catch (TimeoutException exTimeoutException)
                        {
                            // A TimeoutException from the locked block is only logged, and the
                            // while loop tries the same step again.
                            Log(LogLevel.Warn,
                                ResourcesManager.Instance().GetMember("cyroBex", "ParallelThreadTimeout"),
                                exTimeoutException);
                        }
                    }

                    // Reached through either break: no more data, or a failed send in
                    // Synchronization mode.
                    SendMessageToDL(PluginType.DestinationAndSource,
                                    new object[] { new object[] { "FinishParallelImportSync", priority } });

                    // после обработки всех данных (группы таблиц) при закрытии выгрузки необходимо выполнить
                    // Запись в LDESyncUpdate данных по конечному состоянию типа обработанных данных
                    if (!string.IsNullOrEmpty(currentTableSetName))
                    {
                        // The last set processed never gets a closing record inside the loop, so
                        // it is closed here with its errors and curCount.
                        SendLDESyncInsertMessage(currentAuditStart, DateTime.Now, currentTableSetName, currentLogErrors,
                                                 currentAuditGuid, curCount, true);
                    }
                    // curCount is set to zero so that the records below report zero objects for
                    // sets that were never imported.
                    curCount = 0;
                    // Запись в LDESyncUpdate данных по не обработанным таблицам
                    if (finalTablesSetName.Count > 0)
                    {
                        // Every sorted set that no batch named gets its own record with a new
                        // GUID, zero count and the false and true flags.
                        foreach (var notContainsBO in
                            ((ArrayList) sortedData).Cast<DataSet>().Where(
                                sqlDataSet => !finalTablesSetName.Contains(sqlDataSet.DataSetName)))
                        {
                            var auditGuid = Guid.NewGuid().ToString();
                            SendLDESyncInsertMessage(DateTime.Now, DateTime.Now, notContainsBO.DataSetName,
                                                     new List<string>(), auditGuid, curCount, false, true);
                        }

                        finalTablesSetName.Clear();
                    }
                    else if (_groupName.Equals("ImportDocs") && _mainLDEisUpdted)
                    {
                        // For ImportDocs with no batch processed and _mainLDEisUpdted set, one
                        // success audit is saved with the NotDataForImport reason, naming the
                        // context and our node.
                        var distrName = ObmetroHelper.GetDistrNameByID(ObmetroHelper.ContextId);
                        var ourNodeName = ObmetroHelper.GetDistrNameByID(ObmetroHelper.OurNodeId);
                        var lde = new LogDataExchangeAudit(AuditState.Audit_State_Success, AEventTypeForImport,
                                                           DateTime.Now, DateTime.Now, distrName, ourNodeName,
                                                           Guid.NewGuid().ToString(), _groupName + "//" +
                                                                                      ResourcesManager.Instance().GetMember(
                                                                                          "cyroBex",
                                                                                          "NoDataForDownloading"),
                                                           AuditReason.Audit_Reason_NotDataForImport);
                        SendSaveLogDataExchangeAudit(lde);
                        _mainLDEisUpdted = false;
                    }
                    else if (_groupName.Equals("ImportRefs"))
                    {
                        // For ImportRefs with no batch processed, only the flag is reset and no
                        // audit is written.
                        _mainLDEisUpdted = false;
                    }

                    if (_DEMode != DEMode.Synchronization)
                    {
                        SaveObmetroLogWithBiggerCounts();
                    }

                    // globalResult is true when no batch ran or the last batch handled was sent.
                    _catchError = false;
                    return globalResult;
            }

            // Reached after MakeAndSend without errors, after Full, and for any mode not handled
            // by the switch.
            return true;
        }

        /// <summary>
        /// Reorders the collection in place until each business object with base objects sits after
        /// all of them; passes repeat while any pass moves an object.
        /// </summary>
        private void SortBusinessObjectsByDependencies(BusinessObjectCollection boCollection)
        {
            var change = true; // признак наличия изменения в порядке БО, удовлетворяющих ограничениям 
            var count = boCollection.Count; // Общее количество БО в Настройках репликации
            while (change)
            {
                // A pass that makes no move ends the outer loop.
                change = false;
                for (var currentIndex = 0; currentIndex < count; currentIndex++)
                {
                    // Если у текущего БО есть Базовые объекты
                    if (boCollection[currentIndex].BaseObjs != null)
                    {
                        // Взять индекс самого последнего по порядку БО из БО задействованных
                        // в Базовых объектах текущего БО (максимальный из всех индексов 
                        var maxIndex =
                            boCollection[currentIndex].BaseObjs.Cast<ObjectReference>()
                                                      .Select(obj => boCollection.IndexOf(boCollection.GetByName(obj.Name)))
                                                      .Concat(new[] {0}).Max();
                        // Если индекс БО, от которого зависит текущий, больше индекса текущего
                        if (currentIndex < maxIndex)
                        {
                            // A move shifts the items between the two positions, so another pass
                            // is needed to check them again.
                            change = true;
                            var tempBO = boCollection[currentIndex];
                            // Переместить текущий БО в конец списка
                            boCollection.RemoveAt(currentIndex);
                            // After RemoveAt, the base object has shifted down one place, so
                            // inserting at maxIndex puts the object directly after it. For
                            // example, [B, A, C] with B based on C becomes [A, C, B].
                            boCollection.Insert(maxIndex, tempBO);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Сортировка объектов
        /// При экспорте из Храма с сохранением SET-операций необходимо отсортировать
        /// таблицы по связям родительской-дочерней, иначе возможна вставка данных
        /// с проверкой ограничений ссылочной целостности
        /// </summary>
        /// <param name="busObjects">Бизнес-объекты для сортировки</param>
        /// <param name="isSynchronizationBetweenASAndMT">Признак выполнения синхронизации АС и МТ</param>
        /// <returns>Отсортированные наборы данных</returns>
        private object SortBusinessObjects(BusinessObjectCollection busObjects, bool isSynchronizationBetweenASAndMT = false)
        {
            // retResult first holds the schema returned by GetData(null), then the result of the
            // mapping sort; null on either failure.
            object retResult;
            try
            {
                // The source is put into Schema mode and is set back to Data mode at the end of
                // the try block. An exception skips that reset.
                SendMessageToDL(PluginType.Source,
                                new[] {new object[] {"SetSyncMode", SyncMode.Schema}});
                // data is taken from SqlData before the schema is requested, and the loop below
                // reads tables through it.
                var data = SqlData;
                if ((retResult = _dataLayer.GetData(null))!=null)
                {
                    var boCollectionTemp = new BusinessObjectCollection();

                    // Tables are walked from last to first, and each matching business object is
                    // put at the front, so objects follow the order of their last table. For
                    // tables T0(A), T1(B), T2(A) the result is [B, A]. Objects with no table in
                    // the schema are left out.
                    for (var i = SqlData.Tables.Count - 1; i >= 0; i--)
                    {
                        var tempTable = data.Tables[i];
                        foreach (var tempBo in
                            busObjects.Cast<BusinessObject>().Where(bo => bo.Objects.ContainsObject(tempTable.TableName)).
                                Where(bo => !boCollectionTemp.Contains(bo)))
                        {
                            boCollectionTemp.Insert(0, tempBo);
                        }
                    }
                    // Pairwise pass: if the object at icurrent needs a parent table owned by a
                    // later object, the two are swapped so the parent's owner comes first.
                    for (var icurrent = 0; icurrent < boCollectionTemp.Count - 1; icurrent++)
                    {
                        for (var iswitch = icurrent + 1; iswitch < boCollectionTemp.Count; iswitch++)
                        {
                            var change = false;
                            // Teams and agents have their own rule: agents that come before teams
                            // are swapped. The relation check is skipped only for a pair of agents
                            // and teams, in either order.
                            if (!(boCollectionTemp[icurrent].Name.ToLower() == "agents" &&
                                boCollectionTemp[iswitch].Name.ToLower() == "teams") &&
                                !(boCollectionTemp[icurrent].Name.ToLower() == "teams" &&
                                boCollectionTemp[iswitch].Name.ToLower() == "agents"))
                            {
                                // Child tables among the five reference tables are not checked for
                                // relations.
                                foreach (ObmetroObject obmetroObject in boCollectionTemp[icurrent].Objects)
                                {
                                    if (obmetroObject.TableName.ToLower() != "refattributesvalues" && 
                                        obmetroObject.TableName.ToLower() != "refattributes" &&
                                        obmetroObject.TableName.ToLower() != "refattributesdefvalues" &&
                                        obmetroObject.TableName.ToLower() != "refpropertieshistory" &&
                                        obmetroObject.TableName.ToLower() != "refpricetypesclients")
                                    {
                                        try
                                        {
                                            // Tables missing from the schema are skipped. An
                                            // exception while checking is only logged, and the
                                            // pair keeps whatever change value it had.
                                            if (data.Tables[obmetroObject.TableName] != null)
                                            {
                                                foreach (DataRelation relation in data.Tables[obmetroObject.TableName].ParentRelations)
                                                {
                                                    // Self relations are ignored, as are parents among
                                                    // the five reference tables plus refdistributors and
                                                    // refroutes.
                                                    if (relation.ChildTable != relation.ParentTable &&
                                                        relation.ParentTable.TableName.ToLower() !=
                                                        "refattributesvalues" &&
                                                        relation.ParentTable.TableName.ToLower()!=
                                                        "refattributes" &&
                                                        relation.ParentTable.TableName.ToLower() != 
                                                        "refattributesdefvalues" &&
                                                        relation.ParentTable.TableName.ToLower() !=
                                                        "refpropertieshistory" &&
                                                        relation.ParentTable.TableName.ToLower() !=
                                                        "refpricetypesclients" &&
                                                        relation.ParentTable.TableName.ToLower() != "refdistributors" &&
                                                        relation.ParentTable.TableName.ToLower() != "refroutes")
                                                    {
                                                        // A parent table inside the same business object
                                                        // does not force a swap.
                                                        if (!boCollectionTemp[icurrent].Objects.
                                                            Cast<ObmetroObject>()
                                                            .Any(
                                                                obmetroObjectOld =>
                                                                obmetroObjectOld.TableName.ToLower() ==
                                                                relation.ParentTable.TableName.ToLower()))
                                                        {
                                                            if (
                                                                boCollectionTemp[iswitch].Objects.Cast<ObmetroObject>().
                                                                    Any(
                                                                        obmetroObjectJ =>
                                                                        obmetroObjectJ.TableName.ToLower() ==
                                                                        relation.ParentTable.TableName.ToLower()))
                                                            {
                                                                change = true;
                                                                // One relation to a later object is enough; the
                                                                // break leaves the relation loop, and the check
                                                                // below also leaves the object loop.
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            Log(LogLevel.Error, exc.Message, exc);
                                        }

                                        if (change)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For the agents and teams pair, only agents placed before teams
                                // count as a change; teams before agents stay where they are.
                                change = boCollectionTemp[icurrent].Name.ToLower() == "agents" &&
                                         boCollectionTemp[iswitch].Name.ToLower() == "teams";
                            }

                            if (change)
                            {
                                var tempBO = boCollectionTemp[icurrent];
                                boCollectionTemp[icurrent] = boCollectionTemp[iswitch];
                                boCollectionTemp[iswitch] = tempBO;
                                // Setting iswitch to icurrent makes the inner loop resume at
                                // icurrent + 1, so the new object at icurrent is checked against
                                // every later one again.
                                iswitch = icurrent;
                            }
                        }
                    }

                    // The dependency sort and the filters and zones rule run only in
                    // SynchronizationMT mode, after the relation-based pass.
                    if (_DEMode == DEMode.SynchronizationMT)
                    {
                        // Совместимость со старыми БО и для обратной совместимости.
                        SortBusinessObjectsByDependencies(boCollectionTemp);
                        if (isSynchronizationBetweenASAndMT && boCollectionTemp.ContainsByName("filters") && boCollectionTemp.ContainsByName("zones"))
                        {
                            // Порядок следования таблиц, находящихся в разных БО, нужно будет перепроверить
                            var zones = boCollectionTemp.GetByName("zones");
                            // The zones index is checked again before filters is moved.
                            var zonesIndex = boCollectionTemp.IndexOf(zones);
                            if (zonesIndex >= 0)
                            {
                                // Записи, для которых удаляется формат, формируется в таблице RefZonesFilters,
                                // она находится в том же БО, что и фильтры, в текущей реализации (SyncBetweenASAndMT -> Robot)
                                // важен порядок выгрузки - сначала фильтры, потом зоны.
                                var filters = boCollectionTemp.GetByName("filters");
                                boCollectionTemp.Remove(filters);
                                // The zones index is taken again after filters are removed, so
                                // filters always end up directly ahead of zones.
                                boCollectionTemp.Insert(boCollectionTemp.IndexOf(zones), filters);
                            }
                        }
                    }

                    // The list is walked in reverse and each name found is moved to the front. The
                    // result starts BuypointSets, PositionSets, DistributorSets, SkuSets,
                    // addressSets in that order, ahead of everything sorted earlier.
                    var firstProcessingTablesNames = new List<string>(
                        new[] { "BuypointSets", "PositionSets", "DistributorSets", "SkuSets", "addressSets" });
                    // В первую очередь обрабатывается БО BuypointSets т.к. в таблицы этого БО вставляет данные из 3с по заказам,
                    // фиксируемым на ТТ, которые могут быть как отправлены ранее, так и находиться в состоянии загружаемых.
                    foreach (var preObj in from setBO in Enumerable.Reverse(firstProcessingTablesNames) where boCollectionTemp.ContainsByName(setBO) select boCollectionTemp.GetByName(setBO))
                    {
                        boCollectionTemp.Remove(preObj);
                        boCollectionTemp.Insert(0, preObj);
                    }

                    // The mapping plugin orders the schema data by the final business object
                    // order. A null result is logged and returned, so Synchronization returns
                    // false.
                    if ((retResult = _mappingPlugin.SortData(retResult, boCollectionTemp, MappingMode.ExternalToInternal)) == null)
                    {
                        Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorSortingData"));
                    }
                }
                else
                {
                    // No schema means nothing is sorted; null is returned after the error is
                    // logged.
                    Log(LogLevel.Error,
                        ResourcesManager.Instance().GetMember("cyroBex", "ErrorGettingSchema"));
                }

                SendMessageToDL(PluginType.Source,
                                new[] { new object[] { "SetSyncMode", SyncMode.Data } });
            }
            catch
            {
                // Any exception is logged with a message for the current mode and rethrown, so the
                // caller gets the exception rather than null.
                Log(LogLevel.Error,
                    _DEMode == DEMode.SynchronizationMT
                        ? ResourcesManager.Instance().GetMember("cyroBex", "ErrorSortingBOsForSyncronizationMt")
                        : ResourcesManager.Instance().GetMember("cyroBex", "ErrorSortingBOsForSyncronizationCh"));
                throw;
            }

            return retResult;
        }

        /// <summary>
        /// Builds a copy of _rules whose business objects are ordered by their tables in SqlData,
        /// with Bonuses and Preorders moved to the front.
        /// </summary>
        private Group GetSortedGroup()
        {
            var data = SqlData;
            var boCollection = new BusinessObjectCollection();
            for (var i = data.Tables.Count - 1; i >= 0; i--)
            {
                var tempTable = data.Tables[i];
                // Only the first rule object that owns a table is considered; if it is already
                // collected, the table is skipped. Objects without tables in SqlData are left out.
                foreach (var tempBo in
                    _rules.BusinessObjects.Cast<BusinessObject>().Where(bo => bo.Objects.ContainsObject(tempTable.TableName)))
                {
                    if (boCollection.Contains(tempBo))
                    {
                        break;
                    }

                    boCollection.Insert(0, tempBo);
                    break;
                }
            }

            // When both are present, Preorders is moved to the front and then Bonuses is put
            // before it, giving Bonuses, Preorders, and then the rest.
            if (boCollection.ContainsByName("Preorders") && boCollection.ContainsByName("Bonuses"))
            {
                var preorders = boCollection.GetByName("Preorders");
                boCollection.Remove(preorders);
                boCollection.Insert(0, preorders);
                var bonuses = boCollection.GetByName("Bonuses");
                boCollection.Remove(bonuses);
                boCollection.Insert(0, bonuses);
            }
            // A BinaryFormatter round trip builds a separate object graph, so replacing
            // BusinessObjects on the copy leaves _rules unchanged. _rules must be serializable,
            // and the result must be a Group.
            var ms = new MemoryStream();
            var bf = new BinaryFormatter();
            bf.Serialize(ms, _rules);
            ms.Seek(0, SeekOrigin.Begin);
            var group = (Group) bf.Deserialize(ms);
            ms.Close();
            group.BusinessObjects = boCollection;

            return group;
        }
    }
}
