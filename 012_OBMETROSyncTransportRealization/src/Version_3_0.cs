/*
 * Moves business-object data in both directions through a per-node working directory whose
 * progress is tracked in a filelog.xml index. Init loads the protocol rules from a fixed config
 * path, derives the working directory and data format, picks a reader, and starts cleanup of old
 * completed packages. GetData is called repeatedly with the tables built by GetSchema: it lists
 * the pending ToMT directories once, then resumes from saved directory, file and table cursors,
 * handing back rule-less files as paths and then DataSet portions; UpdateLog marks the pending
 * entries completed. SendData writes outgoing data into a timestamped FromMT folder with one
 * writer per sync group. Close flushes the writers, records that folder in filelog.xml and resets
 * every cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using ICSharpCode.SharpZipLib.Zip;

using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

using Wintellect.PowerCollections;

namespace OBMETRO.SyncTransport.Realization
{
    public partial class Version_3_0 : AbstractVersion
    {
		/// <summary>
		/// Created in Init according to the data format and shared by GetData and CheckDataForMT,
		/// so Init must run before either of them dereferences it.
		/// </summary>
		private ObjectReader _objectReader;
		
        /// <summary>
        /// Each entry pairs a pending ToMT directory path (with trailing separator) with the files
        /// it held when filelog.xml was analysed; null means not built yet, and Close sets it back
        /// to null so the next session re-reads the log.
        /// </summary>
        private List<KeyValuePair<string, List<string>>> _pathList;
        /// <summary>
        /// Also drives the first pass over rule-less files, where it is set one past the file just
        /// returned so the next call continues after it.
        /// </summary>
        private int _currentFileInDirectory; //текущий файл в директории
        /// <summary>
        /// Only ever assigned zero or the index of a directory being read, so it stays inside
        /// _pathList while the list is non-empty.
        /// </summary>
        private int _currentDirectory; //тукущая директория
        /// <summary>
        /// Index into the tablesArray passed to GetData, which is where reading resumes on the next
        /// call.
        /// </summary>
        private int _currentBO; //текущий БО в файле

        /// <summary>
        /// Set in Init from settings; TXT selects the TXT readers, writers and log handlers, and
        /// every other value takes the XML path.
        /// </summary>
        private SyncDataFormat _dataFormat;

        //Переопределяем метод
        public override string GetCurrentPackegePath()
        {
            // Before GetData has built the list, or when no pending directory was found, the base
            // class path is reported instead.
            if (_pathList == null || _pathList.Count == 0)
                return base.GetCurrentPackegePath();

            return _pathList[_currentDirectory].Key;//возвращаем директорию из которой мы сейчас читаем
        }

        /// <summary>
        /// Deserialized in Init; GetData checks file names against its group names, and GetSchema
        /// enumerates its groups and objects.
        /// </summary>
        private SyncProtocolRules_1_2_1 _rules;
        /// <summary>
        /// True when the shared reader must be initialised on the next candidate file before
        /// reading; cleared after a successful Init and set again once a file yields nothing more,
        /// and by Close.
        /// </summary>
        private bool _needInitObjRead = true;
        /// <summary>
        /// Ensures the default-data reader is set up at most once per file before it is exhausted.
        /// </summary>
        private bool _needInitDefaultObjRead = true;
        /// <summary>
        /// One writer per sync group for the current outgoing folder, so repeated SendData calls
        /// for a group append through the same writer until Close.
        /// </summary>
        private Dictionary<SyncGroup, ObjectWriter> _objectWriters = new Dictionary<SyncGroup, ObjectWriter>();
        /// <summary>
        /// True while the default-data reader still has rows for the current table, so the next
        /// GetData call keeps reading it.
        /// </summary>
        private bool _readDefaultRows = false;
        private DefaultObjectReaderXML _defaultDataReader;

        /// <summary>
        /// Time the last DataSet portion was returned; the next GetData call turns the elapsed time
        /// into seconds per row.
        /// </summary>
        private DateTime? _dateTimeNow = null;
        /// <summary>
        /// Timing records collected during a session; Close clears them.
        /// </summary>
        private PackageObjects _packageObjects = new PackageObjects();

        /// <summary>
        /// DataSet name of the current portion, used for the timing record and the log message.
        /// </summary>
        private string _currentPackageName = string.Empty;

        /// <summary>
        /// Static and built on first Init, so every instance shares the one serializer.
        /// </summary>
        private static XmlSerializer _syncProtocolRulesSerializer;
        /// <summary>
        /// Int32.MaxValue as page size lets a reader return a whole file's rows in one portion.
        /// </summary>
        private const int DefaultPackageSize = Int32.MaxValue;

        /// <summary>
        /// Init always reads this name from the Synchronization\Config folder, whatever path it is
        /// given.
        /// </summary>
        private string _syncProtocolRulesFileName = "SyncProtocolRules_3_0_1.xml";

        private PackageObject _currentPackage;
        /// <summary>
        /// Row count of the last returned portion; it divides the elapsed time in the timing
        /// record.
        /// </summary>
        private int _currentCountPackages;

        #region AbstractVersion

        public Version_3_0(SyncTransport transport, string contextNodeId)
            : base(transport, contextNodeId)
        {

        }

        /// <summary>
        /// Resets the cursors and flags first so that the next GetData starts from the first
        /// directory, then releases readers and writers. Returns false when a writer fails to close
        /// or anything throws; in both cases it returns before _pathList and _confirmationFileList
        /// are cleared.
        /// </summary>
        public override bool Close()
        {
            _needInitObjRead = true;
            _needInitDefaultObjRead = true;
            _readDefaultRows = false;
            _currentBO = 0;
            _currentFileInDirectory = 0;
            _currentDirectory = 0;
            _processOtherFiles = false;
            try
            {
                if (_conformationReader != null)
                    _conformationReader.CloseFile();

                if (_conformationWriter != null && _conformationWriter.CloseFile())
                    _conformationWriter = null;

                if (_objectReader != null)
                    _objectReader.Close();

                if (_defaultDataReader != null)
                    _defaultDataReader.Close();

                if (_objectWriters.Count > 0)
                {
                    // Any stops at the first writer whose Close(false) returns false, so the
                    // dictionary is not cleared and the FromMT log entry below is not written.
                    if (_objectWriters.Any(item => !item.Value.Close(false)))
                        return false;
                    
                    _objectWriters.Clear();
                }

                if (_isSomethingSend)
                {
                    // _currentDir ends with a separator, so GetDirectoryName only drops that
                    // trailing separator and the text after the last separator is the folder name,
                    // "Data" followed by the yyyyMMddHHmmss stamp, which becomes the element name
                    // in filelog.xml.
                    InsertToLog_3_0_1(Path.GetDirectoryName(_currentDir).Substring(Path.GetDirectoryName(_currentDir).LastIndexOf(Path.DirectorySeparatorChar) + 1), false);
                    // Clearing the folder makes the next SendData create a fresh timestamped
                    // folder.
                    _currentDir = null;
                    _isSomethingSend = false;
                }

				if(_packageObjects.Count != 0)
					_packageObjects.Clear();
            }
            catch (Exception exception)
            {
                // Exceptions are logged and reported as false rather than rethrown.
                _transport.Log(LogLevel.Error, exception.Message, exception);
                return false;
            }
            
            // Dropping the path list forces GetData to analyse filelog.xml again in the next
            // session.
            _pathList = null;
            _confirmationFileList = null;
            return true;
        }

        /// <summary>
        /// Tells the business layer that there is nothing to load by sending a state message
        /// addressed to "BusinessLayer" that carries an empty ResponseZeroSyncFileCount attribute;
        /// GetData sends it when the path list is empty.
        /// </summary>
        private void ResponseZeroSyncFileCount()
        {
            ISubjectState subjectState = new SubjectState();
            subjectState.SetAttribute("DstName", "BusinessLayer");
            subjectState.SetAttribute("ResponseZeroSyncFileCount", string.Empty);
            
            _transport.SendMessage(subjectState);
        }
        #endregion

        #region GetData

        /// <summary>
        /// Picks the analyser for the data format; the XML variant ignores tablesArray and reads
        /// filelog.xml from _workDir, which is why CheckDataForMT can pass null.
        /// </summary>
        private List<KeyValuePair<string, List<string>>> AnalyseFileLog_Version_3_0_1(object tablesArray)
        {
            switch (_dataFormat)
            {
                case SyncDataFormat.TXT:
                    return AnalyseFileLog_Version_3_0_1_TXT(tablesArray);
                default:
                    return AnalyseFileLog_Version_3_0_1_XML(_workDir);
            }
        }

        /// <summary>
        /// Returns one entry per child of ToMT whose completed attribute is 'false', for example an
        /// element named Data1 maps to "&lt;workDir&gt;\ToMT\Data1\" with the files inside it. A
        /// missing log file or missing directory is only warned about, so the result can be an
        /// empty list but is never null; load or XPath errors are logged and rethrown.
        /// </summary>
        public List<KeyValuePair<string, List<string>>> AnalyseFileLog_Version_3_0_1_XML(string workDirAgent)
        {
            List<KeyValuePair<string, List<string>>> retList = new List<KeyValuePair<string, List<string>>>();

            //Проверяем наличие файла
            if (!File.Exists(workDirAgent + "\\filelog.xml"))
            {
                _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "FileFilelogXmlNotFind"), workDirAgent));
            }
            else
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops the document from fetching external DTDs or entities
                    // while loading.
                    doc.XmlResolver = null;
                    doc.Load(workDirAgent + "\\filelog.xml");

                    XmlNode root = doc.DocumentElement;

                    //получаем корень фелайла ToMT
                    XmlNode rootNode = root.SelectSingleNode("ToMT");

                    //если есть необработанные записи
                    if (rootNode != null)
                    {
                        // Selects only direct children whose completed attribute is exactly
                        // 'false'; entries without the attribute or with any other value are not
                        // loaded again.
                        XmlNodeList numbers = rootNode.SelectNodes("*[@completed='false']");

                        //перебираем их
                        foreach (XmlNode file in numbers)
                        {
                            var dirName = string.Format("{0}{1}ToMT{1}{2}{1}", workDirAgent, Path.DirectorySeparatorChar, file.Name);

                            //скидываем файлы в список
                            if (!Directory.Exists(dirName))
                            {
									    _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "DirectoryNotExist"), dirName));
								    }
                            //Для каждого файла(директория/группа) получаем пути
                            else
                            {
                                // The list keeps the order Directory.GetFiles returns, and
                                // GetData's file cursor indexes into it.
                                retList.Add(new KeyValuePair<string, List<string>>(
                                    dirName, new List<string>(Directory.GetFiles(dirName))));
                            }
                        }
                    }

                }
                catch (Exception exception)
                {
                    _transport.Log(LogLevel.Error, exception.Message, exception);
                    throw;
                }
            }
            _transport.Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("solriTor", "FindNotLoadFile"), retList.Count));
            return retList;
        }

        /// <summary>
        /// Does nothing when the retention period is zero or the command is None. Archiving runs on
        /// _archiveThread so that CloseAndWaitArchiving can stop it, while any other command runs
        /// the walk synchronously inside Init.
        /// </summary>
        private void CheckOldPackegesXML()
        {
            TimeSpan retentionPeriod = Settings.Instance<SyncTransportSettings>().RetentionPeriod;
            ArchiveCommand archiveCommand = Settings.Instance<SyncTransportSettings>().ArchiveCommand;

            if (retentionPeriod == TimeSpan.Zero || archiveCommand == ArchiveCommand.None)
                return;

            string archiveFolderName = Settings.Instance<SyncTransportSettings>().ArchiveFolderName;

            if (archiveCommand == ArchiveCommand.Archive)
            {
                // Archiving needs a target folder name, so the whole cleanup is skipped with a
                // warning when it is missing.
                if (string.IsNullOrEmpty(archiveFolderName))
                {
                    _transport.Log(LogLevel.Warn, "Невозможно виполнить архивирование так как папка не указана.");
                    return;
                }

				_archiveThread = new Thread(() => BeginFindOldPackeges(retentionPeriod, archiveCommand, archiveFolderName));
				_archiveThread.Start();
            }
            else
            {
                BeginFindOldPackeges(retentionPeriod, archiveCommand, archiveFolderName);
            }
        }

        /// <summary>
        /// Walks every direction element of filelog.xml and its entries; each completed entry whose
        /// directory was last written before now minus the retention period is optionally zipped,
        /// then deleted and queued for removal from the log. Completed entries whose directory no
        /// longer exists are queued regardless of age. Any exception is logged as a warning and not
        /// rethrown, and no log change is saved then.
        /// </summary>
        private void BeginFindOldPackeges(TimeSpan retentionPeriod, ArchiveCommand archiveCommand, string archiveFolderName)
        {
            try
            {
                string filelogFilePath = Path.Combine(_workDir, "filelog.xml");
                if (!File.Exists(filelogFilePath))
                    return;

                // Captured before the long walk so that a change to filelog.xml made meanwhile can
                // be detected before saving.
                DateTime lastWriteTime = File.GetLastWriteTime(filelogFilePath);

                XmlDocument filelogDocument = new XmlDocument();
                filelogDocument.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(filelogFilePath, new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, CheckCharacters = true, CloseInput = true, IgnoreProcessingInstructions = false, ValidationFlags = XmlSchemaValidationFlags.None, ValidationType = ValidationType.None }))
                {
                    filelogDocument.Load(reader);
                }

                XmlElement root = filelogDocument.DocumentElement;
                {
                    // Keyed by direction element name; a repeated name makes Add throw, which ends
                    // up in the warning catch below.
                    Dictionary<string, List<string>> deleteNodes = new Dictionary<string, List<string>>();

                    //for lengthy walks, user can cancel
                    if (root != null)
                        foreach (XmlNode searchRotherTable in root.ChildNodes)
                        {
                            // The stop flag is checked between entries; because the loops break
                            // instead of returning, entries already removed from disk are still
                            // removed from the log below.
                            if (_stopArhiving)
                                break;

                            deleteNodes.Add(searchRotherTable.Name, new List<string>());
                            foreach (XmlNode searchSubNode in searchRotherTable.ChildNodes)
                            {
                                if (_stopArhiving)
                                    break;

                                // bool.Parse accepts "true" or "false" in any case; any other
                                // value throws and aborts the walk.
                                if (searchSubNode.Attributes["completed"] != null && bool.Parse(searchSubNode.Attributes["completed"].Value))
                                {
                                    string path = Path.Combine(_workDir, searchRotherTable.Name, searchSubNode.Name);
                                    DirectoryInfo dirInfo = new DirectoryInfo(path);

                                    if (dirInfo.Exists)
                                    {
                                        // With a 30-day retention, a directory last written 31
                                        // days ago qualifies and one written 29 days ago is kept.
                                        if (dirInfo.LastWriteTime < DateTime.Now.Subtract(retentionPeriod))
                                        {
                                            if (archiveCommand == ArchiveCommand.Archive)
                                            {
                                                // The archive tree sits beside the working
                                                // directory: <parent>\<archiveFolderName>\<workDir
                                                // name>\<direction>\<yyyy.MM of last
                                                // write>\<entry>.zip.
                                                string workDirParent = new DirectoryInfo(_workDir).Parent.FullName;
                                                string archiveFolderPath = CreateNewDir(workDirParent, archiveFolderName);
                                                string wordDirPath = CreateNewDir(archiveFolderPath, new DirectoryInfo(_workDir).Name);
                                                string bodyPath = CreateNewDir(wordDirPath, searchRotherTable.Name);
                                                string datePath = CreateNewDir(bodyPath, dirInfo.LastWriteTime.ToString("yyyy.MM"));
                                                string zipPath = Path.Combine(datePath, dirInfo.Name + ".zip");

                                                FastZip zip = new FastZip();
                                                // Recursive zip of the entry directory with no file
                                                // filter, so all of its files go into the archive.
                                                zip.CreateZip(zipPath, dirInfo.FullName, true, null);
                                            }

                                            // Deleting only after CreateZip returned means that a
                                            // failed zip throws before the directory is removed
                                            // and before the entry is queued.
                                            dirInfo.Delete(true);

                                            deleteNodes[searchRotherTable.Name].Add(searchSubNode.Name);
                                        }
                                    }
                                    else
                                    {
                                        deleteNodes[searchRotherTable.Name].Add(searchSubNode.Name);
                                    }
                                }
                            }
                        }
                    // If GetData, SendData or Close rewrote filelog.xml during the walk, the fresh
                    // copy is used so that their changes are not overwritten; the collected names
                    // are looked up in it.
                    if (lastWriteTime != File.GetLastWriteTime(filelogFilePath)) // reload doc if the file has changed
                    {
                        filelogDocument.Load(filelogFilePath);
                        root = filelogDocument.DocumentElement;
                    }
                    bool neadSave = false;
                    foreach (KeyValuePair<string, List<string>> delNodesInDirection in deleteNodes)
                    {
                        // First throws if a direction element is absent from the reloaded
                        // document, which lands in the warning catch and skips the save.
                        XmlNode node = (from XmlNode x in root.ChildNodes where x.Name == delNodesInDirection.Key select x).First();
                        foreach (string delNodeName in delNodesInDirection.Value)
                        {
                            var childNode = (from XmlNode x in node.ChildNodes where x.Name == delNodeName select x).First();
                            node.RemoveChild(childNode);
                            neadSave = true;
                        }
                    }
                    if (neadSave) // save doc if the file is changed, because of deleting
                    {
                        filelogDocument.Save(filelogFilePath);
                    }
                }
            }
            catch (Exception exception)
            {
                _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorDuringArchiving"), Environment.NewLine, exception.Message));
            }
        }

        /// <summary>
        /// Returns rootPath combined with newFolder, creating the directory (and any missing
        /// parents) only when it does not exist yet.
        /// </summary>
        private static string CreateNewDir(string rootPath, string newFolder)
        {
            string resultPath = Path.Combine(rootPath, newFolder);
            if (!Directory.Exists(resultPath))
                Directory.CreateDirectory(resultPath);

            return resultPath;
        }

        #endregion

        #region Переопределенные методы SyncTransportr

        /// <summary>
        /// Sets the stop flag, blocks until the archive walk notices it and finishes, then resets
        /// the flag so a later Init can archive again; it does nothing when no archive thread is
        /// running.
        /// </summary>
        public void CloseAndWaitArchiving()
        {
			if (_archiveThread != null && _archiveThread.IsAlive)
			{
				_stopArhiving = true;
				_archiveThread.Join();
				_archiveThread = null;
				_stopArhiving = false;
			}
        }

        /// <summary>
        /// Returns one item per call: a file path string for a file with no rule, a DataSet
        /// portion, or null when everything has been read or a step failed. Position is kept
        /// between calls in the directory, file and table cursors, the reader init flags and
        /// _processOtherFiles. tablesArray must be an ArrayList of DataSets carrying SyncGroup and
        /// SyncObject extended properties, as GetObjectSchema builds them.
        /// </summary>
        public override object GetData(object tablesArray)
        {
            if (tablesArray == null)
            {
                _transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "ListBOIsNull"));
                return null;
            }

			// The cast throws InvalidCastException when the argument is not an ArrayList.
			if (((ArrayList) tablesArray).Count == 0)
			{
				_transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "ListBOIsNull"));
				return null;
			}

			// Built once per session; later calls reuse it until Close sets it back to null.
			if (_pathList == null)
				_pathList = AnalyseFileLog_Version_3_0_1(tablesArray);

			if (_pathList == null)
				return null;

			if (_pathList.Count == 0)
			{
				ResponseZeroSyncFileCount();
				return null;
			}
            DataSet ret = null;

			//если это первый вызов и мы передаем наддату, это значит что запрошенная порция была передана
			if (_dateTimeNow != null)
            {
                // Adds a timing record for the previous portion, for example 500 rows returned and
                // this call arriving 10 seconds later gives 10 / 500 = 0.02 seconds per row.
                _currentPackage = new PackageObject(_currentPackageName, 1);
                _packageObjects.Add(_currentPackage);
                _currentPackage.Time = (((TimeSpan) (DateTime.Now - _dateTimeNow)).TotalSeconds)/_currentCountPackages;
                _dateTimeNow = null;
            }
            // Both this line and the lookup fallback below set the count to Int32.MaxValue, so the
            // page size handed to the readers in this call is Int32.MaxValue.
            _currentCountPackages = DefaultPackageSize;

            try
            {
				//перебираем файлы
                for (int dirIndex = _currentDirectory; dirIndex < _pathList.Count; ++dirIndex)
                {
                    //Директория из которой сейчас читаем
                    List<string> filesFromLog = _pathList[dirIndex].Value;
                    // Entering a new directory restarts the file and table cursors and the
                    // rule-less file pass.
                    if (dirIndex != _currentDirectory)
                    {
                        _currentFileInDirectory = 0;
                        _currentBO = 0;
                        _processOtherFiles = false;
                    }
                    // First pass over a directory: a file whose name matches no rule group name
                    // plus ".xml" (case-insensitive) is returned as a path, one per call; for
                    // example with a group named Goods, "Goods.xml" is skipped and "photo.jpg" is
                    // returned.
                    if (!_processOtherFiles)
                    {
                        for (int fileIndex = _currentFileInDirectory; fileIndex < filesFromLog.Count; ++fileIndex)
                        {
                            string fileName = filesFromLog[fileIndex];
                            // if have't rule for the file (not correct pacet or other file), skip this file
                            if(_rules.TrueForAll(x => !string.Equals(Path.GetFileName(fileName), x.Name + ".xml", StringComparison.OrdinalIgnoreCase)))
                            {
                                _currentFileInDirectory = fileIndex+1;
                                _currentDirectory = dirIndex;
                                return fileName;
                            }
                        }
                        // Every rule-less file has been handed out, so the second pass reads
                        // matching files table by table from the first file.
                        _processOtherFiles = true;
                        _currentFileInDirectory = 0;
                    }
					
                    for (int tableIndex = _currentBO; tableIndex < ((ArrayList)tablesArray).Count; ++tableIndex)
                    {
                        // A new table restarts the file scan at the first file of the directory.
                        if (tableIndex != _currentBO)
                            _currentFileInDirectory = 0;
                        
                        ret = null;
                        DataSet table = (DataSet) ((ArrayList) tablesArray)[tableIndex];
                        
                        for (int fileIndex = _currentFileInDirectory; fileIndex < filesFromLog.Count; ++fileIndex)
                        {
                            string fileName = filesFromLog[fileIndex];
                            
                            // Read Objects
                            
                            _currentPackageName = table.DataSetName;
                            _currentPackage = _packageObjects.GetPackageObjectByName(_currentPackageName);
                            if (_currentPackage == null)
                                _currentCountPackages = DefaultPackageSize;

                            // The sync group comes from the extended property set by
                            // GetObjectSchema.
                            SyncGroup syncGroup = (SyncGroup)table.ExtendedProperties["SyncGroup"];
                            if (_needInitObjRead)
                            {
                            	// In XML format only the file named after the table's sync group
                            	// is read; TXT format tries Init on each file and moves on when
                            	// Init returns false or throws.
                            	if (_dataFormat == SyncDataFormat.XML && !string.Equals(Path.GetFileName(fileName), syncGroup.Name + ".xml", StringComparison.OrdinalIgnoreCase))
                            	{
                            		continue;
                            	}
                                try
                                {
                                    if(!_objectReader.Init(((ArrayList)tablesArray)[tableIndex], fileName))
                                        continue;
                                }
                                catch
                                {
                                    continue;
                                }
                                _needInitObjRead = false;
                            }
                            
                            try
                            {
                                // ReadObject returns the next portion or null once the file has no
                                // more rows for this table.
                                _objectReader.PackageSize = _currentCountPackages;
                                ret = _objectReader.ReadObject();
                            }
                            catch (Exception exception)
                            {
                                // A read error is logged as a warning and handled like the end of
                                // the file.
                                _transport.Log(LogLevel.Warn, exception.Message, exception);
                            }

							if (ret != null)
							{
                                _isBOExistsInFile = true;

                                // The cursors point at the same file and _needInitObjRead stays
                                // false, so the next call resumes this reader where it stopped.
                                _currentDirectory = dirIndex;
                                _currentFileInDirectory = fileIndex;
                                _currentBO = tableIndex;
                                _dateTimeNow = DateTime.Now;

                                return ret;
                            }

                            // Runs once per file: when the object defines DefaultData, a
                            // default-data reader is prepared, and its rows are returned only for
                            // a full send in which the file produced no rows for this table.
                            if (_needInitDefaultObjRead)
                            {
                                _needInitDefaultObjRead = false;

                                SyncObject syncObject = (SyncObject)table.ExtendedProperties["SyncObject"];
                                
                                if (syncObject.DefaultData != null)
                                {
                                    _defaultDataReader = new DefaultObjectReaderXML(_transport);
                                    _defaultDataReader.PackageSize = _currentCountPackages;
                                    if (!_defaultDataReader.Init(table))
                                        _readDefaultRows = false;
                                    else if (!_isBOExistsInFile && _transport.IsFullSend)
                                        ret = _defaultDataReader.ReadObject();

                                    // A default portion is returned with _readDefaultRows set so
                                    // that later calls continue the same default reader.
                                    if (ret != null)
                                    {
                                        _currentDirectory = dirIndex;
                                        _currentFileInDirectory = fileIndex;
                                        _currentBO = tableIndex;

                                        _readDefaultRows = true;

                                        return ret;
                                    }

                                    _readDefaultRows = false;
                                }
                            }
									
                            // On later calls the default reader keeps supplying portions until it
                            // returns null.
                            if (!_isBOExistsInFile && _transport.IsFullSend && _readDefaultRows)
                            {
                                ret = _defaultDataReader.ReadObject();
                                
                                if (ret != null)
                                {
                                    _currentDirectory = dirIndex;
                                    _currentFileInDirectory = fileIndex;
                                    _currentBO = tableIndex;
                                    
                                    _readDefaultRows = true;
                                    
                                    return ret;
                                }
                                
                                _readDefaultRows = false;
                            }

                             // This file has nothing more for the table, so the next file needs
                             // fresh reader and default-reader setup.
                             _needInitObjRead = true;
                             _needInitDefaultObjRead = true;
                        }

                        // Row presence is tracked per table, so the flag is cleared before the
                        // next table.
                        _isBOExistsInFile = false;

                        // The reader is closed after each table; if closing fails the call stops
                        // with null.
                        if (!_objectReader.Close())
                        {
                            _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "CloseObjectReaderFailed"));
                            return null;
                        }
                    }
                }

                _objectReader.Close();
            }
            catch (Exception ex)
            {
                _objectReader.Close();
                _transport.Log(LogLevel.Error, ex.Message, ex);
                throw;
            }
			finally
			{
				// ret is non-null only when a DataSet is being returned, so this post-processing
				// never touches path results or the final null.
				if (ret != null)
				{
					// For the settings object the code column of settings_setting is trimmed of
					// surrounding whitespace.
					if (ret.DataSetName.ToLower() == "settings")
					{
						foreach (DataRow drString in ret.Tables["settings_setting"].Rows)
						{
							drString["code"] = drString["code"].ToString().Trim();
						}
					}

					// Row count of the first table becomes the divisor for the next timing record,
					// for example 250 rows makes the next call divide its elapsed seconds by 250.
					_currentCountPackages = ret.Tables[0].Rows.Count;
					_transport.Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("solriTor", "SyncObjectsMessage"), _currentPackageName, _currentCountPackages.ToString()));
				}
			}
			// Reached once every directory, file and table has been consumed.
			return null;
        }

        /// <summary>
        /// Picks the log updater for the data format; the XML variant does not use the name it
        /// receives.
        /// </summary>
        public override void UpdateLog(string fileName)
        {
            switch (_dataFormat)
            {
                case SyncDataFormat.TXT:
                    UpdateLog_TXT(fileName);
                    break;

                default:
                    UpdateLog_XML(fileName);
                    break;
            }
        }

        #region UpdateLog_XML
        /// <summary>
        /// Marks every pending ToMT entry in filelog.xml as completed, not only the one named by
        /// dirName, and writes the file back with the configured encoding and indentation. A
        /// missing log file returns silently; other errors, including a log without a ToMT element,
        /// are logged and rethrown.
        /// </summary>
        private void UpdateLog_XML(string dirName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                if (!File.Exists(_workDir + "\\filelog.xml"))
                {
                    return;
                }
                doc.Load(_workDir + "\\filelog.xml");
                XmlNode root = doc.DocumentElement;
                //получаем корень фелайла ToMT
                XmlNode rootNode = root.SelectSingleNode("ToMT");
                XmlNodeList numbers = rootNode.SelectNodes("*[@completed='false']");
                foreach (XmlNode file in numbers)
                {
                    file.Attributes["completed"].Value = "true";
                }
                //Сохраняем файл
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Settings.Instance<SyncTransportSettings>().GetEncoding();
                settings.Indent = true;

                using (XmlWriter xmlWriter = XmlWriter.Create(_workDir + "\\filelog.xml", settings))
                {
                    doc.Save(xmlWriter);
                }
            }
            catch (Exception exception)
            {
                _transport.Log(LogLevel.Error, exception.Message, exception);
                throw;
            }
            _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("solriTor", "updateLogStatus"));
        }
        #endregion
        #endregion


        #region SendData

        /// <summary>
        /// The first call of a session creates a FromMT folder named "Data" plus a yyyyMMddHHmmss
        /// stamp under the working directory. A string buffer is a file path copied into that
        /// folder, overwriting a file of the same name; a DataSet buffer goes to the writer for its
        /// sync group. When writing fails, the writer is closed with true, dropped and an exception
        /// is thrown.
        /// </summary>
        public override bool SendData(object buffer)
        {
            if (_currentDir == null)
            {
                // The third argument already starts with a backslash, so the composed path holds a
                // doubled separator before FromMT.
                _currentDir = string.Format ("{0}{1}{2}{1}Data{3}{1}", 
                    _workDir, Path.DirectorySeparatorChar, 
                    "\\FromMT", DateTime.Now.ToString("yyyyMMddHHmmss"));
                try
                {
                    if (!Directory.Exists(_currentDir))
                    {
                        Directory.CreateDirectory(_currentDir);
                    }
                }
                catch (Exception e)
                {
                    _transport.Log(LogLevel.Error, e.Message, e);
                    return false;
                }

            }
            // Setting _isSomethingSend makes Close record this folder in filelog.xml.
            if (buffer is string)
            {
                File.Copy(buffer.ToString(), Path.Combine(_currentDir, Path.GetFileName(buffer.ToString())), true);
                _isSomethingSend = true;
                return true;
            }

            ObjectWriter objectWriter = null;

            SyncGroup syncGrp = (SyncGroup)((DataSet)buffer).ExtendedProperties["SyncGroup"];

            // The SyncGroup object itself is the dictionary key, so two DataSets share a writer
            // only when they carry the same SyncGroup instance.
            if (_objectWriters.ContainsKey(syncGrp))
            {
                objectWriter = _objectWriters[syncGrp];
            }
            if (objectWriter == null)
            {
                switch (_dataFormat)
                {
                    case SyncDataFormat.TXT:
                        objectWriter = new ObjectWriterTXT(_transport);
                        break;
                    default:
                        objectWriter = new ObjectWriterXML(_transport);
                        break;
                }

				// When Init fails, false is returned and the writer is not cached, so the next
				// call for the group tries again.
				if (!objectWriter.Init(syncGrp, _currentDir, null, false))
                    return false;

                _objectWriters.Add(syncGrp, objectWriter);
            }

            if (!objectWriter.WriteObjects(buffer))
            {
                objectWriter.Close(true);
                _objectWriters.Remove(syncGrp);
                throw new Exception(ResourcesManager.Instance().GetMember("solriTor", "ObjectWriterWriteObjectsError"));
            }

            _isSomethingSend = true;

            return true;
        }
        #endregion



        #region InsertToLog
        /// <summary>
        /// With errorReason set nothing is written and success is reported; otherwise it dispatches
        /// on the data format.
        /// </summary>
        private bool InsertToLog_3_0_1(string fileNameWithoutExt, bool errorReason)
        {
            if (errorReason)
                return true;

            switch (_dataFormat)
            {
                case SyncDataFormat.TXT:
                    return InsertToLog_3_0_1_TXT(fileNameWithoutExt);

                default:
                    return InsertToLog_3_0_1_XML(fileNameWithoutExt);
            }
        }

        #region InsertToLog_XML
        /// <summary>
        /// Creates filelog.xml with empty FromMT and ToMT sections when it is missing, then appends
        /// an element named fileNameWithoutExt with completed="false" and the transport's command
        /// attribute. Because the name becomes an element name it must be a valid XML name,
        /// otherwise CreateElement throws and false is returned.
        /// </summary>
        private bool InsertToLog_3_0_1_XML(string fileNameWithoutExt)
        {
            //Проверяем наличие файла
            try
            {
                if (!File.Exists(_workDir + "\\filelog.xml"))
                {
                    //создаем файл
                    try
                    {
                        XmlWriterSettings newSettings = new XmlWriterSettings();
                        newSettings.Encoding = Settings.Instance<SyncTransportSettings>().GetEncoding();
                        newSettings.Indent = true;

                        using (XmlWriter newWriter = XmlWriter.Create(_workDir + "\\filelog.xml", newSettings))
                        {
                            newWriter.WriteStartDocument();
                            newWriter.WriteStartElement("fileslog");
                            newWriter.WriteStartElement("FromMT");
                            newWriter.WriteEndElement();
                            newWriter.WriteStartElement("ToMT");
                            newWriter.WriteEndElement();
                            newWriter.WriteEndElement();
                            newWriter.WriteEndDocument();
                            newWriter.Flush();
                            newWriter.Close();
                        }
                    }
                    catch (Exception exception)
                    {
                        _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "CanNotCreateFilelogXml"), exception);
                        return false;
                    }
                }

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(_workDir + "\\filelog.xml");

                XmlNode root = doc.DocumentElement;

                //получаем корень фелайла FromMT
                XmlNode searchNode = root.SelectSingleNode("FromMT");

                // A log without a FromMT section gets one created before the new entry is added.
                if (searchNode == null)
                {
                    XmlElement parNodeFromMT = doc.CreateElement("FromMT");
                    doc.DocumentElement.AppendChild(parNodeFromMT);

                    XmlElement nodeData = doc.CreateElement(fileNameWithoutExt);
                    XmlAttribute attrNodeComplited = doc.CreateAttribute("completed");
                    attrNodeComplited.Value = "false";
                    nodeData.Attributes.Append(attrNodeComplited);

                    attrNodeComplited = doc.CreateAttribute("command");
                    attrNodeComplited.Value = _transport.GetCommandForAS();
                    nodeData.Attributes.Append(attrNodeComplited);

                    parNodeFromMT.AppendChild(nodeData);
                }
                else
                {
                    XmlElement nodeData = doc.CreateElement(fileNameWithoutExt);
                    XmlAttribute attrNodeComplited = doc.CreateAttribute("completed");
                    attrNodeComplited.Value = "false";
                    nodeData.Attributes.Append(attrNodeComplited);

                    attrNodeComplited = doc.CreateAttribute("command");
                    attrNodeComplited.Value = _transport.GetCommandForAS();
                    nodeData.Attributes.Append(attrNodeComplited);

                    searchNode.AppendChild(nodeData);
                }

                //Сохраняем файл
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Settings.Instance<SyncTransportSettings>().GetEncoding();
                settings.Indent = true;

                using (XmlWriter xmlWriter = XmlWriter.Create(_workDir + "\\filelog.xml", settings))
                {
                    doc.Save(xmlWriter);
                }
            }
            catch (Exception exception)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorUpdateLogFile") + _workDir + "\\filelog.xml", exception);
                return false;
            }
            _transport.Log(LogLevel.Info, "update log (file 'filelog.xml') - Ok.");
            return true;
        }
        #endregion InsertToLog_XML
        #endregion InsertToLog

        #region INIT
        /// <summary>
        /// The argument is only checked for emptiness; the rules actually loaded always come from
        /// &lt;current directory&gt;\Synchronization\Config\SyncProtocolRules_3_0_1.xml. If that
        /// file is missing, Init logs and returns before the working directory, data format and
        /// reader are set. A deserialization error is logged and rethrown.
        /// </summary>
        public override void Init(string syncProtocolRulesPath)
        {
            string sprFilePath = syncProtocolRulesPath;

            if (string.IsNullOrEmpty(sprFilePath))
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "SyncProtocolRulesNotFound"));
                sprFilePath = _syncProtocolRulesFileName;
            }

            var syncProtocolDir = string.Format("{0}{1}{2}", Environment.CurrentDirectory, Path.DirectorySeparatorChar, "Synchronization");
            var syncProtocolRulesPath2 = string.Format("{0}{1}Config{1}{2}", syncProtocolDir, Path.DirectorySeparatorChar, _syncProtocolRulesFileName);
            
            if (!File.Exists(syncProtocolRulesPath2))
            {
                _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("solriTor", "FileNotFind"), syncProtocolRulesPath2));
                return;
            }

            _sprFilePath = syncProtocolRulesPath2;
            try
            {
				if (_syncProtocolRulesSerializer == null)
				{
					XmlRootAttribute attribute = new XmlRootAttribute("SyncProtocolRules");
					_syncProtocolRulesSerializer = new XmlSerializer(typeof(SyncProtocolRules_1_2_1),
																	 attribute);
				}

				using (FileStream fs = new FileStream(syncProtocolRulesPath2, FileMode.Open, FileAccess.Read))
                {
                    _rules = (SyncProtocolRules_1_2_1)_syncProtocolRulesSerializer.Deserialize(fs);
                    // Collects the names of all objects in every group called "registers"
                    // (case-insensitive) into one flat list on the transport.
                    _transport.RegistersObjects = _rules.Where(rule => rule.Name.Equals("registers", StringComparison.OrdinalIgnoreCase))
                        .Select(rule => rule.Objects).ToList()
                        .SelectMany(objects => objects, (objects, syncObject) => syncObject.Name).ToList();
                }
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "SyncProtocolFile") + syncProtocolRulesPath2);
            }
            catch (Exception exception)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorReadingFile") + syncProtocolRulesPath2, exception);
                throw;
            }
            
            SyncTransportSettings settings = _transport.SettingsGetUniqueInstance();

            // The working directory is the settings path plus the context node id, for example
            // "<settings path>\<node id>".
            _workDir = string.Format("{0}{1}{2}", settings.Path, Path.DirectorySeparatorChar, _contextNodeId);

            _dataFormat = settings.DataFormat;

            switch (_dataFormat)
            {
                case SyncDataFormat.TXT:
                    _objectReader = new ObjectReaderTXT(_transport);
                    break;

                default:
                    _objectReader = new ObjectReaderXML(_transport);
                    break;
            }

			// Runs after _workDir is set, since the archive walk locates filelog.xml there.
			CheckOldPackegesXML();

        }

        /// <summary>
        /// Returns null before rules are loaded; otherwise one DataSet per object of each group in
        /// rule order, followed by the confirmation schema, and it also calls GenXSD for the rules
        /// with version string "3.0.1".
        /// </summary>
        public override object GetSchema()
        {
            if (_rules == null)
                return null;

            ArrayList arrayList = new ArrayList();

            XmlSchema _; // really don't need it

            foreach (SyncGroup syncGroup in _rules)
            {
                foreach (SyncObject syncObject in syncGroup.Objects)
                {
                    arrayList.Add(GetObjectSchema(syncObject, syncGroup, out _));
                }
            }

            arrayList.Add(_rules.GetConfirmDSSchema());

           GenXSD(_rules, "3.0.1");


            return arrayList;
        }

        /// <summary>
        /// Builds a DataSet from the object's XML schema, then rebuilds every relation on Int64
        /// copies of its key columns. Each original key column is renamed with a marker suffix, a
        /// new Int64 column takes its old name, values are copied and the key constraint is
        /// dropped; the original relations and renamed columns are then removed and new relations
        /// added. For example, a relation on "id" ends on a new Int64 "id". Finally Scale extended
        /// properties are set and table names get the DataSet name as prefix.
        /// </summary>
        protected override DataSet GetObjectSchema(SyncObject syncObject, SyncGroup syncGroup, out XmlSchema schema)
        {
            // The schema is written into a memory stream and rewound so that ReadXmlSchema can
            // read it back from the start.
            MemoryStream ms = new MemoryStream();
            XmlWriter xmlWriter = XmlWriter.Create(ms);
            schema = syncObject.GetXmlSchema(false);
            schema.Write(xmlWriter);
            xmlWriter.Flush();
            ms.Seek(0, SeekOrigin.Begin);
            
            DataSet dataSet = new DataSet();

            dataSet.ExtendedProperties.Add("SyncObject", syncObject);
            dataSet.ExtendedProperties.Add("SyncGroup", syncGroup);

            string syncProtocolDir = string.Format("{0}{1}Synchronization{1}", Environment.CurrentDirectory, Path.DirectorySeparatorChar);
            dataSet.ExtendedProperties.Add("TemplateFile", syncProtocolDir + "\\SyncProtocolRules\\" + syncGroup.Name);
            
            dataSet.ReadXmlSchema(XmlReader.Create(ms));

            DataRelation[] copyRelations = new DataRelation[dataSet.Relations.Count];
            
            for (int i = 0; i < dataSet.Relations.Count; i++)
            {
                DataRelation relation = dataSet.Relations[i];
                DataColumn[] childColumns = new DataColumn[relation.ChildColumns.Length];
                DataColumn[] parentColumns = new DataColumn[relation.ParentColumns.Length];

                for (int j = 0; j < relation.ChildColumns.Length; j++)
                {
                    DataColumn childColumn = relation.ChildColumns[j];
                   
                    // A column already carrying the marker was converted for an earlier relation,
                    // so it is not copied twice and the lookup below finds its Int64 copy.
                    if (!childColumn.ColumnName.Contains("{D0266D33-7519-435d-BC67-B4873DE47F38}"))
                    {

                        DataColumn column = new DataColumn();
                        column.ColumnName = childColumn.ColumnName;
                        column.Unique = childColumn.Unique;
                        column.ColumnMapping = childColumn.ColumnMapping;
                        column.AutoIncrement = childColumn.AutoIncrement;
                        column.DataType = Type.GetType("System.Int64");

                        childColumn.ColumnName += "{D0266D33-7519-435d-BC67-B4873DE47F38}";
                        // The key constraint is removed only when CanRemove allows it.
                        if (childColumn.Table.Constraints.CanRemove(relation.ChildKeyConstraint))
                        {
                            childColumn.Table.Constraints.Remove(relation.ChildKeyConstraint);
                        }
                        
                        childColumn.Table.Columns.Add(column);

                        foreach (DataRow row in childColumn.Table.Rows)
                        {
                            row[column] = row[childColumn];
                        }

                    }
                    
                    // Looking the column up by the name without the marker yields the new Int64
                    // column for the rebuilt relation.
                    childColumns[j] = childColumn.Table.Columns[childColumn.ColumnName.Replace("{D0266D33-7519-435d-BC67-B4873DE47F38}", "")];
                    

                }
                for (int j = 0; j < relation.ParentColumns.Length; j++)
                {
                    
                    DataColumn parentColumn = relation.ParentColumns[j];
                    
                    if (!parentColumn.ColumnName.Contains("{D0266D33-7519-435d-BC67-B4873DE47F38}"))
                    {
                        DataColumn column = new DataColumn();
                        
                        // The name has no marker here, so Replace leaves it unchanged.
                        column.ColumnName = parentColumn.ColumnName.Replace("{D0266D33-7519-435d-BC67-B4873DE47F38}", "");
                        column.Unique = parentColumn.Unique;
                        column.AutoIncrement = parentColumn.AutoIncrement;
                        column.ColumnMapping = parentColumn.ColumnMapping;
                        column.DataType = Type.GetType("System.Int64");

                        parentColumn.ColumnName += "{D0266D33-7519-435d-BC67-B4873DE47F38}";
                        if (parentColumn.Table.Constraints.CanRemove(relation.ParentKeyConstraint))
                        {
                            parentColumn.Table.Constraints.Remove(relation.ParentKeyConstraint);
                        }
                        
                        parentColumn.Table.Columns.Add(column);
                        
                        foreach (DataRow row in parentColumn.Table.Rows)
                        {
                            row[column] = row[parentColumn];
                        }
                    }
                    
                    parentColumns[j] = parentColumn.Table.Columns[parentColumn.ColumnName.Replace("{D0266D33-7519-435d-BC67-B4873DE47F38}", "")];
                    
                }

                // Passing true creates the unique and foreign-key constraints on the new Int64
                // columns.
                copyRelations[i] = new DataRelation(relation.RelationName, parentColumns, childColumns, true);
            }

            Set<DataColumn> relationColumnsSet = new Set<DataColumn>();

            // The index never advances because Remove shifts the collection down; the loop ends
            // once every relation is gone.
            for (int i = 0; i < dataSet.Relations.Count; )
            {
                DataRelation relation = dataSet.Relations[i];
                dataSet.Relations.Remove(relation);

                var childColumns = relation.ChildColumns;
                var parentColumns = relation.ParentColumns;
                foreach (DataColumn childColumn in childColumns)
                    if (!relationColumnsSet.Contains(childColumn))
                        relationColumnsSet.Add(childColumn);
                foreach (DataColumn parentColumn in parentColumns)
                    if (!relationColumnsSet.Contains(parentColumn))
                        relationColumnsSet.Add(parentColumn);
            }

            // These are the renamed original columns; PrimaryKey is cleared first so a key column
            // can be removed from its table.
            foreach (DataColumn column in relationColumnsSet)
            {
                column.Table.PrimaryKey = null;
                column.Table.Columns.Remove(column);
            }

            foreach (DataRelation relation in copyRelations)
            {
                dataSet.Relations.Add(relation);
            }

            foreach (DataTable table in dataSet.Tables)
            {
                // The table lookup uses the name before the prefix is added below.
                SyncTable syncTable = syncObject.GetTableByXMLName(table.TableName);

                if (syncTable != null)
                {
                    foreach (SyncTableField field in syncTable.Fields)
                    {
                        // выставление Extendet свойств на колонки
                        if (field.Scale >= 0)
                        {
                            // Only fields with Scale of zero or more get the property, and the
                            // column named by XMLName must exist in the table.
                            table.Columns[field.XMLName].ExtendedProperties.Add("Scale", field.Scale);
                        }
                    }
                }

                // For example a DataSet named "goods" with a table "item" produces "goods_item".
                table.TableName = dataSet.DataSetName + "_" + table.TableName;
            }
            return dataSet;
        }
        #endregion

        #region Нестандартные методы

        /// <summary>
        /// Checks that pending data contains a route for this node. It clones the structure of the
        /// last DataSet whose name contains "routes", keeps only pending files whose names end with
        /// the routes group name plus ".xml", and reads the first such file in each directory until
        /// a row's printcode equals the context node id. With no such file it fails only for a full
        /// send; the shared reader is closed before returning.
        /// </summary>
        public bool CheckDataForMT(ArrayList BOs)
        {
            DataSet routeDs = null;
            foreach (object bo in BOs)
            {
                if (((DataSet)bo).DataSetName.Contains("routes"))
                {
                    routeDs = ((DataSet)bo).Clone();
                }
            }

            if (routeDs == null)
                return false;

            SyncGroup syncGrp = (SyncGroup)routeDs.ExtendedProperties["SyncGroup"];
            var pathList = AnalyseFileLog_Version_3_0_1(null);
            foreach (var dir in pathList)
            {
                var files = dir.Value;
                // The file lists are pruned in place, leaving only files for the routes group.
                files.RemoveAll(file => !file.EndsWith(syncGrp.Name + ".xml", StringComparison.OrdinalIgnoreCase));
            }
            // Directories left without a candidate file are dropped.
            pathList.RemoveAll(dir => dir.Value.Count == 0);
            if (pathList.Count == 0)
            {
                if (_transport.IsFullSend)
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorDataForMtDoesNotExists"));
                    return false;
                }
                else
                    return true;
            }

            bool routeFinded = false;
            foreach (var dir in pathList)
            {
                // Only the first remaining file of each directory is examined.
                string filePath = dir.Value[0];
                if (_objectReader.Init(routeDs, filePath))
                {
                    _objectReader.PackageSize = _currentCountPackages;
                    DataSet table;
                    // Portions are read until the reader returns null or a matching row is found.
                    while ((table = _objectReader.ReadObject()) != null)
                    {
                        foreach (DataRow row in table.Tables[0].Rows)
                        {
                            if (row["printcode"].ToString() == _contextNodeId)
                            {
                                routeFinded = true;
                                break;
                            }
                        }
                        if (routeFinded)
                            break;
                    }
                    if (routeFinded)
                        break;
                }
            }

            // Closed in every case because the shared reader is reused by GetData.
            _objectReader.Close();
            if (!routeFinded)
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorRouteNotFoundInData"));

            return routeFinded;
        }
        #endregion

        #region Fields

        /// <summary>
        /// Set by Init to the settings path plus the context node id; filelog.xml and the ToMT and
        /// FromMT folders live under it.
        /// </summary>
        private string _workDir;
        private ConformationReader _conformationReader;
        private ConformationWriter _conformationWriter;
        /// <summary>
        /// True once the current file has produced rows for the current table, which keeps default
        /// data from being returned for that table.
        /// </summary>
        private bool _isBOExistsInFile;
        /// <summary>
        /// Set only for the Archive command; CloseAndWaitArchiving joins and clears it.
        /// </summary>
        private Thread _archiveThread;
        /// <summary>
        /// Polled by the archive walk between entries; CloseAndWaitArchiving raises it and lowers
        /// it again after the join.
        /// </summary>
        private bool _stopArhiving;
        /// <summary>
        /// Tells Close to record the outgoing folder in filelog.xml.
        /// </summary>
        private bool _isSomethingSend;
        /// <summary>
        /// Outgoing folder of the current session, ending with a separator; null until the first
        /// SendData.
        /// </summary>
        private string _currentDir;
        /// <summary>
        /// True once all rule-less files of the current directory have been returned, so GetData
        /// moves on to reading tables.
        /// </summary>
        private bool _processOtherFiles;

        #endregion
    }
}
