/*
 * Streams business objects into one XML file per sync group. Init opens the file and a root
 * element named after the group. Each WriteObjects call writes the DataSet's rows under a wrapper
 * element named after the DataSet. Close ends the open elements, or on error deletes the partial
 * file. _prevBOName tracks the open wrapper, so consecutive objects with the same DataSet name
 * share it. With ExportBonusesAsPreorder on, bonuses are renamed preorders and a following
 * preorders object continues the same wrapper.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.IO;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization {
    internal class ObjectWriterXML : ObjectWriter {
        /// <summary>
        /// Null until Init succeeds and again after CloseFile.
        /// </summary>
        protected XmlWriter _xmlWriter;
        /// <summary>
        /// Set by Init for timestamped document files; enables size and innercode tracking in
        /// WriteObjects.
        /// </summary>
        private bool _isDoc = false;

        public ObjectWriterXML(SyncTransport transport) : base(transport) { }

        /// <summary>
        /// If finishing the file throws, the error is logged and false is returned without calling
        /// base.Close.
        /// </summary>
        public override bool Close(bool errorReason) {
            try {
                CloseFile(errorReason);
            } catch (Exception e) {
                _transport.Log(LogLevel.Error, e.Message, e);
                return false;
            }
            _busObj = null;
            return base.Close(errorReason);
        }

        private void CloseFile(bool errorReason) {
            // On an error close, the writer is closed without ending its elements and the partial
            // file at FileName is deleted.
            if (errorReason && _xmlWriter != null) {
                _xmlWriter.Close();
                _xmlWriter = null;
                if (File.Exists(FileName))
                    File.Delete(FileName);
            } 
            else if (_xmlWriter != null) {
                // A non-empty _prevBOName means a wrapper is open; it is ended before the root
                // element.
                if (!string.IsNullOrEmpty(_prevBOName))
                    _xmlWriter.WriteEndElement();
                
                _xmlWriter.WriteEndElement();
                _xmlWriter.WriteEndDocument();
                _xmlWriter.Close();
                _xmlWriter = null;
            }
        }

        private bool Init(string xmlFile, string startElement) {
            try {
                // A repeated Init for the same path keeps the current writer and returns true
                // without logging.
                if (xmlFile == _currentPath)
                    return true;
                _currentPath = xmlFile;
                var cfg = new XmlWriterSettings();
                cfg.Encoding = Settings.Instance<SyncTransportSettings>().GetEncoding();
                cfg.Indent = true;
                _xmlWriter = XmlWriter.Create(xmlFile, cfg);
                _xmlWriter.WriteStartDocument();
                // The root element stays open until CloseFile ends it.
                _xmlWriter.WriteStartElement(startElement);
            } catch (Exception ex) {
                _transport.Log(LogLevel.Error,
                               ResourcesManager.Instance().GetMember("solriTor", "ObjectWriterInitUnsuccessfully", true),
                ex);
                return false;
            }
            _transport.Log(LogLevel.Info,
                           string.Format(
                               ResourcesManager.Instance().GetMember("solriTor", "ObjectWriterInitSuccessfully", true), xmlFile));
            return true;
        }

        public override bool WriteObjects(object BisObject) {
            if (!base.WriteObjects(BisObject))
            return false;
            try {
                if (_prevBOName != _busObj.DataSetName) {
                    // The wrapper switch is skipped only when bonuses go out as preorders and a
                    // preorders object follows bonuses. Its rows then join the wrapper already
                    // opened as preorders, and _prevBOName stays bonuses.
                    if (!Settings.Instance<SyncTransportSettings>().ExportBonusesAsPreorder || !(_prevBOName == "bonuses" && _busObj.DataSetName == "preorders")) {
                        if (!string.IsNullOrEmpty(_prevBOName))
                            _xmlWriter.WriteEndElement();
                        _prevBOName = _busObj.DataSetName;

                        // An empty object opens no wrapper and clears _prevBOName, so neither
                        // CloseFile nor the next call ends an element that was never started.
                        if (_busObj.Tables[0].Rows.Count > 0)
                            _xmlWriter.WriteStartElement(_busObj.DataSetName.ToLower() == "bonuses" && Settings.Instance<SyncTransportSettings>().ExportBonusesAsPreorder ? "preorders" : _busObj.DataSetName);
                        else 
                            _prevBOName = string.Empty;
                    }
                }

                // Any stops at the first row that fails, so the remaining rows are not written.
                if (_busObj.Tables[0].Rows.Cast<DataRow>().Any(row => !WriteXml(row))) {
                    return false;
                }

                // Flushing first lets the file length read below include this object's rows.
                _xmlWriter.Flush();

                if (_isDoc) {
                    TotalBytes = new FileInfo(_currentPath).Length;
                    // The innercode of every row is converted to Int64; a failed conversion is
                    // handled by the catch below.
                    if (_busObj.Tables[0].Columns.Contains("innercode")) {
                        _innerIDs.AddRange(from DataRow row in _busObj.Tables[0].AsEnumerable() select Convert.ToInt64(row["innercode"]));
                    }
                }
            } catch (Exception ex) {
                _transport.Log(LogLevel.Error,
                               ResourcesManager.Instance().GetMember("solriTor", "ErrorWriteObject", true),ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes a row as an element, then nests inside it the rows of each relation whose parent
        /// is this table, recursing to any depth.
        /// </summary>
        private bool WriteXml(DataRow row) {
            try {
                _xmlWriter.WriteStartElement(row.Table.TableName.ToLower() == "bonus" && Settings.Instance<SyncTransportSettings>().ExportBonusesAsPreorder ? "preorder" : row.Table.TableName);

                foreach (DataColumn column in row.Table.Columns.Cast<DataColumn>().OrderBy(c => c.ColumnMapping != MappingType.Attribute)) {
                    try {
                        // Columns with any other mapping, such as hidden ones, fall through and
                        // are not written.
                        switch (column.ColumnMapping) {
                            // Attributes must be written before any child element, so attribute
                            // columns are taken first, keeping their order among themselves.
                            case MappingType.Attribute:
                                _xmlWriter.WriteAttributeString(column.ColumnName, row[column].ToString());
                                break;
                            case MappingType.Element:
                                _xmlWriter.WriteElementString(column.ColumnName, row[column].ToString());
                                break;
                        }
                    } catch (Exception ex) {
                        // Every column of the row is listed as name : value; pairs for the log.
                        // The exception is then rethrown, so the outer handler logs again and
                        // returns false.
                        var errorValue = row.Table.Columns.Cast<DataColumn>()
                            .Aggregate(string.Empty,
                                       (current, col) => current + (col.ColumnName + " : " + row[col].ToString() + "; "));
                        _transport.Log(LogLevel.Error,
                                       string.Format(
                                           ResourcesManager.Instance().GetMember("solriTor", "ErrorWritingDataToXML", true),
                                           row.Table.TableName, errorValue, column.ColumnName, row[column]), ex);
                        throw;
                    }
                }

                // These queries are lazy: child rows are taken relation by relation in the
                // DataSet's relation order, and Any stops at the first child that fails.
                IEnumerable<DataRelation> childRelations = from relation in _busObj.Relations.Cast<DataRelation>()
                                                           where relation.ParentTable == row.Table
                                                           select relation;
                var childRows = from relation in childRelations
                                from childRow in row.GetChildRows(relation)
                                select childRow;


                if (childRows.Any(childRow => !WriteXml(childRow)))
                {
                    return false;
                }

                _xmlWriter.WriteEndElement();
            } catch (Exception ex) {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "ErrorWriteDataToXml", true), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The root element takes the group name. When the group is not ReWrite and the flag is
        /// set, the file name gets a yyyyMMddHHmmss stamp, optionally followed by an underscore and
        /// a random number from 0 to 999, then .xml.
        /// </summary>
        public override bool Init(SyncGroup syncGrp, string workDir, InsertToLog insertToLog, bool useReWriteFlag) {
            base.Init(syncGrp, workDir, insertToLog, useReWriteFlag);
            var elName = syncGrp.Name;
            var file = syncGrp.Name;

            if (_isDoc = syncGrp.ReWrite ? false : useReWriteFlag) {
                file += DateTime.Now.ToString("yyyyMMddHHmmss");
                if (Settings.Instance<SyncTransportSettings>().UseMillisecondsInDocName)
                    file = file + "_" + new Random().Next(1000).ToString(CultureInfo.InvariantCulture);
                Closed += insertToLog;
            }

            file += ".xml";
            // workDir is joined without a separator, so it must already end with one.
            string path = workDir + file;
            if (!Init(path, elName))
                return false;

            return true;
        }
    }
}
