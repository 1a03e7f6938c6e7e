/*
 * Routes business-layer requests to the data layer or through the publish subject, and keeps
 * per-node replication counters in ReplicationLog.xml consistent with the node tree in
 * ReplicationTree.xml. Callers pass key/value pairs that become attributes of a SubjectState
 * tagged with SrcName and, when routed, DstName. LogAnalysis builds or rebuilds the counter set
 * from the tree. The increment, reset and merge methods reload the saved file under an
 * ObmetroLocker on ReplicationLog.xml before storing, so counters written by others in the
 * meantime are merged in. Rollback repeats data-layer requests until no replica or an error is
 * reported.
 */
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Xml;

namespace OBMETRO.CyroBex.Realization
{
    /// <summary>
    /// Main class, which provides replication logic
    /// Directs the work of Data Layer
    /// </summary>
    public sealed partial class BusinessLayer : IObserver
    {
        #region Private
        /// <summary>
        /// Builds a fresh SubjectState, replacing the shared _subjectState field, tagged with
        /// SrcName BusinessLayer plus every caller attribute, then routes it by recipient.
        /// DataLayer goes straight to the data layer transport with the plugin type. General uses
        /// the plugin type's name as DstName, and None publishes the state as it is. Any
        /// combination not handled below returns null.
        /// </summary>
        private object GetResult(CyroBexSubsystems rcptSubsystem, PluginType pluginType,
                                 HybridDictionary attributes)
        {
            _subjectState = new SubjectState();
            _subjectState.SetAttribute("SrcName", "BusinessLayer");

            foreach (DictionaryEntry entry in attributes)
            {
                _subjectState.SetAttribute(entry.Key.ToString(), entry.Value);
            }

            switch (rcptSubsystem)
            {
                case CyroBexSubsystems.DataLayer:
                    return _dataLayer.GetResultFromTransport(_subjectState, pluginType);
                case CyroBexSubsystems.BusinessLayer:
                    // A BusinessLayer request for anything other than Mapping, or made while no
                    // mapping plugin is set, breaks out of the switch and yields the null result.
                    if (pluginType == PluginType.Mapping && _mappingPlugin != null)
                    {
                        _subjectState.SetAttribute("DstName", ((IPlugin)_mappingPlugin).Name);
                        return _publishSubject.GetResult(_subjectState);
                    }
                    break;
                case CyroBexSubsystems.General:
                    _subjectState.SetAttribute("DstName", pluginType.ToString());
                    return _publishSubject.GetResult(_subjectState);
                case CyroBexSubsystems.None:
                    return _publishSubject.GetResult(_subjectState);
            }
            return null;
        }
        /// <summary>
        /// "Paired" with the function GetRequest()
        /// Allows you to specify an additional options for the message to compare them with the requested
        /// </summary>
        /// <param name="Attributes1">Additional attribute for keeping a pair of "key" / "value"</param>
        /// <param name="Attributes2">Additional attribute for keeping a pair of "key" / "value"</param>
        private void ResponseMessage(object[] Attributes1, object[] Attributes2)
        {
            // The reply is addressed back to whoever last published state: that state's SrcName
            // becomes our DstName. Capacity 3 fits DstName plus up to two pairs, each an array
            // with the key at index 0 and the value at index 1. HybridDictionary.Add throws on a
            // duplicate key, so neither pair may use DstName or repeat the other's key.
            HybridDictionary attributes = new HybridDictionary(3);
            attributes.Add("DstName", _publishSubject.GetState().GetAttribute("SrcName").ToString());

            if (Attributes1 != null)
                attributes.Add(Attributes1[0], Attributes1[1]);
 
            if (Attributes2 != null)
                attributes.Add(Attributes2[0], Attributes2[1]);

            SendMessage(CyroBexSubsystems.None, PluginType.None, attributes);
        }
        /// <summary>
        /// Send message to Data Layer
        /// </summary>
        /// <param name="pluginType"></param>
        /// <param name="Attributes">Additional attributes, each keeping a pair of "key" / "value"</param>
        private void SendMessageToDL(PluginType pluginType, params object[] Attributes)
        {
            // Each params argument must be an object[] key/value pair. Null arguments are skipped,
            // so callers may pass null for an optional pair. A non-array argument makes the cast
            // throw InvalidCastException, and a repeated key makes Add throw. For example,
            // {"ReceiveConfigFiles", true} and {"OurObmetroLog", log} give a two-entry dictionary
            // sent to the DataLayer recipient.
            HybridDictionary attributes = new HybridDictionary(2);
            foreach (object args in Attributes)
            {
                if (args != null)
                {
                    object[] arg = (object[]) args;
                    attributes.Add(arg[0], arg[1]);
                }
            }
            SendMessage(CyroBexSubsystems.DataLayer, pluginType, attributes);
        }
        /// <summary>
        /// Get result from Data Layer
        /// </summary>
        public object GetResultFromDL(PluginType pluginType, params object[] Attributes)
        {
            // Packs the pairs the same way as SendMessageToDL but goes through GetResult, so the
            // transport's return value reaches the caller. The caller casts it: Rollback expects a
            // ListDictionary for a get request and a bool for a delete request.
            HybridDictionary attributes = new HybridDictionary(2);
            foreach (object args in Attributes)
            {
                if (args != null)
                {
                    object[] arg = (object[])args;
                    attributes.Add(arg[0], arg[1]);
                }
            }
            return GetResult(CyroBexSubsystems.DataLayer, pluginType, attributes);
        }
        /// <summary>
        /// Send message to mapping
        /// </summary>
        private void SendMessageToMapping(object[] Attributes1, object[] Attributes2 = null)
        {
            // Attributes2 defaults to null, so a single pair is enough. The message goes to the
            // BusinessLayer recipient with plugin type Mapping, which GetResult serves only while
            // a mapping plugin is set.
            HybridDictionary attributes = new HybridDictionary(2);

            if (Attributes1 != null)
                attributes.Add(Attributes1[0], Attributes1[1]);

            if (Attributes2 != null)
                attributes.Add(Attributes2[0], Attributes2[1]);

            SendMessage(CyroBexSubsystems.BusinessLayer, PluginType.Mapping, attributes);
        }
        /// <summary>
        /// Check connection with database
        /// </summary>
        private bool CheckConfigLight()
        {
            // The destination check runs only when the source check yields null, so a source
            // result of false is final and does not fall back. The method returns true only when
            // the first non-null result is true, and false when both are null.
            bool? result = CheckConnection(PluginType.Source, new object[] { "CheckConnection", "true" }, null) ??
                           CheckConnection(PluginType.Destination, new object[] { "CheckConnection", "true" }, null);
            return result.HasValue && result.Value;
        }

        public bool GetConfigFiles(out bool reinit)
        {
            // IsCenralOffice may load the tree and throws if it is unreadable, so this call can
            // raise before any request is sent. The central office requests nothing, and other
            // nodes identify themselves by an ObmetroLog that carries only our node id.
            if (IsCenralOffice)
            {
                reinit = false;
                return true;
            }

            PluginType pluginType;

            // GetAndUpdate receives through the Source plugin, and every other action mode uses
            // Destination.
            if (_actionMode == CyroBexActionMode.GetAndUpdate)
                pluginType = PluginType.Source;
            else
                pluginType = PluginType.Destination;

            ObmetroLog ourObmetroLog = new ObmetroLog {ID = ObmetroHelper.OurNodeId};
            SendMessageToDL(pluginType,
                            new object[] {"ReceiveConfigFiles", true},
                            new object[] {"OurObmetroLog", ourObmetroLog});

            // Both results are fixed: reinit is false and the method returns true whenever the
            // request was sent without throwing.
            reinit = false;
            return true;
        }

        /// <summary>
        /// Validates the two config files in order. The tree must load and contain our node, and
        /// the rules must load and define a Basic exchange type with at least one group. Each stage
        /// wraps any failure, including its own specific messages, into a generic damaged-file
        /// exception and keeps the original as InnerException.
        /// </summary>
        private void CheckConfigFiles()
        {
            XmlNode ourNode;

            try
            {
                LoadObmetroTree();

                ourNode = _obmetroTree.SelectSingleNode(String.Format("descendant::Node[@id='{0}']",
                                                                  ObmetroHelper.OurNodeId));

                // LoadObmetroTree swallows load errors and leaves _obmetroTree null. The call above then
                // throws, and that is also reported as a damaged tree file.
                if (ourNode == null)
                    throw new Exception(String.Format(ResourcesManager.Instance().GetMember("cyroBex", "AbsentNodeWithIDOfTheBranch", true), ObmetroHelper.ContextString));
            }
            catch (Exception ex)
            {
                throw new Exception(ResourcesManager.Instance().GetMember("cyroBex", "DamagedFileReplicationTreeXml", true),
                                    ex);
            }

            // Only the Basic exchange type is checked, whatever mode is current.
            string DEname = DEMode.Basic.ToString();
            try
            {
                Exception exception;

                // ReadObmetroRules reports failure through the out parameter instead of throwing,
                // so the error is rethrown here to reach the wrapping catch.
                var detCollect = ReadObmetroRules(out exception);

                if (exception != null)
                    throw exception;

                DataExchangeType DET;
                // The assignment and the null test are combined. When the type exists, an empty
                // group list is treated as damage as well.
                if ((DET = detCollect.GetDETbyName(DEname)) == null)
                    throw new Exception(String.Format(ResourcesManager.Instance().GetMember("cyroBex", "NoDET", true),
                                                      DEname));
                else
                    if (DET.Groups._groups.Count == 0)
                        throw new Exception(String.Format(ResourcesManager.Instance().GetMember("cyroBex", "NoGroupsInDET", true), DEname));
            }
            catch (Exception ex)
            {
                throw new Exception(
                    ResourcesManager.Instance().GetMember("cyroBex", "DamagedFileReplicationRulesXml", true), ex);
            }
        }

        /// <summary>
        /// Publishes a request addressed to obmetro_FTPTransport that carries the current
        /// _obmetroLogs set, so that set must be built first, as LogAnalysis does. The method only
        /// sets the publish subject's state and returns without reading any reply.
        /// </summary>
        private void GetObmetroLastIdFromFtp()
        {
            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "TryingGetLatestNumbersFromReplicaFtpServer", true));
            SubjectState state = new SubjectState();
            state.SetAttribute("SrcName", "BusinessLayer");
            state.SetAttribute("DstName", "obmetro_FTPTransport");
            state.SetAttribute("GetObmetroLastIDRequest", _obmetroLogs);
            _publishSubject.SetState(state);
        }

        /// <summary>
        /// Always creates a new document, replacing any cached tree, including the one
        /// IsCenralOffice may have loaded.
        /// </summary>
        public void LoadObmetroTree()
        {
            try
            {
                _obmetroTree = new XmlDocument();

                // A failed load is logged, not thrown, and leaves _obmetroTree null. Callers must
                // check for null or expect the next use to throw.
                _obmetroTree.Load(ObmetroHelper.GetConfigPath() + "ReplicationTree.xml");
            }
            catch (Exception ex)
            {
                _obmetroTree = null;
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorLoadingFileReplicationTreeXml", true), ex);
            }
        }

        /// <summary>
        /// Brings _obmetroTree and _obmetroLogs in line with the config files. With a readable
        /// ReplicationLog.xml, a fresh set is built from the tree and compared with the loaded one.
        /// On a difference, counters are carried over, the old file is rotated and the new set is
        /// saved. Without a readable file, a zeroed set is built, counters are requested from the
        /// FTP transport and the set is saved. LogAnalysisSync wraps this method in the file lock.
        /// </summary>
        private void LogAnalysis()
        {
            LoadObmetroTree();

            Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "ReplicationTreeXmlReadSuccessfully", true));

            // If LoadObmetroTree failed, _obmetroTree is null here and this line throws. A missing own
            // node leaves ourNode null, and CreateObmetroLogs then fails on it.
            XmlNode ourNode = _obmetroTree.SelectSingleNode(String.Format("descendant::Node[@id='{0}']", ObmetroHelper.OurNodeId));

            if (File.Exists(ObmetroHelper.GetConfigPath() + "ReplicationLog.xml"))
            {
                if ((_obmetroLogs = GetObmetroLogs()) != null)
                {
                    Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "ReplicationLogXmlNotExist", true));

                    ObmetroLogs newLogs = new ObmetroLogs();

                    CreateObmetroLogs(ourNode, ref newLogs);

                    bool isChanged = false;

                    // The first loop looks for old entries that vanished from the tree or whose
                    // Action or IsReplicatable differ. The second loop runs only if nothing was
                    // found and looks for new entries that are missing from the old set or have
                    // another Action. Both loops stop at the first difference.
                    foreach (ObmetroLog oldLog in _obmetroLogs)
                    {
                        if (newLogs.ContainsNode(oldLog.ID))
                        {
                            if (oldLog.Action != newLogs.GetNodeById(oldLog.ID).Action ||
                                oldLog.IsReplicatable !=
                                newLogs.GetNodeById(oldLog.ID).IsReplicatable)
                            {
                                isChanged = true;
                                break;
                            }
                        }
                        else
                        {
                            isChanged = true;
                            break;
                        }
                    }

                    if (!isChanged)
                    {
                        foreach (ObmetroLog newLog in newLogs)
                        {
                            if (_obmetroLogs.ContainsNode(newLog.ID))
                            {
                                if (newLog.Action != _obmetroLogs.GetNodeById(newLog.ID).Action ||
                                    newLog.IsReplicatable !=
                                    newLogs.GetNodeById(newLog.ID).IsReplicatable)
                                {
                                    isChanged = true;
                                    break;
                                }
                            }
                            else
                            {
                                isChanged = true;
                                break;
                            }
                        }
                    }

                    if (isChanged)
                    {
                        Log(LogLevel.Warn,
                            ResourcesManager.Instance().GetMember("cyroBex",
                                                                  "ObmetroTreeXmlFileChanged", true));

                        // Counters and the NewNode flag carry over only for nodes present in both
                        // the old and the new set. Nodes added to the tree start at ObmetroLastID 0
                        // with NewNode true, and nodes dropped from the tree are discarded.
                        foreach (ObmetroLog newLog in newLogs)
                        {
                            if (_obmetroLogs.ContainsNode(newLog.ID))
                            {
                                ObmetroLog oldLog = _obmetroLogs.GetNodeById(newLog.ID);

                                newLog.NewNode = oldLog.NewNode;

                                newLog.ObmetroLastID = oldLog.ObmetroLastID;
                            }
                        }

                        // The rebuilt set replaces the loaded one only when a difference was
                        // found. Otherwise the loaded counters stay in memory and the file is left
                        // untouched.
                        _obmetroLogs = newLogs;

                        //cyclic overwriting of the old log files
                        const int maxIndex = 10;
                        string fileName = ObmetroHelper.GetConfigPath() + "ReplicationLog.xml";

                        // Walking the indices from 10 down to 0 shifts each backup up by one
                        // before its slot is reused. ReplicationLog.xml.10 is deleted, .9 becomes
                        // .10, and so on down to .1 becoming .2, and finally the live file becomes
                        // .1, so at most ten backups remain. The downward order matters because
                        // File.Move throws when the target already exists.
                        for (int curIndex = maxIndex; curIndex >= 0; curIndex--)
                        {
                            string newFileName = fileName + "." + (curIndex + 1).ToString(CultureInfo.InvariantCulture);
                            string oldFileName = curIndex == 0
                                                     ? fileName
                                                     : fileName + "." + curIndex.ToString(CultureInfo.InvariantCulture);
                            if (File.Exists(oldFileName))
                            {
                                if (curIndex == maxIndex)
                                {
                                    File.Delete(oldFileName);
                                }
                                else
                                {
                                    File.Move(oldFileName, newFileName);
                                }
                            }
                        }

                        // The live file was moved to .1 just above, so this writes a new
                        // ReplicationLog.xml from the merged set.
                        StoreObmetroLogs();
                    }

                    Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "ReplicationLogXmlAnalyzedSuccessfully", true));
                    // Returning here skips the rebuild-from-zero path below, even when no change
                    // was found and nothing was written.
                    return;
                }
            }

            // This point is reached when the log file is missing or GetObmetroLogs returned null for
            // an unreadable file. In both cases the counters are rebuilt from zero.
            Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "ReplicationLogXmlFileNotExist", true));

            _obmetroLogs = new ObmetroLogs();

            CreateObmetroLogs(ourNode, ref _obmetroLogs);

            try
            {
                // The FTP request carries the zeroed set just built. A socket failure records a
                // no-connect audit entry and is rethrown, leaving the file unsaved. Any other
                // failure is only logged, and the zeroed counters are then saved.
                GetObmetroLastIdFromFtp();
            }
            catch (SocketException)
            {
                SendDataForFailLogDataExchangeAuditNoConnect();
                throw;
            }
            catch (Exception ex)
            {
                Log(LogLevel.Warn,
                    ResourcesManager.Instance().GetMember("cyroBex", "ObmetroLogRestoreError", true), ex);
            }

            StoreObmetroLogs();
        }

        /// <summary>
        /// Runs LogAnalysis while holding the named ObmetroLocker for ReplicationLog.xml. The
        /// locker is disposed at the end of the using block, also when LogAnalysis throws.
        /// </summary>
        private void LogAnalysisSync()
        {
            using (ObmetroLocker.Create("ReplicationLog.xml"))
            {
                LogAnalysis();
            }
        }

        /// <summary>
        /// The reload and merge inside the lock pick up counters another process may have saved
        /// since our last read, so the increment is applied to the newest stored value. Our node's
        /// counter rises by exactly one per call, and _ourObmetroLog mirrors it.
        /// </summary>
        private void IncrementLogAndSave()
        {
            using (ObmetroLocker.Create("ReplicationLog.xml"))
            {
                // Example: if the file holds 41 for our node and memory holds 40, the merge keeps
                // the larger value 41 because our entry has Action "our". The increment then gives
                // 42, which is mirrored into _ourObmetroLog and saved. CreateObmetroLogs adds our
                // node first, so a set built by LogAnalysis contains it. Without it, GetNodeById's
                // result would be null here.
                ReloadAndMerge();

                _obmetroLogs.GetNodeById(ObmetroHelper.OurNodeId).ObmetroLastID++;

                _ourObmetroLog.ObmetroLastID = _obmetroLogs.GetNodeById(ObmetroHelper.OurNodeId).ObmetroLastID;

                Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("cyroBex", "ObmetroLastID", true)
                    + _ourObmetroLog.ObmetroLastID.ToString(CultureInfo.InvariantCulture));

                StoreObmetroLogs();
            }
        }

        /// <summary>
        /// Adds one entry per node that concerns us. Our own node gets Action "our". Every ancestor
        /// up to the top-level "Nodes" element gets "u". Every descendant with an id greater than 0
        /// gets "d". All entries start at ObmetroLastID 0 with NewNode true. A missing IsReplicatable
        /// attribute counts as true, and a value other than "true" or "false" makes Boolean.Parse
        /// throw.
        /// </summary>
        private void CreateObmetroLogs(XmlNode ourNode, ref ObmetroLogs obmetroLogs)
        {
            ObmetroLog newLog;

            // VersionReplication is set only on our own entry. Ancestor and descendant entries
            // leave it at its default.
            newLog = new ObmetroLog
                         {
                             ID = ObmetroHelper.OurNodeId,
                             ObmetroLastID = 0,
                             Action = "our",
                             VersionReplication = _facade.Version.ToString(),
                             NewNode = true,
                             IsReplicatable =
                                 ourNode.Attributes["IsReplicatable"] == null ||
                                 Boolean.Parse(
                                     ourNode.Attributes["IsReplicatable"].Value)
                         };

            obmetroLogs.Add(newLog);

            XmlNode parentNode;

            // Every ancestor element must carry an id attribute that parses as Int64. Otherwise
            // Attributes["id"] is null or Int64.Parse throws, and no further entries are added.
            for (parentNode = ourNode.ParentNode; parentNode.Name != "Nodes";
                 parentNode = parentNode.ParentNode)
            {
                newLog = new ObmetroLog
                             {
                                 Action = "u",
                                 NewNode = true,
                                 ObmetroLastID = 0,
                                 ID =
                                     Int64.Parse(
                                         parentNode.Attributes["id"].Value),
                                 IsReplicatable =
                                     parentNode.Attributes["IsReplicatable"] == null ||
                                     Boolean.Parse(
                                         parentNode.Attributes["IsReplicatable"].Value)
                             };

                obmetroLogs.Add(newLog);
            }

            // XPath compares @id>'0' as numbers, so an id such as 5 matches while 0, negative or
            // non-numeric ids are skipped. Descendants at any depth are included, not only direct
            // children.
            XmlNodeList childNodeList = ourNode.SelectNodes("descendant::Node[@id>'0']");

            foreach (XmlNode childNode in childNodeList)
            {
                newLog = new ObmetroLog
                             {
                                 Action = "d",
                                 NewNode = true,
                                 ObmetroLastID = 0,
                                 ID =
                                     Int64.Parse(
                                         childNode.Attributes["id"].Value),
                                 IsReplicatable =
                                     childNode.Attributes["IsReplicatable"] == null ||
                                     Boolean.Parse(
                                         childNode.Attributes["IsReplicatable"].Value)
                             };

                obmetroLogs.Add(newLog);
            }
        }
    
        /// <summary>
        /// FileMode.Create creates or truncates ReplicationLog.xml and serializes the whole
        /// in-memory _obmetroLogs. A failure is logged and rethrown, which lets callers such as
        /// Rollback react to it.
        /// </summary>
        private void StoreObmetroLogs()
        {
            try
            {
                Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "StartSavingObmetroLogs", true));

                using (FileStream fs = new FileStream(ObmetroHelper.GetConfigPath() + "ReplicationLog.xml", FileMode.Create, FileAccess.Write))
                {
                    LogSerializer.Serialize(fs, _obmetroLogs);
                }
                Log(LogLevel.Info, ResourcesManager.Instance().GetMember("cyroBex", "ObmetroLogsSavedSuccessfully", true));
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorSavingReplicationLogXml", true), ex);
                throw;
            }
        }

        /// <summary>
        /// Returns null instead of throwing, after logging a warning, when the file is missing,
        /// locked or cannot be deserialized. Callers must treat null as having no saved state.
        /// FileMode.Open never creates the file.
        /// </summary>
        public ObmetroLogs GetObmetroLogs()
        {
            try
            {
                using (FileStream fs = new FileStream(ObmetroHelper.GetConfigPath() + "ReplicationLog.xml", FileMode.Open))
                {
                    return (ObmetroLogs)LogSerializer.Deserialize(fs);
                }
            }
            catch (Exception ex)
            {
                Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "ErrorReadingReplicationLogXml", true), ex);
                return null;
            }
        }

        /// <summary>
        /// Pulls saved counters into the in-memory set with withBiggerCounts false. Stored values
        /// overwrite ours except for our own node, which keeps the larger value.
        /// IncrementLogAndSave calls this under the file lock.
        /// </summary>
        private void ReloadAndMerge()
        {
            ObmetroLogs newLogs = GetObmetroLogs();
            MergeLogs(newLogs, _obmetroLogs, false);
        }

        /// <summary>
        /// Copies the replication counters of the nodes from one log set into another
        /// </summary>
        private void MergeLogs(ObmetroLogs fromLogs, ObmetroLogs toLogs, bool withBiggerCounts)
        {
            ObmetroLog fromLog;

            // If fromLogs is null, as GetObmetroLogs returns for a missing or unreadable file, this
            // foreach throws a NullReferenceException.
            foreach (ObmetroLog log in fromLogs)
            {
                // fromLog holds the matching entry of toLogs, and that entry is the one updated.
                // Entries found only in fromLogs are ignored, and entries found only in toLogs
                // keep their values.
                fromLog = toLogs.GetNodeById(log.ID);

                if (fromLog != null)
                {
                    // With withBiggerCounts, or for the entry whose Action is "our" in any case,
                    // the larger counter wins: saved 7 and in-memory 9 give 9. Otherwise the saved
                    // value is taken even when lower, so saved 7 over in-memory 9 gives 7.
                    if (withBiggerCounts || fromLog.Action.Equals("our", StringComparison.OrdinalIgnoreCase))
                    {
                        fromLog.ObmetroLastID = Math.Max(log.ObmetroLastID, fromLog.ObmetroLastID);
                    }
                    else
                    {
                        fromLog.ObmetroLastID = log.ObmetroLastID;
                    }
                }
            }
        }

        /// <summary>
        /// Creates our new log information
        /// </summary>
        /// <param name="nameForFullObmetro"></param>
        private void CreateOurObmetroLog(bool nameForFullObmetro)
        {
            // Copies our node's id and counter from _obmetroLogs into a separate object, so
            // _obmetroLogs must already hold our node. Later changes to _obmetroLogs do not show
            // here except where IncrementLogAndSave copies the counter back. NewNode takes the
            // caller's flag, not the stored one.
            _ourObmetroLog = new ObmetroLog();
            _ourObmetroLog.ID = _obmetroLogs.GetNodeById(ObmetroHelper.OurNodeId).ID;
            _ourObmetroLog.ObmetroLastID = _obmetroLogs.GetNodeById(ObmetroHelper.OurNodeId).ObmetroLastID;
            _ourObmetroLog.VersionReplication = _facade.Version.ToString();
            _ourObmetroLog.NewNode = nameForFullObmetro;
        }

        /// <summary>
        /// “Resets” nodes with new status
        /// </summary>
        private void ResetNewStatus()
        {
            // The NewNode reset is applied in memory first. The merge that follows changes only
            // ObmetroLastID, never NewNode, so the cleared flags survive while counters saved in the
            // meantime are picked up.
            using (var locker = ObmetroLocker.Create("ReplicationLog.xml"))
            {
                // StoreObmetroLogs writes _obmetroLogs, so the cleared flags reach the file only
                // for entries shared by reference with that set.
                foreach (ObmetroLog fromLog in _buildUpObmetroLogs)
                {
                    fromLog.NewNode = false;
                }
                foreach (ObmetroLog fromLog in _buildDownObmetroLogs)
                {
                    fromLog.NewNode = false;
                }

                ObmetroLogs savedLogs = GetObmetroLogs();
                MergeLogs(savedLogs, _obmetroLogs, false);

                StoreObmetroLogs();
            }
        }

        /// <summary>
        /// Merges with withBiggerCounts true, so every node keeps the larger of its saved and
        /// in-memory counter. Saved 12 with memory 10 gives 12, and saved 10 with memory 12 also
        /// gives 12, so a concurrent writer's higher value is kept and ours is never lowered.
        /// </summary>
        private void SaveObmetroLogWithBiggerCounts()
        {
            using (var locker = ObmetroLocker.Create("ReplicationLog.xml"))
            {
                ObmetroLogs savedLogs = GetObmetroLogs();
                MergeLogs(savedLogs, _obmetroLogs, true);

                StoreObmetroLogs();
            }
        }

        public AuditEventType AEventTypeForImport
        {
            get
            {
                AuditEventType sEventType = AuditEventType.Audit_Type_ERP_to_Chicago_Obmetro_client;
                // An "isRemoute" environment variable takes priority over "obmetro_Sheduler". Without
                // either, the process name picks GUI or Client, and any other process keeps the
                // console type.
                if (Process.GetCurrentProcess().StartInfo.EnvironmentVariables.Values.Count > 0 && Process.GetCurrentProcess().StartInfo.EnvironmentVariables.ContainsKey("isRemoute"))
                {
                    sEventType = AuditEventType.Audit_Type_ERP_to_Chicago_remoteApp;
                }
                else if (Process.GetCurrentProcess().StartInfo.EnvironmentVariables.Values.Count > 0 && Process.GetCurrentProcess().StartInfo.EnvironmentVariables.ContainsKey("obmetro_Sheduler"))
                {
                    sEventType = AuditEventType.Audit_Type_ERP_to_Chicago_Obmetro_Sheduler;
                }
                else
                {
                    // The two name checks are separate ifs, and a process named neither keeps the
                    // type set at the start. ProcessName has no .exe extension, and Equals here
                    // compares case-sensitively.
                    if (Process.GetCurrentProcess().ProcessName.Equals("obmetro_GUI"))
                    {
                        sEventType = AuditEventType.Audit_Type_ERP_to_Chicago_Obmetro_GUI;
                    }
                    if (Process.GetCurrentProcess().ProcessName.Equals("obmetro_Client"))
                    {
                        sEventType = AuditEventType.Audit_Type_ERP_to_Chicago_Obmetro_client;
                    }
                }
                return sEventType;
            }
        }

        /// <summary>
        /// Uses the same selection order as AEventTypeForImport, mapped to the Chicago_to_ERP
        /// types: isRemoute first, then obmetro_Sheduler, then the process name, with the client
        /// type as the default.
        /// </summary>
        public AuditEventType AEventTypeForExport
        {
            get
            {
                AuditEventType sEventType = AuditEventType.AuditType_Chicago_to_ERP_Client;
                if (Process.GetCurrentProcess().StartInfo.EnvironmentVariables.Values.Count > 0 && Process.GetCurrentProcess().StartInfo.EnvironmentVariables.ContainsKey("isRemoute"))
                {
                    sEventType = AuditEventType.Audit_Type_Chicago_to_ERP_remoteApp;
                }
                else if (Process.GetCurrentProcess().StartInfo.EnvironmentVariables.Values.Count > 0 && Process.GetCurrentProcess().StartInfo.EnvironmentVariables.ContainsKey("obmetro_Sheduler"))
                {
                    sEventType = AuditEventType.Audit_Type_Chicago_to_ERP_Sheduler;
                }
                else
                {
                    if (Process.GetCurrentProcess().ProcessName.Equals("obmetro_GUI"))
                    {
                        sEventType = AuditEventType.Audit_Type_Chicago_to_ERP_GUI;
                    }
                    if (Process.GetCurrentProcess().ProcessName.Equals("obmetro_Client"))
                    {
                        sEventType = AuditEventType.AuditType_Chicago_to_ERP_Client;
                    }
                }

                return sEventType;
            }
        }
        
        /// <summary>
        /// A node is the head office when its element's parent is the top-level "Nodes" element. In
        /// Basic mode the lookup uses ObmetroHelper.ContextString and a missing node returns false. In
        /// other modes it uses our node id and a missing node throws. The tree file is loaded on
        /// first access and cached in _obmetroTree.
        /// </summary>
        public bool IsCenralOffice
        {
            get
            {
                XmlNode nodeSelf;
                bool isTreeExist = false;
                try
                {
                    if (_obmetroTree == null)
                    {
                        _obmetroTree = new XmlDocument();
                        _obmetroTree.Load(ObmetroHelper.GetConfigPath() +
                                      "ReplicationTree.xml");
                        // isTreeExist marks that a tree document is in hand. It stays false only
                        // when Load throws, which is the case the catch reports as a corrupted or
                        // missing file.
                        isTreeExist = true;
                    }
                    else
                    {
                        isTreeExist = true;
                    }

                    if (_DEMode != DEMode.Basic)
                    {
                        nodeSelf =
                            _obmetroTree.SelectSingleNode(
                                string.Format(
                                    "descendant::Node[@id='{0}']",
                                    ObmetroHelper.OurNodeId));
                    }
                    else
                    {
                        nodeSelf =
                            _obmetroTree.SelectSingleNode(
                                string.Format(
                                    "descendant::Node[@id='{0}']",
                                    ObmetroHelper.ContextString));
                        if (nodeSelf == null)
                            return false;
                    }

                    if (nodeSelf != null)
                    {
                        return nodeSelf.ParentNode != null &&
                               nodeSelf.ParentNode.Name == "Nodes";
                    }
                    // Reached only outside Basic mode when there is no node for our id. The
                    // message is also placed in Data["Error"], where callers can read it.
                    Exception ex = new Exception(
                        ResourcesManager.Instance().GetMember("cyroBex", "ErrorReadingReplicationTreeXml", true));
                    ex.Data["Error"] =
                        ResourcesManager.Instance().GetMember("cyroBex", "ErrorReadingReplicationTreeXml", true);
                    throw ex;
                }
                catch (Exception ex)
                {
                    Log(LogLevel.Error, ex.Message);
                    // A load failure clears the cache so the next access retries the load. Errors
                    // after a successful load, such as the missing node above, are rethrown
                    // unchanged and the cached tree is kept.
                    if (!isTreeExist)
                    {
                        _obmetroTree = null;
                        Exception exception = new Exception(
                            ResourcesManager.Instance().GetMember("cyroBex", "ReplicationTreeXmlFileIsCorruptedOrMissing", true));
                        exception.Data["Error"] =
                            ResourcesManager.Instance().GetMember("cyroBex", "ReplicationTreeXmlFileIsCorruptedOrMissing", true);
                        throw exception;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// The getter loads the rules lazily through GetReplicationRules, and calls it again on
        /// every read while the field stays null. The setter both replaces the cache and persists
        /// it through StoreReplicationRules, so every assignment writes to storage.
        /// </summary>
        public DETCollection DETCollection
        {
            get
            {
                if (_DETCollection == null)
                    GetReplicationRules();
                return _DETCollection;
            }
            set
            {
                _DETCollection = value;
                StoreReplicationRules();
            }
        }

        /// <summary>
        /// Returns whatever tree is cached: null until IsCenralOffice or LoadObmetroTree has loaded
        /// one, and null after a failed load.
        /// </summary>
        public XmlDocument ObmetroTree
        {
            get { return _obmetroTree; }
        }

        public DataSet SqlData
        {
            get
            {
                // Each read issues a new RequestAllTables request through the transport. In the MT
                // modes (the SQLite transport is the destination of a send and the source of a get)
                // the plugin choice is the reverse of the other modes.
                _sqlData = null;

                _subjectState = new SubjectState();
                _subjectState.SetAttribute("SrcName", "BusinessLayer");
                _subjectState.SetAttribute("RequestAllTables", "true");

                // For example, SynchronizationMT with GetAndUpdate reads from Source, while Basic
                // with GetAndUpdate reads from Destination.
                PluginType pluginType = _DEMode == DEMode.SynchronizationMT ||
                                        _DEMode == DEMode.SynchronizationSTDB ?
                                        _actionMode == CyroBexActionMode.GetAndUpdate ?
                                         PluginType.Source : PluginType.Destination :
                                        _actionMode == CyroBexActionMode.GetAndUpdate ?
                                         PluginType.Destination : PluginType.Source;

                // The direct cast throws if the transport returns something other than a DataSet,
                // and a null result is returned as null. The result is also kept in _sqlData, and
                // the request stays in the shared _subjectState.
                _sqlData = (DataSet)_dataLayer.GetResultFromTransport(_subjectState, pluginType);

                return _sqlData;
            }
        }

        /// <summary>
        /// Gets the query data set for validating.
        /// </summary>
        /// <value>The query validating data set.</value>
        public DataSet GetQueryValidatingDataSet { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the data were validated successfully.
        /// </summary>
        public bool IsValidatingDataSuccessfully
        {
            get { return _isValidatingDataSuccessfully; }
        }

        /// <summary>
        /// Gets the business layer exception.
        /// </summary>
        /// <value>The business layer exception.</value>
        public Exception GetBLException
        {
            get { return _exceptionOfBL; }
        }

        /// <summary>
        /// Write-only. It decides which plugin several methods here address, for example Source or
        /// Destination in GetConfigFiles, SqlData and Rollback.
        /// </summary>
        public CyroBexActionMode ActionMode
        {
            set { _actionMode = value; }
        }

        /// <summary>
        /// Выполнение операции отката репликации по ключу
        /// </summary>
        /// <param name="obmetroId">Ключ конкретной репликации</param>
        public bool Rollback(long obmetroId)
        {
            // Handles one reply of the rollback loop. When a replica is reported, it is forwarded
            // for rollback to the plugin opposite the one that was asked. Nodes listed as not
            // having received it are flagged NewNode. The replica log is then deleted through the
            // plugin that was asked, and the result of that deletion sets both loop flags.
            Action<ListDictionary> operation = result =>
            {
                _responceRollback = (bool)result["ResponseGetRollbackReplica"];

                IObmetroLog replicaLog = null;
                if (_responceRollback)
                {
                    if (result["ReplicaLog"] != null)
                    {
                        replicaLog = (IObmetroLog)result["ReplicaLog"];
                    }

                    if (result["Replica"] != null)
                    {
                        object replica = result["Replica"];

                        if (_actionMode == CyroBexActionMode.MakeAndSend ||
                            _actionMode == CyroBexActionMode.Rollback)
                            SendMessageToDL(PluginType.Source,
                                            new object[] { "RequestRollbackReplica", true },
                                            new object[] { "Replica", replica });
                        else
                            SendMessageToDL(PluginType.Destination,
                                            new object[] { "RequestRollbackReplica", true },
                                            new object[] { "Replica", replica });
                    }

                    // Entries whose id appears in the list get NewNode true. The inner break stops
                    // after the first match, since one match is enough. If no set was analysed
                    // yet, it is built first under its own lock, before this lock is taken.
                    if (result["NotReceivedObmetroFilialList"] != null)
                    {
                        var notReceivedObmetroFilialList =
                            (ArrayList)result["NotReceivedObmetroFilialList"];

                        if (_obmetroLogs == null)
                        {
                            LogAnalysisSync();
                        }

                        using (var locker = ObmetroLocker.Create("ReplicationLog.xml"))
                        {
                            foreach (ObmetroLog obmetroLog in _obmetroLogs)
                            {
                                foreach (long id in notReceivedObmetroFilialList.Cast<long>().Where(filialId => obmetroLog.ID == filialId))
                                {
                                    obmetroLog.NewNode = true;
                                    break;
                                }
                            }
                            try
                            {
                                StoreObmetroLogs();
                            }
                            catch (Exception)
                            {
                                // A failed save clears _responceRollback, so the deletion step
                                // below is skipped and the loop ends.
                                _responceRollback = false;
                            }
                        }
                    }
                }
                else if (result["NoError"] != null)
                {
                    _rollbackNoError = (bool)result["NoError"];
                }

                if (_responceRollback && replicaLog != null)
                {
                    if (_actionMode == CyroBexActionMode.MakeAndSend ||
                        _actionMode == CyroBexActionMode.Rollback)
                    {
                        bool delRollbackResult = (bool)GetResultFromDL(PluginType.Destination,
                                                        new object[]
                                                            {
                                                                "RequestDeleteRollbackReplica", true
                                                            },
                                                        new object[] { "ReplicaLog", replicaLog });

                        _responceRollback = delRollbackResult;
                        _rollbackNoError = delRollbackResult;
                    }
                    else
                    {
                        bool delRollbackResult = (bool)GetResultFromDL(PluginType.Source,
                                                        new object[]
                                                            {
                                                                "RequestDeleteRollbackReplica", true
                                                            },
                                                        new object[] { "ReplicaLog", replicaLog });

                        _responceRollback = delRollbackResult;
                        _rollbackNoError = delRollbackResult;
                    }
                }
            };

            // Starts true, so a first reply with no replica and no NoError entry makes Rollback
            // return true.
            _rollbackNoError = true;

            // The request repeats for the same obmetroId while each step reports a replica and no
            // error. The loop relies on the plugin eventually returning ResponseGetRollbackReplica
            // false. A missing key or a non-bool value makes the cast in the operation throw.
            do
            {
                // Destination is asked in MakeAndSend and Rollback modes, and Source otherwise. If
                // the plugin reports two replicas, each deleted successfully, and then false with
                // NoError true, three requests are made and the result is true.
                if (_actionMode == CyroBexActionMode.MakeAndSend ||
                    _actionMode == CyroBexActionMode.Rollback)
                {
                    operation((ListDictionary)GetResultFromDL(PluginType.Destination,
                                new object[] { "RequestGetRollbackReplica", obmetroId }, null));
                }
                else
                {
                    operation((ListDictionary)GetResultFromDL(PluginType.Source,
                                new object[] { "RequestGetRollbackReplica", obmetroId }, null));
                }

            } while (_responceRollback & _rollbackNoError);

            return _rollbackNoError;
        }

        #endregion
        /// <summary>
        /// Initializes the plug
        /// </summary>
        /// <param name="plugin">Plugin</param>
        /// <param name="type">The source or destination plugin</param>
        public bool SetPlugin(Object plugin, PluginType type)
        {
            // A null plugin is logged and rejected, and any mapping plugin already set stays in
            // place.
            if (plugin == null)
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("cyroBex", "ErrorInitializingPlugin", true));
                return false;
            }

            switch (type)
            {
                // Only Mapping has its own error message. Every other type goes through the same
                // IMappingPlugin test, and a plugin that passes replaces the mapping plugin
                // already set. The name used for logging comes from a cast to IPlugin, which
                // throws InvalidCastException if the object does not implement it.
                case PluginType.Mapping:
                    //if we have not implemented this interface, return that error and how the programmer
                    if (plugin is IMappingPlugin)
                        _mappingPlugin = (IMappingPlugin)plugin;
                    else
                    {
                        Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("cyroBex", "PluginNotImplementInterfaceIFilterPlugin", true), ((IPlugin)plugin).Name));
                        return false;
                    }
                    break;
                default:
                    //the same for all others
                    if (plugin is IMappingPlugin)
                        _mappingPlugin = (IMappingPlugin)plugin;
                    else
                    {
                        Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("cyroBex", "PluginNotImplementInterfaceBussinesLayer", true), ((IPlugin)plugin).Name));
                        return false;
                    }
                    break;
            }
            //return success
            Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("cyroBex", "PluginInstalledSuccessfully", true), ((IPlugin)plugin).Name));
            return true;
        }

        /// <summary>
        /// Removes all the plugin.
        /// </summary>
        public void ClearBusinessPlugins()
        {
            // Afterwards GetResult returns null for BusinessLayer Mapping requests until SetPlugin
            // installs a new plugin.
            if (_mappingPlugin != null)
            {
                _mappingPlugin = null;
            }
        }

        /// <summary>
        /// Gets the data exchange.
        /// </summary>
        /// <value>The data exchange.</value>
        public DataExchangeType DataExchange
        {
            // Returns the _typeDE field as it is, without loading or computing anything.
            get { return _typeDE; }
        }  
    }

}
