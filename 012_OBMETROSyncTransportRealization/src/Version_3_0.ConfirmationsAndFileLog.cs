using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;

using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    public partial class Version_3_0
    {
        /// <summary>
        /// The confirmation files of the pending ToMT packages, read from the head. Close resets
        /// it, so the next pass looks at the file log again.
        /// </summary>
        private List<string> _confirmationFileList;

        /// <summary>
        /// The TXT file log: one line per package with the columns Creator (TOMT or FROMMT), Dir
        /// (the Data&lt;stamp&gt; folder) and Status.
        /// </summary>
        private const string TxtFileLogName = "FileLog.txt";

        /// <summary>
        /// Confirmations go into this session's package (FromMT\Data&lt;stamp&gt;\) as
        /// confirmation&lt;stamp&gt;.xml, so Close registers the package in the file log as for data.
        /// </summary>
        public override bool SendConformation(object confirmation)
        {
            if (confirmation == null)
            {
                _transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "ConfiramtionDataIsEmpty"));
                return true;
            }
            if (_conformationWriter == null)
            {
                if (_currentDir == null)
                {
                    _currentDir = string.Format("{0}{1}FromMT{1}Data{2}{1}", _workDir, Path.DirectorySeparatorChar, DateTime.Now.ToString("yyyyMMddHHmmss"));
                    Directory.CreateDirectory(_currentDir);
                }
                switch (_dataFormat)
                {
                    case SyncDataFormat.TXT:
                        _conformationWriter = new ConformationWriterTXT(_transport);
                        break;
                    default:
                        _conformationWriter = new ConformationWriterXML(_transport);
                        break;
                }
                _conformationWriter.Init(Path.Combine(_currentDir, "confirmation" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml"));
            }
            if (!_conformationWriter.WriteConformation((DataSet)confirmation))
                return false;
            _isSomethingSend = true;
            return true;
        }

        /// <summary>
        /// Returns the next confirmation of the pending ToMT packages (confirmation*.xml files, or
        /// confirmation* folders of TXT tables), null when there is none left.
        /// </summary>
        public override DataSet GetConformation()
        {
            if (_confirmationFileList == null)
            {
                _confirmationFileList = new List<string>();
                foreach (KeyValuePair<string, List<string>> package in AnalyseFileLog_Version_3_0_1(null))
                    _confirmationFileList.AddRange(_dataFormat == SyncDataFormat.TXT
                        ? Directory.GetDirectories(package.Key, "confirmation*")
                        : Directory.GetFiles(package.Key, "confirmation*.xml"));
                _transport.Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("solriTor", "AnalyseConfirmationLogOk"), _confirmationFileList.Count));
            }
            if (_confirmationFileList.Count == 0)
                return null;

            string confirmationFile = _confirmationFileList[0];
            _transport.Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("solriTor", "StartConfirmRead"), confirmationFile));
            switch (_dataFormat)
            {
                case SyncDataFormat.TXT:
                    _conformationReader = new ConformationReaderTXT(_transport);
                    break;
                default:
                    _conformationReader = new ConformationReaderXML(_transport);
                    break;
            }
            _conformationReader.Init(confirmationFile);
            DataSet dataSet = _conformationReader.GetConformation(_rules.GetConfirmDSSchema());
            // A confirmation without data is passed over.
            if (dataSet == null)
            {
                UpdateConfirmationLog(null);
                return GetConformation();
            }
            return dataSet;
        }

        /// <summary>
        /// The confirmation at the head of the list is processed: its reader is closed and it
        /// leaves the list. Its package stays pending in the file log until UpdateLog completes it.
        /// </summary>
        public override void UpdateConfirmationLog(object obj)
        {
            if (_conformationReader != null)
                _conformationReader.CloseFile();
            if (_confirmationFileList != null && _confirmationFileList.Count > 0)
                _confirmationFileList.RemoveAt(0);
            _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("solriTor", "UpdateConfirmationLogOk"));
        }

        /// <summary>
        /// As in 1.2.1 there is no log to clear after a data pass: packages are completed by
        /// UpdateLog.
        /// </summary>
        public override void ClearLog(object obj)
        {
        }

        /// <summary>
        /// Deletes files older than the retention period by the transport's file masks, keeping
        /// the logs, exactly as protocol 1.2.1 does.
        /// </summary>
        public override void CheckOldFilesbyFileMask(string folderPath, TimeSpan retentionPeriod)
        {
            new Version_1_2_1(_transport, _contextNodeId).CheckOldFilesbyFileMask(folderPath, retentionPeriod);
        }

        /// <summary>
        /// Merges another copy of the file log into distPath: packages missing there are added, and
        /// a package completed in either copy is completed.
        /// </summary>
        public override void MergeLog(string sourcePath, string distPath)
        {
            using (ObmetroLocker.Create(Path.GetFullPath(distPath), 600000))
            {
                if (!File.Exists(distPath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(distPath)));
                    File.Copy(sourcePath, distPath);
                }
                else if (_dataFormat == SyncDataFormat.TXT)
                {
                    DataTable dist = ReadTxtLog(distPath);
                    foreach (DataRow row in ReadTxtLog(sourcePath).Rows)
                    {
                        DataRow same = null;
                        foreach (DataRow distRow in dist.Rows)
                            if (distRow["Creator"].ToString().Equals(row["Creator"].ToString(), StringComparison.OrdinalIgnoreCase) && distRow["Dir"].ToString() == row["Dir"].ToString())
                                same = distRow;
                        if (same == null)
                            dist.ImportRow(row);
                        else if (row["Status"].ToString().Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase))
                            same["Status"] = bool.TrueString;
                    }
                    WriteTxtLog(dist, distPath);
                }
                else
                {
                    XmlDocument source = new XmlDocument();
                    XmlDocument dist = new XmlDocument();
                    source.XmlResolver = null;
                    dist.XmlResolver = null;
                    source.Load(sourcePath);
                    dist.Load(distPath);
                    foreach (XmlNode section in source.DocumentElement.SelectNodes("*"))
                    {
                        XmlNode distSection = dist.DocumentElement.SelectSingleNode(section.Name) ?? dist.DocumentElement.AppendChild(dist.CreateElement(section.Name));
                        foreach (XmlElement package in section.SelectNodes("*"))
                        {
                            XmlElement distPackage = (XmlElement)distSection.SelectSingleNode(package.Name);
                            if (distPackage == null)
                                distSection.AppendChild(dist.ImportNode(package, true));
                            else if (package.GetAttribute("completed") == "true")
                                distPackage.SetAttribute("completed", "true");
                        }
                    }
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = Settings.Instance<SyncTransportSettings>().GetEncoding();
                    settings.Indent = true;
                    using (XmlWriter xmlWriter = XmlWriter.Create(distPath, settings))
                        dist.Save(xmlWriter);
                }
            }
        }

        /// <summary>
        /// Every package is listed in the file log and completed once read, so there is no earlier
        /// load to compare with: all listed files are to be loaded.
        /// </summary>
        public override bool LoadedFiles(List<string> pathList, object objectList)
        {
            return true;
        }

        #region TXT file log

        /// <summary>
        /// One entry per TOMT line with status False whose folder exists, pairing the folder path
        /// with all files in it.
        /// </summary>
        private List<KeyValuePair<string, List<string>>> AnalyseFileLog_Version_3_0_1_TXT(object tablesArray)
        {
            List<KeyValuePair<string, List<string>>> retList = new List<KeyValuePair<string, List<string>>>();
            foreach (DataRow row in ReadTxtLog(Path.Combine(_workDir, TxtFileLogName)).Rows)
            {
                if (!row["Creator"].ToString().Equals("ToMT", StringComparison.OrdinalIgnoreCase) ||
                    !row["Status"].ToString().Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase))
                    continue;
                string dirName = string.Format("{0}{1}ToMT{1}{2}{1}", _workDir, Path.DirectorySeparatorChar, row["Dir"]);
                if (!Directory.Exists(dirName))
                    _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "DirectoryNotExist"), dirName));
                else
                    retList.Add(new KeyValuePair<string, List<string>>(dirName, new List<string>(Directory.GetFiles(dirName))));
            }
            _transport.Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("solriTor", "FindNotLoadFile"), retList.Count));
            return retList;
        }

        /// <summary>
        /// Marks every pending ToMT package as completed, whatever the argument is, as the XML log
        /// does.
        /// </summary>
        private void UpdateLog_TXT(string fileName)
        {
            string path = Path.Combine(_workDir, TxtFileLogName);
            if (!File.Exists(path))
                return;
            DataTable table = ReadTxtLog(path);
            foreach (DataRow row in table.Rows)
                if (row["Creator"].ToString().Equals("ToMT", StringComparison.OrdinalIgnoreCase))
                    row["Status"] = bool.TrueString;
            WriteTxtLog(table, path);
            _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("solriTor", "updateLogStatus"));
        }

        private bool InsertToLog_3_0_1_TXT(string fileNameWithoutExt)
        {
            string path = Path.Combine(_workDir, TxtFileLogName);
            try
            {
                DataTable table = ReadTxtLog(path);
                table.Rows.Add("FROMMT", fileNameWithoutExt, bool.FalseString);
                WriteTxtLog(table, path);
            }
            catch (Exception exception)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorUpdateLogFile") + path, exception);
                return false;
            }
            return true;
        }

        private DataTable ReadTxtLog(string path)
        {
            SyncTransportSettings settings = _transport.SettingsGetUniqueInstance();
            return FilelogHelper.ReadTXTObjects(path, settings.GetEncoding(), settings.GetTXTColumnsSeparator());
        }

        /// <summary>
        /// Writes the lines split by the settings' separator or, for "FixedLength", padded to 10,
        /// 30 and 6 characters, with a header line when ExportTXTFields is set.
        /// </summary>
        private void WriteTxtLog(DataTable table, string path)
        {
            SyncTransportSettings settings = _transport.SettingsGetUniqueInstance();
            string separator = settings.GetTXTColumnsSeparator();
            using (ObmetroLocker.Create(path))
            using (StreamWriter writer = new StreamWriter(path, false, settings.GetEncoding()))
            {
                if (settings.ExportTXTFields)
                    writer.WriteLine(TxtLogLine("Creator", "Dir", "Status", separator));
                foreach (DataRow row in table.Rows)
                    writer.WriteLine(TxtLogLine(row[0].ToString(), row[1].ToString(), row[2].ToString(), separator));
            }
        }

        private static string TxtLogLine(string creator, string dir, string status, string separator)
        {
            if (separator == "FixedLength")
                return creator.PadRight(10) + dir.PadRight(30) + status.PadRight(6);
            return creator + separator + dir + separator + status;
        }

        #endregion
    }
}
