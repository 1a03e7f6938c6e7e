/*
 * Reads and writes the business layer's XML configuration files under the config path: the
 * replication tree, the branch task schedule with its backup copy, the business object catalog and
 * the replication rules template. The schedule getter tries Sheduler.xml first and falls back to
 * Sheduler.xml.bak when the primary file is missing or fails to load. In every path it drops tasks
 * whose cron mask does not parse. It then brings the two files back in step by copying one over
 * the other. Serializers are static, created on first use and shared by all calls. The group
 * helpers read settings from the destination exchange type's group and either return them or pass
 * the group's delta mode and last timestamp to the source transport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.CyroBex.Realization
{
    public sealed partial class BusinessLayer : IObserver
    {
        #region Realization
        #region Properties
        /// <summary>
        /// Each get re-reads ReplicationTree.xml into a new DataSet, so changes made to a returned
        /// DataSet are not kept until they are assigned back. With no file the getter returns null
        /// rather than an empty set. XmlReadMode.Auto lets an inline schema in the file, or
        /// inference from the data, shape the tables. The setter overwrites the file and needs a
        /// non-null value.
        /// </summary>
        public DataSet ReplicationTree
        {
            get
            {
                if (File.Exists(ObmetroHelper.GetConfigPath() + "ReplicationTree.xml"))
                {
                    var result = new DataSet("ReplTreeDistibutors");
                    result.ReadXml(ObmetroHelper.GetConfigPath() + "ReplicationTree.xml", XmlReadMode.Auto);

                    return result;
                }
                return null;
            }
            set
            {
                value.WriteXml(ObmetroHelper.GetConfigPath() + "ReplicationTree.xml");
            }
        }


        /// <summary>
        /// Nothing is cached: every get deserializes a schedule file again, filters its tasks and
        /// may copy files. Callers that read it repeatedly pay that cost each time.
        /// </summary>
        public Filials FilialsTasks
        {
            get
            {
                Filials result = null;
                // Primary file missing: the error is logged first, and then only the backup can
                // supply the schedule. With neither file present the getter throws.
                if (!File.Exists(ObmetroHelper.GetConfigPath() + "Sheduler.xml"))
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "NoScheduleFile", true));
                    if (!File.Exists(ObmetroHelper.GetConfigPath() + "Sheduler.xml.bak"))
                        throw new Exception(ResourcesManager.Instance().GetMember("cyroBex", "NoScheduleFile", true));
                    else
                    {
                        try
                        {
                            using (TextReader txtFilialsTasksReader = new StreamReader(ObmetroHelper.GetConfigPath() + "Sheduler.xml.bak"))
                            {
                                result = (Filials)FilialsTasksSerializer.Deserialize(txtFilialsTasksReader);
                                // Each task is kept only if readCronTimeMask accepts its own
                                // timeMask. A task that throws is logged and dropped. For example,
                                // a filial with three tasks where one mask is malformed ends up
                                // with two.
                                foreach (Filial currentFilial in result)
                                {
                                    List<Task> workTasks = new List<Task>();
                                    foreach (Task currentTask in currentFilial.tasks)
                                    {
                                        try
                                        {
                                            currentTask.period.readCronTimeMask(currentTask.period.timeMask);
                                            workTasks.Add(currentTask);
                                        }
                                        catch (Exception exc)
                                        {
                                            Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "UnableToHandleShedulerTask", true), exc);
                                        }
                                    }

                                    // Replaces the deserialized array, so callers see only the
                                    // tasks that parsed.
                                    currentFilial.tasks = workTasks.ToArray();
                                }
                                txtFilialsTasksReader.Close();
                            }
                        }
                        catch (Exception exc)
                        {
                            Log(LogLevel.Error, exc.Message, exc);
                            // Rethrow keeps the original stack. The primary file is not restored
                            // when the backup itself cannot be read.
                            throw;
                        }

                        try
                        {
                            // The primary is recreated from the backup only after the backup has
                            // loaded. If the copy fails, the exception reaches the caller even
                            // though a schedule was already read.
                            File.Copy(ObmetroHelper.GetConfigPath() + "Sheduler.xml.bak", ObmetroHelper.GetConfigPath() + "Sheduler.xml", true);
                            Log(LogLevel.Warn, "Основной файл расписания был успешно восстановлен из резервного.");
                        }
                        catch (Exception exc)
                        {
                            Log(LogLevel.Error, "Невозможно восстановить основной файл расписания из резервного.", exc);
                            throw;
                        }

                    }
                }
                else
                {
                    try
                    {
                        // Normal path: the primary exists. Any exception while reading or
                        // filtering it sends control to the backup branch below.
                        using (TextReader txtFilialsTasksReader = new StreamReader(ObmetroHelper.GetConfigPath() + "Sheduler.xml"))
                        {
                            result = (Filials)FilialsTasksSerializer.Deserialize(txtFilialsTasksReader);
                            foreach (Filial currentFilial in result)
                            {
                                List<Task> workTasks = new List<Task>();
                                foreach (Task currentTask in currentFilial.tasks)
                                {
                                    try
                                    {
                                        currentTask.period.readCronTimeMask(currentTask.period.timeMask);
                                        workTasks.Add(currentTask);
                                    }
                                    catch (Exception exc)
                                    {
                                        Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "UnableToHandleShedulerTask", true), exc);
                                    }
                                }

                                currentFilial.tasks = workTasks.ToArray();
                            }

                            txtFilialsTasksReader.Close();
                            // The backup is refreshed only when the primary was written later. For
                            // example, a primary written at 10:05 against a backup at 10:00 is
                            // copied over it, while equal times copy nothing. A failed copy is
                            // only a warning, and the schedule is still returned.
                            if (File.GetLastWriteTime(ObmetroHelper.GetConfigPath() + "Sheduler.xml") > File.GetLastWriteTime(ObmetroHelper.GetConfigPath() + "Sheduler.xml.bak"))
                            {
                                try
                                {
                                    File.Copy(ObmetroHelper.GetConfigPath() + "Sheduler.xml", ObmetroHelper.GetConfigPath() + "Sheduler.xml.bak", true);

                                }
                                catch (Exception exc)
                                {
                                    Log(LogLevel.Warn, "Невозможно обновить резервный файл расписания.", exc);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Reached when the primary exists but cannot be opened, deserialized or
                        // iterated. The backup is then loaded with the same task filtering, and
                        // the primary is restored from it.
                        Log(LogLevel.Warn, "Невозможно прочитать основной файл расписания.");

                        try
                        {
                            using (TextReader txtFilialsTasksReader = new StreamReader(ObmetroHelper.GetConfigPath() + "Sheduler.xml.bak"))
                            {
                                result = (Filials)FilialsTasksSerializer.Deserialize(txtFilialsTasksReader);
                                foreach (Filial currentFilial in result)
                                {
                                    List<Task> workTasks = new List<Task>();
                                    foreach (Task currentTask in currentFilial.tasks)
                                    {
                                        try
                                        {
                                            currentTask.period.readCronTimeMask(currentTask.period.timeMask);
                                            workTasks.Add(currentTask);
                                        }
                                        catch (Exception innerExc)
                                        {
                                            Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "UnableToHandleShedulerTask", true), innerExc);
                                        }
                                    }

                                    currentFilial.tasks = workTasks.ToArray();
                                }
                                txtFilialsTasksReader.Close();
                            }
                        }

                        catch (Exception innerExc)
                        {
                            // Logs the primary file's failure message together with the backup's
                            // exception, then rethrows the backup's exception.
                            Log(LogLevel.Error, exc.Message, innerExc);
                            throw;
                        }

                        try
                        {
                            // Overwrites the unreadable primary with the backup that has just
                            // loaded. A failure here is rethrown.
                            File.Copy(ObmetroHelper.GetConfigPath() + "Sheduler.xml.bak", ObmetroHelper.GetConfigPath() + "Sheduler.xml", true);
                            Log(LogLevel.Warn, "Основной файл расписания был успешно восстановлен из резервного.");
                        }
                        catch (Exception innerExc)
                        {
                            Log(LogLevel.Error, "Невозможно восстановить основной файл расписания из резервного.", innerExc);
                            throw;
                        }
                    }
                }
                return result;
            }
            // Writes the same value to the primary file and then to the backup. Each write has its
            // own try, so one file can be saved while the other fails. Failures are only logged,
            // and the caller gets no exception.
            set
            {
                #region Основной файл
                try
                {
                    using (var txtShedulerWriter = new StreamWriter(ObmetroHelper.GetConfigPath() + "Sheduler.xml"))
                    {
                        FilialsTasksSerializer.Serialize(txtShedulerWriter, value);
                        txtShedulerWriter.Close();
                    }
                    Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "NewScheduleFileSaved", true));
                }
                catch (Exception exc)
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorSavingScheduleFile", true), exc);
                }
                #endregion

                #region Файл с бэкапом
                try
                {
                    using (var txtShedulerWriter = new StreamWriter(ObmetroHelper.GetConfigPath() + "Sheduler.xml.bak"))
                    {
                        FilialsTasksSerializer.Serialize(txtShedulerWriter, value);
                        txtShedulerWriter.Close();
                    }
                    Log(LogLevel.Info, "Сохранен бэкап нового файла расписания.");
                }
                catch (Exception exc)
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "Ошибка сохранения бэкапа файла расписания", true), exc);
                }
                #endregion

            }
        }

        /// <summary>
        /// Флаг, сигнализирующий, что необходимо пропустить этап загрузки данных из источника данных и применения правил репликации
        /// </summary>
        public bool IsRecursion { get; set; }
        #endregion

        /// <summary>
        /// Built on first access and reused afterwards. The XmlRootAttribute makes the serializer
        /// expect and emit a ReplicationRules root element instead of the type's default name.
        /// </summary>
        private static XmlSerializer RulesSerializer
        {
            get
            {
                if (_rulesSerializer == null)
                {
                    var xRoot = new XmlRootAttribute("ReplicationRules");
                    _rulesSerializer = new XmlSerializer(typeof(DETCollection), xRoot);
                }

                return _rulesSerializer;
            }
        }

        /// <summary>
        /// Same lazy pattern; the root element is ObmetroLogs.
        /// </summary>
        private static XmlSerializer LogSerializer
        {
            get
            {
                if (_logSerializer == null)
                {
                    var xRoot = new XmlRootAttribute("ObmetroLogs");
                    _logSerializer = new XmlSerializer(typeof(ObmetroLogs), xRoot);
                }

                return _logSerializer;
            }
        }

        /// <summary>
        /// Same lazy pattern; the root element is BusinessObjects, which must match the root of
        /// BusinessObjects.xml.
        /// </summary>
        private static XmlSerializer AllBusinessObjectsSerializer
        {
            get
            {
                if (_allBusinessObjectsSerializer == null)
                {
                    var xRoot = new XmlRootAttribute("BusinessObjects");
                    _allBusinessObjectsSerializer = new XmlSerializer(typeof(BusinessObjectCollection), xRoot);
                }

                return _allBusinessObjectsSerializer;
            }
        }

        /// <summary>
        /// Unlike the other serializers it takes the root name from the Filials type itself.
        /// </summary>
        private static XmlSerializer FilialsTasksSerializer
        {
            get
            {
                return _filialsTasksSerializer ?? (_filialsTasksSerializer = new XmlSerializer(typeof(Filials)));
            }
        }
        #endregion
        /// <summary>
        /// Maps the group's Delta text, lowercased first, to a delta mode. So "ClosedPeriod" and
        /// "closedperiod" both give ClosedPeriod, and "true" is read the same as "delta". An
        /// unrecognised value, or a group missing from the destination exchange type, falls back to
        /// All.
        /// </summary>
        private SyncDeltaData GetDeltaGroup(string groupName)
        {
            Group currentGroup = DETCollection.GetDETbyName(DEMode.Destination.ToString()).Groups.FindGroup(groupName);

            if (currentGroup != null)
            {
                switch (currentGroup.Delta.ToLower())
                {
                    case "all":
                        return SyncDeltaData.All;
                    case "true":
                    case "delta":
                        return SyncDeltaData.Delta;
                    case "closedperiod":
                        return SyncDeltaData.ClosedPeriod;
                    case "new":
                        return SyncDeltaData.New;

                }
            }

            return SyncDeltaData.All;
        }

        /// <summary>
        /// Проверяет, необходимо ли использовать для текущей обработки группы тиражей интервал временной метки
        /// </summary>
        public bool? NeedInterval(string groupName)
        {
            try
            {
                // Any exception from this call or from the group lookup is logged and turns into a
                // null result.
                GetProtocolVersion(PluginType.Destination);
                Group currentGroup = DETCollection.GetDETbyName(DEMode.Destination.ToString()).Groups.FindGroup(groupName);

                if (currentGroup != null)
                {
                    // True only when the group asks for a date interval and the transport
                    // settings' output mode is DateInterval as well. Null, rather than false,
                    // means the group was not found or an error occurred.
                    bool result = currentGroup.NeedDateInterval;

                    // Передается именно архив
                    result = result && Settings.Instance<SyncTransportSettings>().SyncOutputMode == SyncOutputMode.DateInterval;
                    return result;
                }
                Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "GroupNotFound", true));
                return null;
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, "", ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up the group's last to-date in the transport settings by the exact group name.
        /// With no dictionary or no entry, it uses 1900-01-01 as the earliest date. The value is
        /// also kept in _lastDate.
        /// </summary>
        public DateTime GetLastDate(string groupName)
        {
            GetProtocolVersion(PluginType.Destination);

            if (Settings.Instance<SyncTransportSettings>().LastToDateTime != null
                && Settings.Instance<SyncTransportSettings>().LastToDateTime.ContainsKey(groupName))
            {
                _lastDate = Settings.Instance<SyncTransportSettings>().LastToDateTime[groupName];
            }
            else
            {
                _lastDate = new DateTime(1900, 1, 1);
            }

            return _lastDate;
        }

        /// <summary>
        /// Rebuilds _notObmetroObjects for every group from the tables in SqlData. Each table that is
        /// not local and has no rule for an action gets a placeholder object for that action, from
        /// Create through Insert. With no data, every group's list stays empty.
        /// </summary>
        public void FormNotObmetroObjects()
        {
            // Stays null when there is no SQL data, which leaves every group with an empty
            // placeholder list.
            DataTableCollection tableCollection = null;

            if (SqlData != null)
            {
                tableCollection = _sqlData.Tables;
            }

            foreach (DataExchangeType currentDET in _DETCollection)
            {
                // Uses the working group list when it has been set, otherwise the full list.
                foreach (Group currentGroup in currentDET.Groups._groups != null ? currentDET.Groups._groups : currentDET.Groups._groupsFull)
                {
                    currentGroup._notObmetroObjects = new ObmetroObjects();
                    if (tableCollection != null && tableCollection.Count > 0)
                        foreach (DataTable currentTable in tableCollection)
                        {
                            // Tables registered as local objects get no placeholders in any group.
                            if (!currentDET.Groups._localObjects.ContainsObject(currentTable.TableName))
                            {
                                // Неописанные объекты не могут быть локальными 
                                if (currentGroup.ObmetroObjects.FindObject(currentTable.TableName, ObmetroObjectAction.Create) == null)
                                {
                                    var currentObject = new ObmetroObject();
                                    currentObject.TableName = currentTable.TableName;
                                    currentObject.Name = currentTable.TableName;
                                    currentObject.Action = ObmetroObjectAction.Create;
                                    currentGroup._notObmetroObjects.Add(currentObject);
                                }
                                if (currentGroup.ObmetroObjects.FindObject(currentTable.TableName, ObmetroObjectAction.Edit) == null)
                                {
                                    var currentObject = new ObmetroObject();
                                    currentObject.TableName = currentTable.TableName;
                                    currentObject.Name = currentTable.TableName;
                                    currentObject.Action = ObmetroObjectAction.Edit;
                                    currentGroup._notObmetroObjects.Add(currentObject);
                                }
                                if (currentGroup.ObmetroObjects.FindObject(currentTable.TableName, ObmetroObjectAction.Delete) == null)
                                {
                                    var currentObject = new ObmetroObject();
                                    currentObject.TableName = currentTable.TableName;
                                    currentObject.Name = currentTable.TableName;
                                    currentObject.Action = ObmetroObjectAction.Delete;
                                    currentGroup._notObmetroObjects.Add(currentObject);
                                }
                                if (currentGroup.ObmetroObjects.FindObject(currentTable.TableName, ObmetroObjectAction.Insert) == null)
                                {
                                    var currentObject = new ObmetroObject();
                                    currentObject.TableName = currentTable.TableName;
                                    currentObject.Name = currentTable.TableName;
                                    currentObject.Action = ObmetroObjectAction.Insert;
                                    currentGroup._notObmetroObjects.Add(currentObject);
                                }
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Loads the catalog read-only. Duplicates by name, exchange type and action are reported
        /// as warnings but stay in the result. Any failure, including one in the duplicate check,
        /// is rethrown as a new Exception whose message is formatted from a resource with the file
        /// path.
        /// </summary>
        public BusinessObjectCollection GetAllBusinessObjects()
        {
            BusinessObjectCollection result = null;
            try
            {
                using (var xmlFile = new FileStream(ObmetroHelper.GetConfigPath() + "BusinessObjects.xml", FileMode.Open, FileAccess.Read))
                {
                    result = (BusinessObjectCollection)AllBusinessObjectsSerializer.Deserialize(xmlFile);
                    foreach (var duplicatesPair in result.GetDoublesByNameAndDETAndAction())
                    {
                        Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("cyroBex", "BusinessObjectsCollection", true), duplicatesPair.Key, duplicatesPair.Value));
                    }
                }
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format(ResourcesManager.Instance().GetMember("cyroBex", "ErrorReadFile", true), ObmetroHelper.GetConfigPath() + "BusinessObjects.xml", exc));
            }
            return result;
        }

        /// <summary>
        /// Each call deserializes a fresh rules collection from ReplicationRules.template. Errors
        /// propagate, and the using block closes the file before the value leaves.
        /// </summary>
        public DETCollection GetDafaultDETCollection()
        {
            using (var xmlFile = new FileStream(ObmetroHelper.GetConfigPath() + "ReplicationRules.template", FileMode.Open))
            {
                return (DETCollection)RulesSerializer.Deserialize(xmlFile);
            }
        }

        /// <summary>
        /// Finds the first Node element, at any depth, whose id attribute equals the number written
        /// with invariant culture. The result is that node's name attribute, or an empty string
        /// when no node matches.
        /// </summary>
        public string GetNodeNameById(long nodeId)
        {
            string result = string.Empty;
            XmlNode currentNode = _obmetroTree.SelectSingleNode("descendant::Node[@id='" + nodeId.ToString(CultureInfo.InvariantCulture) + "']");
            if (currentNode != null && currentNode.Attributes != null)
            {
                result = currentNode.Attributes["name"].Value;
            }
            return result;
        }

        /// <summary>
        /// Объединяет правила репликации и состояния полей объектов
        /// </summary>
        public void MergeObmetroRulesAndBOfields(ref DETCollection detCollection, BusinessObjectCollection boCollection)
        {
            // Changes the rule objects in place; the ref argument itself is never reassigned.
            // Every group in the full list is visited.
            foreach (DataExchangeType currentDET in detCollection)
            {
                foreach (Group currentGroup in currentDET.Groups._groupsFull)
                {
                    foreach (BusinessObject replicatableBO in currentGroup.BusinessObjects)
                    {
                        if (replicatableBO != null)
                        {
                            // A rule business object with no catalog entry of the same name is
                            // left unchanged.
                            BusinessObject currentBO = boCollection.GetByName(replicatableBO.Name);
                            if (currentBO != null)
                            {
                                foreach (ObmetroObject replicatableObject in replicatableBO.Objects)
                                {
                                    // Objects are paired by table name. For each match, the
                                    // catalog object's fields are added to the rule object through
                                    // AddRangeFields.
                                    ObmetroObject currentReplObject = currentBO.Objects.FindObject(replicatableObject.TableName);
                                    if (currentReplObject != null)
                                    {
                                        replicatableObject.AddRangeFields(currentReplObject.Fields);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the source transport, not the destination, whether its queue is empty.
        /// </summary>
        public bool IsQueueEmpty()
        {
            PluginType transport = PluginType.Source;

            // The request is a command name/value pair followed by an unused null slot.
            var request = new object[]
                          {
                              new object[]
                              {
                                  "IsQueueEmpty", true
                              },
                              null
                          };

            // Unboxing to bool throws if the transport returns null or a non-boolean value.
            return (bool)GetResultFromDL(transport, request);
        }

        /// <summary>
        /// Sends the source transport the current group's delta mode as a two-slot message. Modes
        /// other than All also carry the group's last stored database timestamp.
        /// </summary>
        private void SendDeltaData()
        {
            SyncDeltaData syncDeltaData = GetDeltaGroup(_groupName);
            if (syncDeltaData != SyncDeltaData.All)
            { 
                GetProtocolVersion(PluginType.Destination);

                string delta = null;

                // The timestamp map is keyed by lowercased group name. A missing map or key sends
                // LastDBTS as null.
                if (_lastDBTSByGroups != null)
                {
                    if (_lastDBTSByGroups.ContainsKey(_groupName.ToLower()))
                    {
                        delta = _lastDBTSByGroups[_groupName.ToLower()];
                    }
                }

                var messages = new[]
                               {
                                   new object[]
                                   {
                                       "DeltaGroup", syncDeltaData
                                   },
                                   new object[]
                                   {
                                       "LastDBTS", delta
                                   }
                               };

                SendMessageToDL(PluginType.Source, messages);
            }
            else
            {
                // For All the second slot is null, so the message keeps the same two-element
                // shape.
                var messages = new object[]
                               {
                                   new object[]
                                   {
                                       "DeltaGroup", syncDeltaData
                                   },
                                   null
                               };

                SendMessageToDL(PluginType.Source, messages);
            }
        }
    }
}
