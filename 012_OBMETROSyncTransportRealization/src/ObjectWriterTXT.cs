/*
 * Exports a DataSet-based business object into delimited or fixed-width text files, one file per
 * TXT table name in the sync configuration. WriteObjects rebuilds the layout through
 * CreateFileTable whenever the DataSet name differs from the previous object's. CreateFileTable
 * walks the SyncTable tree, merging tables that share a TXT name into one column set and copying
 * parent key columns into child tables. InsertRow then flattens each source row and its related
 * child rows into _dstTXT, carrying parent key values down. WriteToTXT creates or appends the
 * files. One of the Init overloads must run first, since that is where _dstTXT and _path are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OBMETRO.SharedInterfaces.Realization;
using System.Data;
using Wintellect.PowerCollections;

namespace OBMETRO.SyncTransport.Realization {
    /// <summary>
    /// Keeps one in-memory DataTable per output file name in _dstTXT; the layouts come from the
    /// SyncTable configuration, not from the source DataSet.
    /// </summary>
    internal class ObjectWriterTXT : ObjectWriter {
        private SyncObject _syncObj;
        private DataSet _dstTXT;
        /// <summary>
        /// Set to true only by the two-argument constructor; CreateFileTable then deletes a
        /// leftover file only when _existInFilters is also true.
        /// </summary>
        private bool _impDocs = false;
        private bool _existInFilters = false;
        private string _fileName = string.Empty;
        private string _path;
        /// <summary>
        /// Key name/value pairs collected by InsertRow for the row being flattened. WriteObjects
        /// clears it after each root row, so keys do not carry over to the next root row.
        /// </summary>
        private readonly List<Pair<string, string>> _pkList = new System.Collections.Generic.List<Pair<string, string>>();
        public ObjectWriterTXT(SyncTransport transport) : base(transport) { }
        
        public ObjectWriterTXT(SyncTransport transport, bool existInFilters) : base(transport) { 
        _impDocs = true; _existInFilters=existInFilters;
        }
        
        public override bool WriteObjects(object BisObject) {
            if (!base.WriteObjects(BisObject))
                return false;

            // The configuration travels in the DataSet's ExtendedProperties under "SyncObject";
            // the cast throws if that entry is missing or of another type.
            _syncObj = (SyncObject)_busObj.ExtendedProperties["SyncObject"];

            // The first table of the DataSet is taken as the root and matched to its configuration
            // table by XML name.
            SyncTable table = _syncObj.GetTableByXMLName(_busObj.Tables[0].TableName);
            if (_prevBOName != _busObj.DataSetName) {
                _prevBOName = _busObj.DataSetName;
                // DataSet.Clear empties rows but keeps tables, so layouts from earlier objects
                // stay in _dstTXT; WriteToTXT skips them because they have no rows.
                _dstTXT.Clear();

                List<DataColumn> columns = new List<DataColumn>();
                Dictionary<string, List<Pair<string,int>>> pkColumns = new Dictionary<string, List<Pair<string,int>>>();
                // The root is built with createTable true so it gets its own table; the two lists
                // passed here are only scratch space for the recursion.
                if (!CreateFileTable(table, ref columns, ref pkColumns, true))
                    return false;
            }
            else
                _dstTXT.Clear();

            // Shared by every row of this object; maps a text table name to the parent key values
            // its rows must carry.
            Dictionary<string, List<Pair<string, string>>> pkValues = new Dictionary<string, List<Pair<string, string>>>();
            foreach (DataRow row in _busObj.Tables[0].Rows) {
                InsertRow(row, table, ref pkValues, false);
                _pkList.Clear();
            }

            WriteToTXT(_syncObj);

            return true;
        }

        /// <summary>
        /// Builds layouts depth first. A child with its parent's TXT name adds its fields to the
        /// parent's column list; any other child gets its own table. Example: root A (file a, key
        /// id, field name) with child B (file a, field qty) and child C (file c, field sum) gives
        /// table a with id, name, qty and table c with sum and then id.
        /// </summary>
        private bool CreateFileTable(SyncTable syncTable, ref List<DataColumn> parentColumns, ref Dictionary<string, List<Pair<string,int>>> pkColumns, bool createTable) {
            List<DataColumn> columns = new List<DataColumn>();
            List<Pair<string, int>> pk = new List<Pair<string, int>>();
            // When merging, the caller's list is reused so the added fields end up in the parent's
            // table.
            if (!createTable)
                columns = parentColumns;
            if (syncTable.Fields.Count != 0) {
                foreach (SyncTableField field in syncTable.Fields) {
                    DataColumn dc = new DataColumn(field.TXTName);
                    dc.MaxLength = field.TXTLength;
                    columns.Add(dc);

                    if (field.PrimaryKey) {
                        pk.Add(new Pair<string, int>(field.TXTName,field.TXTLength));
                    }
                }
            }

            // Each direct child's TXT name is mapped to this table's key fields; a later table
            // with a child of the same name replaces that entry.
            if (pk.Count != 0) {
                foreach (SyncTable st in syncTable.Tables) {
                    pkColumns[st.TXTName] = pk;
                }
            }

            foreach (SyncTable st in syncTable.Tables) {
                if (st.TXTName == syncTable.TXTName) {
                    // Same-name children recurse with createTable false and append to the current
                    // list.
                    if (!CreateFileTable(st, ref columns, ref pkColumns, false))
                        return false;
                }
                else {
                    if (!CreateFileTable(st, ref parentColumns, ref pkColumns, true))
                        return false;
                }
            }

            if (createTable) {
                // A layout built for the first time starts a fresh file: a leftover file is deleted
                // so WriteToTXT creates it and writes the header instead of appending.
                string path = _path + "\\" + syncTable.TXTName + ".txt";
                bool built = _dstTXT.Tables.Contains(syncTable.TXTName);
                // Document imports delete a leftover file only when created with existInFilters
                // true; other exports delete it whenever the layout is new.
                if (_impDocs) {
                    if (!built && _existInFilters && File.Exists(path))
                        File.Delete(path);
                }
                else
                    if (!built && File.Exists(path))
                        File.Delete(path);

                DataTable dt = new DataTable(syncTable.TXTName);
                foreach (DataColumn col in columns) {
                    dt.Columns.Add(col);
                }

                // If a table with that name already exists, the freshly built one is discarded, so
                // the first layout for a file name wins.
                if (!_dstTXT.Tables.Contains(dt.TableName))
                    _dstTXT.Tables.Add(dt);

                columns.Clear();

                // Children are built before their parent, so when the root's table is added every
                // descendant table exists. This pass then appends each missing parent key column,
                // sized by the key field's TXTLength.
                foreach (KeyValuePair<string, List<Pair<string, int>>> pair1 in pkColumns) {
                    DataTable tmp = _dstTXT.Tables[pair1.Key];
                    if (tmp != null) {
                        foreach (Pair<string, int> pair2 in pair1.Value) {
                            if (!tmp.Columns.Contains(pair2.First)) {
                                DataColumn col = new DataColumn(pair2.First);
                                col.MaxLength = pair2.Second;
                                tmp.Columns.Add(col);
                            }
                        }
                    }
                }
            }
            else
                parentColumns = columns;
            return true;
        }

        public string FileName {
            get {
                return _fileName;
            }
            set {
                _fileName = value;
            }
        }

        /// <summary>
        /// Copies one source row into its text table, then recurses over the rows of every relation
        /// whose parent is this row's table. The row is added only after its children, so in a
        /// shared file the child rows come before their parent. insPK says whether the inherited
        /// key entry for this table must be kept for sibling rows.
        /// </summary>
        private bool InsertRow(DataRow row, SyncTable syncTable, ref Dictionary<string, List<Pair<string, string>>> pkValue, bool insPK) {
            DataRow newRow = null;    
            if (syncTable.Fields.Count != 0) {
                newRow = _dstTXT.Tables[syncTable.TXTName].NewRow();
                foreach (DataColumn rowColumn in row.Table.Columns) {
                    // Only element-mapped columns are copied; other mappings and columns with no
                    // configured field are dropped.
                    if (rowColumn.ColumnMapping != MappingType.Element)
                        continue;
                    SyncTableField field = syncTable.GetFieldByXMLName(rowColumn.ColumnName);
                    if (field != null) {
                        newRow[field.TXTName] = row[rowColumn];
                        if (field.PrimaryKey) {
                            // Key values are stored as strings for copying into descendant rows.
                            _pkList.Add(new Pair<string,string>(field.TXTName, row[rowColumn].ToString()));
                        }
                    }
                }
            }
            
            foreach (DataRelation relation in _busObj.Relations) {
                if (relation.ParentTable == row.Table) {
                    SyncTable childSyncTable = _syncObj.GetTableByXMLName(relation.ChildTable.TableName);
                    // A child with this table's TXT name writes into the same file. It receives a
                    // snapshot of the keys collected so far, which replaces any earlier snapshot
                    // under that name.
                    if (syncTable.TXTName == childSyncTable.TXTName) {
                        DataRow[] childRows = row.GetChildRows(relation);
                        if (childRows.Length != 0) {
                            if (pkValue.ContainsKey(syncTable.TXTName)) {
                                pkValue.Remove(syncTable.TXTName);
                            }
                            // A copy is stored, so later additions to _pkList do not change what
                            // these children receive.
                            pkValue.Add(syncTable.TXTName, new List<Pair<string, string>>(_pkList));
                            for (int i = 0; i < childRows.Length; i++) {
                                // With insPK true the entry survives each child's use, so every
                                // sibling gets the same key values.
                                if (!InsertRow(childRows[i], childSyncTable, ref pkValue, true))
                                    return false;
                            }
                        }
                    } else {
                        // Children in other files recurse with insPK false, so each one consumes
                        // the key entry for its own table name.
                        foreach (DataRow childRow in row.GetChildRows(relation)) {
                            if (!InsertRow(childRow, childSyncTable, ref pkValue, false))
                                return false;
                        }
                    }
                }
            }

            if (newRow != null) {
                // Inherited keys go only into columns the layout has; for example, entry (id,
                // "17") sets column id to "17" when the table contains id.
                if (pkValue.ContainsKey(syncTable.TXTName)) {
                    foreach (var value in pkValue[syncTable.TXTName]) {
                        if (newRow.Table.Columns.Contains(value.First))
                            newRow[value.First] = value.Second;
                    }
                    // Without insPK the entry is removed once this row has used it.
                    if (!insPK)
                        pkValue.Remove(syncTable.TXTName);
                }
                if (syncTable.Fields.Count != 0)
                    _dstTXT.Tables[syncTable.TXTName].Rows.Add(newRow);
            }
            return true;
        }

        /// <summary>
        /// Setup without a sync group: it skips base.Init, uses the directory directly as the
        /// output path and always attaches the log handler.
        /// </summary>
        public void Init(string fullWorkDir, InsertToLog insertToLog) {
            _dstTXT = new DataSet();
            _path = fullWorkDir;
            Closed += insertToLog;
        }

        public override bool Init(SyncGroup syncGrp, string workDir,
            InsertToLog insertToLog, bool useReWriteFlag) {
            base.Init(syncGrp, workDir, insertToLog, useReWriteFlag);
            _path = workDir;
            _dstTXT = new DataSet();
            // A non-rewrite group with the flag set writes into a new timestamped folder. _path
            // becomes workDir, then the prior _currentPath, a backslash, the group name and a
            // yyyyMMddHHmmss stamp, and the folder is created if it is absent. The log handler is
            // attached only in this case.
            if (!syncGrp.ReWrite && useReWriteFlag) {
                _currentPath = _path += _currentPath + "\\" + syncGrp.Name + DateTime.Now.ToString("yyyyMMddHHmmss");
                Closed += insertToLog;
                if (!Directory.Exists(_path))
                    Directory.CreateDirectory(_path);
            } 
            else
                _currentPath = _path;
            return true;
        }

        /// <summary>
        /// Writes each layout table that belongs to this object and has rows to
        /// _path/&lt;table&gt;.txt, appending when the file exists and creating it otherwise.
        /// </summary>
        private void WriteToTXT(SyncObject syncObj) {
            foreach (DataTable dt in _dstTXT.Tables) {
                SyncTable st = syncObj.GetTableByTXTName(dt.TableName);
                if (st != null) {
                    if (dt.Rows.Count != 0 ) {
                        string path = _path+"//"+dt.TableName+".txt";
                        FileMode fileMode = File.Exists(path) ? FileMode.Append : FileMode.Create;
                        using (FileStream fs = new FileStream(_path + "//" + dt.TableName + ".txt", fileMode))
                        using (StreamWriter sw = new StreamWriter(fs, _transport.SettingsGetUniqueInstance().GetEncoding())) {
                            int i = 0;
                            string fieldName = "";
                            string txtColumnsSeparator = _transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator();
                            // A setting of FixedLength means no delimiter; values are then
                            // space-padded to the column's MaxLength.
                            string separator = txtColumnsSeparator=="FixedLength"?"":_transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator();

                            if (_transport.SettingsGetUniqueInstance().ExportTXTFields) {
                                // A header of column names is written only to a newly created
                                // file, and only when ExportTXTFields is set.
                                if (fileMode == FileMode.Create) {
                                    foreach (DataColumn dc in dt.Columns) {
                                        int currLen;
                                        // In fixed width each header name is padded to MaxLength.
                                        // Math.Max keeps the padding at zero when the name is
                                        // longer; for example, MaxLength 10 with name code gives
                                        // six spaces.
                                        if (separator.Length == 0)
                                            currLen = Math.Max(0, dc.MaxLength - dc.ColumnName.Length);
                                        else
                                            currLen = 0;

                                        if (i < dt.Columns.Count - 1)
                                            fieldName =fieldName + dc.ColumnName + new string(' ',currLen) + separator;
                                        else
                                            fieldName =fieldName + dc.ColumnName + new string(' ',currLen);
                                        i++;
                                    }
                                    sw.WriteLine(fieldName);
                                }
                            }

                            int count = 0;
                            // Each write ends its last row without a line break, so an append
                            // first finishes that line.
                            if (fileMode == FileMode.Append)
                                sw.WriteLine("");

                            foreach (DataRow row in dt.Rows) {
                                string rowString = "";
                                object[] itemArray = row.ItemArray;
                                i = 0;
                                foreach (DataColumn dc in dt.Columns) {
                                    // Values are trimmed and line breaks become spaces, so each
                                    // record stays on one line.
                                    string tmp = itemArray[i].ToString().Trim().Replace("\r\n"," ").Replace("\r"," ").Replace("\n"," ");

                                    int currLen;
                                    // Fixed-width example: MaxLength 8 and value 42 give 42
                                    // followed by six spaces.
                                    if (separator.Length == 0)
                                        currLen = dc.MaxLength - tmp.Length;
                                    else {
                                        currLen = 0;
                                        // Semicolons inside values are turned into commas and the
                                        // delimiter into a space so neither is read as the delimiter.
                                        tmp = tmp.Replace(";", ",").Replace(separator, " ");
                                    }

                                    if (i < dt.Columns.Count - 1)
                                        rowString = rowString + tmp + new string(' ', currLen) + separator;
                                    else
                                        rowString = rowString + tmp + new string(' ', currLen);
                                    i++;
                                }
                                // The final row is written without a newline, which the append
                                // branch above relies on.
                                if (count < dt.Rows.Count - 1)
                                    sw.WriteLine(rowString);
                                else
                                    sw.Write(rowString);
                                count++;
                            }
                            sw.Close();
                            fs.Close();
                        }
                    }
                }
            }
        }
    }
}
