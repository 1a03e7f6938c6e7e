/*
 * Runs one exchange with the MT side in the direction the action selects. StartSynchronizationMt
 * records the mode and start time and checks the company id. It then pulls data through
 * GetDataFromMt, pushes data through SendDataToMt, or only closes a session, and writes an audit
 * record for the pull and push branches. Every step talks to the Source and Destination plugins by
 * messages, each an array of name/value pairs, sent through SendMessageToDL or read back through
 * GetResultFromDL. Whether _mappingPlugin is set decides the data modes and which business objects
 * are sent. CheckConnection turns a plugin query into a nullable bool and returns false when the
 * query throws.
 */
using System;
using Microsoft.Win32;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using SharedInterfaces.Realization;
using System.Data;
using OBMETRO.SharedInterfaces;


namespace OBMETRO.CyroBex.Realization
{
    /// <summary>
    /// Основные бизнес правила
    /// </summary>
    public sealed partial class BusinessLayer : IObserver
    {
        /// <summary>
        /// Промежуточная функция для разрыва цепочки вызова между точкой входа и запуском дочерних потоков
        /// </summary>
        public ObmetroErrorCode StartSynchronizationMt(CyroBexActionMode action, string mtVersion, string contextId, string inPath, string outPath)
        {
            // The Start performance mark made next is closed by the Finish mark in the finally
            // block, so the pair is logged even when the method returns early or an error is
            // caught.
            Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "CurrentRouteContextIs", true), contextId, action));
            LogAdapter.LogPerformance(PerformanceStatus.Start, "StartMt", "Начало обмена с МТ3", true);
            // These instance fields are set before the company id check, so they describe this
            // call even when it returns at once.
            _startTime = DateTime.Now;
            _DEMode = DEMode.SynchronizationMT;
            _actionMode = action;

            try
            {
                // A non-null mapping plugin is the only thing that chooses between the mapping
                // path and the simple path in every branch below.
                var isSynchWithAS = _mappingPlugin != null;

                // This check runs before any plugin is messaged, so a failed check returns its own
                // error code and sends no close message.
                if (!CheckMtCompanyId(action))
                    return ObmetroErrorCode.SynchronizationMTCompanyIdIsEmpty;

                try
                {
                    ObmetroErrorCode rec;
                    switch (action)
                    {
                        case CyroBexActionMode.GetAndUpdate:
                            // The audit start time is taken in UTC before any initialisation, so
                            // the time spent in TryInitDirectGet counts toward the GetAndUpdate
                            // audit span.
                            var curDateTime = DateTime.Now;
                            var startAuditDT = curDateTime.ToUniversalTime();
                            var isFunctionGetAndUpdateCallFromInternalCode = false;
                            //Если не была запущена через синхронизатор
                            if (string.IsNullOrEmpty(contextId))
                            {
                                // An empty contextId means the call did not come through the
                                // synchronizer. TryInitDirectGet may then fill contextId and
                                // inPath through ref, and its result is passed on to GetDataFromMt
                                // as the flag for an internal call. If it returns false, the
                                // method returns FacadeInitError before any plugin is messaged.
                                isFunctionGetAndUpdateCallFromInternalCode = TryInitDirectGet(ref contextId, ref inPath, isSynchWithAS);
                                if (!isFunctionGetAndUpdateCallFromInternalCode)
                                    return ObmetroErrorCode.FacadeInitError;
                            }
                            // The protocol version goes to the mapping plugin before the context
                            // node id is set and before data is read.
                            if (isSynchWithAS)
                            {
                                this.SendMessageToMapping(new object[]
                                    {
                                        "ProtocolVersion", SyncProtocolVersion.Version_3_0_1
                                    });
                            }
                            SendSetContextNodeId(contextId);
                            try
                            {
                                rec = GetDataFromMt(action, mtVersion, inPath, isFunctionGetAndUpdateCallFromInternalCode, isSynchWithAS);
                            }
                            catch (Exception e)
                            {
                                // Without mapping, the Destination plugin is told to set the MT
                                // session and clear the current session before the error is
                                // rethrown.
                                if (!isSynchWithAS)
                                    this.SendMessageToDL(PluginType.Destination, new object[]
                                            {
                                                new object[]{"SetMTSession", true},
                                                new object[]{"ClearCurSession", true}
                                            });
                                // After the failure record is written, the rethrow reaches the
                                // catch blocks below. They close the Source connections, because
                                // the action is GetAndUpdate, and return FacadeInitError, so the
                                // exception does not leave this method.
                                SendLDEMessage(new LogDataExchangeAudit(AuditState.Audit_State_Fail, AuditEventType.Audit_Type_MT3_Insert_to_ChicagoDB, DateTime.Now, DateTime.Now, "DEX", "SQL", Guid.NewGuid().ToString(), e.Message, AuditReason.Audit_Reason_Error));
                                throw;
                            }
                            // On NoError the message is the fixed resource text. Otherwise it is
                            // the text for the error code itself. For example, rec = GetDataError
                            // gives that code's text, AuditState.Audit_State_Fail and
                            // AuditReason.Audit_Reason_Error.
                            var resultAuditMessage = (rec == ObmetroErrorCode.NoError) ? ResourcesManager.Instance().GetMember("cyroBex", "Audit_Type_MT3_Insert_to_ChicagoDB", true) :
                                                                                     ResourcesManager.Instance().GetMember(rec);
                            var resultAuditState = (rec == ObmetroErrorCode.NoError) ? AuditState.Audit_State_Success : AuditState.Audit_State_Fail;
                            var reason = (rec == ObmetroErrorCode.NoError) ? AuditReason.Audit_Reason_Success : AuditReason.Audit_Reason_Error;
                            SendLDEMessage(new LogDataExchangeAudit(resultAuditState, AuditEventType.Audit_Type_MT3_Insert_to_ChicagoDB, startAuditDT, DateTime.Now.ToUniversalTime(), "DEX", "SQL", Guid.NewGuid().ToString(), resultAuditMessage, reason));
                            break;

                        case CyroBexActionMode.Full:
                        case CyroBexActionMode.MakeAndSend:
                        case CyroBexActionMode.MakeWithoutSend:
                            if (isSynchWithAS)
                            {
                                SendMessageToMapping(new object[]
                                    {
                                        "ProtocolVersion", SyncProtocolVersion.Version_3_0_1
                                    });
                            }
                            // This UTC stamp is stored in a static member of LogDataExchangeAudit,
                            // not a local, so other code can read it after the send.
                            LogDataExchangeAudit.GetData_Chicago2MT = DateTime.Now.ToUniversalTime();
                            SendSetContextNodeId(contextId);
                            try
                            {
                                rec = SendDataToMt(action, mtVersion, outPath, isSynchWithAS);
                            }
                            catch (Exception e)
                            {
                                // The push direction writes its audit with source and target
                                // reversed ("SQL" to "DEX") compared with GetAndUpdate, and it
                                // sends no session-clearing message before rethrowing.
                                SendLDEMessage(new LogDataExchangeAudit(AuditState.Audit_State_Fail, AuditEventType.Audit_Type_MT3_ProcessingData_from_ChicagoDB, DateTime.Now, DateTime.Now, "SQL", "DEX", Guid.NewGuid().ToString(), e.Message, AuditReason.Audit_Reason_Error));
                                throw;
                            }
                            var resultAuditMessageMt = (rec == ObmetroErrorCode.NoError) ? ResourcesManager.Instance().GetMember("cyroBex", "Audit_Type_MT3_ProcessingData_from_ChicagoDB", true) :
                                                                                       ResourcesManager.Instance().GetMember(rec);
                            var resultAuditStateMt = (rec == ObmetroErrorCode.NoError) ? AuditState.Audit_State_Success : AuditState.Audit_State_Fail;
                            var reasonMt = (rec == ObmetroErrorCode.NoError) ? AuditReason.Audit_Reason_Success : AuditReason.Audit_Reason_Error;
                            // The start of this audit span is
                            // LogDataExchangeAudit.Processing_Chicago2MT, which this method does
                            // not set.
                            SendLDEMessage(new LogDataExchangeAudit(resultAuditStateMt, AuditEventType.Audit_Type_MT3_ProcessingData_from_ChicagoDB, LogDataExchangeAudit.Processing_Chicago2MT, DateTime.Now.ToUniversalTime(), "SQL", "DEX", Guid.NewGuid().ToString(), resultAuditMessageMt, reasonMt));

                            break;

                        case CyroBexActionMode.SendEnd:
                        case CyroBexActionMode.FullSendEnd:
                            // SendEnd and FullSendEnd send messages only when mapping is on.
                            // Without it they fall through to the final save and close with
                            // NoError.
                            if (isSynchWithAS)
                            {
                                SendMessageToMapping(new object[]
                                    {
                                        "ProtocolVersion", SyncProtocolVersion.Version_3_0_1
                                    });
                                SendSetContextNodeId(contextId);
                                SendMessageToDL(PluginType.Destination, new object[]
                                {
                                    new object[]{"SetVersionProtocol", mtVersion},
                                    new object[]{"DataMode", SqliteTransferMode.LocalStorage_To_Mt3Client}
                                });
                                // UpdateSession runs for both end actions. FullSendEnd also asks
                                // the Destination plugin to remove old data from local storage,
                                // after the session update.
                                SendMessageToDL(PluginType.Destination, new object[] { new object[] { "UpdateSession", string.Empty } });
                                if (action == CyroBexActionMode.FullSendEnd)
                                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "RemoveOldDataFromLS", string.Empty } });
                            }

                            rec = ObmetroErrorCode.NoError;
                            break;
                        case CyroBexActionMode.SendFail:
                            // A failed exchange confirms nothing: the route's CurrentVerstamp
                            // stays, so the next send carries the same data again.
                            rec = ObmetroErrorCode.NoError;
                            break;
                        default:
                            // An unknown action reaches the general catch below, which closes the
                            // Destination connections (the action is not GetAndUpdate) and returns
                            // FacadeInitError.
                            throw new Exception("Unknown action.");
                    }

                    // This is reached by each branch that does not return or throw. Source saves
                    // and closes before Destination, and rec is returned only after both messages.
                    SendMessageToDL(PluginType.Source, new object[] { new object[] { "SaveDataAndCloseConnnections", true } });
                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SaveDataAndCloseConnnections", true } });
                    return rec;
                }
                catch (InitPluginException e)
                {
                    // Only one side is closed: Source for GetAndUpdate, which reads from it, and
                    // Destination for every other action.
                    SendMessageToDL(action == CyroBexActionMode.GetAndUpdate ? PluginType.Source : PluginType.Destination, new object[] { new object[] { "CloseConnnections", true } });
                    Log(LogLevel.Error, e.Message);
                    return ObmetroErrorCode.FacadeInitError;
                }
                catch (Exception e)
                {
                    // Errors rethrown by GetDataFromMt, SendDataToMt or the plugin messages end
                    // here and become FacadeInitError after logging, so callers see a code rather
                    // than the exception.
                    SendMessageToDL(action == CyroBexActionMode.GetAndUpdate ? PluginType.Source : PluginType.Destination, new object[] { new object[] { "CloseConnnections", true } });
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "Error", true), e);
                    return ObmetroErrorCode.FacadeInitError;
                }
            }
            finally
            {
                // The performance Finish mark is logged on every exit path, including the early
                // returns before the inner try.
                LogAdapter.LogPerformance(PerformanceStatus.Finish, "StartMt", "Начало обмена с МТ3");
            }
        }

        /// <summary>
        /// Отправка данных в МТ
        /// </summary>
        /// <param name="action">Действие</param>
        /// <param name="mtVersion">Версия МТ</param>
        /// <param name="outPath">Путь для выходных файлов</param>
        /// <param name="isSynchronizationWithAS">Признак синхронизации с автостекером</param>
        /// <returns>Значение, указывающее, удачно ли прошла операция</returns>
        private ObmetroErrorCode SendDataToMt(CyroBexActionMode action, string mtVersion, string outPath, bool isSynchronizationWithAS)
        {
            // Prepares both plugins, gathers the business objects, then loops over GetData,
            // passing each item to SetData. It finishes with archiving, company and agent ids and
            // the session number. Any exception triggers RemoveBrokenData before it is rethrown.
            try
            {
                LogAdapter.LogPerformance(PerformanceStatus.Start, "PrepareForSendData", "Подготовка к отправке данных", true);
                // Full mode is flagged on the Source. Every other action is treated as package
                // mode on the Destination below.
                SendMessageToDL(PluginType.Source, new object[] { new object[] { "SetIsFullSendMode", action == CyroBexActionMode.Full } });

                // With mapping, data moves AccountSystem_To_LocalStorage. Without it, data moves
                // Chicago_To_Mt3Client, and simple mode is on.
                SendMessageToDL(PluginType.Destination, new object[]
                    {
                        new object[]{"SetVersionProtocol", mtVersion},
                        new object[]{"OutPath", outPath},
                        new object[]{"IsPackageMode", action != CyroBexActionMode.Full},
                        new object[]{"IsSimpleMode", !isSynchronizationWithAS},
                        new object[]{"DataMode", isSynchronizationWithAS ? SqliteTransferMode.AccountSystem_To_LocalStorage : SqliteTransferMode.Chicago_To_Mt3Client},
                    });

                // The cast throws if the Destination plugin returns anything other than a DataSet
                // or null. The outer catch then sends RemoveBrokenData and rethrows.
                _sqlData = (DataSet)GetResultFromDL(PluginType.Destination, new object[] { new object[] { "RequestAllTables", true } });

                // Source transport settings come from the shared SyncTransportSettings instance
                // read at this moment, so changes to those settings after this point do not reach
                // this send.
                SendMessageToDL(PluginType.Source, new object[]
                    {
                        new object[]{"ProtocolVersion", SyncProtocolVersion.Version_3_0_1},
                        new object[]{"SyncOutputMode", Settings.Instance<SyncTransportSettings>().SyncOutputMode},
                        new object[]{"SyncExportFilterDoc", Settings.Instance<SyncTransportSettings>().FilterDocType},
                        new object[]{"ReplicationQueue", Settings.Instance<SyncTransportSettings>().ReplicationQueue},
                    });

                if (!isSynchronizationWithAS)
                    SendMessageToDL(PluginType.Source, new object[] { new object[] { "SetMTOutPath", outPath } });

                // GetFullDataMode is chosen only for Full. MakeAndSend and MakeWithoutSend both
                // use GetDataMode.
                SendMessageToDL(PluginType.Source, new object[] { action == CyroBexActionMode.Full ? new object[] { "Mode", "GetFullDataMode" } : new object[] { "Mode", "GetDataMode" } });

                object objects;
                if (isSynchronizationWithAS)
                {
                    // On the mapping path, a null sort result returns ErrorInBusinessRules, and
                    // data failing IsDataNotValidForMt returns GetDataError. These are plain
                    // returns, not exceptions, so no RemoveBrokenData is sent for them.
                    var boInTree = GetMtBusinessObjects(ObmetroObjectAction.AStoMT);

                    _mappingPlugin.SetDstDataSet(SqlData);
                    objects = SortBusinessObjects(boInTree, true);
                    if (objects == null)
                        return ObmetroErrorCode.ErrorInBusinessRules;
                    if (IsDataNotValidForMt(objects))
                        return ObmetroErrorCode.GetDataError;

                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "InitRouteAndDistr", true } });
                }
                else
                {
                    // Without mapping, SortBOsForMt fills a fresh BusinessObjectCollection, which
                    // becomes the argument for every GetData call.
                    var boInTree = GetMtBusinessObjects(ObmetroObjectAction.ChicagotoMT);
                    objects = new BusinessObjectCollection();
                    SortBOsForMt(boInTree, (BusinessObjectCollection)objects);
                }

                SendMessageToDL(PluginType.Source, new object[] { new object[] { "SetSyncMode", SyncMode.Data } });
                SendMessageToDL(PluginType.Source, new object[] { new object[] { "SetMTVersion", mtVersion } });


                // The enum and constant tables are cleared only for a Full send without mapping.
                if (!isSynchronizationWithAS && action == CyroBexActionMode.Full)
                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "ClearEnumsAndConstsTable", true } });
                LogAdapter.LogPerformance(PerformanceStatus.Finish, "PrepareForSendData", "Подготовка к отправке данных");

                LogAdapter.LogPerformance(PerformanceStatus.Start, "GetData",
                    string.Format("Получение данных из {0}", isSynchronizationWithAS ? "УС" : "Чикаго"));

                object data;
                // GetData is called until it returns null. If it returns an ObmetroErrorCode instead
                // of data, that code ends the whole send at once.
                while ((data = _dataLayer.GetData(objects)) != null)
                {
                    //произошла ошибка при получении данных
                    if (data is ObmetroErrorCode)
                        return (ObmetroErrorCode)data;

                    // For a DataSet named "Orders", the log label becomes "по обьекту Orders". Any
                    // other item is labelled by its ToString.
                    var actionName = data is DataSet ? "по обьекту " + ((DataSet)data).DataSetName : data.ToString();
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "GetData",
                        string.Format("Получение данных: {0} из {1}", actionName, isSynchronizationWithAS ? "УС" : "Чикаго"));

                    // Only DataSet items are mapped to the internal form. When mapping yields
                    // null, the item is skipped and the loop asks for the next one without sending
                    // anything.
                    if (isSynchronizationWithAS && data is DataSet)
                    {
                        LogAdapter.LogPerformance(PerformanceStatus.Start, "MapData", "Маппинг данных");
                        data = _mappingPlugin.TransformData(data, MappingMode.ExternalToInternal);
                        LogAdapter.LogPerformance(PerformanceStatus.Finish, "MapData", "Маппинг данных");
                        if (data == null)
                            continue;
                    }

                    LogAdapter.LogPerformance(PerformanceStatus.Start, "SendData", string.Format("Отправка данных: {0} в МТ3", actionName));
                    // When SetData fails, the Destination plugin drops the partial data and the
                    // whole send stops with SendDataError.
                    if (!SetData(data))
                    {
                        LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendData", string.Format("Отправка данных: {0} в МТ3", actionName));
                        SendMessageToDL(PluginType.Destination, new object[] { new object[] { "RemoveBrokenData", true } });
                        return ObmetroErrorCode.SendDataError;
                    }
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendData", string.Format("Отправка данных: {0} в МТ3", actionName));
                    LogAdapter.LogPerformance(PerformanceStatus.Start, "GetData",
                        string.Format("Получение данных из {0}", isSynchronizationWithAS ? "УС" : "Чикаго"));
                }

                LogAdapter.LogPerformance(PerformanceStatus.Finish, "GetData",
                   string.Format("Получение данных из {0}", isSynchronizationWithAS ? "УС" : "Чикаго"));
                LogAdapter.LogPerformance(PerformanceStatus.Start, "FinilizeSendData", "Фиксирование отправки данных");

                // With mapping and a send action, the Destination switches to
                // LocalStorage_To_Mt3Client and an empty object is passed to SetData. A failure
                // there is handled like a failed item.
                if (isSynchronizationWithAS && action != CyroBexActionMode.MakeWithoutSend)
                {
                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "ChangeDataMode", SqliteTransferMode.LocalStorage_To_Mt3Client } });

                    //отправляем пустые данные
                    if (!SetData(new object()))
                    {
                        SendMessageToDL(PluginType.Destination, new object[] { new object[] { "RemoveBrokenData", true } });
                        return ObmetroErrorCode.SendDataError;
                    }
                }

                // Archiving is closed and awaited on the Source before the sync reset and before
                // photos, ids and the session number are sent.
                SendMessageToDL(PluginType.Source, new object[] { new object[] { "CloseAndWaitArchiving", true } });
                SendSyncReset(false);

                SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SendMtMarkingPhotosOnPda", true } });

                // For Full, the company id is sent. With mapping, the Destination sends the last
                // agent id by itself. Without mapping, the value is read from the Source and
                // passed to the Destination.
                if (action == CyroBexActionMode.Full)
                {
                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SendCompanyId", true } });

                    if (isSynchronizationWithAS)
                    {
                        SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SendAgentLastId", true } });
                    }
                    else
                    {
                        var resultObj = GetResultFromDL(PluginType.Source, new object[] { new object[] { "GetAgentLastId", true } });
                        SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SendAgentLastId", resultObj } });
                    }
                }

                // MakeWithoutSend with mapping makes no package, so no session goes to the MT.
                if (!isSynchronizationWithAS || action != CyroBexActionMode.MakeWithoutSend)
                    SendSessionNumberToMt();

                // Empty tables are dropped from the destination database only for MakeAndSend.
                if (action == CyroBexActionMode.MakeAndSend)
                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "DropEmptyTablesFromDestDb", true } });

                //Здесь мы оповещаем плагин файлового лога (сервис синхронизации), о том что данные были
                //успешно отправлены.
                if (isSynchronizationWithAS)
                    SendMessageToDL(PluginType.Source, new object[] { new object[] { "UpdateFileLog", string.Empty } });

                LogAdapter.LogPerformance(PerformanceStatus.Finish, "FinilizeSendData", "Фиксирование отправки данных");
            }
            catch (Exception)
            {
                // Any exception in this method first removes partial data from the Destination,
                // then goes to StartSynchronizationMt, which writes a failure audit.
                SendMessageToDL(PluginType.Destination, new object[] { new object[] { "RemoveBrokenData", true } });
                throw;
            }
            // NoError is returned only when the loop ran to its null end and every finishing
            // message was sent without throwing.
            return ObmetroErrorCode.NoError;
        }

        /// <summary>
        /// Проверка подключений к БД
        /// </summary>
        /// <param name="pluginType">Тип плагина</param>
        /// <param name="attributes">Список атрибутов</param>
        /// <returns>Null в случае ошибки запроса, иначе boolean-тип</returns>
        private bool? CheckConnection(PluginType pluginType, params object[] attributes)
        {
            bool? result;
            try
            {
                // A null result from the plugin stays null. A non-bool result makes the cast
                // throw, and the catch below turns that into false, like any other error from the
                // query.
                result = (bool?)GetResultFromDL(pluginType, attributes);
            }
            catch (Exception ee)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorCheckingConnectionToBD", true) + ResourcesManager.Instance().GetMember("cyroBex", "GotResultVerification", true), ee);
                return false;
            }
            return result;
        }
    }
}
