/*
 * Moves data out of an MT database into one of two destinations: the AS side, or the other SQLite
 * store when AS synchronization is off. It does this by sending name/value command arrays to the
 * source and destination data-layer plugins and reading results back from them. GetDataFromMt
 * configures both plugins, checks the route context, and builds an ordered business-object list
 * with GetMtBusinessObjects and SortBOsForMt. It then pulls one object at a time from _dataLayer,
 * maps it on the AS path, and pushes it with SetData. TryInitDirectGet prepares a direct
 * connection before such a transfer. Other methods publish requests to sibling plugins through
 * _publishSubject.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Reflection;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using System.Xml.Serialization;
using System.Windows.Forms;
using SharedInterfaces.Realization;
using System.Threading;



namespace OBMETRO.CyroBex.Realization
{
    #region BusinessLayer class

    public sealed partial class BusinessLayer : IObserver
    {
        #region Private Methods
        #region Get Data from MT

        /// <summary>
        /// Works in phases: configure the source, snapshot its tables, configure the destination,
        /// validate the route context (non-AS only), order the business objects, optionally
        /// pre-save the session, run the transfer loop, and finalize. An empty inPath only logs a
        /// warning and returns NoError. GetDataError is returned on a failed connection check, a
        /// zero route id, missing context data in non-direct mode, or an empty session.
        /// SendDataError is returned when SetData fails for an object whose IgnoreError is not
        /// true.
        /// </summary>
        private ObmetroErrorCode GetDataFromMt(CyroBexActionMode action, string mtVersion, string inPath, bool isDirectGet, bool isSynchronizationWithAs)
        {
            LogAdapter.LogPerformance(PerformanceStatus.Start,
                "PrepareForGetData", "Подготовка на получение данных", true);
            if (!string.IsNullOrEmpty(inPath))
            {
                if (isDirectGet)
                {
                    // In direct mode DataMode is the flash-drive-to-AS mode whatever
                    // isSynchronizationWithAs is. IsPackageMode is true for every action except
                    // Full, and IsSimpleMode is the inverse of AS synchronization.
                    SendMessageToDL(PluginType.Source, new object[]
                                                           {
                                                               new object[] {"SetVersionProtocol", mtVersion},
                                                               new object[] {"InPath", inPath},
                                                               new object[] {"IsPackageMode", action != CyroBexActionMode.Full},
                                                               new object[] { "IsSimpleMode", !isSynchronizationWithAs},
                                                               new object[] { "DataMode", SqliteTransferMode.Mt3FlashDrive_To_AccountSystem}
                                                           });
                }
                else
                {
                    // In client mode the DataMode follows the target: the AS transfer mode when
                    // synchronizing with AS, otherwise the other client transfer mode.
                    SendMessageToDL(PluginType.Source, new object[]
                                                           {
                                                               new object[] {"SetVersionProtocol", mtVersion},
                                                               new object[] {"InPath", inPath},
                                                               new object[] {"IsPackageMode", action != CyroBexActionMode.Full},
                                                               new object[] { "IsSimpleMode", !isSynchronizationWithAs},
                                                               new object[] { "DataMode", isSynchronizationWithAs ? SqliteTransferMode.Mt3Client_To_AccountSystem : SqliteTransferMode.Mt3Client_To_Chicago}
                                                           });
                }
                // Requests every source table as one DataSet and keeps it in _sqlData before the
                // business objects are ordered. The ordering step walks table order and parent
                // relations of SqlData, so this must come first.
                _sqlData = (DataSet)GetResultFromDL(PluginType.Source, new object[] { new object[] { "RequestAllTables", true } });
                // The destination gets a fixed protocol version plus three values read from
                // SyncTransportSettings at call time.
                SendMessageToDL(PluginType.Destination, new object[]
                                                            {
                                                                new object[] {"ProtocolVersion", SyncProtocolVersion.Version_2_2},
                                                                new object[] {"SyncOutputMode", Settings.Instance<SyncTransportSettings>().SyncOutputMode},
                                                                new object[] {"SyncExportFilterDoc", Settings.Instance<SyncTransportSettings>().FilterDocType},
                                                                new object[] {"ReplicationQueue", Settings.Instance<SyncTransportSettings>().ReplicationQueue}
                                                            });
                // Full send mode is on only for CyroBexActionMode.Full, matching IsPackageMode
                // being false for that action.
                SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SetIsFullSendMode", action == CyroBexActionMode.Full } });
                // Проверка соединения с УС
                if (isSynchronizationWithAs)
                {
                    // On the AS path no connection check is made here. Instead the source
                    // initializes route and distribution data, and the mapping plugin receives
                    // SqlData as its destination data set.
                    SendMessageToDL(PluginType.Source, new object[] { new object[] { "InitRouteAndDistr", true } });
                    _mappingPlugin.SetDstDataSet(SqlData);
                }
                else
                {
                    // CheckConnection returns a nullable bool, and a null result is treated the
                    // same as false, so both abort with GetDataError.
                    bool? checkConnectS = CheckConnection(PluginType.Destination, new object[]
                                                                    {
                                                                        new object[] {"CheckConnection", true},
                                                                        new object[] {"LogOnError", true}
                                                                    });
                    if (!checkConnectS.HasValue || !checkConnectS.Value)
                    {
                        return ObmetroErrorCode.GetDataError;
                    }
                    // Проверка имеет ли данные контекст
                    var idRoute = (long)GetResultFromDL(PluginType.Destination, new object[] { new object[] { "RequestRouteId", true } });
                    // A route id of 0 from the destination means no route is bound to the current
                    // context, and nothing can be transferred.
                    if (idRoute == 0)
                    {
                        return ObmetroErrorCode.GetDataError;
                    }
                    // The source reports whether it holds data for that route. Only a non-direct
                    // get aborts when it holds none; a direct get continues even with no data.
                    var existData = (bool)GetResultFromDL(PluginType.Source, new object[] { new object[] { "RequestCheckDataForContext", true }, new object[] { "IdRoute", idRoute } });
                    if (!isDirectGet && !existData)
                    {
                        return ObmetroErrorCode.GetDataError;
                    }
                }
                // Создаем Business Objects
                var boCollectionForMT = new BusinessObjectCollection();
                //get all BOs for current MTVersion 
                BusinessObjectCollection boCollection;
                // The transfer direction picks which business objects take part: those with an
                // MT-to-AS object on the AS path, otherwise those with an MT-to-other-target
                // object.
                if (isSynchronizationWithAs)
                {
                    boCollection = GetMtBusinessObjects(ObmetroObjectAction.MTtoAS);
                    if (isDirectGet)
                    {
                        // A direct AS connection keeps only the preorders, invoices and receipt
                        // cash orders objects.
                        FilterBOsForDirectConnection(boCollection);
                    }
                }
                else
                {
                    boCollection = GetMtBusinessObjects(ObmetroObjectAction.MTtoChicago);
                }
                
                // Fills boCollectionForMT from boCollection in dependency order. The loop below
                // hands this ordered collection to _dataLayer.GetData.
                SortBOsForMt(boCollection, boCollectionForMT);
                // The destination is set to data mode (the only mode in which a transport writes
                // data) before any business object is transferred.
                SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SetSyncMode", SyncMode.Data } });
                // делаем в SQلite обновление таблицы MTSession
                if (!isDirectGet && !isSynchronizationWithAs)
                {
                    // Non-direct, non-AS only. The session row is refreshed in the source and sent
                    // with IsTempSave before any data moves, and it is sent again without that
                    // flag after the loop. An unsuccessful update aborts the whole get.
                    if (UpdateCurrentSessionMt())
                    {
                        SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SetMTSession", _mtSession }, new object[] { "IsTempSave", true } });
                    }
                    else
                    {
                        Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "MTSessionIsEmpty", true));
                        return ObmetroErrorCode.GetDataError;
                    }
                }

                LogAdapter.LogPerformance(PerformanceStatus.Finish,
                    "PrepareForGetData", "Подготовка на получение данных");

                // Перекачка данных !!!
                LogAdapter.LogPerformance(PerformanceStatus.Start,
                    "GetData", "Получение данных из Мт3");
                // Stays null unless the condition below creates the named lock.
                ObmetroLocker locker = null; 
                // The named lock is taken only for a transfer from the mobile terminal that
                // includes MTDisplayedPositions. The name is scoped per context through
                // ObmetroHelper.ContextString.
                if(!isSynchronizationWithAs && boCollectionForMT.ContainsByName("MTDisplayedPositions"))
                {
                    LogAdapter.Log(LogLevel.Info, "BusinessLayer", "Создаю мютекс MTStaticTables/" + ObmetroHelper.ContextString);
                    locker = ObmetroLocker.Create("MTStaticTables/" + ObmetroHelper.ContextString);
                }
                // Each pass asks the data layer for the next object and sends it. A null object
                // ends the loop. The finally releases the lock at the end of the first pass and
                // nulls it, so later passes run unlocked. SortBOsForMt places MTDisplayedPositions
                // first in the collection.
                while (true)
                {
                    // Reset for every object. Null means the IgnoreError flag of the current
                    // business object is not yet known.
                    bool? ignoreError = null;
                    try
                    {
                        try
                        {
                            // Получаем БО    
                            var obj = _dataLayer.GetData(boCollectionForMT);
                            // The data layer signals that the collection is exhausted by returning
                            // null.
                            if (obj == null)
                            {
                                break;
                            }

                            if (obj is DataSet)
                            {
                                // For a DataSet the business object is found by DataSetName. Any
                                // other object type leaves ignoreError null, so a later send
                                // failure for it is fatal.
                                ignoreError = boCollectionForMT.GetByName(((DataSet)obj).DataSetName).IgnoreError;
                            }
                            
                            // Used only in the performance log texts below. A DataSet is described
                            // by its name, anything else by ToString.
                            string boDescription = obj is DataSet ? "по обьекту " + ((DataSet)obj).DataSetName : obj.ToString();
                            // The GetData phase timer is stopped here for each object and
                            // restarted at the end of the pass, so each fetch is timed separately.
                            LogAdapter.LogPerformance(PerformanceStatus.Finish,
                                "GetData", "Получение данных из Мт3");
                            // Если синхронизируем с центром то маппинг
                            if (isSynchronizationWithAs && obj is DataSet)
                            {
                                LogAdapter.LogPerformance(PerformanceStatus.Start,
                                                                                       "MapData", "Маппинг данных");
                                // Mapping converts internal structures to external ones. A null
                                // result drops the object without sending it and goes on with the
                                // next one.
                                obj = _mappingPlugin.TransformData(obj, MappingMode.InternalToExternal);
                                LogAdapter.LogPerformance(PerformanceStatus.Finish,
                                                                      "MapData", "Маппинг данных");
                                if (obj == null)
                                {
                                    continue;
                                }                           
                            }
                            LogAdapter.LogPerformance(PerformanceStatus.Start,
                                "SendData", string.Format("Отправка данных: {0} в {1}", boDescription,
                                                          isSynchronizationWithAs ? "УС" : "Чикаго"));
                            // Отправляем данные в другой SQلite
                            if (!SetData(obj))
                            {
                                // A failed send is tolerated only when the business object is
                                // explicitly marked IgnoreError = true. A null flag counts as not
                                // ignorable.
                                if (!ignoreError.HasValue || !ignoreError.Value)
                                {
                                    return ObmetroErrorCode.SendDataError;
                                }
                            }

                            LogAdapter.LogPerformance(PerformanceStatus.Finish,
                                "SendData", string.Format("Отправка данных: {0} в {1}", boDescription,
                                                          isSynchronizationWithAs ? "УС" : "Чикаго"));

                            LogAdapter.LogPerformance(PerformanceStatus.Start,
                                "GetData", "Получение данных из Мт3");
                        }
                        catch (Exception ex)
                        {
                            // If the flag was not set before the failure, for example because
                            // GetData itself threw, the business object is identified from
                            // ex.Data["boName"]. Without that key the exception propagates out of
                            // the method. Example: GetData throws with boName "Invoices" and that
                            // object has IgnoreError true; the error is logged and the loop
                            // continues.
                            if (!ignoreError.HasValue)
                            {
                                if (!ex.Data.Contains("boName"))
                                {
                                    throw;
                                }
                                ignoreError = boCollectionForMT.GetByName(ex.Data["boName"].ToString()).IgnoreError;
                            }
                            // A false flag rethrows the exception, which leaves the loop and the
                            // method.
                            if (!ignoreError.Value)
                            {
                                throw;
                            }

                            // The failed object is skipped and the loop asks for the next one.
                            Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "Error", true), ex);
                        }
                    }
                    finally
                    {
                        // Runs on every pass, including break, continue, return and rethrow, so
                        // the lock is released on any exit from the first pass.
                        if (locker != null)
                        {
                            LogAdapter.Log(LogLevel.Info, "BusinessLayer", "Освобождаю мютекс MTStaticTables/" + ObmetroHelper.ContextString);
                            locker.Dispose();
                            locker = null;
                        }
                    }
                }
                // Closes the GetData phase that was restarted after the last sent object.
                LogAdapter.LogPerformance(PerformanceStatus.Finish,
                                                                       "GetData",
                                                                       "Получение данных из Мт3");

                LogAdapter.LogPerformance(PerformanceStatus.Start,
                    "FinilizeGetData", "Фиксирование получения данных");
                // делаем в МТ обновление таблицы MTSession
                if (!isDirectGet && UpdateCurrentSessionMt() && !isSynchronizationWithAs)
                {
                    // Because of short-circuit order, UpdateCurrentSessionMt in the condition runs
                    // for every non-direct get, including the AS path. Only the non-AS path sends
                    // the final session row to the destination.
                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SetMTSession", _mtSession }});
                }
                // Перенос данных в Mt (в конце процедуры т.к транзании могут откатиться на уровне БД с ошибкой)
                if (!isDirectGet)
                {
                    // The last agent id is read from the source and passed to the destination as
                    // returned, without conversion. The destination is then told to run its get
                    // script.
                    var lastIdAgent = GetResultFromDL(PluginType.Source, new object[] { new object[] { "SaveAgentLastId", true } });
                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SaveAgentLastId", lastIdAgent } });
                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "MTScriptGet", true }});
                }

                // Reached only after the loop ends normally with a non-empty inPath. Any early
                // return skips this reset.
                SendSyncReset(false);
            }
            else
            {
                // Empty inPath transfers nothing and still returns NoError.
                Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "inPathIsEmpty", true));
            }
            LogAdapter.LogPerformance(PerformanceStatus.Finish,
                "FinilizeGetData", "Фиксирование получения данных");
            return ObmetroErrorCode.NoError;
        }

        /// <summary>
        /// Resolves the MT database path in this order: the passed inPath, then ScanMtClientDb,
        /// then a folder picker shown to the user. It then checks the licence, finds the route
        /// context, and switches both plugins into direct mode. Both ref arguments are overwritten
        /// on success. Any false return leaves contextId unchanged.
        /// </summary>
        private bool TryInitDirectGet(ref string contextId, ref string inPath, bool isSynchronizationWithAS)
        {
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "MtDirectGet", true));
            if (string.IsNullOrEmpty(inPath))
            {
                // An empty scan result falls through to the folder dialog below.
                inPath = ScanMtClientDb();
            }
            if (string.IsNullOrEmpty(inPath))
            {
                string userInPath = string.Empty;
                // Windows Forms dialogs need an STA thread, so the picker runs on its own thread.
                // The lambda writes the chosen path into the captured userInPath, which is read
                // after Join.
                var browseFolderThread = new Thread(() =>
                {
                    var folderBrowserDialog = new FolderBrowserDialog();
                    folderBrowserDialog.Description = ResourcesManager.Instance().GetMember("cyroBex", "DescChooseMtDb", true);
                    folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
                    // Cancel leaves userInPath empty, which the check after Join reports as a
                    // failed choice.
                    if (folderBrowserDialog.ShowDialog() == DialogResult.Cancel)
                    {
                        return;
                    }
                    userInPath = folderBrowserDialog.SelectedPath;
                });
                browseFolderThread.SetApartmentState(ApartmentState.STA);
                // A background thread does not keep the process alive if the dialog is still open
                // when the process ends.
                browseFolderThread.IsBackground = true;
                browseFolderThread.Start();
                // Waits at most three minutes. On timeout false is returned, and the dialog thread
                // is not stopped.
                if (!browseFolderThread.Join(new TimeSpan(0, 3, 0)))
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "ChooseMtDbTimeout", true));
                    return false;
                }
                if (string.IsNullOrEmpty(userInPath))
                {
                    Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "ChooseMtFail", true));
                    return false;
                }
                inPath = userInPath;
            }
            // The source checks the licence of the database at the resolved path. An invalid
            // licence stops direct get.
            var validLicense = (bool)GetResultFromDL(PluginType.Source, new object[] { new object[] { "RequestCheckMtLicense", inPath} });
            if (!validLicense)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorMtLicenseIncorrect", true));
                return false;
            }
            // An empty or null context id means no route matches this database. The error message
            // is formatted with the incoming contextId, because no new one was found.
            var curContextId = GetResultFromDL(PluginType.Source, new object[] { "RequestSearchRouteContext", inPath }, null);
            if (curContextId == null || string.IsNullOrEmpty(curContextId.ToString()))
            {
                Log(LogLevel.Error,
                    string.Format(ResourcesManager.Instance().GetMember("cyroBex", "ErrorRouteDoesnotFound", true), contextId));
                return false;
            }
            contextId = curContextId.ToString();
            // The source is flagged for direct get only after the path, licence and context all
            // succeeded.
            SendMessageToDL(PluginType.Source, new object[] { new object[] { "RequestSetIsDirectGet" , true} });
                        
            SetAlternativeWorkDirectory();
            // для прямого подключения (передача в Мт)
            if (isSynchronizationWithAS)
            {
                // Only for an AS direct connection, mapping switches to cross-protocol mode.
                SendMessageToMapping(new object[] {"SetIsCrossProtocolMapping", true}, null);
            }
            return true;
        }

        /// <summary>
        /// Asks the source plugin for GetAndUpdate and the destination plugin for every other
        /// action. The result is cast to bool directly.
        /// </summary>
        private bool CheckMtCompanyId(CyroBexActionMode action)
        {
            var plugin = action == CyroBexActionMode.GetAndUpdate
                             ? PluginType.Source
                             : PluginType.Destination;
            return (bool)GetResultFromDL(plugin, new object[] { new object[] { "CheckMtCompanyId", true } });
        }

        /// <summary>
        /// Asks the file transport plugin for its local folder with a synchronous GetResult. That
        /// folder becomes the destination's alternative work directory, and a null answer becomes
        /// an empty string.
        /// </summary>
        private void SetAlternativeWorkDirectory()
        {
            SubjectState subjectState = new SubjectState();
            subjectState.SetAttribute("SrcName", "BusinessLayer");
            subjectState.SetAttribute("DstName", "obmetro_FileTransport");
            subjectState.SetAttribute("RequestLocalFolder", "true");
            object result = _publishSubject.GetResult(subjectState);
            SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SetAlternativeWorkDirectory", result == null ? string.Empty : result.ToString() } });
        }

        /// <summary>
        /// Removes every business object except preorders, invoices and receiptcashorders, compared
        /// case-insensitively. The objects to remove are first copied into a list so the collection
        /// is not changed while being enumerated.
        /// </summary>
        private void FilterBOsForDirectConnection(BusinessObjectCollection srcBOs)
        {
            var boToRemove = new List<BusinessObject>(srcBOs.Cast<BusinessObject>().Where(
                bo => bo.Name.ToLower() != "preorders" && bo.Name.ToLower() != "invoices" && bo.Name.ToLower() != "receiptcashorders"));
            foreach (BusinessObject bo in boToRemove)
            {
                srcBOs.Remove(bo);
            }
        }

        /// <summary>
        /// Requires the Windows Administrator role, and shows a message box and returns an
        /// access-rights error otherwise. Then it publishes a request to the settings wizard plugin
        /// with SetState and reads no result, so NoError only means the request was published.
        /// </summary>
        public ObmetroErrorCode ShowMTSyncWizard()
        {
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "ShowMTSettings", true));
            if (!IsUserAdministrator())
            {
                string message = ResourcesManager.Instance().GetMember("cyroBex", "RunAsAdministator", true);
                Log(LogLevel.Info, message);
                MessageBox.Show(message, "Репликация", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return ObmetroErrorCode.ErrorRelatedWithAccessRights;
            }
            SubjectState subjectState = new SubjectState();
            subjectState.SetAttribute("ShowMTSyncWizard", true);
            subjectState.SetAttribute("SrcName", "BusinessLayer");
            subjectState.SetAttribute("DstName", "obmetro_SettingsWizard");
            _publishSubject.SetState(subjectState);
            return ObmetroErrorCode.NoError;
        }

        /// <summary>
        /// Same administrator gate as ShowMTSyncWizard. The request goes to the SQLite transport
        /// plugin through SetState, and no result is read back.
        /// </summary>
        public ObmetroErrorCode UpdateMtLocalStorage()
        {
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "UpdateMTLocalStorage", true));
            if (!IsUserAdministrator())
            {
                string message = ResourcesManager.Instance().GetMember("cyroBex", "RunAsAdministator", true);
                Log(LogLevel.Info, message);
                MessageBox.Show(message, "Репликация", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return ObmetroErrorCode.ErrorRelatedWithAccessRights;
            }
            SubjectState subjectState = new SubjectState();
            subjectState.SetAttribute("UpdateMTLocalStorage", true);
            subjectState.SetAttribute("SrcName", "BusinessLayer");
            subjectState.SetAttribute("DstName", "obmetro_SQLiteTransport");
            _publishSubject.SetState(subjectState);
            return ObmetroErrorCode.NoError;
        }

        /// <summary>
        /// Unlike the two methods above, this uses GetResult. The plugin's answer is cast to bool:
        /// true gives NoError, false gives GetDataError.
        /// </summary>
        public ObmetroErrorCode UpdateMtExtensions()
        {
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "UpdateMtExtensions", true));
            if (!IsUserAdministrator())
            {
                string message = ResourcesManager.Instance().GetMember("cyroBex", "RunAsAdministator", true);
                Log(LogLevel.Info, message);
                MessageBox.Show(message, "Репликация", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return ObmetroErrorCode.ErrorRelatedWithAccessRights;
            }
            SubjectState subjectState = new SubjectState();
            subjectState.SetAttribute("UpdateMtExtensions", true);
            subjectState.SetAttribute("SrcName", "BusinessLayer");
            subjectState.SetAttribute("DstName", "obmetro_SQLiteTransport");
            if ((bool)_publishSubject.GetResult(subjectState))
            {
                return ObmetroErrorCode.NoError;    
            }
            return ObmetroErrorCode.GetDataError;
        }

        /// <summary>
        /// Any exception while reading the current Windows identity or its role is logged and
        /// counted as not administrator.
        /// </summary>
        private bool IsUserAdministrator()
        {
            try
            {
                //get the currently logged in user
                var user = System.Security.Principal.WindowsIdentity.GetCurrent();
                var principal = new System.Security.Principal.WindowsPrincipal(user);
                return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, ex.Message, ex);
                return false;
            }
        }
        #endregion
        #region Prepare and send to MT


        /// <summary>
        /// In MakeAndSend mode an existing route on the destination makes the data valid at once,
        /// without asking the source. Otherwise the result is the inverse of the source's
        /// RequestCheckDataForMt answer for the given business objects.
        /// </summary>
        private bool IsDataNotValidForMt(Object BOs)
        {
            if (_actionMode == CyroBexActionMode.MakeAndSend)
            {
                var RouteExists = (bool)GetResultFromDL(PluginType.Destination, new object[]{new object[] { "RequestIfRouteExists", true }});
                if (RouteExists)
                {
                    return false;
                }
            }
            return !(bool)GetResultFromDL(PluginType.Source, new object[]
                                                                  {
                                                                      new object[] {"RequestCheckDataForMt", true},
                                                                      new object[] {"BOs", BOs}
                                                                  });
        }

        /// <summary>
        /// With a mapping plugin the destination is only told to send the session number. Without
        /// one, the number is fetched from the source and passed along with the request.
        /// </summary>
        private void SendSessionNumberToMt()
        {
            if (_mappingPlugin != null)
            {
                SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SendSessionNumberToMT", true } });
                return;
            }
            object sessionNumber = GetResultFromDL(PluginType.Source, new object[] { new object[] { "RequestMTSession", true } });
            SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SendSessionNumberToMT", true }, new object[] { "MTSession", sessionNumber}});
        }

        /// <summary>
        /// Builds boCollection from srcBOs in three steps. First it orders them by SqlData table
        /// order, then it moves an object behind any later object that owns one of its parent
        /// tables. Finally it applies SortBusinessObjectsByDependencies and puts
        /// MTDisplayedPositions first. Business objects owning none of the SqlData tables are not
        /// added at all.
        /// </summary>
        private void SortBOsForMt(BusinessObjectCollection srcBOs, BusinessObjectCollection boCollection)
        {
            // 1. Обходим полученные объекты из SQLite MT (кроме системных таблиц)
            //    и сортируем объекты GetBO объекты согласно родительской иерархии
            try
            {
                var dataSet = SqlData;
                // Tables are walked from last to first, and each business object is inserted at
                // the front the first time one of its tables is seen. Example: tables [A,B,C], BO1
                // owns C, BO2 owns A and B. After C the list is [BO1], after B it is [BO2, BO1],
                // and A adds nothing.
                for (int i = dataSet.Tables.Count - 1; i >= 0; i--)
                {
                    DataTable dataTable = dataSet.Tables[i];
                    foreach (BusinessObject bo in srcBOs)
                    {
                        if (bo.Objects.ContainsObject(dataTable.TableName) && !boCollection.Contains(bo))
                        {
                            boCollection.Insert(0, bo);
                        }
                    }
                }

                // 2. Докупороваем объекты согласно update - иерархии
                // Если в релейшенах есть таблицы, котрые не попадают в текущую коллекцию, то сдвигаем текущий объет на последнее место
                for (int i = 0; i < boCollection.Count - 1; i++)
                {
                    // A swap sets j = i, so after j++ the inner scan restarts at i+1 against the
                    // object now at position i.
                    for (int j = i + 1; j < boCollection.Count; j++)
                    {
                        var swap = false;
                        // Если мы имеем нужный нам bo
                        if (!(boCollection[i].Name.ToLower() == "agents" && boCollection[j].Name.ToLower() == "teams") &&
                            !(boCollection[i].Name.ToLower() == "teams" && boCollection[j].Name.ToLower() == "agents"))
                        {
                            foreach (ObmetroObject tableObj in boCollection[i].Objects)
                            {
                                // These four reference tables are ignored both as owned tables and
                                // as parents, so relations through them never force a reorder.
                                if (tableObj.TableName.ToLower() == "refattributesvalues") continue;
                                if (tableObj.TableName.ToLower() == "refattributes") continue;
                                if (tableObj.TableName.ToLower() == "refpropertieshistory") continue;
                                if (tableObj.TableName.ToLower() == "refpricetypesclients") continue;
                                // Если мы имеем нужный нам объект то смотрим его родителей
                                try
                                {
                                    // If the table is absent from the data set, the lookup is null
                                    // and reading ParentRelations throws. The catch logs it and
                                    // goes on with the next owned table.
                                    foreach (DataRelation relation in dataSet.Tables[tableObj.TableName].ParentRelations)
                                    {
                                        // Self-referencing relations cannot be satisfied by
                                        // reordering and are skipped.
                                        if (relation.ChildTable == relation.ParentTable)
                                            continue;
                                        if (relation.ParentTable.TableName.ToLower() == "refattributesvalues") continue;
                                        if (relation.ParentTable.TableName.ToLower() == "refattributes") continue;
                                        if (relation.ParentTable.TableName.ToLower() == "refpropertieshistory") continue;
                                        if (relation.ParentTable.TableName.ToLower() == "refpricetypesclients") continue;
                                        // Если среди родителей нет нужного нам bo
                                        if (!boCollection[i].Objects.Cast<ObmetroObject>().Any(obmetroObject => obmetroObject.TableName.ToLower() == relation.ParentTable.TableName.ToLower()))
                                        {
                                            // а он есть среди последующих то сдвигаем наш объект
                                            if (boCollection[j].Objects.Cast<ObmetroObject>().Any(obmetroObjectJ => obmetroObjectJ.TableName.ToLower() == relation.ParentTable.TableName.ToLower()))
                                            {
                                                // The parent table is owned by a later business
                                                // object j and not by object i itself, so i must
                                                // move behind j.
                                                swap = true;
                                            }

                                            if (swap == true) break;
                                        }
                                    }
                                }
                                catch(Exception ex)
                                {
                                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "Error", true), ex);
                                }
                                if (swap == true) break;
                            }
                        }
                        else
                        {
                            // друг от друга не зависят, но Agents обязательно перед OutletSchedule
                            swap = (boCollection[i].Name.ToLower() == "agents" && boCollection[j].Name.ToLower() == "teams");
                        }
                        if (swap)
                        {
                            BusinessObject obj = boCollection[i];
                            boCollection[i] = boCollection[j];
                            boCollection[j] = obj;

                            j = i;
                        }
                    }
                }
                // Runs after the pairwise pass. Its result is then adjusted once more by forcing
                // MTDisplayedPositions to index 0.
                SortBusinessObjectsByDependencies(boCollection);
                if (boCollection.ContainsByName("MTDisplayedPositions"))
                {
                    var bo = boCollection.GetByName("MTDisplayedPositions");
                    boCollection.Remove(bo);
                    boCollection.Insert(0, bo);
                }
                
            }
            catch
            {
                // Any failure in the ordering is logged and rethrown, so GetDataFromMt does not
                // start a transfer in an unknown order.
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorSortingBOsForExchangeWithMt", true));
                throw;
            }
        }
        #endregion
        #region Helpers

        /// <summary>
        /// The source returns a ListDictionary with a success flag and an optional session row.
        /// _mtSession is replaced only by a non-null row, so a previous row survives an answer
        /// without one. Callers send _mtSession to the destination only when this returns true.
        /// </summary>
        private bool UpdateCurrentSessionMt()
        {
            var currentMTSessionParams =
                (ListDictionary)GetResultFromDL(PluginType.Source, new object[] { new object[] { "UpdateCurrentSession", true } });
            var resultUpdate = (bool)currentMTSessionParams["ResponseUpdateCurrentSession"];
            if(currentMTSessionParams["MTSession"] != null)
                _mtSession = (DataRow)currentMTSessionParams["MTSession"];    
            return resultUpdate;
        }

        /// <summary>
        /// Keeps every business object that has at least one object with the requested action. For
        /// AS directions exactly one of two working-day objects is then dropped. If
        /// NewWorkingDayOfAgent is true, completedtasks is removed, otherwise workingdayofagents.
        /// Only the first case-insensitive match is removed.
        /// </summary>
        private BusinessObjectCollection GetMtBusinessObjects(ObmetroObjectAction action)
        {
            var result = new BusinessObjectCollection();
            foreach (
                var bo in
                    GetAllBusinessObjects().Cast<BusinessObject>().Where(bo => bo.Objects.Cast<ObmetroObject>().Any(obmetroObject => obmetroObject.Action == action)))
            {
                result.Add(bo);
            }
            // убираем с GetWithAS ДЗ (мы различали действительно тольео текущий и прошлый рабочий день)
            if (action == ObmetroObjectAction.AStoMT || action == ObmetroObjectAction.MTtoAS)
            {
                string wrongBOName = Settings.Instance<SyncTransportSettings>().NewWorkingDayOfAgent ? "completedtasks" : "workingdayofagents"; 
                var bo = result.Cast<BusinessObject>().FirstOrDefault(curBo => curBo.Name.ToLower() == wrongBOName);
                if (bo != null)
                {
                    result.Remove(bo);
                }
            }
            return result;
        }

        #endregion
        #endregion

        /// <summary>
        /// Asks the source plugin to scan for an MT client database. The answer is converted with
        /// ToString, so the plugin must return a non-null value, and an empty string means nothing
        /// was found.
        /// </summary>
        public string ScanMtClientDb()
        {
            object res = GetResultFromDL(PluginType.Source, new object[] { new object[] { "RequestScanForMTClientDb", true } });
            return res.ToString();
        }
    }
    #endregion
}
