#if !WindowsCE
#endif

namespace OBMETRO.CyroBex.Realization
{
    using OBMETRO.SharedInterfaces.Realization;
    using OBMETRO.SharedInterfaces.Specification;
    using System;
    using System.Data;
    using System.Linq;
    using System.ServiceModel;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using System.Reflection;


    public sealed partial class BusinessLayer : IObserver
    {
        public ObmetroErrorCode StartSynchronizationDB(CyroBexActionMode action, string mtVersion, string contextId, string inPath, string outPath)
        {
            _startTime = DateTime.Now;
            _DEMode = DEMode.SynchronizationSTDB;
            _actionMode = action;
            
            if (!CheckMtCompanyId(action)) return ObmetroErrorCode.SynchronizationMTCompanyIdIsEmpty;

            MappingMode mappingMode;
            BusinessObjectCollection bos, bosSorted;
            object data;
            try 
            {
                // Установка ContextNode во всех Служебных плагинах
                SendSetContextNodeId(contextId, string.Empty, true);

                switch (action)
                {
                    case CyroBexActionMode.MakeAndSend:
                    case CyroBexActionMode.Full:
                        SendMessageToDL(PluginType.Destination, new object[] { new object[] { "SetVersionProtocol", mtVersion }, new object[] { "OutPath", outPath }, new object[] { "IsPackageMode", action != CyroBexActionMode.Full },
                            new object[] { "IsSimpleMode", true }, new object[] { "IsConverterMode", true }, new object[] { "DataMode", SqliteTransferMode.Mt2_To_Mt3Client } });

                        _sqlData = (DataSet)this.GetResultFromDL(PluginType.Destination, new object[] { "RequestAllTables", true }, null);
                        this.SendMessageToDL(PluginType.Source, new object[] { "SetWorkDirectory", inPath }, null);
                        mappingMode = MappingMode.InternalToExternal;
                        break;
                    case CyroBexActionMode.GetAndUpdate:
                        SendMessageToDL(PluginType.Source, new object[] { new object[] { "SetVersionProtocol", mtVersion }, new object[] { "InPath", inPath }, new object[] { "IsPackageMode", false }, new object[] { "IsSimpleMode", true }, new object[] { "DataMode", SqliteTransferMode.Mt3Client_To_Mt2 } });

                        _sqlData = (DataSet)this.GetResultFromDL(PluginType.Source, new object[] { "RequestAllTables", true }, null);
                        this.SendMessageToDL(PluginType.Source, new object[] { "SetFullDataRead", true }, null);
                        this.SendMessageToDL(PluginType.Destination, new object[] { "SetWorkDirectory", outPath }, null);
                        mappingMode = MappingMode.ExternalToInternal;
                        break;
                    default:
                        throw new Exception("Unknown action.");
                }

                SendMessageToMapping(new object[] { "SetPackageMode", action != CyroBexActionMode.Full }, null);

                _mappingPlugin.SetDstDataSet(this.SqlData);

                // Массив бизнес-объектов, принятых из общей базы.
                bos = GetMtBusinessObjects(ObmetroObjectAction.NamedTable);

                // Отсортированы для очистки пришедших iko, aif и т.п.
                bosSorted = new BusinessObjectCollection();
                SortBOsForMt(bos, bosSorted);

                do
                {
                    data = _dataLayer.GetData(bosSorted);

                    if (data == null)
                    {
                        return ObmetroErrorCode.GetDataError;
                    }

                    data = _mappingPlugin.TransformData(data, mappingMode);
                    
                } while (data == null);

                if (!SetData(data))
                    return ObmetroErrorCode.SendDataError;

                if (action == CyroBexActionMode.MakeAndSend || action == CyroBexActionMode.Full)
                {
                    if (action == CyroBexActionMode.Full) // Отправить только что записанный CompanyId
                        SendMessageToDL(PluginType.Destination, new object[] { "SendCompanyId", true }, null);

                    SendMessageToDL(PluginType.Destination, new object[] { "MakeStubsForMT2", true }, null);
                    SendMessageToDL(PluginType.Destination, new object[] { "SaveDataAndCloseConnnections", true }, null);

                }
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "Error", true), ex);
                return ObmetroErrorCode.BusinessLogicGeneralError;
            }
            finally
            {
                SendSyncReset(false);
            }

            return ObmetroErrorCode.NoError;

        }


        private void ReplicationForSync()
        {
            var transSettings = Settings.Instance<SyncTransportSettings>();
            if (!transSettings.UsingReplication) return;

            // Делаем реплику
            
            _facade.InitPlugin(_actionMode, DEMode.ReplicationForSync, false);
            _DEMode = DEMode.ReplicationForSync;

            try
            {
                this.ReplicationForSync(0, transSettings.UseReplicationContextDir);
            }
            finally
            {
                this.SendMessageToDL(PluginType.Destination, new object[] { "DeleteTemporaryDirectories", true }, null);
                SendMessageToDL(PluginType.Source, new object[] { "DeleteTemporaryDirectories", true }, null);
            }
            SendMessageToDL(PluginType.Source, new object[] { "ResetReplicationFolder", true }, null);
            this.SendMessageToDL(PluginType.Destination, new object[] { "ResetReplicationFolder", true }, null);


            // Вернуться в режим синхронизации
            _facade.InitPlugin(_actionMode, DEMode.Synchronization, false);
            _DEMode = DEMode.Synchronization;
            SendSetContextNodeId(ObmetroHelper.ContextString, _settings, true);

        }

        private bool CheckAllFieldsNotReplicated()
        {
            // Если с MT2 пришли неизвестные таблицы, то их нельзя убрать из перечня тех, что надо грузить из базы
            // Ничего страшного - потом некорректные таблицы будут пропущены
            // #20250 для объектов, которые не реплицируются, нет таблиц, не убираем такие объекты
            DataSet ds = SqlData;
            List<ObmetroObject> forDel = new List<ObmetroObject>();
            foreach (ObmetroObject ro in _rules.ObmetroObjects)
            {
                DataTable table;
                if (ds.Tables.Contains(ro.TableName))
                {
                    table = ds.Tables[ro.TableName];
                }
                else
                {
                    forDel.Add(ro);
                    Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "TableNotFound", true), ro.TableName, ro.Name));
                    continue;
                }

                if (ro.Fields.Count >= table.Columns.Count)
                {
                    Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("cyroBex", "AllFieldsMarkedNotReplicated", true), ro.TableName, _rules.Name));
                    return false;
                }
            }

            foreach(ObmetroObject ro in forDel)
            {
                _rules.ObmetroObjects.Remove(ro);
            }

            return true;
        }


        /// <summary>
        /// Проверка возможности начать загрузку / выгрузку 
        /// </summary>
        private Boolean VerifyGroupName(ref string groupName, DEMode mode, CyroBexActionMode action, ref string errorMessage)
        {
            if (groupName == null) return true;

            if (groupName == string.Empty)
            {
                errorMessage = ResourcesManager.Instance().GetMember("cyroBex", "GroupNameCantBeAmpty", true);
                return false;
            }

            Group gr = _DETCollection.GetDETbyName(mode == DEMode.InitialImport ? "Synchronization" : mode.ToString()).Groups.FindGroup(groupName);

            if (gr == null)
            {
                errorMessage = string.Format(ResourcesManager.Instance().GetMember("cyroBex", "GroupAbsentInRulesOfReplication", true), groupName, mode);
                return false;
            }
            if ((!gr.IsDeliver & action == CyroBexActionMode.GetAndUpdate) || (mode.ToString() == "Replication" & gr.IsDeliver & action == CyroBexActionMode.Full))
            {
                errorMessage = string.Format(ResourcesManager.Instance().GetMember("cyroBex", "GroupDesignedForSendingData", true), groupName);
                return false;
            }
            if ((gr.IsDeliver & action == CyroBexActionMode.MakeAndSend) || (mode.ToString() == "Synchronization" & gr.IsDeliver & action == CyroBexActionMode.MakeAndSend))
            {
                errorMessage = string.Format(ResourcesManager.Instance().GetMember("cyroBex", "GroupDesignedForGettingData", true), groupName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Функция установки группы и получения: режима репликации, объектов и таблиц по группе.
        /// </summary>
        /// <param name="groupName">Имя группы из файла foldername.sync.</param>
        /// <param name="mode">Режим обмена данными</param>
        public Boolean ChooseGroup(string groupName, DEMode mode)
        {

            if (groupName != null)
            {
                Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "UseGroup", true), groupName));

                if (_groups == null)
                {
                    DataExchangeType det = _DETCollection.GetDETbyName(mode.ToString());
                    if (det != null)
                        _groups = det.Groups;
                    else
                    {
                        Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "NotFoundGroupsFor", true), mode));
                        return false;
                    }
                }

                if (_groups == null)
                {
                    Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "GroupNotFoundInReplRules", true), groupName));
                    return false;
                }

                if (_groups._groups != null)
                {
                    _rules = _groups.FindGroup(groupName);
                    if (_rules == null)
                    {
                        Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "GroupNotFoundInReplRules", true), groupName));
                        return false;
                    }
                }
                else
                {
                    if (_groups._groupsFull != null)
                    {
                        _rules = _groups.FindGroupFull(groupName);
                        if (_rules == null)
                        {
                            Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "GroupNotFoundInReplRules", true), groupName));
                            return false;
                        }
                    }
                    else
                    {
                        Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "NoGroupsInRules", true));
                        return false;
                    }
                }
            }
            else // Если группа не задана, используем группу по умолчанию.
            {
                if (_groups.DefaultGroup != null)
                {
                    Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "UseDefaultGroup", true), _groups.DefaultGroup));

                    _rules = _groups.FindGroup(_groups.DefaultGroup);
                    if (_rules == null)
                    {
                        Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "GroupWastFoundInRulesOfReplication", true), _groups.DefaultGroup));
                        if (_groups._groups != null)
                        {
                            if (_groups._groups.Count > 0) // Еще не нашли группу по умолчанию!
                            {
                                foreach (Group gr in from Group gr in _groups._groups
                                                     where
                                                     ((_actionMode == CyroBexActionMode.MakeAndSend || _actionMode == CyroBexActionMode.CheckConfig) | gr.IsDeliver) & !gr.IsDeliver
                                                     select (gr))
                                {
                                    _rules = gr;
                                    _groupName = _rules.Name;
                                    Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "UsedGroup", true), _rules.Name));
                                    break;
                                }
                                if (_rules == null)
                                {
                                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "NotFoundGroupForExportData", true));
                                    return false;
                                }
                            }
                            else
                            {
                                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "NoGroupsInRules", true));
                                return false;
                            }
                        }
                    }
                    else
                    {
                        _groupName = _groups.DefaultGroup;
                    }
                }
                else
                {
                    Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("cyroBex", "DefaultGroupNotSet", true)));
                    return false;
                }
            }

            if (_rules != null)
            {
                _obmetroObjects = (ObmetroObjects)_rules.ObmetroObjects;
            }

            _notObmetroTables = _groups._localObjects;

            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "CreatingObjFromReplicationRulesXmlStat", true));
            return true;
        }

        public bool SetDEMode(DEMode mode, string nodeId, string settings, string syncProtocolRulesPath, string mappingRulePath, string dbVersion)
        {
            return SetDEMode(mode, nodeId, settings, false, syncProtocolRulesPath, mappingRulePath, dbVersion);
        }


        public bool SetDEMode(DEMode mode, string nodeId, string settings, bool checkDir, string syncProtocolRulesPath, string mappingRulePath, string dbVersion)
        {
            this._DEMode = mode;
            ObmetroHelper.ContextString = nodeId;
            this._settings = settings;

            if (!string.IsNullOrEmpty(syncProtocolRulesPath))
            {
                SendMessageToDL(_actionMode == CyroBexActionMode.MakeAndSend ? PluginType.Destination : PluginType.Source, new object[] { "SetSyncProtocolRulesPath", syncProtocolRulesPath }, null);
            }

            if (!string.IsNullOrEmpty(mappingRulePath))
            {
                this.SendMessageToMapping(new object[] { "SetMappingRulePath", mappingRulePath }, null);
            }

            if (!string.IsNullOrEmpty(dbVersion))
            {
                SendMessageToDL(PluginType.Destination, new object[] { "SetDBVersion", dbVersion }, null);
                SendMessageToDL(PluginType.Source, new object[] { "SetDBVersion", dbVersion }, null);
            }

            SendSetContextNodeId(nodeId, settings, checkDir);

            return true;
        }

        #region Вспомогательные методы
        private void SendSetContextNodeId(string nodeId, string settings = "", bool checkDir = false)
        {
            if (_DEMode.Equals(DEMode.SynchronizationSTDB) || _DEMode.Equals(DEMode.SynchronizationMT))
            {
                ObmetroHelper.ContextString = nodeId;
            }     

            this.SendMessageToMapping(new object[] { "SetContextNodeId", nodeId }, null);
            SendMessageToDL(PluginType.Source, new object[] { "SetContextNodeId", nodeId }, new object[] { "SetContextNodeSettings", settings }, new object[] { "CheckSyncDirectory", checkDir }, new object[] { "DEMode", _DEMode }, new object[] { "SetDbGetDataMode", this._actionMode == CyroBexActionMode.GetAndUpdate });
            SendMessageToDL(PluginType.Destination, new object[] { "SetContextNodeId", nodeId }, new object[] { "SetContextNodeSettings", settings }, new object[] { "CheckSyncDirectory", checkDir }, new object[] { "DEMode", _DEMode });
        }

        #endregion //// Конец Вспомогательные методы
    }
}
