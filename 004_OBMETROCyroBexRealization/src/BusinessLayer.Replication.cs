/*
 * Runs a data-exchange pass between the source and destination data-layer plugins.
 * StartReplication resets run fields and calls SetDEMode first, because every later step reads
 * _DEMode, _actionMode and _groupName. It then checks the config files, the rules and the group,
 * opens data sessions on both plugins, synchronizes, resets replicas and closes the sessions in
 * finally. ReplicationForSync works under a named lock: it builds the replication logs, sets the
 * context node, checks the sync folder, and then feeds data from GetData into SetData until
 * GetData returns null. Audit and status messages are attribute bags published through
 * _publishSubject, with DstName naming the receiver.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SharedInterfaces.Realization;
using System.Net.Sockets;
using System.Threading;

namespace OBMETRO.CyroBex.Realization
{
	/// <summary>
	/// Реализует бизнес логику репликации (анализ, составление плана репликации и т.д.)
	/// </summary>
	public sealed partial class BusinessLayer : IObserver
	{
        #region --[ Methods ]--------------------------------------------------

        /// <summary>
        /// Send LogDataExchangeAudit
        /// </summary>
        /// <param name="outercode"></param>
        /// <param name="auditState"></param>
        /// <param name="eventEndDate"></param>
        /// <param name="description"></param>
        /// <param name="auditReason"></param>
        private void SendLDESyncUpdateMessage(String outercode, AuditState auditState, DateTime eventEndDate,
                                                                  String description, AuditReason auditReason)
        {
            // Wraps the arguments in one audit record and passes it on, so the record goes to the
            // "Log" receiver and not to a transport.
            LogDataExchangeAudit logDataExchangeAudit = new LogDataExchangeAudit(auditState, eventEndDate, outercode, description, auditReason);
            this.SendSaveLogDataExchangeAudit(logDataExchangeAudit);
        }
        /// <summary>
        /// Save Log DataExchange Audit
        /// </summary>
        /// <param name="log"></param>
        private void SendSaveLogDataExchangeAudit(LogDataExchangeAudit log )
        {

            // DstName "Log" selects the receiver and the "SaveLogDataExchangeAudit" attribute
            // carries the record; SetState publishes the message to the observers of
            // _publishSubject.
            ISubjectState messageState = new SubjectState();
            messageState.SetAttribute("DstName", "Log");
            messageState.SetAttribute("SaveLogDataExchangeAudit", log);
            _publishSubject.SetState(messageState);
        } 
        /// <summary>
        /// Send Log DataExchange Audit fail
        /// </summary>
        private void SendLogDataExchangeAuditFail(DateTime beginDate, string description)
        {
            // Searches all of ObmetroTree for the Node whose id is our node id. If none matches,
            // node is null and the next line throws, so the tree must already hold our node.
            XmlNode node = ObmetroTree.SelectSingleNode(string.Format("descendant::Node[@id='{0}']", ObmetroHelper.OurNodeId));
            string nodeName = node.Attributes["name"].Value;
            // The action mode sets the direction of the failed event: MakeAndSend is Chicago to
            // ERP, and every other mode is ERP to Chicago.
            AuditEventType eventType = _actionMode == CyroBexActionMode.MakeAndSend
                                           ? AuditEventType.Audit_Type_Chicago_to_ERP
                                           : AuditEventType.Audit_Type_ERP_to_Chicago;
            AuditReason reason = AuditReason.Audit_Reason_Error;
            // A failure is recorded as an instant, so its begin and end dates are equal.
            DateTime endDate = beginDate;
            // Each failure record gets a new GUID string as its identifier.
            LogDataExchangeAudit ar = new LogDataExchangeAudit(AuditState.Audit_State_Fail,
                                                               eventType, beginDate, endDate, nodeName, "DEX",
                                                               System.Guid.NewGuid().ToString(), description, reason);
            this.SendSaveLogDataExchangeAudit(ar);
        }
		#region Send Log DataExchangeAudit


		/// <summary>
		/// Отправить сообщение о статусе репликации 
		/// </summary>
		/// <param name="logDataExchangeAudit"></param>
		private void SendLDEMessage(LogDataExchangeAudit logDataExchangeAudit)
		{
			// Unlike SendSaveLogDataExchangeAudit, this sends the record to the MSSQL transport
			// plugin, and SrcName identifies the sender.
			SubjectState state = new SubjectState();
			state.SetAttribute("SrcName","BusinessLayer");
			state.SetAttribute("DstName","obmetro_MSSQLTransport");
			state.SetAttribute("SendLDEMessage", logDataExchangeAudit);

			this._publishSubject.SetState(state);
		}
		#endregion
		#region Send LDE for DirView
		private void SetSyncDirStatus(bool status, string message)
		{
			// The source is our node's distribution name, and the destination is always the name
			// for node id 1, the same id that ReplicationForSync puts into its lock name.
			String srcDistrName = ObmetroHelper.GetDistrNameByID(ObmetroHelper.OurNodeId);
			String dstDistrName = ObmetroHelper.GetDistrNameByID(1);
			
			SubjectState ss = new SubjectState();
			ss.SetAttribute("SrcName", "BusinessLayer");
			ss.SetAttribute("DstName", "obmetro_FileTransport");
			// The file transport gets the folder status, both end-point names and the audit text
			// in one message.
			ss.SetAttribute("SetSyncDirStatus", status);
			ss.SetAttribute("Source", srcDistrName);
			ss.SetAttribute("Destination", dstDistrName);
			ss.SetAttribute("InfoMessage", message);
			
			this._publishSubject.SetState(ss);
		}
		
		#endregion
		#region StartReplication
		/// <summary>
		/// Configuration problems return ErrorInConfigFiles before any data session opens. Later
		/// failures return BusinessLogicGeneralError, and NoError means success.
		/// </summary>
		public ObmetroErrorCode StartReplication( string groupName, DEMode mode, long contextNodeId, string settings, string syncProtocolRulesPath, string mappingRulePath, string dbVersion)
		{
		    // The run fields are reset before anything else. SetDEMode gets the context id as
		    // invariant-culture text, so 42 becomes "42" in any locale.
		    _startTime = DateTime.Now;

            _syncFileSize = string.Empty;

            _groupName = groupName;

            SetDEMode(mode, contextNodeId.ToString(CultureInfo.InvariantCulture), settings,true, syncProtocolRulesPath, mappingRulePath,dbVersion);

			String error;
			BusinessObjectCollection myBusinessObjectCollection;
            bool syncResult;

            // ReplicationForSync mode skips all rule and group checks; true maps to NoError and
            // false to BusinessLogicGeneralError.
            if (mode == DEMode.ReplicationForSync)
			{
				try
				{
                    return ReplicationForSync(contextNodeId,
                        Settings.Instance<SyncTransportSettings>(contextNodeId, mode).UseReplicationContextDir) 
                        ? ObmetroErrorCode.NoError : ObmetroErrorCode.BusinessLogicGeneralError;
				}
				finally
				{
			        // The finally block asks both plugins to delete their temporary directories,
			        // even when ReplicationForSync throws or returns false.
			        SendMessageToDL(PluginType.Destination, new object[] {new object[] {"DeleteTemporaryDirectories", true}, null});
                    SendMessageToDL(PluginType.Source, new object[] { new object[] { "DeleteTemporaryDirectories", true }, null });
				}
			}
			try
			{
				// The config files are checked before the rules are read, and either failure stops
				// the run with ErrorInConfigFiles.
				this.CheckConfigFiles();
			}
			catch (Exception ex)
			{ // Text=Not found config files and rule files. | IsLog=True | Status=3.
				// When groupName is empty, the literal text "string.Empty" appears in the message
				// in its place.
				Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "CheckYourConfigFiles", true), groupName != string.Empty ? groupName : "string.Empty", mode), ex);
				return ObmetroErrorCode.ErrorInConfigFiles;
			}

            try
            {
                GetReplicationRules();
            }
            catch (Exception ex)
            {
                // Errors while reading the rules are logged and the run stops.
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "Error", true), ex);
                return ObmetroErrorCode.ErrorInConfigFiles;
            }

			// HistoryLazy has no rules entry of its own and reuses "Synchronization". Every other
			// mode is looked up by its enum name, so DEMode.Synchronization finds
			// "Synchronization".
			if ((_typeDE = _DETCollection.GetDETbyName(mode == DEMode.HistoryLazy ? "Synchronization" : mode.ToString())) !=
			    null)
			{
				if (_typeDE.Groups != null)
				{
					// An exchange type found without Groups is a config error. Otherwise _groups
					// holds its groups.
					_groups = _typeDE.Groups;
				}
				else
				{ // Text=Node in rules file with name= does't have Groups. | IsLog=True | Status=3.
                    Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "NodeGroupsNotFound", true), mode.ToString()));
					return ObmetroErrorCode.ErrorInConfigFiles;
				}
			}
			else
			{ // Text=Not found type of data exchange with Name= in rules file. | IsLog=True | Status=3.
				Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "NotFoundTODWithName", true) + mode.ToString() + ".");
				return ObmetroErrorCode.ErrorInConfigFiles;
			}

			try
			{
				error = String.Empty;
				// VerifyGroupName can rewrite _groupName through ref and fills error when it
				// fails. All later steps and plugin messages use the name as rewritten.
				if (!this.VerifyGroupName(ref _groupName, _DEMode, _actionMode, ref error))
				{
					Log(LogLevel.Error, error);
					return ObmetroErrorCode.ErrorInConfigFiles;
				}

				// ChooseGroup and CheckAllFieldsNotReplicated do their own logging, so only the
				// error code is returned here.
				if (!this.ChooseGroup(_groupName, mode))
				{
					return ObmetroErrorCode.ErrorInConfigFiles;
				}

				if (!this.CheckAllFieldsNotReplicated())
				{
					return ObmetroErrorCode.ErrorInConfigFiles;
				}

				// In Synchronization mode a business object name may appear only once in the
				// rules, and the first duplicate stops the run. In other modes duplicates are
				// added as they are.
				myBusinessObjectCollection = new BusinessObjectCollection();
				foreach (BusinessObject bo in this._rules.BusinessObjects)
				{
					if (_DEMode == DEMode.Synchronization &&
					    myBusinessObjectCollection.ContainsByName(bo.Name))
					{
						Log(LogLevel.Error,
						    string.Format(ResourcesManager.Instance().GetMember("cyroBex", "DuplicatedRules", true),
						                  bo.Name, _DEMode, _groupName));
						return ObmetroErrorCode.ErrorInConfigFiles;
					}
					myBusinessObjectCollection.Add(bo);
				}

				// Non-synchronization modes analyse the sync logs here. Synchronization loads the
				// node tree instead, and SendLogDataExchangeAuditFail searches that tree later.
				if (_DEMode != DEMode.Synchronization)
				{
					LogAnalysisSync();
				}
				else
				{
					LoadObmetroTree();
				}
			}
			catch (Exception exc)
			{
				Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorCreatingObjects", true), exc);
				return ObmetroErrorCode.ErrorInConfigFiles;
			}

		    // syncResult starts as false, so every exception path below ends in an error code.
		    syncResult = false;
			try
			{
				// GetAndUpdate synchronization runs ReplicationForSync before the sessions open.
				// MakeAndSend runs it at the end, and only after a successful sync.
				if (_DEMode == DEMode.Synchronization &&
				    _actionMode == CyroBexActionMode.GetAndUpdate)
				{
					//Синхронизируем справочники или загружаем данные по ДО
					ReplicationForSync();
				}

				// Both plugins open a data session for the group. The finally block closes both
				// with the same group name, whatever happens in between.
				SendMessageToDL(PluginType.Source, new object[] {new object[] {"DataSession", true}, new object[] {"GroupName", _groupName}});
				SendMessageToDL(PluginType.Destination, new object[] { new object[] { "DataSession", true }, new object[] { "GroupName", _groupName } });

				if (!this.CheckConfigLight())
				{ // Text=Error check system settings. | IsLog=True | Status=3.
					// A failed light check returns from inside the try, so the finally block still
					// resets the replica and closes both sessions.
					Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorCheckSystemSettings", true));
					return ObmetroErrorCode.ErrorInConfigFiles;
				}
				InsertLDEAuditSync(_DEMode, _actionMode);

				// When the group's delta state is NoSyncData, both the destination's last-DBTS
				// request and the post-sync DBTS reset are skipped.
				SyncDeltaData currentGroupReplicationData = GetDeltaGroup(_groupName);

                //Находит приоритет текущей синхронизируемой группы, для того чтобы при ошибке синхронизации запомнить приоритетную группу, после которой будет возможна репликация по расписанию.
                Group currentGroup = this.DETCollection.GetDETbyName(DEMode.Synchronization.ToString()).Groups.FindGroup(_groupName);
                // A group missing from the Synchronization groups is passed to Synchronization
                // with priority 999.
                int priority = 999;
                if (currentGroup != null)
                {
                    priority = currentGroup.Priority;
                }

                if (_actionMode == CyroBexActionMode.MakeAndSend && _DEMode == DEMode.Synchronization)
				{
                    if (currentGroupReplicationData != SyncDeltaData.NoSyncData)
				    {
				        SendMessageToDL(PluginType.Destination, new object[] {new object[] {"GetLastDBTSfromDB", true}, null});
				    }
				}
	
                //Выполнение скрипта до выгрузки данных
                SendMessageToDL(PluginType.Source, new object[] { new object[] { "ScriptBeforeExec", false }, null });
                // Both plugins get ScriptBeforeExec with the value false before the
                // synchronization runs.
                SendMessageToDL(PluginType.Destination, new object[] { new object[] { "ScriptBeforeExec", false }, null });
				syncResult = this.Synchronization(priority);
                if (_actionMode == CyroBexActionMode.MakeAndSend && _DEMode == DEMode.Synchronization)
				{
                    if (syncResult && currentGroupReplicationData != SyncDeltaData.NoSyncData)
					{
				        // After a successful MakeAndSend sync with data, the source's new last
				        // DBTS goes to the destination with SyncReset. With a queue table it also
				        // goes back to the source to update the version stamps of queued
				        // documents. A non-string result makes the cast throw, and the general
				        // catch handles it.
				        _newLastDBTS = (string)GetResultFromDL(PluginType.Source, new object[]{new object[]{"GetNewLastDBTSRequest", true}, null});
                        SendMessageToDL(PluginType.Destination,
                                        new object[]
                                            {
                                                new object[] {"SyncReset", true},
                                                new object[] {"NewLastDBTS", _newLastDBTS},
                                                new object[] {"GroupName", _groupName}
                                            });
					    GetProtocolVersion(PluginType.Destination);
                        if (Settings.Instance<SyncTransportSettings>(contextNodeId, mode).ReplicationQueue ==
                            ReplicationQueue.QueueTable)
						{
                            SendMessageToDL(PluginType.Source,
                                            new object[]
                                                {
                                                    new object[] {"UpdateReplQueueDocsVerstamp", true},
                                                    new object[] {"NewLastDBTS", _newLastDBTS},
                                                    new object[] {"GroupName", _groupName}
                                                });
						}
					}
				}
                // Only one side saves and closes its connections: the destination for
                // GetAndUpdate, the source for every other action mode.
                SendMessageToDL(_actionMode == CyroBexActionMode.GetAndUpdate ? PluginType.Destination : PluginType.Source, new object[] { new object[] { "SaveDataAndCloseConnnections", true }, null });

                if (_DEMode == DEMode.Synchronization && syncResult)
                {
                    //Выполняем сброс реплики, если выполнили синхронизацию всех групп.
                    bool? needInterval = NeedInterval(_groupName);
                    // A null from NeedInterval counts as false, so SendSyncReset(true) runs only
                    // on an explicit true.
                    if (needInterval != null && (bool) needInterval)
                    {
                        //Синхронизацию по расписанию не выполняем
                        SendSyncReset(true);
                    }
                }


			    // The group's after-script goes to both plugins only when the group was found and
			    // its ScriptAfter is not empty.
			    if (currentGroup != null && !string.IsNullOrEmpty(currentGroup.ScriptAfter))
			    {
                    SendMessageToDL(PluginType.Source, new object[] { new object[] { "ScriptAfter", currentGroup.ScriptAfter }, null });
                    SendMessageToDL(PluginType.Destination, new object[] { new object[] { "ScriptAfter", currentGroup.ScriptAfter }, null });
			    }

                // SendSyncReset(false) also runs in finally, so on the success path it is sent
                // twice.
                SendSyncReset(false); //сбрасываем реплику

                //Формируем пачку синхронизации для модуля обработки дельты по группе синхронизации (если была хоть одна ошибка, то не формируем)
                if (syncResult && _DEMode == DEMode.Synchronization && _actionMode == CyroBexActionMode.MakeAndSend)
                {
                    ReplicationForSync();
                }
			}
            catch(SocketException exc)
		    {
                // A socket error is only logged. Other exceptions also send a failure audit
                // record, and both paths leave syncResult false.
                syncResult = false;
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "Error", true), exc);
		    }
			catch (Exception exc)
			{
                syncResult = false;
                //Inform operator about error
                this.SendLogDataExchangeAuditFail(DateTime.Now, exc.Message);
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "Error", true), exc);
			}
            finally
            {
                // Runs on every exit from the try, including the early return after
                // CheckConfigLight.
                SendSyncReset(false);
                SendMessageToDL(PluginType.Source, new object[] {new object[] {"DataSession", false}, new object[] {"GroupName", _groupName}});
                SendMessageToDL(PluginType.Destination, new object[] { new object[] { "DataSession", false }, new object[] { "GroupName", _groupName } });
            }

            // A socket error or any other exception leaves syncResult false, so this returns
            // ErrorSynchronization.
            return !syncResult ? ObmetroErrorCode.BusinessLogicGeneralError : ObmetroErrorCode.NoError;
        }
		
		/// <summary>
		/// Sends the sync transport the context settings, the folder-check flag and the current
		/// _DEMode, marked as a request to use the context directory.
		/// </summary>
		private void RequestUsingReplication(string settings, bool chekDir)
		{
			SubjectState ss = new SubjectState();
			
			ss.SetAttribute("SrcName", "BusinessLayer");
			ss.SetAttribute("DstName", "obmetro_SyncTransport");
			ss.SetAttribute("RequestUsingContextDir", true);
			ss.SetAttribute("SetContextNodeSettings", settings);
			ss.SetAttribute("CheckSyncDirectory", chekDir);
			ss.SetAttribute("DEMode", _DEMode);
			
			this._publishSubject.SetState(ss);
		}
		
		/// <summary>
		/// Returns true on success and on the early exits for FtpConfig and for a bad folder in
		/// GetAndUpdate. Any exception is logged with its stack trace and becomes false.
		/// </summary>
		private bool ReplicationForSync(long targetContextId, bool isDirNodeReturn)
		{
			try
			{
                // On node 1 a positive ContextId replaces our id in the lock name; any other node
                // uses its own id. For example, OurNodeId 1 with ContextId 7 gives 7, and
                // OurNodeId 3 gives 3.
                var nodeId = ObmetroHelper.OurNodeId == 1
                                 ? (ObmetroHelper.ContextId > 0 ? ObmetroHelper.ContextId : ObmetroHelper.OurNodeId)
                                 : ObmetroHelper.OurNodeId;
				//Lock
                if (ObmetroHelper.ContextId.Equals(-1L))
                    ObmetroHelper.ContextId = ObmetroHelper.OurNodeId;
				
				// The lock name joins node 1's distribution name, the chosen node id and
				// "ReplicationForSync", and 600000 is the second argument. The using block
				// disposes the locker on every return and exception.
				using ( ObmetroLocker.Create(
                    ObmetroHelper.GetDistrNameByID(1) + "/" + nodeId.ToString(CultureInfo.InvariantCulture) + 
					"ReplicationForSync", 600000) )
				{
				
				RequestUsingReplication(_settings, true);
				LogAnalysisSync();

				// Our log is created before CheckReplicsLog updates the replica numbers. A socket
				// error there sends a no-connect failure audit and is rethrown to the outer catch.
				this.CreateOurObmetroLog(false);//Берет из MSSQL 
				try
				{
					try
					{
						this.CheckReplicsLog(false);//Обновляет номера реплик для графиков
					}
					catch(SocketException)
					{
						SendDataForFailLogDataExchangeAuditNoConnect();
						throw;						
					}
					
				}
				finally
				{
					// Both plugins save their audit records even when CheckReplicsLog throws.
					SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SaveLogDataExchangeAudit", true }, null });
					SendMessageToDL(PluginType.Source, new object[] { new object[] { "SaveLogDataExchangeAudit", true }, null });
				}
				
				//Bug 5762
                if (Settings.Instance<SyncTransportSettings>(nodeId, DEMode.None).UseReplicationContextDir)
                {
                    //получаем RA_Node.ID
                    if (this.IsCenralOffice)
                        ObmetroHelper.OurNodeId = ObmetroHelper.ContextId;
                }
				else
				{
					if (this.IsCenralOffice)
					{
                        ObmetroHelper.OurNodeId = ObmetroHelper.ContextId;
					}
				}
				//BUG 5762 End
				
				//Каталог с реплик. запросами уже проверен, создавать не нужно
				SendMessageToDL(PluginType.Source, new object[] { new object[] { "ReadLogDataExchangeAudit", false }, null });
				// The two sides get different ReadLogDataExchangeAudit values: false for the
				// source and true for the destination.
				SendMessageToDL(PluginType.Destination, new object[] { new object[] { "ReadLogDataExchangeAudit", true }, null });
				
				//Получаем(GetReplRequest) запросы на репликацию
				if (this._actionMode == CyroBexActionMode.FtpConfig)
				{
					// FtpConfig only asks the destination transport for its configuration and
					// returns true without moving any data.
					this.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "ShowFTPSettings", true));
					//Получаем настройки из транспортных библиотек
					SubjectState copyConfigs = new SubjectState();
					copyConfigs.SetAttribute("RequestConfig", "false");
					copyConfigs.SetAttribute("SrcName", "BusinessLayer");	
					
					this._dataLayer.SendMessageToTransport(copyConfigs, PluginType.Destination);
					return true;
				}
				
				//Replications must be before where create our log.
				Object requests = null;

				if (this._actionMode == CyroBexActionMode.MakeAndSend)
				{			
					// MakeAndSend needs the log of the context node, and a missing log means an
					// error and false. Our log takes that node's Action, and a one-item list
					// naming that node is sent with MakeFileName.
					ObmetroLogs nodes = new ObmetroLogs();
					
					//Obtain out log
					ObmetroLog ourLog = this._obmetroLogs.GetNodeById(ObmetroHelper.ContextId);
					
					if (ourLog == null)
					{// Text=Object in reprication log doesn't find | Id=
						this.Log(LogLevel.Error,
						         ResourcesManager.Instance().GetMember("cyroBex", "ObjectInReplicationLogDoesNotFound", true) +
						         ObmetroHelper.ContextId);
						return false;
					}
					_ourObmetroLog.Action = ourLog.Action;
					nodes.Add(ourLog);
					//Populate args.
					
					SendMessageToDL(PluginType.Destination, new object[] { new object[] { "MakeFileName", _ourObmetroLog }, new object[] { "DestFilials", nodes } });
				}
				else
				{//Only fo ftp replication - create obmetroLog for local filials
					// Other action modes fill the list only in ReplicationForSync mode, with the
					// context node's log and our log marked "our". In any other mode the list
					// stays empty. The list becomes the argument passed to GetData.
					ObmetroLogs destFilials = new ObmetroLogs();
					switch (_DEMode)
					{
					case DEMode.ReplicationForSync:
						destFilials.Add(this._obmetroLogs.GetNodeById(ObmetroHelper.ContextId));
						_ourObmetroLog.Action = "our";
						destFilials.Add(_ourObmetroLog);
						break;
					}

					requests = destFilials;
				}
				// Так как мы сделаем юзер контекст по имени филиала, то нет необходимости конвертить в int64.
				// BUG 5762 Begin
				
				string ctxNode = this.IsCenralOffice ? ObmetroHelper.ContextString : ObmetroHelper.OurNodeId.ToString(CultureInfo.InvariantCulture);
				
				// The central office uses the context string as the context node; other nodes use
				// their own id as invariant text.
				SendSetContextNodeId(ctxNode, this._settings, true);
				// BUG 5762 End
				// Проверка что мы есть в dex.
				//BUG 4839 - Check sync directory

				SubjectState ss = new SubjectState();
				ss.SetAttribute("SrcName", "BusinessLayer");
				ss.SetAttribute("DstName", "obmetro_FileTransport");
				ss.SetAttribute("CheckLocalFolder", "true");

				// The file transport returns a ListDictionary, and its DirectoryStatus and
				// DirAuditMessage are sent back through SetSyncDirStatus. A bad folder ends
				// GetAndUpdate with true, while other modes carry on.
				ListDictionary dirStatus = (ListDictionary)_publishSubject.GetResult(ss);
                SetSyncDirStatus((bool)dirStatus["DirectoryStatus"], (string)dirStatus["DirAuditMessage"]);

				if (!(bool)dirStatus["DirectoryStatus"])
				{
					//Error outside and put into audit
					if (this._actionMode == CyroBexActionMode.GetAndUpdate)
					{
						return true;
					}
				}
				//BUG 4839 - End
				
				object requestsAsObjCopy = requests;
				//Bug 7690: Запросы не видели контекст пользователя, который устанавливается при выполнении SetContextNodeId, т.к. он был установлен локально в функции
				while ((requests = this._dataLayer.GetData(requestsAsObjCopy)) != null)
				{
					// Each pass calls GetData with the same first argument, and the loop stops
					// when it returns null. A boolean false ends the run with false, and any other
					// value goes to SetData.
					if (requests.GetType().FullName == "System.Boolean" && !(bool)(requests))
					{
						return false;
					}

					if (this._actionMode == CyroBexActionMode.MakeAndSend)
					{
						// In MakeAndSend the log counter is increased and saved before each
						// SetData.
						this.IncrementLogAndSave();
					}
					bool resp = this._dataLayer.SetData(requests);
					if (!resp)
					{
						return false;
					}
					// The destination is cleared only outside MakeAndSend, and the source is
					// cleared after every batch.
					if(this._actionMode != CyroBexActionMode.MakeAndSend)
						SendMessageToDL(PluginType.Destination, new object[] { new object[] { "ClearLog", true }, null });
					SendMessageToDL(PluginType.Source, new object[] { new object[] { "ClearLog", true }, null });
				}

				// Runs only when the loop ends normally; any return inside the loop skips the save
				// and the MessagePutLazyData messages to both plugins.
				SaveObmetroLogWithBiggerCounts();
				SendMessageToDL(PluginType.Destination, new object[] { new object[] { "MessagePutLazyData", true }, null });
				SendMessageToDL(PluginType.Source, new object[] { new object[] { "MessagePutLazyData", true }, null });
			                    }
			}
			catch (Exception exc)
			{
				Log(LogLevel.Error,
				    string.Format(ResourcesManager.Instance().GetMember("cyroBex", "ReplicationForSyncError", true),
				                  (exc.Message + Environment.NewLine + " Trace:" + exc.StackTrace)));
				return false;
			}

			return true;
		}

		#endregion
	    #endregion
    }
}
