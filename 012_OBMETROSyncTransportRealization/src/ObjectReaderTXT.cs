/*
 * Loads a business object's data from a folder of text files, one file per text table name, and
 * hands it out as DataSet packages. Init first builds an empty DataTable for each text table from
 * the file headers or the sync field list. ReadData then splits every line into those tables,
 * either by the configured separator or by fixed column widths. ReadObjectPackages walks the root
 * table row by row, keeping its place in _counter between calls, and copies each row into a fresh
 * clone of the business object. It pulls matching child rows through recursive LoadData using
 * quoted primary-key conditions, then runs each package through the inherited filters and the
 * processing context. Init must succeed before any read, and the header cache _fileColumns is
 * shared by table creation, line parsing and header checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using Wintellect.PowerCollections;



namespace OBMETRO.SyncTransport.Realization
{
    internal class ObjectReaderTXT: ObjectReader
    {
        // Общее количество строк из таблицы с которой ведется основная работа
        private int _countRowsMainTable; 
        /// <summary>
        /// Index of the next root-table row to copy into a package. It persists across
        /// ReadObjectPackages calls, so each package continues where the last stopped, and it is
        /// reset to 0 by Init and whenever a call runs with package size 0.
        /// </summary>
        private int _counter;
        /// <summary>
        /// Folder holding the text files; each table's data is read from
        /// &lt;folder&gt;\&lt;TXTName&gt;.txt.
        /// </summary>
        private string _path;

        /// <summary>
        /// Taken from the business object's "SyncObject" extended property; used to look up sync
        /// tables by XML or text name.
        /// </summary>
        private SyncObject _syncObj;
        /// <summary>
        /// The sync table whose XML name matches the business object's first table; its rows drive
        /// the packaging.
        /// </summary>
        private SyncTable _rootTable;

        /// <summary>
        /// Parsed file contents, with one DataTable per distinct text table name and string columns
        /// named by TXTName, each limited to the field's TXTLength.
        /// </summary>
        private DataSet _dstTXT;
        // Только для которых имещются файлы
        private readonly Dictionary<string, List<string>> _fileColumns = new Dictionary<string, List<string>>();
        /// <summary>
        /// Zero-based positions of fields in the current file whose header is not a field of the
        /// sync table; ReadData skips those positions. The list is cleared for every file.
        /// </summary>
        private readonly List<uint> _unknownColumns = new List<uint>();
        
        
        public ObjectReaderTXT(SyncTransport transport)
            : base(transport)
        {
        }

        #region IObjectReader Members

        public override string CurrentBOName()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the inherited PackageSize; a size of 0 never triggers the count break, so all
        /// remaining root rows go into one package.
        /// </summary>
        public override DataSet ReadObject()
        {
            return ReadObjectPackages(PackageSize);
        }

        public DataSet ReadObjectPackages(int packageSize)
        {
            // Rows taken into the current package; reset when a processed package comes back
            // empty, so the search carries on.
            int count = 0;

            // The reader only drives the loop, while the row actually copied is Rows[_counter].
            // Because the same reader keeps advancing across retries, one call never tries more
            // rows than the table holds.
            using (var dataReader = _dstTXT.Tables[_rootTable.TXTName].CreateDataReader())
            {
                while (true)
                {
                    // Clone copies only the schema, so every attempt starts with empty tables
                    // under their original XML names.
                    _returnObj = _busObj.Clone();
                    // Paired with EndLoadData after the rows are in; LoadDataRow runs with
                    // notifications and index maintenance suspended in between.
                    _returnObj.Tables[0].BeginLoadData();

                    while (dataReader.Read())
                    {
                        // Stops once every root row has been consumed by this or earlier calls;
                        // for example, with 10 rows and _counter at 10, nothing more is read.
                        if (!dataReader.HasRows || _dstTXT.Tables[_rootTable.TXTName].Rows.Count == _counter)
                            break;

                        count++;
                        // Values are placed by column position in the package's first table;
                        // columns with no mapped text field stay null.
                        var strings = new Object[_returnObj.Tables[0].Columns.Count];
                        var ConditionPK = new Dictionary<string, string>();
                        foreach (DataColumn column in _returnObj.Tables[0].Columns)
                        {
                            var syncField = _rootTable.GetFieldByXMLName(column.ColumnName);
                            if (syncField != null)
                                if (_dstTXT.Tables[_rootTable.TXTName].Columns.Contains(syncField.TXTName))
                                {
                                    // The value is read by the field's text column name.
                                    var str = _dstTXT.Tables[_rootTable.TXTName].Rows[_counter][syncField.TXTName].ToString();

                                    var index = _returnObj.Tables[0].Columns.IndexOf(syncField.XMLName);
                                    strings[index] = str;

                                    // для условия дочерних записей - собирается значение первичного ключа в ConditionPK
                                    if (syncField.PrimaryKey)
                                    {
                                        // A missing or empty key part is stored as an empty
                                        // string, which LoadData turns into a ='' test and counts
                                        // as empty.
                                        if (string.IsNullOrEmpty(str))
                                        {
                                            str = "";
                                        }
                                        else
                                        {
                                            // A value is quoted for a Select filter, with inner
                                            // apostrophes doubled, so O'Neil becomes 'O''Neil'.
                                            str = "'" + str.Replace("'", "''") + "'";
                                        }
                                        // Keyed by text column name, because LoadData matches
                                        // these keys against the child table's text columns.
                                        ConditionPK.Add(syncField.TXTName, str);
                                    }
                                }
                        }

                        // Advanced before child loading so the position is already past this row
                        // when the package returns.
                        _counter++;

                        // Adds the row as unchanged; if the table has a primary key and a row with
                        // that key exists, that row is overwritten instead.
                        var rowToAdd = _returnObj.Tables[0].LoadDataRow(strings, LoadOption.OverwriteChanges);

                        // загрузка данных подчиненных таблиц
                        if (_rootTable.Tables.Count != 0 && CheckCode(rowToAdd))
                            foreach (SyncTable table in _rootTable.Tables)
                                LoadData(table, rowToAdd, ConditionPK);

                        // With a package size of 100, the loop stops after 100 rows, except when
                        // the root text table is "rests" and has a "period" field; then every
                        // remaining row goes into one package.
                        if (count == packageSize && packageSize != 0 &&
                            (_rootTable.TXTName != "rests" || !_rootTable.ContainsTXTField("period")))
                            break;
                    }

                    // An empty first table means no row was read at all.
                    if (_returnObj.Tables[0].Rows.Count != 0)
                    {
                        // переименование таблиц
                        foreach (DataTable table in _returnObj.Tables)
                        {
                            // Renaming must come after all LoadData calls, because LoadData finds
                            // tables by their plain XML names; for example, DataSetName "Orders"
                            // and table "Line" give "Orders_Line".
                            table.TableName = _returnObj.DataSetName + "_" + table.TableName;
                        }

                        _returnObj.Tables[0].EndLoadData();

                        if (_returnObj.ExtendedProperties["Action"] != null)
                        {
                            // For Create and Copy actions, rows are first narrowed by
                            // FilterOnlyNew before the common filters.
                            if ((ObmetroObjectAction) _returnObj.ExtendedProperties["Action"] == ObmetroObjectAction.Create ||
                                (ObmetroObjectAction) _returnObj.ExtendedProperties["Action"] == ObmetroObjectAction.Copy)
                                FilterOnlyNew();
                        }

                        // The filters run on every package in this fixed order before the
                        // processing context sees it.
                        FilterDoubles();

                        // проверка формата даты
                        CheckForDateFormat();

                        FilterByHash();

                        CheckFieldHasValue(null);

                        // The processing context may return a replacement DataSet or null; a null
                        // result is returned as is.
                        _returnObj = (DataSet) _processingContext.ProcessingFromXml(_returnObj);

                        // если в пакете нет данных, то ищется дальше пока данные не найдутся или файл не закончится
                        if (_returnObj != null && _returnObj.Tables[0].Rows.Count == 0)
                        {
                            count = 0;
                            continue;
                        }

                        // With no package size the whole table was read in one go, so the position
                        // resets and a later call starts again from the first row.
                        if (packageSize == 0)
                            _counter = 0;
                        return _returnObj;
                    }

                    // Nothing was read in this pass, so the file is exhausted.
                    if (count == 0)
                        break;
                }
            }

            if (packageSize == 0)
                _counter = 0;
            return null;
        }

        public override bool Init(object BisObject, string sourcePath)
        {
            // Stops at once if the base initialisation fails.
            if (!Init(BisObject))
                return false;

            // A new Init restarts packaging from the first root row.
            _counter = 0;
            try
            {
                var _syncGroup = _busObj.ExtendedProperties["SyncGroup"] as SyncGroup;

                // В данный момент, это папка с файлами TXT
                _path = Path.GetDirectoryName(sourcePath);
                _dstTXT = new DataSet();

                // When the sync group does not rewrite, files are read from a subfolder named
                // after the source file. For example, C:\data\export.xml gives C:\data\export,
                // which is created if missing.
                if (_syncGroup != null && !_syncGroup.ReWrite)
                {
                    _path = _path + "\\" + Path.GetFileNameWithoutExtension(sourcePath);
                    if (!Directory.Exists(_path))
                        Directory.CreateDirectory(_path);
                }
                

                _syncObj = (SyncObject)_busObj.ExtendedProperties["SyncObject"];
                // The root table must be resolved before CreateDatSetTable, which starts from it.
                _rootTable = _syncObj.GetTableByXMLName(_busObj.Tables[0].TableName);

                // Clears positions left over from an earlier Init.
                _unknownColumns.Clear();

                // создание датасета для считывания из txt файлов
                var parentColumns = new List<DataColumn>();
                // Maps a child's text table name to its parent's primary-key (name, length) pairs,
                // so parent keys can be added as linking columns.
                var pkColumns = new Dictionary<string, List<Pair<string, int>>>();

                // Structure must exist before ReadData, which iterates _dstTXT.Tables and relies
                // on _fileColumns filled here.
                CreateDatSetTable(_rootTable, ref parentColumns, ref pkColumns, true);

                ReadData();

                _loadDataTable = null;
            }
            catch (Exception ex)
            {
                // Any failure in path, structure or parsing is logged and reported as false, not
                // rethrown.
                _transport.Log(LogLevel.Error, "ObjectReaderTXT init unsuccessfully.", ex);
                return false;
            }
            _transport.Log(LogLevel.Info, "ObjectReaderTXT init successfully (business objects - " + _busObj.DataSetName + ").");
            return true;
        }

        #endregion

        #region загрузка данных в датасет 

        // метод считывает данные из _dst, фильтует их по условию и помещает в _returnObj
        private bool LoadData(SyncTable syncTable, DataRow parentRow, Dictionary<string, string> conditionPK)
        {
            // если синхронизируются постоянные ссылки
            if (syncTable.Fields.Count == 0)
            {
                // A table without fields gets one row per parent row and no file data, and its
                // children are loaded with the same key conditions.
                DataRow row = _returnObj.Tables[syncTable.XMLName].NewRow();

                // добавление колонок для связи строк между таблицами
                foreach (DataColumn column in parentRow.Table.Columns)
                {
                    // Each parent column is mirrored as an expression column <parent
                    // table>_<column> that reads through the parent relation; for example, parent
                    // "Head" with column "ID" gives "Head_ID" = Parent.ID. It is added only once
                    // per table.
                    var name = parentRow.Table.TableName + "_" + column.ColumnName;
                    if (!row.Table.Columns.Contains(name))
                    {

                        var dataColumn = new DataColumn(name, column.DataType);
                        dataColumn.Expression = "Parent." + column.ColumnName;

                        row.Table.Columns.Add(dataColumn);
                    }
                }
                // Links the row through the relation in the cloned schema, which the Parent.
                // expressions rely on.
                row.SetParentRow(parentRow);

                _returnObj.Tables[syncTable.XMLName].Rows.Add(row);

                foreach (SyncTable st in syncTable.Tables)
                {
                    if (!LoadData(st, row, conditionPK))
                        return false;
                }
            }
            else
            {
                // Builds a Select filter from the key parts that are columns of this table; for
                // example, {CODE:'A1', BRANCH:""} gives "CODE='A1' AND BRANCH=''" with countPK 2
                // and countNull 1.
                string StrGet = string.Empty;

                // получение условия для переданых параметров PK
                int countNull = 0; // колличество пустых полей первичного ключа
                int countPK = 0; // колличество полей первичного ключа
                foreach (KeyValuePair<string, string> pair in conditionPK)
                {
                    if (_dstTXT.Tables[syncTable.TXTName].Columns.Contains(pair.Key))
                    {
                        countPK++;
                        if (StrGet != string.Empty)
                            StrGet += " AND ";
                        if (pair.Value != "")
                            StrGet += pair.Key + "=" + pair.Value;
                        else
                        {
                            StrGet += pair.Key + "=''";
                            countNull++;
                        }
                    }
                }

                // Child rows are selected only if at least one matching key part has a value. When
                // no key is a column of this table, both counts are 0 and nothing loads, and a key
                // made only of empty values also loads nothing.
                if (countNull != countPK)
                {
                    DataRow[] rows = _dstTXT.Tables[syncTable.TXTName].Select(StrGet);
                    foreach (DataRow rwTXT in rows)
                    {
                        DataRow row = _returnObj.Tables[syncTable.XMLName].NewRow();
                        foreach (DataColumn txtDC in _dstTXT.Tables[syncTable.TXTName].Columns)
                        {
                            // Copies each text column that maps to a sync field into the XML-named
                            // column.
                            SyncTableField syncField = syncTable.GetFieldByTXTName(txtDC.ColumnName);
                            if (syncField != null)
                            {
                                row[syncField.XMLName] = rwTXT[syncField.TXTName];

                                // для условия дочерних записей - собирается значение первичного ключа в conditionPK
                                if (syncField.PrimaryKey)
                                {
                                    string str = null;
                                    if (string.IsNullOrEmpty(rwTXT[syncField.TXTName].ToString()))
                                    {
                                        str = "";
                                    }
                                    else
                                    {
                                        str = "'" + rwTXT[syncField.TXTName].ToString().Replace("'", "''") + "'";
                                    }
                                    // This row's keys are added for grandchildren and removed
                                    // after its children load. Otherwise Dictionary.Add would
                                    // throw on the next sibling row with the same key name.
                                    conditionPK.Add(txtDC.ColumnName, str);
                                }
                            }
                        }

                        // находим и дублируем колонки родительской таблицы, что бы можно было найти связку при экспорте и импорте
                        foreach (DataColumn dc in parentRow.Table.Columns)
                        {
                            if (!row.Table.Columns.Contains(parentRow.Table.TableName + "_" + dc.ColumnName))
                            {
                                var column = new DataColumn(parentRow.Table.TableName + "_" + dc.ColumnName, dc.DataType);
                                column.Expression = "Parent." + dc.ColumnName;

                                row.Table.Columns.Add(column);
                            }
                        }
                        row.SetParentRow(parentRow);

                        _returnObj.Tables[syncTable.XMLName].Rows.Add(row);

                        // загрузка данных дочерних таблиц
                        foreach (SyncTable table in syncTable.Tables)
                        {
                            if (!LoadData(table, row, conditionPK))
                                return false;
                        }

                        // удаляется условие дочерних записей - удаляется значение первичного ключа из conditionPK
                        foreach (DataColumn dc in _dstTXT.Tables[syncTable.TXTName].Columns)
                        {
                            SyncTableField field = syncTable.GetFieldByTXTName(dc.ColumnName);
                            if (field != null && field.PrimaryKey)
                                conditionPK.Remove(dc.ColumnName);
                        }
                    }
                }
            }

            return true;
        }

        private bool CreateDatSetTable(SyncTable syncTable, ref List<DataColumn> parentColumns, ref Dictionary<string, List<Pair<string, int>>> pkColumns, bool createTable)
        {
            // Collects the columns for this sync table; a child sharing the parent's text name
            // adds to the parent's list instead of getting its own table.
            var tableColumns = new List<DataColumn>();
            var pkPairs = new List<Pair<string, int>>();

            // When merging, the child writes into the parent's list, so both tables' fields end up
            // in one DataTable read from one file.
            if (!createTable)
                tableColumns = parentColumns;

            if (syncTable.Fields.Count != 0)
            {
                // чтение из файла полей
                List<string> txtFields = ReadFileHeaders(syncTable);
                // Header names match sync fields case-insensitively, but the column takes the
                // field's TXTName. Columns follow sync-field order, not file order.
                if (txtFields.Count != 0)
                    foreach (SyncTableField field in syncTable.Fields)
                        foreach (string fileField in txtFields)
                            if (fileField.Equals(field.TXTName, StringComparison.OrdinalIgnoreCase))
                            {
                                var column = new DataColumn(field.TXTName);
                                column.MaxLength = field.TXTLength;
                                tableColumns.Add(column);

                                if (field.PrimaryKey)
                                {
                                    var pkPair = new Pair<string, int>(field.TXTName, field.TXTLength);

                                    pkPairs.Add(pkPair);
                                }
                            }
            }

            // Each direct child records this table's key columns; Dictionary.Add throws if the
            // same child name is registered twice.
            if (pkPairs.Count != 0)
                foreach (SyncTable t in syncTable.Tables)
                    pkColumns.Add(t.TXTName, pkPairs);

            foreach (SyncTable table in syncTable.Tables)
            {
                // Same text name means same file, so the child is merged rather than given a
                // table.
                if (table.TXTName == syncTable.TXTName)
                {
                    if (!CreateDatSetTable(table, ref tableColumns, ref pkColumns, false))
                        return false;
                }
                else
                {
                    if (!CreateDatSetTable(table, ref parentColumns, ref pkColumns, true))
                        return false;

                }
            }

            // The table is added after its children, so child tables already exist in _dstTXT when
            // parent keys are pushed into them below.
            if (createTable)
            {
                var dataTable = new DataTable(syncTable.TXTName);
                foreach (DataColumn dc in tableColumns)
                {
                    dataTable.Columns.Add(dc);
                }

                _dstTXT.Tables.Add(dataTable);

                tableColumns.Clear();


                // добавление дополнительных первичных ключей для связи между таблицами
                foreach (KeyValuePair<string, List<Pair<string, int>>> pair in pkColumns)
                {
                    // Parent key columns that a child's file lists in its header, but that the
                    // child table lacks, are added so LoadData's filter can test them.
                    if (_dstTXT.Tables.Contains(pair.Key))
                        foreach (Pair<string, int> pkName in pair.Value)
                            if (_fileColumns.ContainsKey(pair.Key) && _fileColumns[pair.Key].Contains(pkName.First))
                                if (!_dstTXT.Tables[pair.Key].Columns.Contains(pkName.First))
                                {
                                    var column = new DataColumn(pkName.First);
                                    column.MaxLength = pkName.Second;

                                    _dstTXT.Tables[pair.Key].Columns.Add(column);
                                }
                }

            }
            else
                parentColumns = tableColumns;

            return true;
        }
        // считывает данные из файлов и входит  в датасет _dst
        private void ReadData()
        {
           
            // Removes rows but keeps the structure, so a repeated read doesn't duplicate data.
            _dstTXT.Clear();
            
            foreach (DataTable dt in _dstTXT.Tables)
            {
                // Tables without a file stay empty.
                if (File.Exists(_path + "\\" + dt.TableName + ".txt"))
                {
                    _unknownColumns.Clear();
                    // получение файла
                    StreamReader sr = new StreamReader(_path + "//" + dt.TableName + ".txt", _transport.SettingsGetUniqueInstance().GetEncoding());
                    
                    var syncTable = _syncObj.GetTableByTXTName(dt.TableName);

                    // Counts physical lines from 0, blank ones included, so the first-line checks
                    // below refer to the file's first line.
                    long numberRow = -1;
                    while (!sr.EndOfStream)
                    {
                        numberRow++;

                        var dataRow = dt.NewRow();
                        string str = sr.ReadLine();

                        if (str.Trim() == "")
                            continue;

                        // Logs a warning with the line number, table name and apostrophe
                        // character.
                        if (str.IndexOfAny(new []{ '\'' }) != -1)
                            _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "RowWillNotBeImportedForbiddenCharacters", true), numberRow, syncTable.TXTName, '\''));
                        // разбиение строки
                        var splitString = Splitter(str, dt, null);

                        // On the first line, a field count that differs from the table or the
                        // header list makes CompareHeadersOnError mark unknown positions. For
                        // example, header "CODE;NAME;NOTE" with no NOTE field marks position 2.
                        if (dataRow.ItemArray.Length != splitString.Length ||
                            splitString.Length != _fileColumns[dt.TableName].Count)
                        {
                            // только при чтении первой строки происходит сравнение заголовков
                            if (numberRow == 0)
                                CompareHeadersOnError(syncTable, splitString);
                        }

                        // считывание строки
                        uint index = 0;
                        // Values are assigned by header order, not table column order, so file
                        // columns may appear in any order.
                        foreach (string str2 in _fileColumns[dt.TableName])
                        {
                            // Unknown positions are skipped, and a short line leaves its missing
                            // trailing fields unset.
                            if (_unknownColumns.Contains(index) || (index + 1) > splitString.Length)
                            {
                                index = index + 1;
                                continue;
                            }
                            var value = splitString[index];
                            // Overlong values are cut to the column's MaxLength; for example,
                            // "ABCDEFG" with length 5 is stored as "ABCDE", and a warning is
                            // logged.
                            if (splitString[index].Length > dataRow.Table.Columns[str2].MaxLength)
                            {
                                value = splitString[index].Remove(dataRow.Table.Columns[str2].MaxLength);
                                _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_MappingPlugin", "ValueCutDownTo", true), splitString[index], value));
                            }

                            dataRow[str2] = value;
                            index = index + 1;
                        }

                        // When files carry a header line, the first line is parsed for the header
                        // check but never added as data.
                        if(_transport.SettingsGetUniqueInstance().ExportTXTFields && numberRow == 0) {
                            continue;
                        }

                        dt.Rows.Add(dataRow);
                    }

                    sr.Close();
                }
            }
            // Recorded after all files are parsed and exposed through CountRowsMainTable.
            _countRowsMainTable = _dstTXT.Tables[_rootTable.TXTName].Rows.Count;
        }

        private List<string> ReadFileHeaders(SyncTable syncTable)
        {
            // Headers are read once per text name; later calls for tables sharing a file reuse the
            // cached list.
            if (_fileColumns.ContainsKey(syncTable.TXTName))
                return _fileColumns[syncTable.TXTName];

            var fileColumns = new List<string>();
            // Пустые таблицы
 
            if (syncTable.Fields.Count == 0)
            {
               // Tables without fields have no file columns and are not cached.
               return fileColumns;
            }

            if (File.Exists(_path + "\\" + syncTable.TXTName + ".txt"))
            {
                // With header export on, the first line of the file names the columns; otherwise
                // the sync fields' text names are assumed in field order.
                if (_transport.SettingsGetUniqueInstance().ExportTXTFields)
                {
                    // Чтение структуры таблиц из файла   
                    var sr = new StreamReader(_path + "//" + syncTable.TXTName + ".txt", _transport.SettingsGetUniqueInstance().GetEncoding());
                    // In fixed-length mode the header is split on spaces with empty pieces
                    // dropped, so "CODE   NAME" gives CODE and NAME.
                    var strFields = Splitter(sr.ReadLine(), null, syncTable);
                    sr.Close();
                    foreach (string str in strFields)
                    {
                        fileColumns.Add(str);
                    }
                }
                else
                {
                    foreach (SyncTableField field in syncTable.Fields)
                    {
                        fileColumns.Add(field.TXTName);
                    }
                }
            }
            else
            {
                // A missing file gives an empty list that is not cached, so CreateDatSetTable adds
                // no columns for it.
                return fileColumns;
            }

             // Only non-empty lists are cached, and ReadData indexes _fileColumns only for tables
             // whose file exists.
             if (fileColumns.Count != 0)
                _fileColumns.Add(syncTable.TXTName, fileColumns);
            
             return fileColumns;
        }

        // Разбиение строки
        private string[] Splitter(string strLine, DataTable table, SyncTable syncTable)
        {
            // текущая строка разделяется по разделителю и сохраняется в массив
            // если в настройках columnsLength установлен в True, то разбиение происходит по длине столбцов

            string[] splitMas;


            if (table != null)
            {
                // The preallocated array is kept only for fixed-length data lines; the other
                // branches replace it.
                splitMas = new string[table.Columns.Count];
            }
            else
                splitMas = new string[syncTable.Fields.Count];

            // Fixed-width lines are cut by each column's MaxLength in column order, for example
            // lengths 3 and 5 on "AB CDEFG" give "AB" and "CDEFG"; on a line shorter than the total
            // width the fields past its end are cut short or left empty.
            if (_transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator() == "FixedLength")
            {
                var indexStart = 0;
                    // Data lines use the table's columns, in column order, as widths.
                    if (table != null)
                        for (var i = 0; i < table.Columns.Count; i++)
                        {
                            var length = table.Columns[i].MaxLength;

                            if (indexStart < strLine.Length)
                                splitMas[i] = strLine.Substring(indexStart, Math.Min(length, strLine.Length - indexStart)).Trim();
                            else
                                splitMas[i] = string.Empty;
                            indexStart += length;
                        }
                    else
                    {
                        // Header lines in fixed-length mode have no widths yet, so names are taken
                        // as space-separated words.
                        var list = new List<string>();
                        var arrayStr = strLine.Split(' ');
                        int s = 0;
                        foreach (var rowStr in arrayStr)
                        {
                            if (!string.IsNullOrEmpty(rowStr))
                            {
                                list.Add(rowStr);
                                s++;
                            }
                        }
                        splitMas = list.ToArray();
                }

                
            }
            else 
                splitMas = strLine.Split(new [] {_transport.SettingsGetUniqueInstance().GetTXTColumnsSeparator()}, StringSplitOptions.None);
          
            // In delimited mode the line is split on the whole separator string with empty fields
            // kept; for example, "A;;C" with separator ';' gives three values, the middle one
            // empty, keeping positions aligned with the header list.
            return splitMas;
        }

        /// <summary>
        /// Number of root-table rows parsed by the last ReadData.
        /// </summary>
        public int CountRowsMainTable { get { return _countRowsMainTable; } }

        private void CompareHeadersOnError(SyncTable syncTable, string[] strings)
        {
            uint index = 0;
            foreach (string str in strings)
            {
                // Each header name that is not a text field of the sync table has its position
                // recorded and a warning logged. Because the list is cleared per file, the marks
                // apply only to the file being read.
                if (!syncTable.ContainsTXTField(str))
                {
                    _unknownColumns.Add(index);
                    _transport.Log(LogLevel.Warn,
                        string.Format(
                            ResourcesManager.Instance().GetMember("solriTor", "SyncFieldIsNotExist", true),
                            syncTable.TXTName, str));

                }
                index++;
            }
        }
        #endregion
    }
}
