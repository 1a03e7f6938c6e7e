/*
 * Implements version 1.2.1 of the exchange over a working folder. GetData reads import files (one
 * XML file per group, or a folder of TXT files) into DataSet packets. SendData writes outgoing
 * DataSets into the chicago subfolder, and SendConformation and GetConformation write and read
 * files in the confirmation subfolder. Progress is kept in log files beside the data, changed
 * under ObmetroLocker locks inside retry loops and shadowed by .bak copies. Init must run first,
 * since it loads the rules and sets the work folder, data format and object reader; Close resets
 * the cursor fields that let GetData resume across calls.
 */
#region Using
using System;
using System.Data;
using System.Xml;
using System.Xml.Schema;
using System.Text;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using ICSharpCode.SharpZipLib.Zip;
#endregion

namespace OBMETRO.SyncTransport.Realization
{
	public class Version_1_2_1 : AbstractVersion
    {
        #region fields

        /// <summary>
        /// Name of the file, under Synchronization\Config in the process's current folder, in which
        /// SendSaveSyncProtocolObjects stores the last write time it saw on the rules file.
        /// </summary>
        private readonly String _syncProtocolRulesMetaDataFileName = "SyncProtocolRules_1_2_1.metadata";

        /// <summary>
        /// Confirmation log kept in _workDir. The XML confirmation methods read and update it,
        /// CheckOldFilesXML prunes it, and the mask cleanup puts its name on the list of files it
        /// must not delete.
        /// </summary>
        private const String m_sConfirmLogName = "confirmationslog.xml";

        /// <summary>
        /// Serializer for loadedfiles.xml. LoadedFiles creates it for ReWrite groups, and GetData
        /// creates it lazily when that log already exists; while it is null, SaveFileLogs writes
        /// nothing.
        /// </summary>
        private XmlSerializer _filesSerializer;

        /// <summary>
        /// A confirmation reader is created for each file GetConformation opens. The writer is
        /// created by the first SendConformation of a session and is released by Close only when
        /// its file closes successfully.
        /// </summary>
        private ConformationReader _conformationReader;
        private ConformationWriter _conformationWriter;

		/// <summary>
		/// Full paths of confirmation files still to read. Null means the log has not been analysed
		/// yet, so GetConformation analyses it; an empty list means nothing is left. The head is
		/// the file being read, and UpdateConfirmationLog removes it. A successful Close sets the
		/// field back to null.
		/// </summary>
		private ArrayList _confirmationFileList;
		/// <summary>
		/// Path of the confirmation file at the head of _confirmationFileList; the
		/// UpdateConfirmationLog variants compare log entries against its name.
		/// </summary>
		private String _workConformationFile;
		/// <summary>
		/// Base name, without extension, of the confirmation file being written: "confirmation"
		/// followed by the start time as yyyyMMddHHmmss. Close logs that file and reports its size,
		/// then clears the name so the file is not logged twice.
		/// </summary>
		private String _fileName;
		/// <summary>
		/// _loadedFiles holds the files picked for the current ReWrite import, and
		/// _loadedExistedLog holds what loadedfiles.xml contained. SaveFileLogs merges the first
		/// into the second and writes the result back.
		/// </summary>
		private LoadedFiles _loadedFiles;
		private LoadedFiles _loadedExistedLog;
        /// <summary>
        /// Full path of loadedfiles.xml in _workDir, set by Init and empty until then.
        /// </summary>
        private String _loadedfilespath = String.Empty;

        /// <summary>
        /// Root folder for every data folder and log this class touches. Init uses the transport's
        /// alternative work directory when one is set, and the settings path otherwise.
        /// </summary>
        private String _workDir;
		/// <summary>
		/// Индекс следующего файла для чтения
		/// </summary>
		private Int32 _currentFile;
		/// <summary>
		/// Индекс текущего BO
		/// </summary>
		private Int32 _currentBO;
		/// <summary>
		/// Флаг - надо ли переинициализировать ObjectReader
		/// </summary>
		private Boolean _needInitObjRead = true;
        /// <summary>
        /// When true, the next BO that GetData reaches checks its SyncObject for default data
        /// before reading the file. It is set false at that check, and true again when a BO is
        /// exhausted or on Close.
        /// </summary>
        private Boolean _needInitDefaultObjRead = true;
		private ObjectReader _objectReader;
		private ObjectWriter _objectWriter;
		/// <summary>
		/// Files or TXT folders to import, built on the first GetData after construction or Close;
		/// null triggers that analysis. _currentFile indexes into this list.
		/// </summary>
		private List<String> _notprocessedFiles;
		/// <summary>
		/// Rule group of the BO being read; its ScriptBefore and AbortIfError settings drive
		/// ExecutSPBefore.
		/// </summary>
		private Group _obmetroRulesGroup;
		/// <summary>
		/// Chosen by Init from the transport settings. TXT selects the TXT readers, writers and log
		/// files; every other value takes the XML path.
		/// </summary>
		private SyncDataFormat _dataFormat;

        /// <summary>
        /// Rules loaded by Init. GetSchema returns null while this is unset, and GetConformation
        /// takes the confirmation schema from it.
        /// </summary>
        private SyncProtocolRules_1_2_1 _rules;

        /// <summary>
        /// True while the default-data reader still returns packets, so the next GetData call keeps
        /// reading it before turning to the import file.
        /// </summary>
        private Boolean _readDefaultRows = false;

        /// <summary>
        /// Reader for a BO's default data. GetData creates it when the SyncObject carries
        /// DefaultData, and Close closes it.
        /// </summary>
        private DefaultObjectReaderXML _defaultDataReader;
        /// <summary>
        /// Static serializers shared by all instances and created on first use. The rules
        /// serializer is built with the root element name SyncProtocolRules.
        /// </summary>
        private static XmlSerializer _syncProtocolRulesSerializer;
        private static XmlSerializer _syncProtocolRulesMetaDataSerializer;

        /// <summary>
        /// Dir value for the row that WriteTXTObjectsWithCreator writes in append mode; callers set
        /// it just before each append.
        /// </summary>
        private String _newValueTofile;

        #region performance info

        /// <summary>
        /// Time the last file packet was returned. The next GetData turns the elapsed time into
        /// seconds per row for that package name and then clears it. Packets of default data do not
        /// set it.
        /// </summary>
        private DateTime? _dateTimeNow = null;
        /// <summary>
        /// Per-package timing records used to size packets. Close empties them, so a new session
        /// starts again at the default of 10 rows.
        /// </summary>
        private PackageObjects _packageObjects = new PackageObjects();
        private PackageObject _currentPackage;
        private String _currentPackageName = String.Empty;

        /// <summary>
        /// Packet size in rows handed to the readers. GetData's finally block overwrites it with
        /// the row count of the packet just returned, and the next call divides the elapsed time by
        /// that count.
        /// </summary>
        private int _currentCountPackages = 0;

        #endregion

        /// <summary>
        /// Set after the first GetData has run SendSaveSyncProtocolObjects. Close does not reset
        /// it, so that call runs once per instance.
        /// </summary>
        private bool syncObjectsSent;

		#endregion
		
		public Version_1_2_1(SyncTransport transport, String contextNodeId)
			: base(transport, contextNodeId)
		{
		}

		/// <summary>
		/// Resets the read cursor and flags so the next GetData starts again from the first file
		/// and BO. It then closes the confirmation and data readers and writers and reports sizes
		/// for what was written. It returns false if the object writer fails to close or anything
		/// throws; in that case _confirmationFileList and _notprocessedFiles keep their contents,
		/// since they are cleared only after the try block succeeds.
		/// </summary>
		public override Boolean Close()
		{
            _needInitObjRead = true;
            _needInitDefaultObjRead = true;
            _readDefaultRows = false;

            _currentBO = 0;
			_currentFile = 0;
			try
			{
				if (_conformationReader != null)
					_conformationReader.CloseFile();

				// The writer is dropped and its file logged only when CloseFile reports success;
				// otherwise the field stays set. The log entry and size report run only while a
				// file name is held.
				if (_conformationWriter != null && _conformationWriter.CloseFile())
				{
					if (!String.IsNullOrEmpty(_fileName))
                    {
                        InsertToConformationLog(_fileName);

                        // The path is built the same way SendConformation built it, from the
                        // settings path and _fileName, so the reported size is that of the file
                        // just closed. A missing file yields an empty size string.
                        String confirmFileSizeStr = GetFileSize(String.Format("{0}\\confirmation\\{1}.xml", _transport.SettingsGetUniqueInstance().Path, _fileName));
                        RequestUpdateLDEAuditConfirmationSync(true, true, confirmFileSizeStr, String.Empty);
                        _fileName = String.Empty;
                    }

					_conformationWriter = null;
				}

				if (_objectReader != null)
					_objectReader.Close();

                if (_defaultDataReader != null)
                    _defaultDataReader.Close();

                if (_objectWriter != null)
                {
                    // The file name is read before Close, so the size can be measured after the
                    // writer has released the file.
                    String syncFileFullPath = _objectWriter.FileName;
					// On close failure, the audit record is marked failed and the method returns
					// early, leaving the writer field and the package statistics as they were.
					if (!_objectWriter.Close(false))
                    {
                        UpdateLDEAuditSyncFailed("ObjectWriter close error");
                        return false;
                    }

                    String syncFileSizeStr = GetFileSize(syncFileFullPath);
                    ResponseSyncFileSize(syncFileSizeStr, String.Empty);
                    RequestUpdateLDEAuditSync(true);

                    _objectWriter = null;
                }

                if (_packageObjects.Count != 0)
                    _packageObjects.Clear();
			}
			catch (Exception ex)
			{
                _transport.Log(LogLevel.Error, ex.Message, ex);
				return false;
			}
			// Cleared only after everything above succeeded, so the next GetConformation and
			// GetData analyse their logs afresh.
			_confirmationFileList = null;
			_notprocessedFiles = null;
			return true;
		}

		/// <summary>
		/// Послать данные
		/// </summary>
		/// <returns></returns>
		public override Boolean SendConformation(object confirmation)
        {
            // A null confirmation only logs a warning and counts as success. The first non-null
            // call of a session opens a new file named from the current time, and later calls
            // write through the same writer until Close. The argument must be a DataSet, or the
            // cast throws. A failed write is reported to the audit and returns false, with the
            // writer left open.
            if (confirmation == null)
            {
				_transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "ConfiramtionDataIsEmpty"));
                return true;
            }
			if (_conformationWriter == null)
			{
				String path = _transport.SettingsGetUniqueInstance().Path;
				_fileName = String.Format("confirmation{0}", DateTime.Now.ToString("yyyyMMddHHmmss"));
                if (!Directory.Exists(String.Format("{0}\\confirmation",path)))
                    Directory.CreateDirectory(String.Format("{0}\\confirmation",path));
				String fileNamePath = String.Format("{0}\\confirmation\\{1}.xml", path, _fileName);
                switch (_dataFormat)
				{
					case SyncDataFormat.TXT:
						_conformationWriter = new ConformationWriterTXT(_transport);
						break;
					default: //XML
						_conformationWriter = new ConformationWriterXML(_transport);
						break;
				}
				_conformationWriter.Init(fileNamePath);
                // The audit record for sending is opened once per file, when the writer is
                // created; Close later updates it with the file size.
                RequestInsertLDEAuditConfirmationSync(AuditEventType.Audit_Type_Send_Confirmations);
            }
            if (!_conformationWriter.WriteConformation((DataSet)confirmation))
            {
                RequestUpdateLDEAuditConfirmationSync(true, false, String.Empty, "WriteConformationError");
                return false;
            }
			return true;
        }

		/// <summary>
		/// Получить квитанцию
		/// </summary>
		/// <returns></returns>
		public override DataSet GetConformation()
		{
			// The log is analysed only while the list is null. If the analysis returns false, the
			// method returns null and the list stays null, so the next call analyses again.
			if (_confirmationFileList == null)
				if (!AnalyseConformationLog())
					return null;
			// The XML analysis can succeed without building a list when the log has no
			// confirmations element. The list then stays null, and the method falls through to its
			// final return of null.
			if (_confirmationFileList != null && _confirmationFileList.Count == 0)
				return null;
			if (_confirmationFileList != null)
			{
				// Reads the head of the list. The file stays there until UpdateConfirmationLog
				// removes it, so calling this method again without that step reopens the same
				// file.
				_workConformationFile = (String)_confirmationFileList[0];
				_transport.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StartConfirmRead"), _workConformationFile));
				switch (_dataFormat)
				{
					case SyncDataFormat.TXT:
						_conformationReader = new ConformationReaderTXT(_transport);
						break;
					default: //XML
						_conformationReader = new ConformationReaderXML(_transport);
						break;
				}
				_conformationReader.Init(_workConformationFile);
				DataSet dataSet;
				// The rules must be loaded, since the expected table layout comes from the
				// confirmation schema that _rules builds.
				dataSet = _conformationReader.GetConformation(_rules.GetConfirmDSSchema());

                // A file that yields no data is closed, dropped and marked handled through
                // UpdateConfirmationLog with a null argument, and the method then recurses to the
                // next file. The recursion ends when the list is empty or a file returns data.
                if (dataSet == null)
                {
                    UpdateConfirmationLog(dataSet);
                    return GetConformation();
                }
                // For a file with data, an audit record is opened and at once updated with the
                // file's size, in the form "<bytes> b".
                RequestInsertLDEAuditConfirmationSync(AuditEventType.Audit_Type_Get_Confirmations);

                //LDE Аудит обработки квитанции
                String errorMessage = String.Empty;
                String confirmFileSizeStr = GetFileSize(_workConformationFile);
                Boolean result = errorMessage == String.Empty;
                RequestUpdateLDEAuditConfirmationSync(false, result, confirmFileSizeStr, errorMessage);

				return dataSet;
			}
			return null;
		}

		/// <summary>
		/// Обновить лог, что файл схема - данных отработан
		/// </summary>
		/// <returns></returns>
		public override void UpdateConfirmationLog(object obj)
		{
			// Needs a reader opened by GetConformation and a non-empty list, or it throws. The
			// head entry is dropped before the log is touched, so even when the TXT log update
			// throws, the next GetConformation moves on to the following file.
			_conformationReader.CloseFile();
			_confirmationFileList.RemoveAt(0);
            switch (_dataFormat)
			{
				case SyncDataFormat.TXT:
					UpdateConfirmationLog_TXT(obj);
					break;
				default: //XML
					UpdateConfirmationLog_XML(obj);
					break;
			}
		}
		/// <summary>
		/// Marks the current confirmation done in confLog.txt. Every row whose first column is
		/// CLIENT (ignoring case) and whose second column equals the file name without extension
		/// gets True in its third column, and the whole table is written back. The argument is not
		/// used. Errors are logged and rethrown.
		/// </summary>
		public void UpdateConfirmationLog_TXT(object obj)
		{
			try
			{
				String text = Path.GetFileNameWithoutExtension(_workConformationFile);
				DataTable table = FilelogHelper.ReadTXTObjects(Path.Combine(_workDir, "confLog.txt"), _transport.SettingsGetUniqueInstance().GetEncoding(), _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator());
				foreach (DataRow drLog in table.Rows)
				{
					if (drLog[0].ToString().Equals("CLIENT", StringComparison.OrdinalIgnoreCase) && drLog[1].ToString() == text)
						drLog[2] = "True";
				}
				WriteTXTObjects(table, _workDir + "\\confLog.txt", false);
			}
			catch (Exception exc)
			{
				_transport.Log(LogLevel.Error, exc.Message, exc);
				throw;
			}
			_transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("solriTor", "UpdateConfirmationLogOk"));
		
		}

		public void UpdateConfirmationLog_XML(object obj)
		{
			// Only a null argument, which GetConformation passes for a file that gave no data,
			// leads to a log update; any other value returns at once.
			if (obj != null)
				return;

			#region Проверки на корректность обработки log-файлов
			// A missing folder ends the update after logging. A missing log file is only logged;
			// the load that follows then throws and is caught by the outer handler.
			if (!Directory.Exists(_workDir))
			{
				_transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "DirectoryIsNotExist"));
				return;
			}

			String confFileName = _workDir + "\\" + m_sConfirmLogName;
			if (!File.Exists(confFileName))
				_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FileIsNotExist"), confFileName), exceptionID: "solriTor.FileIsNotExist");
			#endregion

			#region Обработка записи в confirmationslog.xml
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(confFileName);
				XmlNode rootNode = doc.DocumentElement;
				XmlNode confirmations = rootNode.SelectSingleNode("confirmations");
				XmlNodeList incorrectNodes = confirmations.SelectNodes("*[@status='false']");

				// Among confirmations entries still marked false, the first whose element name
				// plus ".xml" equals the working file's name is set to true. For example, a
				// working file ...\confirmation\confirmationA.xml matches the element
				// confirmationA.
				foreach (XmlNode node in incorrectNodes)
				{
					if (_workConformationFile.Substring(_workConformationFile.LastIndexOf("\\") + 1) == node.Name + ".xml")
					{
						node.Attributes["status"].Value = "true";
						break;
					}
				}

				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().GetEncoding();
				settings.Indent = true;

				// Each retry loop in this class follows one pattern: try the locked write, leave
				// on success, and rethrow only after FilelogHelper.Retries attempts have failed.
				// With Retries at 3, failures on attempts 0 and 1 are swallowed and a failure on
				// attempt 2 is rethrown; here the outer catch then logs it, so the method does not
				// throw.
				for (uint i = 0; i < FilelogHelper.Retries; i++)
					try
					{
						using (ObmetroLocker.Create(confFileName, 600000))
							using (XmlWriter writer = XmlWriter.Create(confFileName, settings))
								doc.Save(writer);
						break;
					}
					catch
					{
						if (i + 1 >= FilelogHelper.Retries) throw;
					}
			}
			catch (Exception exCatch)
			{
				_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "BadFormatFileOrError"), confFileName), exCatch);
			}
			#endregion
		}

		/// <summary>
		/// Проанализировать лог конвертированных файлов и получить список ещё не конвертированных
		/// </summary>
        private Boolean AnalyseConformationLog()
		{
			// TXT format reads confLog.txt; any other format reads confirmationslog.xml.
			switch (_dataFormat)
			{
				case SyncDataFormat.TXT:
					return AnalyseConformationLog_TXT();
				default: //XML
					return AnalyseConformationLog_XML();
			}
		}

		/// <summary>
		/// Проанализировать лог конвертированных файлов и получить список ещё не конвертированных
		/// </summary>
		private Boolean AnalyseConformationLog_TXT()
		{
			// Returns true in every outcome. The list is recreated before reading, so a missing
			// confLog.txt or a read error leaves it empty or partly filled rather than null. Only
			// rows with creator CLIENT and status false are taken, each as _workDir\confirmation\
			// plus the Dir value with no extension added, and duplicates are dropped.
			_confirmationFileList = new ArrayList();
			try
            {
				if (File.Exists(_workDir + "\\confLog.txt"))
				{//если в лог-файле есть записи о загрузке
					DataTable table = FilelogHelper.ReadTXTObjects(Path.Combine(_workDir, "confLog.txt"), _transport.SettingsGetUniqueInstance().GetEncoding(), _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator());
					DataRow[] rows = table.Select("creator = 'CLIENT' and status = 'false'");
					if (rows.Length != 0)
					{
						foreach (DataRow dr in rows)
						{
							String filenameCurr = _workDir + "\\confirmation\\" + dr[1];
							if (!_confirmationFileList.Contains(filenameCurr))
								_confirmationFileList.Add(filenameCurr);
						}
					}
				}
				else
					_transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "CONFLOGtxtNotFind"));
			}
			catch (Exception exc)
			{
				_transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorAnalysingСonfirmationFileLog"), exc);
			}
			_transport.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("solriTor", "AnalyseConfirmationLogOk"), _confirmationFileList.Count));
			return true;
		}

		/// <summary>
		/// Проанализировать конфирмейшин лог на наличие файлов-квитанций
		/// </summary>
		private Boolean AnalyseConformationLog_XML()
		{
            #region Проверки на корректность обработки log-файлов
            // A missing work folder throws. A missing log returns false, which makes
            // GetConformation return null while the list stays null.
            if (!Directory.Exists( _workDir))
			{
				_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "DirectoryIsNotExist"), _workDir));
				throw new Exception(String.Format(ResourcesManager.Instance().GetMember("solriTor", "DirectoryIsNotExist"), _workDir));
			}

			String confFileName = _workDir + "\\" + m_sConfirmLogName;
			if (!File.Exists(confFileName))
			{
				_transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FileIsNotExist"), confFileName), exceptionID: "solriTor.FileIsNotExist");
				return false;
			}
            #endregion

            #region Обработка чтения confirmationslog.xml
            try
			{
                XmlDocument doc = new XmlDocument();
                // The load runs under the log's lock. A log that is not well-formed XML is
                // replaced by an empty skeleton with confirmations and chicago sections and saved,
                // so the run continues with nothing to read instead of failing.
                for (uint i = 0; i < FilelogHelper.Retries; i++)
                    try
                    {
                        using (ObmetroLocker.Create(Path.GetFullPath(confFileName), 600000))
                        try
                        {                            
                            doc.Load(confFileName);
                        }
                        catch (XmlException)
                        {
                            _transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "CorruptedConfirmLogXml"));
                            doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                                  "<confirmationslog>" +
                                    "<confirmations> " +
                                    "</confirmations>" +
                                    "<chicago></chicago>" +
                                  "</confirmationslog>");
                            doc.Save(_workDir + "\\confirmationslog.xml");
                        }
                        break;
                    }
                    catch
                    {
                        if (i + 1 >= FilelogHelper.Retries)
                            throw;
                    }

				XmlNode rootNode = doc.DocumentElement;

				//Анализ XmlNode для получения квитанций
				XmlNode confirmations = rootNode.SelectSingleNode("confirmations");
				XmlNodeList incorrectNodes;

				if (confirmations != null)
					incorrectNodes = confirmations.SelectNodes("*[@status='false']");
				else
				{
					_transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "NotFoundElementInFile"), confFileName));
					return true;
				}

				// Every confirmations child with status false becomes
				// _workDir\confirmation\<element name>.xml. In XML format, a path whose file is
				// missing is skipped with a warning; in other formats it is kept.
				_confirmationFileList = new ArrayList();

				foreach (XmlNode incorrectNode in incorrectNodes)
				{
					String confirmationFileName = incorrectNode.Name.ToString();
                    String confFullName = _workDir + "\\confirmation\\" + confirmationFileName + ".xml";
                    if ( _dataFormat == SyncDataFormat.XML && !File.Exists(confFullName))
					{
						_transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FileIsNotExist"), confFullName));
						continue;
					}
                    _confirmationFileList.Add(confFullName);
				}
			}
			catch (Exception exCatch)
			{
				// Any failure after the checks is logged and rethrown to the caller.
				_transport.Log(LogLevel.Error, "Bad format file " + confFileName, exCatch);
				throw;
			}
            #endregion

			_transport.Log(LogLevel.Info,
				String.Format(ResourcesManager.Instance().GetMember("solriTor", "AnalyseConfirmationLogOk"),
						_confirmationFileList.Count));
			return true;
		}

		/// <summary>
		/// Обновить ланный в log-файле. Записать, что файл успешно загружен на РТСи.
		/// </summary>
		/// <param name="fileLogName"></param>
        private void InsertToConformationLog(String fileLogName)
		{
            // The backup check runs on _workDir joined with the given name before the log for the
            // current format is changed.
            DirectoryBackupWatcher(_workDir + "\\" + fileLogName);
			switch (_dataFormat)
			{
				case SyncDataFormat.TXT:
					InsertToConformationLog_TXT(fileLogName);
					break;
				default: //XML
					InsertToConformationLog_XML(fileLogName);
					break;
			}
		}
		private void InsertToConformationLog_TXT(String fileLogName)
		{
			try
			{
				// Appends a row with creator CHICAGO, the name without extension as Dir, and
				// status False to confLog.txt. The empty table only supplies a name for the error
				// message. Errors are logged, not rethrown.
				_newValueTofile = Path.GetFileNameWithoutExtension(fileLogName).ToString();
				WriteTXTObjects(new DataTable("confLog"), _workDir + "\\confLog.txt", true);
			}
			catch (Exception exc)
			{
				_transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorUpdateConfirmationLog"), exc);		
			}
		}
		private void InsertToConformationLog_XML(String fileLogName)
		{
			try
			{
                string filePath = _workDir + "\\confirmationslog.xml";

                // If the log is missing, an empty skeleton is written under lock and copied to
                // .bak, all inside the retry loop.
                if (!File.Exists(filePath))
				{
					//создание нового log файла при необходимости
					XmlWriterSettings s = new XmlWriterSettings();
					s.Encoding = Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().GetEncoding();
					s.Indent = true;            
					for (uint i = 0; i < FilelogHelper.Retries; i++)
						try
						{
							using (ObmetroLocker.Create(filePath, 600000))
							{
								using (XmlWriter w = XmlWriter.Create(filePath, s))
								{
									w.WriteStartDocument();
									w.WriteStartElement("confirmationslog");
									w.WriteStartElement("confirmations");
									w.WriteEndElement();
									w.WriteStartElement("chicago");
									w.WriteEndElement();
									w.WriteEndElement();
									w.WriteEndDocument();
									w.Flush();
									w.Close();
								}
								File.Copy(filePath, filePath + ".bak");
							}
							break;
						}
						catch
						{
							if (i + 1 >= FilelogHelper.Retries)
								throw;
						}

				}
				// The new entry is an element named after the file name with any ".xml" removed,
				// with status false, placed under chicago; the chicago section is created when
				// absent. The name must be a valid XML element name, or CreateElement throws.
				XmlDocument doc = new XmlDocument();
				doc.Load(filePath);
				XmlNode rootNode = doc.DocumentElement;

				XmlNode chicagoNode = rootNode.SelectSingleNode("chicago");
				if (chicagoNode == null)
				{
					XmlElement chicagoElement = doc.CreateElement("chicago"); //создание нового элемента
					doc.DocumentElement.AppendChild(chicagoElement);
					XmlElement el = doc.CreateElement(fileLogName.Replace(".xml", ""));
					XmlAttribute status = doc.CreateAttribute("status");
					status.Value = "false";
					el.Attributes.Append(status);
					chicagoElement.AppendChild(el);
				}
				else
				{
					XmlElement el = doc.CreateElement(fileLogName.Replace(".xml", ""));
					XmlAttribute status = doc.CreateAttribute("status");
					status.Value = "false";
					el.Attributes.Append(status);
					chicagoNode.AppendChild(el);
				}

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().GetEncoding();
                settings.Indent = true;

                // This save locks the path without the timeout argument the other saves pass. An
                // error that outlasts all retries reaches the outer handler, which logs and
                // rethrows it.
                for (uint i = 0; i < FilelogHelper.Retries; i++)
                    try
                    {
                        using (ObmetroLocker.Create(filePath))
                        {
                            _transport.Log(LogLevel.Info, "InsertToConfirmationLog_XML2 Блокирую лог " + filePath);
                            using (XmlWriter writer = XmlWriter.Create(filePath, settings))
                                doc.Save(writer);
                            _transport.Log(LogLevel.Info, "InsertToConfirmationLog_XML2 Сняли блокировку " + filePath);
                        }
                        break;
                    }
                    catch
                    {
                        if (i + 1 >= FilelogHelper.Retries)
                            throw;
                    }
			}
			catch (Exception ex)
			{
				_transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorUpdateLogFile") + _workDir + "\\confirmationslog.xml", ex);
				throw;
			}
			_transport.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("solriTor", "UpdateLogOk"), m_sConfirmLogName));
		}
        public override void ClearLog(object obj)
        {
        }

		#region Чтение файлов в базу
		/// <summary>
		/// Получить данные
		/// </summary>
		/// <returns></returns>

		public override Object GetData(Object BOList)
		{
            // Returns one packet per call, and null when there is nothing more to read or on
            // failure; the cursor fields let the next call resume where the last packet came from.
            // The first call after construction or Close analyses the file log, which also deletes
            // expired files, and for ReWrite groups asks LoadedFiles whether anything changed
            // since the last load. A BO's default data is served before its file rows. When a file
            // is done, its reader is closed, the file log and loadedfiles.xml are updated, and the
            // audit is informed.
            if (!syncObjectsSent)
            {
                //отправка объектов синхронизации через сервис. Для совместимости со старой протокол версией 1.1
                SendSaveSyncProtocolObjects();
                // The flag is set even when SendSaveSyncProtocolObjects returned early for lack of
                // a rules path, so it is not retried in this instance.
                syncObjectsSent = true;
            }

            // BOList must be a non-empty ArrayList of DataSets, each carrying SyncGroup,
            // GroupReplRule and SyncObject in its ExtendedProperties; null or empty returns null
            // with a warning.
            if (BOList == null)
			{
				_transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "ListBOIsNull"));
				return null;
			}

			if ( ((ArrayList)BOList).Count == 0 )
			{
				_transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "ListBOIsNull"));
				return null;
			}

            if (_notprocessedFiles == null)
            {
                // Group settings are read from the first DataSet only. A false result from
                // LoadedFiles returns null here. When that result came from nothing having
                // changed, the file list has been cleared, so later calls report a zero file
                // count.
                _notprocessedFiles = AnalyseFileLog_Version_1_2_1(BOList);
                _loadedFiles = new LoadedFiles();
                var boList = (ArrayList)BOList;
                var ds = (DataSet)boList[0];
                var syncGroup = (SyncGroup)ds.ExtendedProperties["SyncGroup"];  
                _obmetroRulesGroup = (Group)ds.ExtendedProperties["GroupReplRule"];
                if (syncGroup.ReWrite)
                {
                    //load files to list before importing if SyncGroup perform full import
                    if (!LoadedFiles(_notprocessedFiles, BOList))
                        return null;
                }
            }

			if (_notprocessedFiles == null)
				return null;

			// An empty list reports a zero file count to the audit and returns null; this repeats
			// on each call until Close clears the list.
			if (_notprocessedFiles.Count == 0)
			{
                ResponseZeroSyncFileCount();    //LDE Аудит прошедшей синхронизации
                return null;
			}

			
			DataSet dsr = null;
				
            #region GetPackageSize
            TimeSpan? seconds;
            // Turns the previous packet's timing into a packet size. Example: a packet of 500 rows
            // returned 10 seconds before this call gives 0.02 seconds per row; with
            // InsertSyncPacketTime at 30 seconds, the next size is 30 / 0.02 = 1500 rows. A result
            // of 0 falls back to 10 rows.
            if (_dateTimeNow.HasValue)
            {
                _currentPackage = new PackageObject(_currentPackageName, 1);
                _packageObjects.Add(_currentPackage);
                var currentSeconds = DateTime.Now;
                seconds = currentSeconds - _dateTimeNow;
                _currentPackage.Time = (Double)seconds.Value.TotalSeconds / _currentCountPackages;
                _dateTimeNow = null;
            }


            int packageCount = 0;

            if (_currentPackage != null)
                packageCount = (Int32)(MSSQLTransportSettings.Instance.InsertSyncPacketTime.TotalSeconds / _currentPackage.Time);

            _currentCountPackages = packageCount == 0 ? 10 : packageCount;

            #endregion

			Int32 fileIndex;
			try
			{
				#region Сканим файл
				// Resumes at the file that produced the last packet. Each file is logged, as a
				// folder when it is a directory (the TXT case) or otherwise with its write time
				// and size.
				for (fileIndex = _currentFile; fileIndex < _notprocessedFiles.Count; fileIndex++)
				{
					Boolean bWasWritten = false; // записали ли мы что-нибудь в этом файле?
                    String fileName = _notprocessedFiles[fileIndex];
                    FileInfo info = new FileInfo(fileName);
                    FileAttributes attr = System.IO.File.GetAttributes(fileName);

                    _transport.Log(LogLevel.Info,
                        (attr & FileAttributes.Directory) == FileAttributes.Directory ?
                        String.Format(ResourcesManager.Instance().GetMember("solriTor", "ReadDirectory"), fileName) :
                        String.Format(ResourcesManager.Instance().GetMember("solriTor", "ReadFile"),
						fileName, info.LastWriteTime.ToString("dd.MM.yyyy HH:mm:ss.fff"), info.Length, info.Name));

					// The group's script runs before the first file only when the transport has
					// not run it yet. It runs again before each file after the one this call
					// resumed at.
					if (_obmetroRulesGroup.ScriptBefore != string.Empty && fileIndex == 0 && !_transport.ScriptBeforeExec)
						ExecutSPBefore(fileName, _obmetroRulesGroup.ScriptBefore, _obmetroRulesGroup.AbortIfError);

					if (fileIndex != _currentFile)
					{
						_currentBO = 0;
						if (_obmetroRulesGroup.ScriptBefore != string.Empty)
							ExecutSPBefore(fileName, _obmetroRulesGroup.ScriptBefore, _obmetroRulesGroup.AbortIfError);
					}

					#region Сканим БО
					// Resumes at the BO that produced the last packet, so one open reader can hand
					// out many packets from the same file and BO.
					for (Int32 objectIndex = _currentBO; objectIndex < ((ArrayList)BOList).Count; objectIndex++)
					{
						dsr = null;

						DataSet ds = (DataSet)((ArrayList)BOList)[objectIndex];
						_obmetroRulesGroup = (Group)ds.ExtendedProperties["GroupReplRule"];

                        // The packet size is looked up by the DataSet name; a name with no timing
                        // yet uses 10 rows.
                        _currentPackageName = ds.DataSetName;
                        _currentPackage = _packageObjects.GetPackageObjectByName(_currentPackageName);

                        if (_currentPackage == null)
                            _currentCountPackages = 10;

                        // Default data is checked once per BO. If Init fails or the first read
                        // gives nothing, reading falls through to the file. If it gives a packet,
                        // the cursor is stored, and _readDefaultRows makes later calls keep
                        // draining the default reader before the file.
                        if (_needInitDefaultObjRead)
                        {
                            _needInitDefaultObjRead = false;

                            SyncObject syncObject = (SyncObject)ds.ExtendedProperties["SyncObject"];
                            //Если есть дефолтные данные - то их обязательно сначала вычитываем
                            if (syncObject.DefaultData != null)
                            {
                                _defaultDataReader = new DefaultObjectReaderXML(_transport);
                                _defaultDataReader.PackageSize = _currentCountPackages;
                                if (!_defaultDataReader.Init((DataSet)((ArrayList)BOList)[objectIndex]))
                                {
                                    _readDefaultRows = false;
                                }
                                else
                                {
                                    dsr = _defaultDataReader.ReadObject();
                                }
                                if (dsr != null)
                                {
                                    _currentFile = fileIndex;
                                    _currentBO = objectIndex;
                                    _readDefaultRows = true;
                                    return dsr;
                                }
                                _readDefaultRows = false;
                            }
                        }
                        if (_readDefaultRows)
                        {
                            dsr = _defaultDataReader.ReadObject();
                            if (dsr != null)
                            {
                                _currentFile = fileIndex;
                                _currentBO = objectIndex;
                                _readDefaultRows = true;
                                return dsr;
                            }
                            _readDefaultRows = false;
                        }
						#region Иницилизируем ObjectReader
						var syncGroup = (SyncGroup)ds.ExtendedProperties["SyncGroup"];
                        // bWasWritten becomes true once any BO visited in this call belongs to a
                        // non-ReWrite group, and it later decides whether UpdateLog runs. Because
                        // it is local, only BOs visited in the call that finishes the file count.
                        bWasWritten |= !syncGroup.ReWrite;
						// The reader is opened once per BO. In XML format, the file name without
						// extension must contain the group name, ignoring case: rests_01.xml fits
						// group rests, while debts.xml does not. A mismatch, a false Init or an
						// exception skips the BO and leaves _needInitObjRead true for the next
						// one.
						if (_needInitObjRead)
						{
							if ( _dataFormat == SyncDataFormat.XML && 
								!Path.GetFileNameWithoutExtension(fileName.ToLower()).Contains(syncGroup.Name.ToLower()) )
							{
								_transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FileNameDontMatchGroup"), Path.GetFileName(fileName), syncGroup.Name), exceptionID: "solriTor.FileNameDontMatchGroup");
								continue;
							}
							try
							{
								if (!_objectReader.Init(((ArrayList)BOList)[objectIndex], fileName))
									continue;
							}
							catch
							{
								continue;
							}
							_needInitObjRead = false;
						}
						#endregion

						try
						{
                            // A failed first read is only logged; dsr stays null and the loop
                            // below reads again.
                            _objectReader.PackageSize = _currentCountPackages;
							dsr = _objectReader.ReadObject();
						}
						catch (Exception ex)
						{
							_transport.Log(LogLevel.Warn, ex.Message, ex);
						}

						if (dsr != null)
						{
							_currentFile = fileIndex;
							_currentBO = objectIndex;
                            _dateTimeNow = DateTime.Now;
							return dsr;
						}

						Boolean continueReading = true;
						// Reads again until a packet or the end. A DataProcessingException marks
						// one bad record, is logged, and the read repeats; any other exception
						// ends the loop. In XML format, when the reader's current BO is skusets or
						// BuypointSets, UpdateTypeSetTable receives the DataSet name of the BO at
						// _currentBO, the one that gave the previous packet. This happens when a
						// packet without deleteInTypeSet comes from another BO, or when the same
						// BO has run out.
						while (continueReading) //Пока есть строки - пропускаем ошибочные строки
						{
							try
							{
                                dsr = _objectReader.ReadObject();
                                //Если переключились на новое БО и схема типов обновилась - обновляем типы
								if (_objectReader is ObjectReaderXML && 
									_currentBO != objectIndex && 
									dsr != null && 
									!dsr.ExtendedProperties.ContainsKey("deleteInTypeSet"))
								{
									if (_objectReader.CurrentBOName().Equals("skusets", StringComparison.OrdinalIgnoreCase) ||
										_objectReader.CurrentBOName().Equals("BuypointSets", StringComparison.OrdinalIgnoreCase))
                                    {
										_transport.UpdateTypeSetTable(((DataSet)((ArrayList)BOList)[_currentBO]).DataSetName);
                                    }
								}
								//если таблица последняя в группе и оксмл-вый ридер пропускает таки чейн тагов, которых нет в буфере
								if (_objectReader is ObjectReaderXML &&
									_currentBO == objectIndex &&
									dsr == null)
								{
									if (_objectReader.CurrentBOName().Equals("skusets", StringComparison.OrdinalIgnoreCase) ||
										_objectReader.CurrentBOName().Equals("BuypointSets", StringComparison.OrdinalIgnoreCase))
									{
										_transport.UpdateTypeSetTable(((DataSet)((ArrayList)BOList)[_currentBO]).DataSetName);
									}
								}
								
                                continueReading = false;
							}
							catch (DataProcessingException err)
							{
								_transport.Log(LogLevel.Warn, err.Message, err);
							}
							catch ( Exception ex )
							{ //Если файл сломан (обрезан) и мы пытаемся его прочитать - упадём, поэтому цикл по чтению надо прервать
								continueReading = false;
								_transport.Log(LogLevel.Warn, ex.Message, ex);
							}
						}
						if (dsr != null)
						{
							_currentFile = fileIndex;
							_currentBO = objectIndex;
							_dateTimeNow = DateTime.Now;
							return dsr;
						}
                        // The BO is exhausted, so the next BO opens its own reader and checks its
                        // own default data.
                        _needInitObjRead = true;
                        _needInitDefaultObjRead = true;
					} 
					#endregion
					// All BOs of this file are done. A failed close returns null without moving
					// the cursor or logging the file.
					if (!_objectReader.Close())
					{
						_transport.Log(LogLevel.Error,
							ResourcesManager.Instance().GetMember("solriTor", "CloseObjectReaderFailed"));
						return null;
					}
					
					// Пишем лог, что файл обработан
                    if (bWasWritten) //Если вычитали всю группу целиком, то лог инсертить не надо
						UpdateLog(fileName);

                    // loadedfiles.xml is rewritten under its lock. If it or its .bak exists, the
                    // backup check runs, the current content is read into _loadedExistedLog, and
                    // SaveFileLogs replaces this group's entries with _loadedFiles. With no
                    // existing log and no serializer, which is the non-ReWrite case, nothing is
                    // written.
                    using (ObmetroLocker.Create(_loadedfilespath))
                    {
                        #region Запись лога загруженных файлов
                        if (File.Exists(_loadedfilespath)
                            || File.Exists(_loadedfilespath + ".bak"))
                        {
                            DirectoryBackupWatcher(_loadedfilespath);
                            if (_filesSerializer == null)
                                _filesSerializer = new XmlSerializer(typeof(LoadedFiles));
                            using (FileStream f = new FileStream(_loadedfilespath, FileMode.Open))
                                _loadedExistedLog = (LoadedFiles)_filesSerializer.Deserialize(f);
                        }
                        SaveFileLogs(_filesSerializer, _loadedfilespath);
                        #endregion
                    }

                    #region LDE Аудит по обработке файлов
                    // Each file after the first opens a new sync audit record before updating it;
                    // the first file only updates.
                    if (fileIndex != 0)
                    {
                        if (fileIndex <= _notprocessedFiles.Count - 1)
                        {
                            RequestInsertLDEAuditSync();
                            UpdateLDEAuditSync(fileIndex, bWasWritten);
                        }
                    }
                    else
                        UpdateLDEAuditSync(fileIndex, bWasWritten);
                    #endregion
				}
				#endregion
				// Every file has been read, so the reader is closed and the method returns null to
				// end the import.
				_objectReader.Close();
			}
			catch (Exception exc)
			{
				// On any exception, the reader is closed and the error logged, then rethrown to
				// the caller.
				_objectReader.Close();
				_transport.Log(LogLevel.Error, exc.Message, exc);
				throw;
			}
			finally
			{
				// Runs on every exit, including packet returns. The packet's first-table row count
				// becomes _currentCountPackages, is sent to the transport as the number of objects
				// to import, and is logged.
				if (dsr != null)
				{

					//отправляем в базу количество считанных строк
					_currentCountPackages = dsr.Tables[0].Rows.Count;
					_transport.SendCountOfBOforImport(_currentCountPackages);

					_transport.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("solriTor", "SyncObjectsMessage"), _currentPackageName, _currentCountPackages.ToString()));
												   
				}
			}
			return null;
		}

		/// <summary>
		/// Asks the transport to run the group's script for the given path and marks it run on
		/// success. The abort decision and the messages use _obmetroRulesGroup, not the parameters.
		/// With AbortIfError set, a failure becomes a new exception that GetData's handler logs and
		/// rethrows; otherwise it is logged as a warning and reading goes on. The closing message
		/// reports the transport's ScriptBeforeRes.
		/// </summary>
		private void ExecutSPBefore(string path, string skriptBefore, bool abortIfError)
		{

			_transport.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StoredProcedureBeforeStart"), _obmetroRulesGroup.ScriptBefore));

			try
			{
				_transport.ResponseScriptBefore(skriptBefore, abortIfError, path);
				_transport.ScriptBeforeExec = true;
			}
			catch (Exception ex)
			{
				if (_obmetroRulesGroup.AbortIfError)
					throw new Exception(String.Format(ResourcesManager.Instance().GetMember("solriTor", "StoredProcedureBeforeStart"), _obmetroRulesGroup.ScriptBefore, ex.Message));
				else
					_transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StoredProcedureBeforeStart"), _obmetroRulesGroup.ScriptBefore, ex.Message));
			}

			_transport.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StoredProcedureBeforeFinish"), _obmetroRulesGroup.ScriptBefore, _transport.ScriptBeforeRes ? ResourcesManager.Instance().GetMember("solriTor", "StoredProcedureBeforeSuccess") : ResourcesManager.Instance().GetMember("solriTor", "StoredProcedureBeforeFail")));
		}

		/// <summary>
		/// Decides, for ReWrite groups, whether any file changed since its last recorded load, and
		/// fills _loadedFiles with the changed ones. An empty input list returns true at once. When
		/// nothing changed, it clears _notprocessedFiles, warns about each entry of the current
		/// group in loadedfiles.xml, and returns false. It also returns false on an error in the
		/// loop, after clearing the loaded log.
		/// </summary>
		public override Boolean LoadedFiles(List<String> notProcessedFiles, object BOList)
		{
			if (notProcessedFiles.Count == 0)
				return true;
			_filesSerializer = new XmlSerializer(typeof(LoadedFiles));
			_loadedFiles = new LoadedFiles();
			_loadedExistedLog = new LoadedFiles();
            #region Получение массива существующих файлов в лог-файле

            if (File.Exists(_loadedfilespath)
                || File.Exists(_loadedfilespath + ".bak"))
            {
                // The existing log is read under its lock after the backup check, which restores
                // it from .bak when only the copy exists. This read is outside the try block, so
                // its errors propagate to GetData.
                using (ObmetroLocker.Create(_loadedfilespath))
                {
                    DirectoryBackupWatcher(_loadedfilespath);
                    using (FileStream f = new FileStream(_loadedfilespath, FileMode.Open))
                        _loadedExistedLog = (LoadedFiles)_filesSerializer.Deserialize(f);
                }
            }
            #endregion
			try
			{
				//Обработка файлов из списка и формирование списка загружаемых в текущий раз файлов
				foreach (String path in notProcessedFiles)
				{
					// For TXT, every path is a folder and each call replaces _loadedFiles, so the
					// last folder's result stands. For XML, missing files are skipped and changed
					// ones are added without repeats.
					switch (_dataFormat)
					{
						case SyncDataFormat.TXT:
							_loadedFiles = LoadedFiles_TXT(path, BOList);
							break;
						default: //XML
							if (!File.Exists(path))
								continue;
							LoadedFiles tmpLoadedFiles = LoadedFiles_XML(path);
							foreach (LoadedFile lf in tmpLoadedFiles)
								if (!_loadedFiles.Contains(lf))
									_loadedFiles.Add(lf);
							break;
					}
				}
				//если после обработки файлов список файлов для загрузки пуст, значит таблицы загружались в прошлый раз целиком, отправляем в базу ноль
				if (_loadedFiles.Count == 0)
				{
					_notprocessedFiles.Clear();
					foreach (LoadedFile l in _loadedExistedLog)
					{
						if (l.Rule.Equals(_transport.GroupName, StringComparison.OrdinalIgnoreCase))
							_transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FilesAlreadyLoaded"), _transport.GroupName, l.FileName, l.LastTimeWrite.ToString("yyyy-MM-dd HH:mm:ss")));
						_transport.SendCountOfBOforImport(-1);
					}
					_loadedExistedLog.Clear();
					return false;
				}
			}
			catch (Exception ex)
			{
				_transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorLoadedFiles"), ex);
				_loadedExistedLog.Clear();
				return false;
			}
			return true;
		}
		/// <summary>
		/// загружаем xml файлы и проверяем как был изменен файл с момента последней загрузки
		/// </summary>
		/// <param name="path">имя файла</param>
		/// <returns></returns>
		private LoadedFiles LoadedFiles_XML(String path)
		{
			// An XML file counts as changed when loadedfiles.xml has no entry for its name in the
			// current group, or when the recorded write time differs from the file's current one.
			// Only the name, not the folder, is compared.
			FileInfo f = new FileInfo(path);
			LoadedFiles tmpLoadedFiles = new LoadedFiles();
			LoadedFile existedLoadedFile = _loadedExistedLog.GetLoadedFileByPath(f.Name, _transport.GroupName);
			if (existedLoadedFile == null || existedLoadedFile.LastTimeWrite != f.LastWriteTime)
				tmpLoadedFiles.Add(new LoadedFile(f.Name, _transport.GroupName, f.LastWriteTime));
			return tmpLoadedFiles;
		}
		/// <summary>
		/// загружаем txt файлы из папки и проверяем как они были изменены с момента последней загрузки
		/// </summary>
		/// <param name="path">Директория с файлами</param>
		/// <param name="objectList">список объектов в группе</param>
		/// <returns>список всех файлов, если какой-либо из файлов был изменен</returns>
		private LoadedFiles LoadedFiles_TXT(String path, Object objectList)
		{
			// Only top-level .txt files whose name matches a BO's TXTName plus ".txt", ignoring
			// case, are considered. If any of them changed, all of them are returned, so the
			// folder is reloaded as a whole; if none changed, the result is empty. Example: an
			// unchanged a.txt and a changed b.txt return both.
			DirectoryInfo directoryInfo = new DirectoryInfo(path);
			LoadedFiles loadedFiles = new LoadedFiles();
			String current = String.Empty;
			Boolean waschange = false;
			foreach (FileInfo txt in directoryInfo.GetFiles("*.txt", SearchOption.TopDirectoryOnly))
			{
				//Проверка файла на принадлежность данной группе
				for (int i = 0; i < ((ArrayList)objectList).Count; i++)
				{
					current = ((SyncObject)((DataSet)((ArrayList)objectList)[i]).ExtendedProperties["SyncObject"]).Table.TXTName + ".txt";
					if (current.Equals(txt.Name, StringComparison.InvariantCultureIgnoreCase))
					{
						LoadedFile existedLoadedFile = _loadedExistedLog.GetLoadedFileByPath(current, _transport.GroupName);
						loadedFiles.Add(new LoadedFile(txt.Name, _transport.GroupName, txt.LastWriteTime));
						if (!waschange)
							if (existedLoadedFile == null || existedLoadedFile.LastTimeWrite != txt.LastWriteTime)
								waschange = true;
					}
				}
			}
			if (waschange)
				return loadedFiles;
			loadedFiles.Clear();
			return loadedFiles;
		}
		/// <summary>
		/// сериализация данных о загруженных в базу файлах
		/// необходимо для предотвращения повтонрного импорта файлов в том случае, когда из-за ошибки транспорта возможна обработка уже обработанного файла
		/// </summary>
		/// <param name="filesSerializer">сериализующий элемент</param>
		/// <param name="fileName">имя сериализуемого файла</param>
		private void SaveFileLogs(XmlSerializer filesSerializer, String fileName)
		{
			//Создаем множество загруженных в базу файлов
			if (_loadedExistedLog != null && filesSerializer != null)
			{
				// Removes this group's entries (ignoring case), stepping the index back after each
				// removal so the next entry is not skipped. It then appends _loadedFiles, writes
				// the result over the old file, and overwrites the .bak copy. Example: entries A
				// and B of this group and C of another leave C followed by the new entries. Errors
				// are only logged.
				try
				{
					//Удаляем из множества файлы для текущей группы, заполняем множество новыми данными и сериализуем это множество
					for (int i = 0; i < _loadedExistedLog.Count; i++)
					{
						if (_loadedExistedLog[i].Rule.Equals(_transport.GroupName, StringComparison.OrdinalIgnoreCase))
						{
							_loadedExistedLog.Remove(_loadedExistedLog[i]);
							i--;
						}
					}
					if (_loadedFiles != null)
						_loadedExistedLog.AddRange(_loadedFiles);
					using (FileStream f = new FileStream(fileName, FileMode.Create))
						filesSerializer.Serialize(f, _loadedExistedLog);
					File.Copy(fileName, fileName+".bak", true);				
				}
				catch (Exception exc)
				{
                    _transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FileLogsSerializeError"), fileName), exc);
				}
			}
		}
		/// <summary>
		/// отправляет в БД событие успешного/неуспешного импорта xml файла или txt папки
		/// </summary>
		/// <param name="fileIndex">индекс файла</param>
		/// <param name="fileStatus">статус файла</param>
        private void UpdateLDEAuditSync(Int32 fileIndex, Boolean fileStatus)
		{
			// Paths that contain "documents" (case-sensitive) report the caller's status; other
			// files report success regardless of bWasWritten.
			if(_notprocessedFiles[fileIndex].Contains("documents"))
			{
				GetDocumentFileSizeAndUpdateLDEAuditSync(fileIndex, fileStatus);//Запуск метода для документов
				return;
			}
			GetFileSizeAndUpdateLDEAuditSync(fileIndex); //Запуск метода для остальных файлов
		}

		private void GetDocumentFileSizeAndUpdateLDEAuditSync(Int32 fileNumber, Boolean fileStatus)
		{
			// Both helpers report the file size as "<bytes> b" and then update the sync audit
			// record.
			String errorMessage = String.Empty;
			string exportFileSizeStr = GetFileSize(_notprocessedFiles[fileNumber]);
            ResponseSyncFileSize(exportFileSizeStr, errorMessage);
			if (errorMessage == String.Empty)
			{
				RequestUpdateLDEAuditSync(fileStatus);
				return;				
			}
			RequestUpdateLDEAuditSync(false);
		}

        private void GetFileSizeAndUpdateLDEAuditSync(Int32 fileNumber)
        {
			String errorMessage = String.Empty;
			string exportFileSizeStr = GetFileSize(_notprocessedFiles[fileNumber]);
            ResponseSyncFileSize(exportFileSizeStr, errorMessage);
			if (errorMessage == String.Empty)
			{
				RequestUpdateLDEAuditSync(true);
				return;				
			}
			RequestUpdateLDEAuditSync(false);
        }
		#endregion

		/// <summary>
		/// Послать буфер на конвертацию в рпл-формат
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
        public override Boolean SendData(Object buffer)
        {
            // The open writer is closed and replaced when its group differs from the buffer's, or,
            // for non-ReWrite groups, when it has reached DocMaxCount objects or DocMaxLength
            // megabytes. && binds tighter than ||, so a group change closes the writer even for
            // ReWrite groups. Example: DocMaxLength 5 gives 5 * 1024 * 1024 = 5242880 bytes.
            if (_objectWriter != null)
            {
				SyncGroup syncGroup = ((SyncGroup)((DataSet)buffer).ExtendedProperties["SyncGroup"]);
				Int32 maxDocsCount = Settings.Instance<SyncTransportSettings>().DocMaxCount;
				long maxDocSize = Settings.Instance<SyncTransportSettings>().DocMaxLength * 1024 * 1024;

                if (!syncGroup.ReWrite &&
				   ((_objectWriter.TotalCount >= maxDocsCount) || (_objectWriter.TotalBytes >= maxDocSize)) ||
					!syncGroup.Name.Equals( _objectWriter.GroupName ))
                {	
                    // выгрузили, что набрали сколько могли и закрываемся
					string syncFileFullPath = _objectWriter.FileName;
                    // A failed close marks the audit failed and returns false. On success only the
                    // size is reported, and a fresh writer is built below.
                    if (!_objectWriter.Close(false))
                    {
                        UpdateLDEAuditSyncFailed("ObjectWriter close error");
                        return false;
                    }

                    String syncFileSizeStr = GetFileSize(syncFileFullPath);
                    ResponseSyncFileSize(syncFileSizeStr, String.Empty);
					_objectWriter = null;
                }
            }

            // A new writer is created for the format and the chicago folder is ensured. Init then
            // receives the group, that folder with a trailing separator, and InsertToLog_1_2_1 as
            // its callback.
            if (_objectWriter == null)
            {
				switch (_dataFormat)
				{
					case SyncDataFormat.TXT:
						_objectWriter = new ObjectWriterTXT(_transport);
						break;
					default: //XML
						_objectWriter = new ObjectWriterXML(_transport);
						break;
				}
                try
                {
                    if (!Directory.Exists(_workDir + "\\chicago"))
                        Directory.CreateDirectory(_workDir + "\\chicago");
                }
                catch (Exception ex)
                {
                    _transport.Log(LogLevel.Error, ex.Message, ex);
                    UpdateLDEAuditSyncFailed(ex.Message);
                    return false;
                }
				SyncGroup syncGroup = ((SyncGroup)((DataSet)buffer).ExtendedProperties["SyncGroup"]);
                if (!_objectWriter.Init(syncGroup, _workDir + "\\chicago\\", InsertToLog_1_2_1, true))
                {
                    UpdateLDEAuditSyncFailed(ResourcesManager.Instance().GetMember("solriTor", "ObjectWriterInitError"));
                    return false;
                }
            }

            // A failed write closes the writer with true, drops it, marks the audit failed and
            // throws, so the caller sees an exception rather than false.
            if (!_objectWriter.WriteObjects(buffer))
            {
                _objectWriter.Close(true);
				_objectWriter = null;
                UpdateLDEAuditSyncFailed(ResourcesManager.Instance().GetMember("solriTor", "ObjectWriterWriteObjectsError"));
                throw new Exception(ResourcesManager.Instance().GetMember("solriTor", "ObjectWriterWriteObjectsError"));
            }
            return true;
        }

        private void UpdateLDEAuditSyncFailed(String errorMessage)
        {
            ResponseSyncFileSize(String.Empty, errorMessage);
            RequestUpdateLDEAuditSync(false);
        }

        private void ResponseSyncFileSize(String syncFileSize, String errorMessage)
        {
			// Each message names BusinessLayer as DstName, carries one attribute named after the
			// request with an empty or given value, and adds any parameters as further attributes.
			ISubjectState result = new SubjectState();
            result.SetAttribute("DstName", "BusinessLayer");
            result.SetAttribute("ResponseSyncFileSize", syncFileSize);
            result.SetAttribute("SyncFileSizeErrorMessage", errorMessage);
			_transport.SendMessage(result);
        }

        private void ResponseZeroSyncFileCount()
        {
			ISubjectState result = new SubjectState();
            result.SetAttribute("DstName", "BusinessLayer");
            result.SetAttribute("ResponseZeroSyncFileCount", string.Empty);
			_transport.SendMessage(result);
        }

        private void RequestInsertLDEAuditSync()
        {
			ISubjectState result = new SubjectState();
            result.SetAttribute("DstName", "BusinessLayer");
            result.SetAttribute("RequestInsertLDEAuditSync", string.Empty);
			_transport.SendMessage(result);
        }

        private void RequestInsertLDEAuditConfirmationSync(AuditEventType auditType)
        {
			ISubjectState result = new SubjectState();
            result.SetAttribute("DstName", "BusinessLayer");
            result.SetAttribute("RequestInsertLDEAuditConfirmationSync", string.Empty);
            result.SetAttribute("AuditType", auditType);
            _transport.SendMessage(result);
        }

        private void RequestUpdateLDEAuditConfirmationSync(Boolean sendMode, bool result, String fileSize, String errorMessage)
        {
			ISubjectState subjectState = new SubjectState();
			subjectState.SetAttribute("DstName", "BusinessLayer");
            subjectState.SetAttribute("RequestUpdateLDEAuditConfirmationSync", string.Empty);
            subjectState.SetAttribute("SendMode", sendMode);
            subjectState.SetAttribute("Result", result);
            subjectState.SetAttribute("FileSize", fileSize);
            subjectState.SetAttribute("ErrorMessage", errorMessage);
            _transport.SendMessage(subjectState);
        }

        private void RequestUpdateLDEAuditSync(bool result)
        {
			ISubjectState subjectState = new SubjectState();
			subjectState.SetAttribute("DstName", "BusinessLayer");
            subjectState.SetAttribute("RequestUpdateLDEAuditSync", string.Empty);
            subjectState.SetAttribute("Result", result);
            _transport.SendMessage(subjectState);
        }

        private String GetFileSize(String filePath)
        {
            // Returns the length as "<bytes> b", for example "2048 b", or an empty string when the
            // file does not exist.
            FileInfo info = new FileInfo(filePath);
            
            if (info.Exists)
                return info.Length + " b";
            else
                return String.Empty;
        }
        /// <summary>
        /// Добавляет в лог информацию о только что выгруженном/загруженном файле (запись попадет на SyDAL), с помощью которой SyDAL сможет понять, можно ли его отправить/загрузить
        /// </summary>
        /// <param name="errorReason">true, если при выгрузке были ошибки</param>
        private bool InsertToLog_1_2_1(string fileNameWithoutExt, bool errorReason)
        {
            // Callback for the object writer. When errorReason is true, nothing is logged and true
            // is returned; otherwise the log for the format is backed up and the file name is
            // added to it.
            if (errorReason)
                return true;

            switch (_dataFormat)
            {
                case SyncDataFormat.TXT:
                    DirectoryBackupWatcher(_workDir + "\\fileLog.txt");
                    return InsertToLog_1_2_1_TXT(fileNameWithoutExt);
				default: //XML
                    DirectoryBackupWatcher(_workDir + "\\fileLog.xml");
                    return InsertToLog_1_2_1_XML(fileNameWithoutExt);
            }
        }
        private bool InsertToLog_1_2_1_TXT(string fileNameWithoutExt)
        {
            return this.InsertToLogWithCreator_1_2_1_TXT(fileNameWithoutExt, "CHICAGO");
        }
        private bool InsertToLogWithCreator_1_2_1_TXT(string fileNameWithoutExt, string creator)
        {
            // Prunes the TXT logs first, then appends the row with the creator upper-cased and
            // status False. Write errors are logged, and true is still returned.
            this.CheckOldFilesTXT();
            try
            {
                _newValueTofile = fileNameWithoutExt;
                WriteTXTObjectsWithCreator(new DataTable("FileLog"), _workDir + "\\FileLog.txt", true, creator);
            }
            catch (Exception exc)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorAnalysingFileLog"), exc);
            }

            return true;
        }

        private bool InsertToLog_1_2_1_XML(string fileNameWithoutExt)
        {
            return InsertToLogWithCreator_1_2_1_XML(fileNameWithoutExt, "chicago");
        }
		/// <summary>
        /// Добавляет в лог информацию о только что выгруженном файле (запись попадет на SyDAL), с помощью которой SyDAL сможет понять, можно ли его отправить
		/// </summary>
        /// <returns>признак успешной записи в лог</returns>
        private bool InsertToLogWithCreator_1_2_1_XML(string fileNameWithoutExt, string creator)
		{
            // Returns false when FilelogHelper.Touch fails on filelog.xml. Otherwise it prunes old
            // entries and returns the result of FilelogHelper.Insert.
            if (!FilelogHelper.Touch(_workDir, "filelog.xml", "fileslog", "chicago", "client"))
                return false;
            CheckOldFilesXML();
            return FilelogHelper.Insert(_workDir, "filelog.xml", fileNameWithoutExt, creator);
		}

        private void CheckOldFilesXML()
        {
            // Runs two pruning passes, each under its own lock and retry loop. The first checks
            // the chicago and client sections of filelog.xml against the folders of the same
            // names; the second checks the chicago and confirmations sections of the confirmation
            // log against the confirmation folder. Each document is saved back with the configured
            // encoding and indentation.
            _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("solriTor", "CleanOldFiles"));
            for (uint i = 0; i < FilelogHelper.Retries; i++)
                try
                {
                    using (ObmetroLocker.Create(_workDir + "\\filelog.xml"))
                    {
                        DirectoryBackupWatcher(_workDir + "\\filelog.xml");
                        if (System.IO.File.Exists(_workDir + "\\filelog.xml"))
                        {
                            //получаем корневой узел из xml схемы
                            System.Xml.XmlDocument xmlDocumentFile = new System.Xml.XmlDocument();
                            xmlDocumentFile.Load(_workDir + "\\filelog.xml");
                            System.Xml.XmlNode rootFilesLog = xmlDocumentFile.DocumentElement;
                            AnalyseXmlNodeForCheckOldFiles(rootFilesLog, "chicago", "chicago");//анализ chicago
                            AnalyseXmlNodeForCheckOldFiles(rootFilesLog, "client", "client");//анализ client

                            XmlWriterSettings settings = new XmlWriterSettings();
                            settings.Encoding = Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().GetEncoding();
                            settings.Indent = true;
                            using (XmlWriter writer = System.Xml.XmlWriter.Create(_workDir + "\\filelog.xml", settings))
                                xmlDocumentFile.Save(writer);
                        }
                    }
                    break;
                }
                catch
                {
                    if (i + 1 >= FilelogHelper.Retries)
                        throw;
                }
            //Избавимся от файлов в confirmationslog.xml, которые не были выгружены в течении определенного срока
            for (uint i = 0; i < FilelogHelper.Retries; i++)
                try
                {
                    using (ObmetroLocker.Create(System.IO.Path.GetFullPath(System.IO.Path.Combine(_workDir, m_sConfirmLogName)), 600000))
                    {
                        DirectoryBackupWatcher(_workDir + "\\"+m_sConfirmLogName);
                        if (System.IO.File.Exists(_workDir + "\\"+m_sConfirmLogName))
                        {
                            XmlDocument xmlDocumentConfirmationLog = new System.Xml.XmlDocument();
                            try
                            {
                                // A confirmation log that is not well-formed is replaced by the
                                // empty skeleton before pruning, as in AnalyseConformationLog_XML.
                                xmlDocumentConfirmationLog.Load(_workDir + "\\"+m_sConfirmLogName);
                            }
                            catch (XmlException)
                            {
                                _transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "CorruptedConfirmLogXml"));
                                xmlDocumentConfirmationLog.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                                     "<confirmationslog>" +
                                       "<confirmations> " +
                                       "</confirmations>" +
                                       "<chicago></chicago>" +
                                     "</confirmationslog>");
                                xmlDocumentConfirmationLog.Save(_workDir + "\\confirmationslog.xml");
                            }

                            XmlNode rootConfirmLog = xmlDocumentConfirmationLog.DocumentElement;
                            AnalyseXmlNodeForCheckOldFiles(rootConfirmLog, "chicago", "confirmation");
                            AnalyseXmlNodeForCheckOldFiles(rootConfirmLog, "confirmations", "confirmation");
                            XmlWriterSettings settings = new XmlWriterSettings();
                            settings.Encoding = Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().GetEncoding();
                            settings.Indent = true;
                            using (XmlWriter writer = XmlWriter.Create(_workDir + "\\confirmationslog.xml", settings))
                                xmlDocumentConfirmationLog.Save(writer);
                        }
                    }
                    break;
                }
                catch
                {
                    if (i + 1 >= FilelogHelper.Retries)
                        throw;
                }
        }
	    public void CheckOldFiles()
	    {
		    // TXT and XML prune their logs; any other format value returns without work.
		    switch (_dataFormat)
		    {
				default: //XML
				    return;
				case SyncDataFormat.TXT:
				    CheckOldFilesTXT();
				    break;
				case SyncDataFormat.XML:
				    CheckOldFilesXML();
				    break;
		    }
	    }
        private void CheckOldFilesTXT() 
        {
            // conflog.txt and filelog.txt are pruned in turn.
            AnalyseTXTNodeForCheckOldFiles("conflog");
            AnalyseTXTNodeForCheckOldFiles("filelog");
        }

		private void AnalyseXmlNodeForCheckOldFiles(XmlNode rootFiles, String childNodeName, String dirName)
        {
			//сообщение о запуске очистки старых файлов и nodeов
            _transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StartCheckingXMLNodeOldFiles"), (dirName == "confirmation") ? "confirmation.xml" : "filelog.xml", childNodeName, Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().RetentionPeriod.TotalDays));
            // A missing section is skipped, and children without a status attribute are kept.
            // Removals are collected and done after the loop, so the enumeration of ChildNodes is
            // not disturbed.
            XmlNode forAnalysis = rootFiles.SelectSingleNode(childNodeName);
            if (forAnalysis != null)
            {//анализ файлов в nodeе, если таковой существует
				List<XmlNode> deletedList = new List<XmlNode>();//список nodeов, которые будут удалены
                foreach (XmlNode tmpNode in forAnalysis.ChildNodes)
                {
                    if (tmpNode.Attributes["status"] != null)
                    {//Если атрибута со статусом нет - это "заначка", её удалять не следует
                        String path = String.Format("{0}\\{1}\\{2}.xml", _workDir, dirName, tmpNode.Name);
                        //xml-елемент c атрибутом status == true и с ним проверяем и удаляем все что устарело
                        if (Boolean.Parse(tmpNode.Attributes["status"].Value))
                        {
                            FileInfo fileInfo = new FileInfo(path);
                            if (fileInfo.Exists)
                            {
                                if (fileInfo.LastWriteTime < DateTime.Now.Subtract(Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().RetentionPeriod))
                                    //срок храниения вышел удаляем
                                {
                                    fileInfo.Delete();
                                    _transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "OldFileDeleted"), fileInfo.FullName, Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().RetentionPeriod.TotalDays));
                                    deletedList.Add(tmpNode);
									//удаляем картинки

									string fileNameWithoutExt = Path.GetFileNameWithoutExtension(path).Replace("documents", "");
									// The images folder sits beside the file and is named images
									// plus the file name with "documents" removed, so
									// documentsA.xml pairs with imagesA. Its files are deleted
									// first, since Directory.Delete without recursion needs an
									// empty folder.
									String imageDir = fileInfo.Directory.ToString() + "\\images" + fileNameWithoutExt;
									if (Directory.Exists(imageDir))
									{
										string[] files = Directory.GetFiles(imageDir);
										foreach (string s in files)
										{
											File.Delete(s);
										}

										Directory.Delete(imageDir);
									}
								}
                            }
                            else
                                //если xml-елемента файла не существует, а xml-елемент с именем файла в confirmationslog есть, то этот xml-елемент следует удалить
                                deletedList.Add(tmpNode);
                        }
                        else
                        {//последний else/if анализируем пустые(False статус) xml-елементы, Изменение статус на True
                            // For status false, the node name with "confirmation" or "documents"
                            // removed must be a yyyyMMddHHmmss stamp; with
                            // UseMillisecondsInDocName, only the first 14 characters are kept. An
                            // entry older than RetentionPeriod is set to true, so a later pass
                            // deletes it. A name that does not parse is only logged.
                            String tmpFileName = String.Empty;
                            try
                            {
                                if ( dirName == "confirmation" )
                                    tmpFileName = Path.GetFileNameWithoutExtension(tmpNode.Name).Replace("confirmation", "");
                                else
                                    tmpFileName = Path.GetFileNameWithoutExtension(tmpNode.Name).Replace("documents", "");
                                if (Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().UseMillisecondsInDocName)
                                {
                                    tmpFileName = tmpFileName.Substring(0, 14);
                                }
                                DateTime wrightTime = DateTime.ParseExact(tmpFileName, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);

                                if (wrightTime < DateTime.Now.Subtract(Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().RetentionPeriod))
                                    tmpNode.Attributes["status"].Value = "true";

                            }
                            catch
                            {
                                _transport.Log(LogLevel.Debug, dirName == "confirmation" ? "confirmation.xml" : "filelog.xml содержит ошибки.");
                            }
                        }
                    }
                }
                foreach (var deletedXml in deletedList)
                {
					_transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "NodeHasBeenDeleted"), deletedXml.Name, dirName == "confirmation" ? m_sConfirmLogName : "filelog.xml", childNodeName + "\\" + deletedXml.Name + ".xml"), exceptionID: "solriTor.NodeHasBeenDeleted");
                    forAnalysis.RemoveChild(deletedXml);
                }
            }
        }

		/// <summary>
		/// check folders and remove empty
		/// </summary>
		/// <param name="dir"></param>
		private void CheckOldDirsByFileMask(DirectoryInfo dir, TimeSpan retentionPeriod)
	    {
			// Works depth first: each subfolder is cleaned before it is judged, so a folder
			// emptied by this pass can be deleted in the same pass. A folder is removed when its
			// creation time is not after now minus retentionPeriod and it holds nothing. The
			// folder passed in is not itself deleted, and failures are logged as warnings.
			DirectoryInfo[] dirList = dir.GetDirectories();
		    foreach (DirectoryInfo directoryInfo in dirList)
		    {
			    CheckOldDirsByFileMask(directoryInfo, retentionPeriod);
				//в данном случае после попытки удалить подпапки проверяем устаревшую ли данная папка
				//с учетом того, что подпапки могли быть не пустыми и в них могли находится папки по которым срок хранения не вышел
                if (!(directoryInfo.CreationTime > DateTime.Now.Subtract(retentionPeriod)) &&
					(directoryInfo.GetDirectories().Length + directoryInfo.GetFiles().Length) <= 0)
                { //срок храниения файла вышел и в нем нет файлов и папок => можно удалять
                    try
                    {
						directoryInfo.Delete();
                    	_transport.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("solriTor", "OldDirDeleted"), directoryInfo.FullName, retentionPeriod.TotalDays));
                    }
					catch (Exception exc)
					{
						_transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorDeletingDir"), directoryInfo.FullName), exc);
					}
                }
		    }
	    }
		private List<String> CheckOldFilesbyFileMask(String folderPath, TimeSpan retentionPeriod, List<String> list)
		{
			// A null folder returns the list unchanged.
			if (folderPath == null)
				return list;

			// Names are compared in lower case and by name only, so a log file name is protected
			// in every subfolder. Files that match the retention-ignore masks anywhere below are
			// added to this list.
			List<String> skipFiles = new List<string>() {
														 m_sConfirmLogName,
														 "filelog.xml",
														 "filteredfiles.xml",
														 "loadedfiles.xml",
														 "conflog.txt"
														 ,"filelog.txt"
			};
			//сообщение о запуске очистки старых файлов
			_transport.Log(LogLevel.Debug, String.Format(
					ResourcesManager.Instance().GetMember("solriTor", "StartCheckingOldFilesByMask"),
					retentionPeriod.TotalDays,
					_transport.FileMask.Aggregate(String.Empty, (rez, fmask) => { return rez + fmask + ", "; }).Trim(',', ' ')
				));
			
			if (Directory.Exists(folderPath))
			{
				var dirWork = new DirectoryInfo(folderPath);
				// пропускаем служебные файлы (an empty mask, which an unset setting gives, names no
				// file; Mono rejects it as a search pattern)
				foreach (string retentionMaskIgnore in Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().GetListRetentionMaskIgnore().Where(mask => mask.Length > 0))
				{
					skipFiles.AddRange(dirWork.GetFiles(retentionMaskIgnore, SearchOption.AllDirectories).Select(file => file.Name.ToLower()));
				}
				// Each transport file mask is searched in all subfolders. A match older than
				// retentionPeriod and not protected is deleted, and its full path is removed from
				// the list so GetData does not open a deleted file. Deletion errors are logged and
				// skipped.
				foreach (String fmask in _transport.FileMask)
				{
					foreach (FileInfo info in dirWork.GetFiles(fmask, SearchOption.AllDirectories))
					{
						if ( info.LastWriteTime < DateTime.Now.Subtract(retentionPeriod) &&
							!skipFiles.Contains(info.Name.ToLower()))
						{
							try
							{
								info.Delete();
                                if(list.Contains(info.FullName))
                                    list.Remove(info.FullName);
								_transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "OldFileDeletedByMask"), info.FullName, retentionPeriod.TotalDays, fmask));
							}
							catch (Exception exc)
							{
								_transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorDeletingFile"), info.FullName), exc);
							}
						}
					}
				}
				//check folders and remove empty
				_transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StartCheckingOldDirsByMask"), retentionPeriod.TotalDays));
				CheckOldDirsByFileMask(dirWork, retentionPeriod);
			}
			return list;
		}
		public override void CheckOldFilesbyFileMask(String folderPath, TimeSpan retentionPeriod)
		{
            // The public overload discards the returned list.
            CheckOldFilesbyFileMask(folderPath, retentionPeriod, new List<string>());
		}

		private void AnalyseTXTNodeForCheckOldFiles(String filename)
		{
			// Prunes <name>.txt. Unlike the XML pass, rows with status False are candidates too:
			// any row whose Status parses as a boolean is checked. The candidate folder is
			// _workDir\confirmation\<Dir> for conflog and _workDir\<creator>\<Dir> otherwise. When
			// Dir contains documents, <creator>\images<Dir without "documents"> is added as a
			// second candidate.
			_transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StartCheckingTXTNodeOldFiles"), filename, Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().RetentionPeriod.TotalDays));
			string deletedFiles = String.Empty;
			try
			{
				bool toDelete = false;
				if ( File.Exists( _workDir + "\\" + filename + ".txt" ) )
				{
					DataTable table = FilelogHelper.ReadTXTObjects(Path.Combine(_workDir, filename + ".txt"), _transport.SettingsGetUniqueInstance().GetEncoding(), _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator());
					List<DataRow> dataRows = new List<DataRow>(); //множество DataRows, которые нужно удалить после обработки таблицы
					for (Int32 i = 0; table.Rows.Count > i; i++)
					{
						DataRow row = table.Rows[i];
						Object[] rowItems = row.ItemArray;
						bool buff;
						if (Boolean.TryParse(row["Status"].ToString(), out buff))
						{
							List<DirectoryInfo> dirsToDel = new List<DirectoryInfo>();
							dirsToDel.Add(new DirectoryInfo(String.Format("{0}\\{1}\\{2}", _workDir, filename == "conflog" ? "confirmation" : row["creator"], row["Dir"])));
							if (row["Dir"].ToString().Contains("documents"))
								dirsToDel.Add(new DirectoryInfo(String.Format("{0}\\{1}\\{2}", _workDir, row["creator"], "images" + row["Dir"].ToString().Replace("documents", "")))); //documents "нормализуем" в images
							foreach (DirectoryInfo dfl in dirsToDel)
							{
								if (dfl.Exists)
								{
									// An existing folder whose last write is older than
									// RetentionPeriod loses its files and then itself, and its row
									// is queued for removal.
									if (dfl.LastWriteTime < DateTime.Now.Subtract(Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().RetentionPeriod))
									{
										deletedFiles = dfl.Name;
										FileInfo[] files = dfl.GetFiles();
										foreach (FileInfo file in files)
										{
											file.Delete();
											_transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "OldFileDeleted"), file.FullName, Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().RetentionPeriod.TotalDays));
										}
										toDelete = true;
										dataRows.Add(row);
									}
									if (toDelete)
									{
										dfl.Delete();
										toDelete = false;
									}
								}
								else
								{
									// For a missing folder, the row is dropped only when the
									// folder's last segment equals the row's Dir, ignoring case;
									// so a missing images folder alone does not drop the row.
									String[] lastTableRowDir = dfl.ToString().Split(new char[] { '\\' });
									if (lastTableRowDir[lastTableRowDir.Length - 1].Equals(rowItems[1].ToString(), StringComparison.InvariantCultureIgnoreCase) &&
										table.Rows.IndexOf(row) >= 0)
									{
										String delDeclaration = row["creator"] + ";" + row["Dir"] + ";" + row["Status"];
										String dirsToDelRow = row["creator"] + "\\" + row["Dir"];
										_transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StringHasBeenDeleted"), delDeclaration, filename, dirsToDelRow));
										dataRows.Add(row);
									}
								}
							}
						}
					}
					// Queued rows are removed, the table is written back in full, and the backup
					// copy is refreshed afterwards. Any error stops the pass and is logged with
					// the name of the last folder chosen for deletion.
					foreach (DataRow row in dataRows)
						table.Rows.Remove(row);
					table.AcceptChanges();
					WriteTXTObjects(table, _workDir + "\\" + filename + ".txt", false);
					DirectoryBackupWatcher(_workDir + "\\" + filename + ".txt");
				}
			}
			catch (Exception exc)
			{
				_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorDeletedFileMessage"), deletedFiles, exc.Message));
			}
		}
		
		/// <summary>
		/// Проанализировать лог записанных файлов и получить список ещё не конвертированных
		/// </summary>
		/// <returns>Список информации о файлах</returns>
		private List<String> AnalyseFileLog_Version_1_2_1(Object BOList)
		{
			List<String> prepareFiles = new List<String>();
			switch (_dataFormat)
			{
				case SyncDataFormat.TXT:
                    prepareFiles = AnalyseFileLog_Version_1_2_1_TXT(BOList);
					break;
				default: //XML
                    prepareFiles = AnalyseFileLog_Version_1_2_1_XML(BOList);
					break;
			}
            // After the format-specific list is built, expired files are deleted by mask, and any
            // listed path among them is removed from the list before it is returned.
            return CheckOldFilesbyFileMask(_workDir, Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().RetentionPeriod, prepareFiles);
		}
		/// <summary>
		/// Проанализировать лог записанных файлов и получить список ещё не конвертированных
		/// </summary>
		private List<String> AnalyseFileLog_Version_1_2_1_TXT(Object BOList)
        {
            // Prunes the TXT logs, then looks at every BO's group. Any ReWrite group adds the
            // whole client folder, with a trailing separator. Any non-ReWrite group adds the
            // client entries of FileLog.txt with status false, as client\<Dir>, without repeats.
            // Both can apply in one call. A missing FileLog.txt table returns what was gathered so
            // far, and read errors are logged.
            ArrayList objList = (ArrayList)BOList;

			CheckOldFilesTXT();
			Boolean reWriteSync = false;
			Boolean attentionSync = false;
			foreach ( DataSet ds in objList ) //Проверяем, есть ли в устанавливаемой сегодня группе такие, которые устанавливаются накатом а какие полностью
            {
                var syncGroup = (SyncGroup)ds.ExtendedProperties["SyncGroup"];
				if (syncGroup.ReWrite)
					reWriteSync = true;// Если установка сегодня идёт полностью, то мы проверяем за этот срок ВСЕ файлы
				else
					attentionSync = true;//хотя бы одна таблица должна будет полностью читаться в базу - теперь всегда полночитают.
			}
			List<String> returnList = new List<String>();
			String path = _workDir + "\\client\\";
			//Если нужен, то проверяем папку client
			if (reWriteSync)
				if (Directory.Exists(path))
					returnList.Add(path);
				else
					_transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "DirectoryNotFind"), path));

			if (attentionSync) //А если долго идущий фулл, то только необработанные последним транспортом
				try
				{
					DataTable tableNoDeleted = FilelogHelper.ReadTXTObjects(Path.Combine(_workDir, "FileLog.txt"), _transport.SettingsGetUniqueInstance().GetEncoding(), _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator());
					if (tableNoDeleted == null)
						return returnList;

					DataRow[] rows = tableNoDeleted.Select("creator = 'CLIENT' and status = 'false'");
					if (rows.Length != 0)
					{
						foreach (DataRow dr in rows)
						{
							String filenameCurr = path + dr[1];
							if (!returnList.Contains(filenameCurr))
								returnList.Add(filenameCurr);
						}
					}
				}
				catch (Exception exc)
				{
					_transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorAnalysingFileLog"), exc);
				}
			_transport.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("solriTor", "AnalyseFileLogOk"), returnList.Count));
			return returnList;
		}
        /// <summary>
        /// получить список неактуальных файлов
        /// </summary>
        private List<String> AnalyseFileLog_Version_1_2_1_XML(Object BOList)
		{
			// Prunes the XML logs, then walks the BOs in order. Each step first stops the walk if
			// attentionSync is already set or the group's file is already listed, so BOs sharing a
			// group add its file once. A ReWrite group with an existing <work>\<group>.xml adds
			// that file. A missing file logs a warning and ends the walk, except for debts, rests
			// and reservedrests when SeparatedFileRegisters is on. Only a non-ReWrite group sets
			// attentionSync, which adds the unprocessed client entries of filelog.xml.
			CheckOldFilesXML();

            List<String> notActualFiles = new List<String>();
			ArrayList objList = (ArrayList)BOList;
			bool attentionSync = false;
			foreach (DataSet ds in objList)
			{
			    var syncGroup = (SyncGroup)ds.ExtendedProperties["SyncGroup"];
                String path = _workDir + "\\" + syncGroup.Name + ".xml";
                if (attentionSync || notActualFiles.Contains(path))
                    break;
				// Если установка сегодня идёт полностью, то мы проверяем за этот срок ВСЕ файлы
				if (!syncGroup.ReWrite)
					attentionSync = true;//хотя бы одна таблица должна будет полностью читаться в базу - теперь всегда полночитают.
                else if (File.Exists(path))//Если в устанавливаемой сегодня группе такие, которые устанавливаются накатом то их пихаем в список необработанных
				{
                    if (!notActualFiles.Contains(path))
                        notActualFiles.Add(path);
				}
				else
				{
					_transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FileNotFind"), path));//хотя бы один из файлов не найден//если хоть один файл не найден - будем читать таблицу полностью
					if (_transport.SettingsGetUniqueInstance().SeparatedFileRegisters 
						&& (syncGroup.Name.Equals("debts", StringComparison.OrdinalIgnoreCase) 
							|| syncGroup.Name.Equals("rests", StringComparison.OrdinalIgnoreCase)
							|| syncGroup.Name.Equals("reservedrests", StringComparison.OrdinalIgnoreCase))
						//будем продолжать если это отдельные группы для регистров
						)
						continue;
					break;
				}
			}
			//если попытались устанавливать группу из конфигурации полностью (и уже установленных файлов нет) или хотя бы один файл из группы не существует, значит смотрим в filelog.xml
			if (attentionSync)
			{
                notActualFiles.AddRange(FilelogHelper.NotProcessed(_workDir, "filelog.xml", "client", false));
				_transport.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FindNotLoadFile"),notActualFiles.Count));//после попытки найти, какие файлы установлены, список не был очищен
			}

            return notActualFiles;
		}

	    public override void UpdateLog(string fileName)
	    {
		    switch (_dataFormat)
		    {
				case SyncDataFormat.TXT:
					UpdateLog_TXT(fileName);
					break;
				default: //XML
					UpdateLog_XML(fileName);
					break;
			}
	    }
		private void UpdateLog_TXT(String fileName)
		{
			try
			{
				// Marks the file done in FileLog.txt by setting True on CLIENT rows whose Dir
				// equals the name without extension. For the whole-folder entry ...\client\ that
				// name is empty, so no row is changed. Errors are logged and rethrown.
				String text = Path.GetFileNameWithoutExtension(fileName);
				DataTable table = FilelogHelper.ReadTXTObjects(Path.Combine(_workDir, "FileLog.txt"), _transport.SettingsGetUniqueInstance().GetEncoding(), _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator());
				foreach (DataRow drLog in table.Rows)
				{
					if (drLog[0].ToString().Equals("CLIENT", StringComparison.OrdinalIgnoreCase) && drLog[1].ToString() == text)
						drLog[2] = "True";
				}
				WriteTXTObjects(table, _workDir + "\\FileLog.txt", false);
			}
			catch ( Exception exc )
			{
				_transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorDuringUpdateFileLog"), exc);
				throw;
			}
			_transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("solriTor", "updateLogStatus"));
		}
		/// <summary>
        /// Отмечает в логе загруженный файл как обработанный
		/// </summary>
		private void UpdateLog_XML(String fileName)
		{
		    // Skipped when the transport reports an error, so the client entry is left unmarked.
		    if (!_transport.HasError)
                FilelogHelper.Update(_workDir, "filelog.xml", "client", fileName, true);
		}

		#region Работа с синхропротоколом
        /// <summary>
        /// Получить описание процедуры обмена
        /// </summary>
        /// <param name="syncProtocolRulesPath">Путь к описанию процедуры обмена</param>
        public override void Init(String syncProtocolRulesPath)
        {
            // Finds the rules file. With no path given, it uses Config\<context node
            // id>\SyncProtocolRules_1_2_1.xml under the Synchronization config folder; if that
            // file or the given one is missing, it falls back to
            // Config\SyncProtocolRules_1_2_1.xml. If neither exists, the error is logged and Init
            // returns before setting the work folder, format and reader.
            String path = syncProtocolRulesPath;
			string syncBasePath = String.Format("{0}{1}{2}", ObmetroHelper.GetConfigPath(), Path.DirectorySeparatorChar, "Synchronization");
			String fileName = "SyncProtocolRules_1_2_1.xml";
			if (String.IsNullOrEmpty(syncProtocolRulesPath))
			{
				_transport.Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("solriTor", "SyncProtocolRulesNotFound"));
				path = String.Format("{0}{1}Config{1}{3}{1}{2}", syncBasePath, Path.DirectorySeparatorChar, fileName, _contextNodeId);
			}
            if (!System.IO.File.Exists(path))
                path = String.Format("{0}{1}Config{1}{2}", syncBasePath, Path.DirectorySeparatorChar, fileName);
            if (!System.IO.File.Exists(path))
            {
                _transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FileNotFind"), path));
                return;
            }
			_sprFilePath = path;
            try
            {
				if (_syncProtocolRulesSerializer == null)
				{
					XmlRootAttribute xRoot = new XmlRootAttribute();
					xRoot.ElementName = "SyncProtocolRules";
					_syncProtocolRulesSerializer = new XmlSerializer(typeof(SyncProtocolRules_1_2_1), xRoot);
				}
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    _rules = (SyncProtocolRules_1_2_1)_syncProtocolRulesSerializer.Deserialize(fs);
                    // RegistersObjects receives the object names of every group named registers,
                    // ignoring case.
                    _transport.RegistersObjects = _rules
                        .Where(rule => rule.Name.Equals("registers", StringComparison.OrdinalIgnoreCase))
                        .Select(rule => rule.Objects).ToList()
                        .SelectMany(objects => objects, (objects, syncObject) => syncObject.Name)
                        .ToList();
                    // With SeparatedFileRegisters on, the first group named exactly registers is
                    // replaced by one group per object, each appended at the end with the
                    // registers ReWrite flag and a clone of that object. The loop breaks right
                    // after Remove because the collection being enumerated has changed.
                    if (Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().SeparatedFileRegisters)
                    {
                        foreach (SyncGroup rule in _rules)
                        {
                            if (rule.Name.Equals("registers"))
                            {
                                foreach (SyncObject o in rule.Objects)
                                {
                                    SyncGroup group = new SyncGroup();
                                    group.Name = o.Name;
                                    group.ReWrite = rule.ReWrite;
                                    group.Objects = new SyncObjects { (SyncObject)o.Clone() };
                                    _rules.Add(group);
                                }
                                _rules.Remove(rule);
                                break;
                            }
                        }
                    }
                }
                _transport.Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("solriTor", "SyncProtocolFile") + path);


            }
            catch (Exception exc)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorReadingFile") + path, exc);
				// Read errors are logged and rethrown as a new exception that holds the path and
				// the message.
				throw new Exception(ResourcesManager.Instance().GetMember("solriTor", "ErrorReadingFile") + path + " " + exc.Message);
            }

			OBMETRO.SharedInterfaces.Realization.SyncTransportSettings transportSettings =
				_transport.SettingsGetUniqueInstance();
			// _workDir, the loadedfiles.xml path, the format and the object reader are set only
			// after the rules have loaded.
			_workDir = String.IsNullOrEmpty(_transport.AlternativeWorkDirectory) ? transportSettings.Path : _transport.AlternativeWorkDirectory;
            _loadedfilespath = String.Format("{0}{1}{2}", _workDir, Path.DirectorySeparatorChar, "loadedfiles.xml");
			// Выбор рабочего формата данных
			_dataFormat = transportSettings.DataFormat; 
			switch (_dataFormat)
			{
				case SyncDataFormat.TXT:
					_objectReader = new ObjectReaderTXT(_transport);
					break;
				default: //XML
					_objectReader = new ObjectReaderXML(_transport);
					break;
			}
        }

        private void SendSaveSyncProtocolObjects()
        {
            // Needs the rules path set by Init. Under a named lock, it reads the metadata file
            // from Synchronization\Config in the current folder, starting fresh if that file is
            // missing or unreadable. It rewrites the file with the rules file's last write time
            // when that time differs from the stored one. Write errors are only logged.
            if (String.IsNullOrEmpty(this._sprFilePath))
            {
                this._transport.Log(LogLevel.Error, "Не возможно провести импорт объектов синхронизации. Не указан путь к файлу 'SyncProtocolRules_1_2_1.xml'");
                return;
            }

            SyncProtocolRules_1_2_1_MetaData oldSprMetaData;

            using (ObmetroLocker.Create("SyncProtocolRules_1_2_1_MetaData"))
            {
                string metaDataFilePath = String.Format("{0}\\{1}\\{2}", Environment.CurrentDirectory, "Synchronization\\Config", this._syncProtocolRulesMetaDataFileName);

                if (_syncProtocolRulesMetaDataSerializer == null)
                    _syncProtocolRulesMetaDataSerializer = new XmlSerializer(typeof(SyncProtocolRules_1_2_1_MetaData));

                if (File.Exists(metaDataFilePath))
                {
                    try
                    {
                        using (FileStream fs = new FileStream(metaDataFilePath, FileMode.Open))
                            oldSprMetaData = (SyncProtocolRules_1_2_1_MetaData)_syncProtocolRulesMetaDataSerializer.Deserialize(fs);
                    }
                    catch(Exception exc)
                    {
                        _transport.Log(LogLevel.Error, exc.Message, exc);
                        oldSprMetaData = new SyncProtocolRules_1_2_1_MetaData();
                    }
                }
                else
                    oldSprMetaData = new SyncProtocolRules_1_2_1_MetaData();

                FileInfo sprFileInfo = new FileInfo(this._sprFilePath);

                if (sprFileInfo.LastWriteTime != oldSprMetaData.SyncProtocolRulesFileEditDateTime)
                {
                    oldSprMetaData.SyncProtocolRulesFileEditDateTime = sprFileInfo.LastWriteTime;

                    //Записываем новую информацию
                    try
                    {
                        using (FileStream fs = new FileStream(metaDataFilePath, FileMode.Create))
                            _syncProtocolRulesMetaDataSerializer.Serialize(fs, (object)oldSprMetaData);

                        this._transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FileIsOverwritten"), metaDataFilePath));
                    }
                    catch(Exception exc)
                    {
                        this._transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "FileSerialzError"), metaDataFilePath), exc);
                    }

                }
            }
        }

		private void WriteTXTObjects(DataTable fileTable, String filePath, Boolean add)
		{
            // Writes with creator CHICAGO.
            WriteTXTObjectsWithCreator(fileTable, filePath, add, "CHICAGO");
        }
        private void WriteTXTObjectsWithCreator(DataTable fileTable, String filePath, Boolean add, String creator)
		{
			// In append mode, a header is written only when the file did not exist and
			// ExportTXTFields is set, followed by one row of upper-cased creator, _newValueTofile
			// and False. Otherwise the file is overwritten with every row of fileTable. The file
			// is written under its lock, and errors are logged and rethrown.
			Boolean isNeedToDeleteTitle = false;
			if (File.Exists(filePath))
				isNeedToDeleteTitle = true;
			using (ObmetroLocker.Create(filePath))
				using (StreamWriter writer = new StreamWriter(filePath, add, _transport.SettingsGetUniqueInstance().GetEncoding()))
					try
					{
						String textSeparator;
						String savedTextSeparator = _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator();
						// FixedLength means no separator: columns are padded to 10, 30 and 6
						// characters, so CHICAGO (7 characters) gets 3 spaces and False (5) gets
						// 1. A value longer than its width makes the padding count negative, and
						// the String constructor throws. Other separators go between columns, with
						// nothing after the status.
						switch (savedTextSeparator)
						{
							case "FixedLength":
								textSeparator = "";
								break;
							default:
								textSeparator = _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator();
								break;
						}
						if (add)
						{
							if (_transport.SettingsGetUniqueInstance().ExportTXTFields && !isNeedToDeleteTitle)
								writer.WriteLine(String.Format(
										"Creator{0}" +
										"Dir{1}" +
										"Status{2}",
									textSeparator.Length == 0 ? new String(' ', 10 - "Creator".Length) : textSeparator,
									textSeparator.Length == 0 ? new String(' ', 30 - "Dir".Length) : textSeparator,
                                    textSeparator.Length == 0 ? new String(' ', 6 - "Status".Length) : ""));
							if (savedTextSeparator == "FixedLength")
							{
                                writer.WriteLine(String.Format(
                                    creator.ToUpper() + "{0}" +
                                     _newValueTofile + "{1}" +
									    "False"      + "{2}"     ,
									    textSeparator.Length == 0 ? new String(' ', 10 - creator.Length) : textSeparator,
									    textSeparator.Length == 0 ? new String(' ', 30 - _newValueTofile.Length) : textSeparator,
                                        textSeparator.Length == 0 ? new String (' ',  6 - "False".Length)                     : ""));
							}
							else
                                writer.WriteLine(String.Format(
                                        creator.ToUpper()       + "{0}" +
                                         _newValueTofile  + "{1}" +
                                        "False"           + "{2}"           ,
                                        textSeparator.Length == 0 ? new String(' ', 10 - creator.Length) : textSeparator,
                                        textSeparator.Length == 0 ? new String(' ', 30 - _newValueTofile.Length) : textSeparator,
                                        textSeparator.Length == 0 ? new String(' ', 6 - "False".Length) : ""));
						}
						else
						{
							foreach (DataRow dr in fileTable.Rows)
								if (savedTextSeparator == "FixedLength")
                                    writer.WriteLine(String.Format(
                                        dr[0]      + "{0}" +
                                        dr[1]      + "{1}" +
                                        dr[2]      + "{2}" ,
                                        textSeparator.Length == 0 ? new String(' ', 10 - dr[0].ToString().Length     ) : textSeparator,
                                        textSeparator.Length == 0 ? new String(' ', 30 - dr[1].ToString().Length) : textSeparator,
                                        textSeparator.Length == 0 ? new String(' ', 6  - dr[2].ToString().Length     ) : ""));
								else
                                    writer.WriteLine(String.Format(
                                        dr[0]      + "{0}" +
                                        dr[1]      + "{1}" +
                                        dr[2]      + "{2}" ,
                                        textSeparator.Length == 0 ? new String(' ', 10 - dr[0].ToString().Length     ) : textSeparator,
                                        textSeparator.Length == 0 ? new String(' ', 30 - dr[1].ToString().Length) : textSeparator,
                                        textSeparator.Length == 0 ? new String(' ', 6  - dr[2].ToString().Length     ) : ""));
						}
					}
					catch (Exception exc)
					{
						_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorWritingFileTXT"), fileTable.TableName), exc);
						throw;
					}
					finally
					{
						writer.Close();
					}
		}
		
		private void DirectoryBackupWatcher(String fileName)
		{
			// Keeps a file and its .bak in step. If the file exists, it is parsed as a check (in
			// XML format only) and then copied over the .bak. If parsing or copying throws, the
			// .bak is copied back over the file when it existed at the start; otherwise the error
			// is logged. If only the .bak exists, it is copied to the file name. With neither,
			// nothing happens.
			bool isFileExist = File.Exists(fileName);
			bool canRestore = File.Exists(fileName + ".bak");
			if (isFileExist || canRestore)
			{
				if (isFileExist)
				{
					XmlDocument doc = new XmlDocument();
					try
					{
						if (_dataFormat == SyncDataFormat.XML)
							doc.Load(fileName);
						File.Copy(fileName, fileName+".bak", true);
					}
					catch (Exception exc)
					{
						if (canRestore)
						{
							File.Copy(fileName + ".bak", fileName, true);
						}
						else
						{
                            _transport.Log(LogLevel.Error, exc.Message);
						}
					}
				}
				else
				{
					File.Copy(fileName + ".bak", fileName);
				}
			}
		}
		#endregion

        /// <summary>
        /// Returns null until Init has loaded the rules. Otherwise it returns one DataSet per
        /// object in every group, in rule order, followed by the confirmation schema, and calls
        /// GenXSD for version 1.2.1 as a side effect.
        /// </summary>
        public override Object GetSchema()
        {
            //если правила обработки синхропротокола не инициализированны, то смысла в GetSchema нет. Выходим
            if (_rules == null)
                return null;

            ArrayList rez = new ArrayList();
            foreach (SyncGroup group in _rules)
            {
                foreach (SyncObject obj in group.Objects)
                {
                    XmlSchema schema;
                    DataSet ds = GetObjectSchema(obj, group, out schema);
                    rez.Add(ds);
                }
            }
            rez.Add(_rules.GetConfirmDSSchema());
            GenXSD(_rules, "1.2.1");
			return rez;
        }

		/// <summary>
		/// Строит схему данных по логической схеме DataSet.
		/// </summary>
		/// <param name="syncObject">логическая схема DataSet</param>
        /// <param name="syncGroup"></param>
		/// <param name="schema">XsdSchema</param>
		/// <returns>Схема данных</returns>
        protected override DataSet GetObjectSchema(SyncObject syncObject, SyncGroup syncGroup, out XmlSchema schema)
		{
			// Builds the DataSet by writing the object's XSD to memory and reading it back. The
			// extended properties carry the SyncObject, the SyncGroup and a template path under
			// Synchronization\SyncProtocol_1.2\<group>. The out schema is then replaced by the
			// form GetXmlSchema(true) returns.
			MemoryStream ms = new MemoryStream();

			XmlWriter xw = XmlWriter.Create(ms);
			schema = syncObject.GetXmlSchema(false);
			schema.Write(xw);
			xw.Flush();
			ms.Seek(0, SeekOrigin.Begin);

			DataSet ds = new DataSet();
			ds.ExtendedProperties.Add("SyncObject", syncObject);
			ds.ExtendedProperties.Add("SyncGroup", syncGroup);
			String folder = String.Format(@"{0}{1}Synchronization{1}", System.Environment.CurrentDirectory, Path.DirectorySeparatorChar);
			ds.ExtendedProperties.Add("TemplateFile", folder + "\\SyncProtocol_1.2\\" + syncGroup.Name);
		    ds.ReadXmlSchema(XmlReader.Create(ms));
			
			schema = syncObject.GetXmlSchema(true);

			// Делаем дубликаты для колонок внешних отношений
			DataRelation[] rel = new DataRelation[ds.Relations.Count];
			// Rebuilds every relation on Int64 keys. Each key column that does not yet carry the
			// marker suffix is renamed with it, and a new Int64 column with the original name,
			// flags and copied values is added; the old key constraint is removed when allowed. A
			// column shared by two relations is copied once, since the second lookup by the
			// stripped name finds the copy already made. New relations with constraints are built
			// on the copies.
			for (int i = 0; i < ds.Relations.Count; i++)
			{
				DataRelation current = ds.Relations[i];
				DataColumn[] chCols = new DataColumn[current.ChildColumns.Length];
				DataColumn[] prCols = new DataColumn[current.ParentColumns.Length];
				for (int j = 0; j < current.ChildColumns.Length; j++)
				{
					DataColumn ch1 = current.ChildColumns[j];
					if (!ch1.ColumnName.Contains("{D0266D33-7519-435d-BC67-B4873DE47F38}"))
					{
						DataColumn ch2 = new DataColumn();
						ch2.ColumnName = ch1.ColumnName;
						ch2.Unique = ch1.Unique;
						ch2.ColumnMapping = ch1.ColumnMapping;
						ch2.AutoIncrement = ch1.AutoIncrement;
						ch2.DataType = Type.GetType("System.Int64");
						
						ch1.ColumnName += "{D0266D33-7519-435d-BC67-B4873DE47F38}";
						if (ch1.Table.Constraints.CanRemove(current.ChildKeyConstraint))
							ch1.Table.Constraints.Remove(current.ChildKeyConstraint);
						ch1.Table.Columns.Add(ch2);
						foreach (DataRow dr in ch1.Table.Rows)
							dr[ch2] = dr[ch1];
					}
					chCols[j] = ch1.Table.Columns[ch1.ColumnName.Replace("{D0266D33-7519-435d-BC67-B4873DE47F38}", "")];
				}
				for (int j = 0; j < current.ParentColumns.Length; j++)
				{
					DataColumn pr1 = current.ParentColumns[j];
					if (!pr1.ColumnName.Contains("{D0266D33-7519-435d-BC67-B4873DE47F38}"))
					{
						DataColumn pr2 = new DataColumn();
						pr2.ColumnName = pr1.ColumnName.Replace("{D0266D33-7519-435d-BC67-B4873DE47F38}", "");
						pr2.Unique = pr1.Unique;
						pr2.AutoIncrement = pr1.AutoIncrement;
						pr2.ColumnMapping = pr1.ColumnMapping;
						pr2.DataType = Type.GetType("System.Int64");
						pr1.ColumnName += "{D0266D33-7519-435d-BC67-B4873DE47F38}";
						if (pr1.Table.Constraints.CanRemove(current.ParentKeyConstraint))
							pr1.Table.Constraints.Remove(current.ParentKeyConstraint);
						pr1.Table.Columns.Add(pr2);
						foreach (DataRow dr in pr1.Table.Rows)
							dr[pr2] = dr[pr1];

					}
					prCols[j] = pr1.Table.Columns[pr1.ColumnName.Replace("{D0266D33-7519-435d-BC67-B4873DE47F38}", "")];
				}
				rel[i] = new DataRelation(current.RelationName, prCols, chCols, true);
			}

			ArrayList columns = new ArrayList();
			// Removes all old relations; i stays 0 because each Remove shifts the rest down. Their
			// columns are gathered once each, then the tables' primary keys are cleared and the
			// old columns dropped, before the new relations are added.
			for (int i = 0; i < ds.Relations.Count; )
			{
				DataRelation rel1 = ds.Relations[i];
				ds.Relations.Remove(rel1);
				DataColumn[] chCols = rel1.ChildColumns;
				DataColumn[] prCols = rel1.ParentColumns;
				foreach (DataColumn ch1 in chCols)
					if (!columns.Contains(ch1))
						columns.Add(ch1);
				foreach (DataColumn pr1 in prCols)
					if (!columns.Contains(pr1))
						columns.Add(pr1);
			}
			foreach (DataColumn dc in columns)
			{
				dc.Table.PrimaryKey = null;
				dc.Table.Columns.Remove(dc);
			}

			foreach (DataRelation dr in rel)
				ds.Relations.Add(dr);

			foreach (DataTable dt in ds.Tables)
			{
				SyncTable syncTable = syncObject.GetTableByXMLName(dt.TableName.ToString());
				if (syncTable != null)
				{
					// Scale is recorded only for fields with a Scale of zero or more, looked up by
					// XMLName before the table is renamed. The rename then prefixes the DataSet
					// name, so table sku in DataSet skus becomes skus_sku.
					foreach (SyncTableField syncTableField in syncTable.Fields)
					{
						if (syncTableField.Scale >= 0)
						{
							dt.Columns[syncTableField.XMLName].ExtendedProperties.Add("Scale", syncTableField.Scale);
						}
					}
				}
				dt.TableName = ds.DataSetName + "_" + dt.TableName;
			}

            // For qsttemplates, three extra tables are added. qsttemplates_sets is tied by
            // qsttemplate_Id to qsttemplates_qsttemplate, and qsttemplates_buypointsets and
            // qsttemplates_positionsets are each tied by set_Id to the sets table. That parent
            // table must exist under its prefixed name, or the column lookup fails. The set_Id and
            // id keys are unique and auto-increment.
            if (syncObject.Name.ToLower() == "qsttemplates")
            {
                DataTable dtSets = new DataTable("qsttemplates_sets");
                DataColumn dt_set_Id = new DataColumn();
                dt_set_Id.DataType = Type.GetType("System.Int64");
                dt_set_Id.ColumnName = "set_Id";
                dt_set_Id.Unique = true;
                dt_set_Id.AutoIncrement = true;

                dtSets.Columns.Add(dt_set_Id);
                
                DataColumn dt_Name = new DataColumn();
                dt_Name.DataType = Type.GetType("System.String");
                dt_Name.ColumnName = "name";

                dtSets.Columns.Add(dt_Name);

                DataColumn dt_deleted = new DataColumn();
                dt_deleted.DataType = Type.GetType("System.Boolean");
                dt_deleted.ColumnName = "deleted";
                dt_deleted.DefaultValue = "false";

                dtSets.Columns.Add(dt_deleted);

                DataColumn dt_field = new DataColumn();
                dt_field.DataType = Type.GetType("System.String");
                dt_field.ColumnName = "field";
                dtSets.Columns.Add(dt_field);

                DataColumn dt_tablename = new DataColumn();
                dt_tablename.DataType = Type.GetType("System.String");
                dt_tablename.ColumnName = "tablename";

                dtSets.Columns.Add(dt_tablename);

                DataColumn dt_qst_id = new DataColumn();
                dt_qst_id.DataType = Type.GetType("System.Int64");
                dt_qst_id.ColumnName = "qsttemplate_Id";

                dtSets.Columns.Add(dt_qst_id);

                ds.Tables.Add(dtSets);

                DataColumn qst_id_pk = ds.Tables["qsttemplates_qsttemplate"].Columns["qsttemplate_Id"];
                DataColumn qst_id_fk = ds.Tables["qsttemplates_sets"].Columns["qsttemplate_Id"];

                DataRelation qst_sets = new DataRelation("qsttemplate_sets", qst_id_pk, qst_id_fk);
                ds.Tables["qsttemplates_sets"].ParentRelations.Add(qst_sets);

                DataTable dtBuypointsets = new DataTable("qsttemplates_buypointsets");
                DataColumn id_pk = new DataColumn();
                id_pk.DataType = Type.GetType("System.Int64");
                id_pk.ColumnName = "id";
                id_pk.Unique = true;
                id_pk.AutoIncrement = true;

                dtBuypointsets.Columns.Add(id_pk);

                DataColumn buypointplacecode = new DataColumn();
                buypointplacecode.DataType = Type.GetType("System.String");
                buypointplacecode.ColumnName = "buypointcode";
                dtBuypointsets.Columns.Add(buypointplacecode);

                DataColumn buypointtypecode = new DataColumn();
                buypointtypecode.DataType = Type.GetType("System.String");
                buypointtypecode.ColumnName = "buypointtypecode";
                dtBuypointsets.Columns.Add(buypointtypecode);

                DataColumn buypointclassifiercode = new DataColumn();
                buypointclassifiercode.DataType = Type.GetType("System.String");
                buypointclassifiercode.ColumnName = "buypointclassifiercode";
                dtBuypointsets.Columns.Add(buypointclassifiercode);

                DataColumn set_id = new DataColumn();
                set_id.DataType = Type.GetType("System.Int64");
                set_id.ColumnName = "set_Id";
                dtBuypointsets.Columns.Add(set_id);

                DataColumn dt_deleteFlag = new DataColumn();
                dt_deleteFlag.DataType = Type.GetType("System.Boolean");
                dt_deleteFlag.ColumnName = "deleted";
                dt_deleteFlag.DefaultValue = "false";
                dtBuypointsets.Columns.Add(dt_deleteFlag);

                ds.Tables.Add(dtBuypointsets);

                DataColumn set_id_pk = ds.Tables["qsttemplates_sets"].Columns["set_Id"];
                DataColumn set_id_fk = ds.Tables["qsttemplates_buypointsets"].Columns["set_Id"];

                DataRelation buys_sets = new DataRelation("sets_buypointsets", set_id_pk, set_id_fk);
                ds.Tables["qsttemplates_buypointsets"].ParentRelations.Add(buys_sets);

                DataTable dtPositionsets = new DataTable("qsttemplates_positionsets");

                DataColumn id_pk1 = new DataColumn();
                id_pk1.DataType = Type.GetType("System.Int64");
                id_pk1.ColumnName = "id";
                id_pk1.Unique = true;
                id_pk1.AutoIncrement = true;

                dtPositionsets.Columns.Add(id_pk1);

                DataColumn positioncode = new DataColumn();
                positioncode.DataType = Type.GetType("System.String");
                positioncode.ColumnName = "positioncode";
                dtPositionsets.Columns.Add(positioncode);

                DataColumn routecode = new DataColumn();
                routecode.DataType = Type.GetType("System.String");
                routecode.ColumnName = "routecode";
                dtPositionsets.Columns.Add(routecode);

                DataColumn set_id1 = new DataColumn();
                set_id1.DataType = Type.GetType("System.Int64");
                set_id1.ColumnName = "set_Id";
                dtPositionsets.Columns.Add(set_id1);

                DataColumn dt_deleteFlag1 = new DataColumn();
                dt_deleteFlag1.DataType = Type.GetType("System.Boolean");
                dt_deleteFlag1.ColumnName = "deleted";
                dt_deleteFlag1.DefaultValue = "false";
                dtPositionsets.Columns.Add(dt_deleteFlag1);

                ds.Tables.Add(dtPositionsets);

                DataColumn set_id_pk1 = ds.Tables["qsttemplates_sets"].Columns["set_Id"];
                DataColumn set_id_fk1 = ds.Tables["qsttemplates_positionsets"].Columns["set_Id"];

                DataRelation pos_sets = new DataRelation("sets_positionsets", set_id_pk1, set_id_fk1);
                ds.Tables["qsttemplates_positionsets"].ParentRelations.Add(pos_sets);

            }
            return ds;
		}
        public override void MergeLog(String sourcePath, String destPath)
        {
            // The destination is checked against its backup and then locked for the merge.
            DirectoryBackupWatcher(destPath);
            using (ObmetroLocker.Create(System.IO.Path.GetFullPath(destPath), 600000))
                switch (_dataFormat)
                {
                    case SyncDataFormat.TXT:
                        MergeLog_TXT(sourcePath, destPath);
                        break;
                    default: //XML
                        MergeLog_XML(sourcePath, destPath);
                        break;
                }
            
        }
		private void CopyFile(String sourceFolder, String distFolder)
		{
			// Creates the destination folder when needed and overwrites an existing file.
			if ( !Directory.Exists(Path.GetDirectoryName(distFolder)) )
				Directory.CreateDirectory(Path.GetDirectoryName(distFolder));
			File.Copy(sourceFolder, distFolder, true);
		}
		private Dictionary<String, Dictionary<String, Boolean>> ReadTXTLogsToDict(String filePathName)
		{
			// Returns null for a missing file, otherwise a map from creator to Dir to status.
			// FixedLength rows are split on spaces with empty pieces dropped and must give exactly
			// three, so a Dir containing a space is rejected; other rows are split on the
			// separator and must also give three. A header row whose first column is creator, in
			// any case, is skipped. Rows with a non-boolean status or a repeated creator and Dir
			// are logged and skipped, keeping the first. The counter in messages also counts blank
			// lines.
			_transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StartReadingFileTXT"), filePathName));
			if (!File.Exists(filePathName))
				return null;
			StreamReader reader = new StreamReader(filePathName, _transport.SettingsGetUniqueInstance().GetEncoding());
			try
			{
				Dictionary<String, Dictionary<String, Boolean>> returnDictionary = new Dictionary<String, Dictionary<String, Boolean>>();
				Boolean isFixedLength = _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator() == "FixedLength";
				Int32 index = 0;
				while (!reader.EndOfStream)
				{
					index++;
					String newString = reader.ReadLine();
					String[] cols = new String[3];
					if (!String.IsNullOrWhiteSpace(newString))
					{
						if (isFixedLength)
						{
							List<String> tempColList = new List<String>();
							String[] tempColsSet = newString.Split(' ');
							foreach (String s in tempColsSet)
								if (!String.IsNullOrEmpty(s))
									tempColList.Add(s);
							if (tempColList.Count != 3)
							{
								_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorReadingFileTXTNot3Colunm"), filePathName, index), exceptionID: "solriTor.ErrorReadingFileTXTNot3Colunm");
								continue;
							}
							cols = tempColList.ToArray();
						}
						else
							cols = newString.Split(new String[] { _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator() }, StringSplitOptions.None);
						if (cols.Length != 3)
						{
							_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorReadingFileTXTNot3Colunm"), filePathName, index), exceptionID: "solriTor.ErrorReadingFileTXTNot3Colunm");
							continue;
						}
						if (cols[0].ToLower() == "creator") continue;
						Boolean convertStatus;
						if (!Boolean.TryParse(cols[2], out convertStatus))
						{
							_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorReadingFileTXTNotBool"), filePathName, index), exceptionID: "solriTor.ErrorReadingFileTXTNotBool");
							continue;
						}
						if (!returnDictionary.ContainsKey(cols[0]))
							returnDictionary.Add(cols[0], new Dictionary<String, Boolean>() {{cols[1], convertStatus}});
						else if (returnDictionary[cols[0]].ContainsKey(cols[1]))
						{
							_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorReadingFileTXTDoubles"), filePathName, index), exceptionID: "solriTor.ErrorReadingFileTXTDoubles");
							continue;
						}
						else
							returnDictionary[cols[0]].Add(cols[1], convertStatus);
					}
				}
				return returnDictionary;
			}
			catch (Exception exc)
			{
				_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorReadingFileTXT"), filePathName), exc);
				throw;
			}
			finally
			{
				reader.Close();
			}
		}
		private void WriteTXTLogsFromDict(Dictionary<String, Dictionary<String, Boolean>> dict, String filePath)
		{
			// Overwrites the file under its lock: an optional header, then one row per creator and
			// Dir. Status is written as True or False, and padding follows the same widths as
			// WriteTXTObjectsWithCreator.
			_transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StartSavingFileTXT"), filePath));
			String textSeparator;
			String savedTextSeparator = _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator();
			switch (savedTextSeparator)
			{
				case "FixedLength":
					textSeparator = "";
					break;
				default:
					textSeparator = _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator();
					break;
			}
			using (ObmetroLocker.Create(filePath))
				using (StreamWriter writer = new StreamWriter(filePath, false, _transport.SettingsGetUniqueInstance().GetEncoding()))
					try
					{
						if (_transport.SettingsGetUniqueInstance().ExportTXTFields)
							writer.WriteLine(String.Format(
									"Creator{0}" +
									"Dir{1}" +
                                    "Status{2}",
								textSeparator.Length == 0 ? new String(' ', 10 - "Creator".Length) : textSeparator,
								textSeparator.Length == 0 ? new String(' ', 30 - "Dir".Length) : textSeparator,
                                textSeparator.Length == 0 ? new String(' ', 6 - "Status".Length) : ""));
						foreach (var v in dict)
							foreach (var vv in v.Value)
								if (savedTextSeparator == "FixedLength")
                                    writer.WriteLine(String.Format(
                                            v.Key + "{0}" +
                                            vv.Key  + "{1}" +
                                            vv.Value + "{2}" ,
                                        textSeparator.Length == 0 ? new String(' ', 10 - v.Key.Length) : textSeparator,
                                        textSeparator.Length == 0 ? new String(' ', 30 - vv.Key.Length) : textSeparator,
                                        textSeparator.Length == 0 ? new String(' ', 6  - vv.Value.ToString().Length) : ""));
								else
                                    writer.WriteLine(String.Format(
                                        v.Key + "{0}" +
                                        vv.Key + "{1}" +
                                        vv.Value + "{2}" ,
                                        textSeparator.Length == 0 ? new String(' ', 10 - v.Key.Length) : textSeparator,
                                        textSeparator.Length == 0 ? new String(' ', 30 - vv.Key.Length) : textSeparator,
                                        textSeparator.Length == 0 ? new String(' ', 6  - vv.Value.ToString().Length) : ""));
					}
					catch (Exception exc)
					{
						_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorWritingFileTXT"), filePath), exc);
						throw;
					}
					finally
					{
						writer.Close();
					}
		}
		private void MergeLog_TXT(String sourcePath, String distPath)
		{
			// A missing destination is copied from the source. Otherwise the destination entries
			// are merged into the source map: new creators and Dirs are added, and a status that
			// differs becomes true, so a file marked done in either log stays done. The map is
			// written to the destination, and a .bak copy is made in both cases.
			_transport.Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("solriTor", "StartMergingFileTXT"), sourcePath, distPath));
			if ( !File.Exists( distPath ) )
				CopyFile(sourcePath, distPath);
			else
			{
				Dictionary<String, Dictionary<String, Boolean>> sourceList = ReadTXTLogsToDict(sourcePath);
				Dictionary<String, Dictionary<String, Boolean>> distList = ReadTXTLogsToDict(distPath);
				foreach (var row in distList)
				{
					if (!sourceList.ContainsKey(row.Key))
						sourceList.Add(row.Key, row.Value);
					else
					{
						foreach (var conCol in row.Value)
						{
							if (!sourceList[row.Key].ContainsKey(conCol.Key))
								sourceList[row.Key].Add(conCol.Key, conCol.Value);
							else
								if ( sourceList[row.Key][conCol.Key] != conCol.Value )
									sourceList[row.Key][conCol.Key] = true;
						}
					}
				}
				WriteTXTLogsFromDict(sourceList, distPath);
			}
			File.Copy(distPath, distPath + ".bak", true);
		}
		private void MergeLog_XML(String sourcePath, String distPath)
		{
			// A missing destination is copied from the source. Otherwise both documents load with
			// no resolver for external resources, and an unreadable destination is restored from
			// its .bak or the merge throws. The two roots must share a name. The result is saved
			// and copied to .bak; errors are logged and rethrown.
			try
			{
				if ( !File.Exists( distPath ) )
				{
					CopyFile(sourcePath, distPath);
                }
                else
                {
                    XmlDocument doc1 = new XmlDocument();
                    XmlDocument doc2 = new XmlDocument();
                    doc1.XmlResolver = null;
                    doc2.XmlResolver = null;
                    doc1.Load(sourcePath);
                    try
                    {
                        doc2.Load(distPath);
                    }
                    catch
                    {
                        if (File.Exists(distPath + ".bak"))
                        {
                            File.Copy(distPath + ".bak", distPath, true);
                            doc2.Load(distPath);
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }

                    XmlNode node1 = doc1.DocumentElement;
                    XmlNode node2 = doc2.DocumentElement;

                    //присоединяем node1 к node2
                    if (node2.Name == node1.Name)
                        MergeNode(node1, node2);
                    else
                        throw new Exception(String.Format(ResourcesManager.Instance().GetMember("solriTor", "MergeXMlLogError"), distPath));
                    doc2.Save(distPath);
                    File.Copy(distPath, distPath + ".bak", true);
                }
			}
			catch (Exception exc)
			{
				_transport.Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("solriTor", "MergeXMlLogError"), distPath), exc);
				throw;
			}
		}

        private void MergeNode(XmlNode srcNode, XmlNode dstNode)
        {
            //копируем аттрибуты из одной ветви в другую
            foreach (XmlAttribute attr in srcNode.Attributes)
            {
                if (attr.Name == "status")
                {
                    XmlAttribute dstattr = dstNode.Attributes[attr.Name];
                    if (dstattr != null)
                    {
                        Boolean srcbool = Boolean.Parse(attr.Value);
                        Boolean dstbool = Boolean.Parse(dstattr.Value);
                        dstattr.Value = (srcbool || dstbool).ToString().ToLower();
                    }
                }
            }

            //рекурсивно добавляем дочерние элементы
            foreach (XmlNode srcChildNode in srcNode.ChildNodes)
            {
                XmlNode dstChildNode = dstNode.SelectSingleNode(srcChildNode.Name);
                if (dstChildNode == null)
                {//если такого элемента еще нет, то добавляем целиком
                    dstChildNode = dstNode.OwnerDocument.ImportNode(srcChildNode, true);
                    dstNode.AppendChild(dstChildNode);
                }
                else//иначе приступаем к рекурсии
                {
                    MergeNode(srcChildNode, dstChildNode);
                }
            }
        }
    }
}
