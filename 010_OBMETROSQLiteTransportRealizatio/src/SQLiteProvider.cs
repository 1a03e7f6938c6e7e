/*
 * Moves table data between SQLite databases in a direction set by the transport's TransferMode,
 * using the connections and transactions held by the DataBase's DbCommands. ReadObject reads every
 * table of a business object from the destination connection into a copy of the schema DataSet. It
 * applies a query, null defaults and filters per table, in some modes merges the result into the
 * local store, and then commits. SendData goes the other way: tables keyed by a single id are
 * matched to existing rows through Temp_obmetroIDs, merged by MergeTableData, ordered by
 * SortRowsById and written with cached insert and update commands, while composite-key tables go
 * through SendTableWithoutId. MergeData only merges incoming rows with the local ones and puts the
 * result back into the given DataSet. Several steps refill the shared Temp_obmetroIDs table just
 * before a query that reads it, so that order of calls must be kept.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SQLiteTransport.Realization
{
    /// <summary>
    /// Holds one transport and one database for its whole life, so the two command caches below are
    /// reused by every later call for the same table name.
    /// </summary>
    public class SQLiteProvider
    {
        /// <summary>
        /// Column name handled specially in merges: it is in the ignored list for row comparisons,
        /// and MergeTableData does not copy any column whose name contains this lowercase text onto
        /// existing rows (the match is case-sensitive, so "ReplicationVerstamp" does not match).
        /// </summary>
        private const string SVersionStamp = "verstamp";
        /// <summary>
        /// Journal table name; it is compared case-insensitively almost everywhere, but
        /// SortRowsById compares it with !=, so only this exact spelling skips the parent-first
        /// sort there.
        /// </summary>
        private const string DocJournal = "DocJournal";
        private readonly SQLiteTransport _transport;
        private readonly DataBase _db;
        /// <summary>
        /// Schema DataSet cached by the DbSchema property after its first load.
        /// </summary>
        private DataSet _schema;
        /// <summary>
        /// Set by MergeTableData when it stamps ReplicationVerstamp on a row.
        /// SendTableDataInFullMode resets it before its merge and reads it afterwards to decide
        /// whether to register the table for sending.
        /// </summary>
        private Boolean _newRowsInTable;

        /// <summary>
        /// Insert and update commands per table name for the destination connection, built once by
        /// UpdateDestDB. They are stored with no connection or transaction and are attached to the
        /// current ones before each use.
        /// </summary>
        private readonly Dictionary<string, Tuple<SQLiteCommand, SQLiteCommand>> _comandsCacheDest =
            new Dictionary<string, Tuple<SQLiteCommand, SQLiteCommand>>();
        /// <summary>
        /// Same kind of cache for the local connection, filled by SendTableDataInFullMode. It is
        /// kept apart from the destination cache because UpdateDestDB rewrites its update command's
        /// WHERE clause and this path does not.
        /// </summary>
        private readonly Dictionary<string, Tuple<SQLiteCommand, SQLiteCommand>> _comandsCacheToLocal =
            new Dictionary<string, Tuple<SQLiteCommand, SQLiteCommand>>();
        /// <summary>
        /// The first access loads the schema from _db. Every later access clears all rows in the
        /// cached DataSet and returns the same instance, so rows must never be kept in it; callers
        /// either clone it or read only its tables, columns and relations.
        /// </summary>
        private DataSet DbSchema
        {
            get
            {
                if (_schema == null)
                    _schema = _db.DbSchema;
                else
                    _schema.Clear();

                return _schema;
            }
        }

        #region Constructor

        /// <summary>
        /// Only stores the transport and database; the work is done by the public Read, Merge and
        /// Send methods.
        /// </summary>
        public SQLiteProvider(SQLiteTransport transport, DataBase db)
        {
            _transport = transport;
            _db = db;
        }

        #endregion

        #region SQLite

        #region obmetro

        /// <summary>
        /// Reads the business object's tables in bo.Objects order into an empty clone of the
        /// schema. When the first table has no rows, it rolls back the DbCommands transaction and
        /// returns null, except for workingdayofagents in Mt3Client_To_AccountSystem mode.
        /// Otherwise it runs the mode-specific post-processing and commits. Any failure is logged,
        /// tagged with "boName" in the exception's Data and rethrown.
        /// </summary>
        public DataSet ReadObject(BusinessObject bo)
        {
                // Clone copies tables, columns, relations and constraints but no rows, so each
                // call starts from empty tables.
                DataSet retData = DbSchema.Clone();
                retData.DataSetName = bo.Name;
                // True when the main table is DocJournal, or when no main table is named and the
                // first object's table is DocJournal. It selects the journal query, document
                // filtering and the attribute lookup through the dh and dr tables.
                var doJournalInBo = (!string.IsNullOrEmpty(bo.MainTableName) &&
                                     bo.MainTableName.Equals(DocJournal, StringComparison.OrdinalIgnoreCase)) ||
                                    (string.IsNullOrEmpty(bo.MainTableName) &&
                                     bo.Objects[0].TableName.Equals(DocJournal, StringComparison.OrdinalIgnoreCase));

                // Names are lowercased, so the prefix checks below ("dh", "dr", "refsets", "sets")
                // expect lowercase. DataSet lookups still find the mixed-case schema tables,
                // because a name that matches only one table ignores case.
                var boTables = new List<string>();
                foreach (ObmetroObject obj in bo.Objects)
                    boTables.Add(obj.TableName.ToLower());

                // Constraints stay off while tables load in BO order, so child rows may arrive
                // before their parents. They are switched back on at the end, where any violation
                // throws into the second catch block.
                retData.EnforceConstraints = false;
                // True until the first table is actually read; it is passed only to that table's
                // first performance log call.
                bool isFirst = true;
                foreach (string table in boTables)
                {
                    try
                    {
                        // boTables holds lowercased names, and this case-insensitive check still
                        // picks out the journal.
                        bool isDocumentJournalTable = table.Equals(DocJournal, StringComparison.OrdinalIgnoreCase);

                        string selectCmd;
                        // Queries are chosen in this order: the journal query; the dh and dr
                        // temp-table queries in Mt3Client_To_Chicago mode; the attribute queries;
                        // refsets joined to the main table; other *sets tables joined through
                        // refSets; otherwise the whole table, without ids 0 and 1 when it has an
                        // ID column.
                        if (doJournalInBo && isDocumentJournalTable)
                            selectCmd = GetSelectQueryForDocJournal(boTables);
                        else
                        {
                            if (_transport.TransferMode == SqliteTransferMode.Mt3Client_To_Chicago && (table.StartsWith("dh") || table.StartsWith("dr")))
                                selectCmd = GetSelectQueryForDhAndDrTablesInDbExport(table, retData);                            
                            else if (table.Equals("refAttributes", StringComparison.OrdinalIgnoreCase) ||
                                     table.Equals("refAttributesValues", StringComparison.OrdinalIgnoreCase))
                                selectCmd = GetSelectQueryForAttributes(boTables, table, doJournalInBo);
                            else if (table == "refsets")
                                selectCmd =
                                    string.Format(
                                        @"
                            SELECT refSets.* FROM refSets JOIN {0} ON {0}.id = refSets.idItem
                            WHERE refSets.deleted = 0 AND refSets.id NOT IN (0,1) AND {0}.id NOT IN (0,1)",
                                        boTables[0]);
                            else if (table.EndsWith("sets"))
                                selectCmd = string.Format(@"
                            SELECT {0}.* FROM {0} JOIN refSets ON {0}.idSet = refSets.id
                            JOIN {1} ON {1}.id = refSets.idItem
                            WHERE refSets.deleted = 0 {2} AND refSets.id NOT IN (0,1) AND {1}.id NOT IN (0,1)",
                                    table, boTables[0], (_transport.TransferMode == SqliteTransferMode.Mt3FlashDrive_To_AccountSystem ? string.Empty : string.Format("AND {0}.deleted = 0", table)));
                            else
                            {
                                // Ids 0 and 1 are excluded from every plain table that has an ID
                                // column, as in the refSets filters above.
                                if (retData.Tables[table].Columns.Contains("ID"))
                                    selectCmd = "SELECT * FROM " + table + " WHERE id NOT IN (0,1)";
                                else
                                    selectCmd = "SELECT * FROM " + table;
                            }
                        }

                    // For the journal the count must reach 2, because both DocJournal and
                    // boTables[1] must exist; a journal BO therefore needs at least two tables.
                    // Any other table only has to exist.
                    string tableSchemaCmd = isDocumentJournalTable
                                                    ? string.Format(
                                                        @"SELECT COUNT(name) FROM sqlite_master WHERE type='table' AND (name='{0}' COLLATE NOCASE OR name='{1}' COLLATE NOCASE)", table, boTables[1])
                                                    : string.Format(
                                                        @"SELECT COUNT(name) FROM sqlite_master WHERE type='table' AND name='{0}' COLLATE NOCASE", table);
                        // One command object is reused: after the existence count its text is
                        // replaced with the chosen select, which then runs on the destination
                        // connection.
                        var selectTableSchemaCommand = new SQLiteCommand(tableSchemaCmd, _db.DbCommands.ConnectionToDest);
                        int tableCount = int.Parse(selectTableSchemaCommand.ExecuteScalar().ToString());
                        if ((!isDocumentJournalTable && tableCount > 0) || (isDocumentJournalTable && tableCount > 1))
                        {
                            if (!string.IsNullOrEmpty(tableSchemaCmd))
                                selectTableSchemaCommand.CommandText = selectCmd;

                            LogAdapter.LogPerformance(PerformanceStatus.Start, "ReadTable", string.Format("Чтение таблицы '{0}' из бд МТ3.", table), isFirst);
                            retData.Tables[table].Load(selectTableSchemaCommand.ExecuteReader());
                            LogAdapter.LogPerformance(PerformanceStatus.Finish, "ReadTable", string.Format("Чтение таблицы '{0}' из бд МТ3.", table), false);
                            isFirst = false;

                            // Outercodes are filled right after loading, so the null-resolution
                            // step below already sees the new values.
                            if (retData.Tables[table].Columns.Contains("outercode"))
                                ProcessOutercodeColumn(retData, table);
                        }

                        // Loaded rows that hold NULL in a column the clone marks as not nullable
                        // get a value from ResolveNullValue, which uses the table's database
                        // schema.
                        if (retData.Tables[table].Rows.Count > 0)
                        {
                            LogAdapter.LogPerformance(PerformanceStatus.Start, "ResolveNullValue", string.Format("Обработка нулевых значений для таблицы '{0}'.", table));
                            DataTable tableSchema = _db.GetTableSchema(table);
                            foreach (DataRow row in retData.Tables[table].Rows)
                            {
                                foreach (DataColumn col in retData.Tables[table].Columns)
                                {
                                    if (row[col] == DBNull.Value && !col.AllowDBNull)
                                        _db.ResolveNullValue(row, col.ColumnName, tableSchema);
                                }
                            }
                            LogAdapter.LogPerformance(PerformanceStatus.Finish, "ResolveNullValue", string.Format("Обработка нулевых значений для таблицы '{0}'.", table));
                        }

                        // IndexOf returns the first position, so only the main table can end the
                        // read. An empty main table rolls back and returns null, unless the BO is
                        // workingdayofagents in Mt3Client_To_AccountSystem mode; that case goes on
                        // to the recovery step after the loop.
                        if (boTables.IndexOf(table) == 0 && retData.Tables[table].Rows.Count == 0)
                        {
                            if (!bo.Name.Equals("workingdayofagents", StringComparison.OrdinalIgnoreCase) || _transport.TransferMode != SqliteTransferMode.Mt3Client_To_AccountSystem)
                            {
                                _db.DbCommands.RollbackTrans();
                                return null;
                            }
                        }

                        // In Mt3Client_To_Chicago mode, reference columns of every read table are
                        // rewritten to the ids valid for this route's distributor.
                        if (_transport.TransferMode == SqliteTransferMode.Mt3Client_To_Chicago)
                            ProcessLinksOnMainIdReference(retData.Tables[table]);
                    }
                    catch (Exception e)
                    {
                        // The error is logged with the BO and table names; the exception then
                        // carries boName in its Data and is rethrown unchanged.
                        _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                                             "ErrorReadingTableData"), bo.Name, table));                        
                        e.Data.Add("boName", bo.Name);
                        throw;
                    }
                }

                // When workingdayofagents has no main rows, its headers and journal rows are
                // rebuilt from the idDoc values of the drWorkingDayOfAgent rows already loaded,
                // which are put in the temp id table. If that still finds no journal rows, the
                // read ends with a rollback and null.
                if (bo.Name.Equals("workingdayofagents", StringComparison.OrdinalIgnoreCase) && _transport.TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem)
                {
                    if (doJournalInBo && retData.Tables[boTables[0]].Rows.Count == 0)
                    {
                        ((ObmetroDataBase)_db).InsertIDsIntoTempTable(retData.Tables["drWorkingDayOfAgent"], "idDoc");
                        retData.Tables["dhWorkingDayOfAgent"].Load(
                                    _db.DbCommands.
                                    ExecuteDataReader(string.Format("Select h.* from dhWorkingDayOfAgent as h inner join {0} as t on h.id = t.id",_db.tmp_obmetroIDs)));
                        //для dr на даном этапе от нас уже лишних записей не передается (т.к. мы грузируем шапки по всему драфту и потом комитим зависимости)
                        retData.Tables[DocJournal].Load(
                            _db.DbCommands.
                            ExecuteDataReader(string.Format("Select d.* from DocJournal as d inner join {0} as t on d.id = t.id", _db.tmp_obmetroIDs)));
                        if (retData.Tables[DocJournal].Rows.Count == 0)
                        {
                            _db.DbCommands.RollbackTrans();
                            return null;
                        }
                    }
                }

                // For these four BOs, FilePathInfo is read in full, but only when the schema clone
                // has that table and the destination database has it too.
                if (bo.Name.Equals("workingdayofagent", StringComparison.OrdinalIgnoreCase) ||
                    bo.Name.Equals("closingworkingdayofagent", StringComparison.OrdinalIgnoreCase) ||
                    bo.Name.Equals("surveys", StringComparison.OrdinalIgnoreCase) ||
                    bo.Name.Equals("photoreports", StringComparison.OrdinalIgnoreCase))
                {
                    if (retData.Tables.Contains("FilePathInfo"))
                    {
                        var selectTableSchemaCommand = new SQLiteCommand(
                            @"SELECT COUNT(name) FROM sqlite_master WHERE type='table' AND name='FilePathInfo' COLLATE NOCASE", _db.DbCommands.ConnectionToDest);
                        var tableCnt = int.Parse(selectTableSchemaCommand.ExecuteScalar().ToString());
                        if (tableCnt >= 1)
                        {
                            selectTableSchemaCommand.CommandText = "SELECT * FROM FilePathInfo";
                            retData.Tables["FilePathInfo"].Load(selectTableSchemaCommand.ExecuteReader());
                        }
                    }
                }

                try
                {
                    // Turning constraints on checks all loaded rows at once. A violation throws,
                    // and the catch below collects the first RowError of each table that has
                    // errors.
                    retData.EnforceConstraints = true;

                    // True only when refAttributesValues is part of the BO and rows were read for
                    // it.
                    var isExistRefAttributeValues = boTables.FindAll(t => t.Equals("refAttributesValues", StringComparison.OrdinalIgnoreCase)).Count > 0
                        && retData.Tables["refAttributesValues"].Rows.Count > 0;

                    // In Mt3Client_To_AccountSystem mode the read data is merged into the local
                    // store, list attribute values are translated, documents are filtered and
                    // compat tables are filled. Mt3Client_To_Chicago mode only filters documents.
                    // Every mode then commits.
                    if (_transport.TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem)
                    {
                        LogAdapter.LogPerformance(PerformanceStatus.Start, "UpdateLocalStorageWithMTData", "Обновление локального хранилища.");
                        UpdateLocalStorageWithMTData(retData);
                        LogAdapter.LogPerformance(PerformanceStatus.Finish, "UpdateLocalStorageWithMTData", "Обновление локального хранилища.");

                        if (isExistRefAttributeValues)
                        {
                            LogAdapter.LogPerformance(PerformanceStatus.Start, "ProcessAttributeListValuesForAS", "Обработка списочных аттрибутов.");
                            ProcessAttributeListValuesForAS(retData);
                            LogAdapter.LogPerformance(PerformanceStatus.Finish, "ProcessAttributeListValuesForAS", "Обработка списочных аттрибутов.");
                        }

                        #region compat support of db export

                        //Сообщения не должны попадать на АС
                        if (doJournalInBo)
                        {
                            LogAdapter.LogPerformance(PerformanceStatus.Start, "FilterDocsToAs", "Фильтрация доков.");
                            FilterDocsToAs(retData, boTables);
                            LogAdapter.LogPerformance(PerformanceStatus.Finish, "FilterDocsToAs", "Фильтрация доков.");
                        }

                        // For BOs listed in BOSets, each BO table that has an entry in
                        // compatBackwardTables and came back empty is filled from its script
                        // array. Entries 1 to Length-2 run as statements and the last entry is the
                        // query whose rows are loaded; entry 0 is not run here. For example, an
                        // array of length 4 runs entries 1 and 2 and loads from entry 3.
                        if (_transport.BOSets.Contains(bo.Name))
                        {
                          foreach (var table in boTables.Where(table => _transport.compatBackwardTables.Keys.Contains(table) &&
                                                                        retData.Tables[table].Rows.Count == 0))
                            {
                                for (int i = 1; i < _transport.compatBackwardTables[table].Length - 1; i++)
                                    _db.DbCommands.ExecuteNonQuery(_transport.compatBackwardTables[table][i]);

                                // The key is removed while loading, so rows are appended as read
                                // rather than matched by id. It is set again once fresh ids are in
                                // place.
                                retData.Tables[table].PrimaryKey = null;
                                retData.Tables[table].Load(
                                    _db.DbCommands.
                                    ExecuteDataReader(_transport.compatBackwardTables[table][_transport.compatBackwardTables[table].Length - 1]));
                                // отработка синизации и гарантированное присутствие id-ков
                                if (retData.Tables[table].Columns.Contains("id") &&
                                    retData.Tables[table].Rows.Count > 0)
                                {
                                    // Fresh ids are requested for exactly as many rows as were
                                    // loaded, and are assigned one by one in row order.
                                    DataTable tableIDs = _db.GetNewIDsFromDB(retData.Tables[table].Rows.Count, _db.DistrId);
                                    for (int i = 0; i < tableIDs.Rows.Count; i++)
                                    {
                                        // Load leaves rows Unchanged, so writing the id makes them
                                        // Modified. AcceptChanges followed by SetAdded turns each
                                        // one into an Added row, so the adapter below inserts it
                                        // instead of updating (Unchanged, then Modified, then
                                        // Unchanged, then Added).
                                        retData.Tables[table].Rows[i]["id"] = tableIDs.Rows[i]["id"];
                                        if (retData.Tables[table].Rows[i].RowState == DataRowState.Modified)
                                            retData.Tables[table].Rows[i].AcceptChanges();
                                        if (retData.Tables[table].Rows[i].RowState == DataRowState.Unchanged)
                                            retData.Tables[table].Rows[i].SetAdded();
                                    }
                                }

                                retData.Tables[table].PrimaryKey = new DataColumn[]
                                                                       {
                                                                       retData.Tables[table].Columns["id"]
                                                                       };

                                // The builder derives insert and update commands from this select
                                // on the local connection. With OverwriteChanges, updates match
                                // rows by key only.
                                var da = new SQLiteDataAdapter("SELECT * FROM " + table,
                                                               _db.DbCommands.ConnectionToLocal);
                                var cbLocal = new SQLiteCommandBuilder(da);
                                cbLocal.ConflictOption = ConflictOption.OverwriteChanges;
                                da.Update(retData.Tables[table]);
                            }
                        }

                        #endregion
                    }
                    else if(_transport.TransferMode == SqliteTransferMode.Mt3Client_To_Chicago && doJournalInBo)
                        FilterDocsToAs(retData, boTables);

                    // The commit is reached in every mode once post-processing succeeds; any
                    // exception skips it and is rethrown from the catch.
                    _db.DbCommands.CommitTrans();
                }
                catch (Exception ex)
                {
                    // Builds one line per table that has errors, using the first non-empty
                    // RowError found in it. The lines are logged together with the BO name, and
                    // the original exception is rethrown.
                    StringBuilder err = new StringBuilder();
                    foreach (DataTable dt in retData.Tables)
                    {
                        if (dt.Rows.Count == 0 || !dt.HasErrors)
                            continue;

                        string errorMsg = string.Empty;
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(dt.Rows[i].RowError))
                            {
                                errorMsg += dt.Rows[i].RowError;
                                break;
                            }
                        }
                        err.AppendLine(string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                  "ErrorProcessingDataInTable"), dt.TableName, errorMsg));
                    }
                    _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                                               "ErrorProcessingDataAfterRead"), bo.Name, err));
                    ex.Data.Add("boName", bo.Name);
                    throw;
                }

                return retData;
        }

        /// <summary>
        /// Drops documents whose idStatus is not allowed, together with their header rows (matched
        /// by id) and specification rows (matched by idDoc). Allowed means 1 in
        /// Mt3Client_To_Chicago mode, and 1 or 3 otherwise. The rows are removed from the DataSet,
        /// not left as Deleted.
        /// </summary>
        private void FilterDocsToAs(DataSet retData, List<string> tables)
        {
            var docTable = retData.Tables[DocJournal];
            if (docTable.Rows.Count == 0)
                return;

            // The filter selects the rows to remove. For example, outside Chicago mode a document
            // with idStatus 2 is removed and one with idStatus 3 stays.
            string forDbReplFilterExpr = _transport.TransferMode == SqliteTransferMode.Mt3Client_To_Chicago ? "idStatus <> 1" : "idStatus <> 1 AND idStatus <> 3";
            DataView docView = new DataView(docTable, forDbReplFilterExpr, "idStatus", DataViewRowState.CurrentRows);
            // выбрали неверные статусы (удаленные, вставленные)
            List<DataRow> wrongDocs = docView.Cast<DataRowView>().Select(r => r.Row).ToList();

            // надо выбрать сопутствующие данные
            var headTableName = FindDocumentTableNameInBOByPrefix(tables, DocJournal, "dh");
            List<DataRow> wrongHeaderRows = new List<DataRow>();
            var dhTable = retData.Tables[headTableName];
            // Sorted on id so Find can locate a header by its document's id. Find returns -1 when
            // nothing matches, and the Where below drops those.
            DataView dhView = new DataView(dhTable, null, "id", DataViewRowState.CurrentRows);
            if (dhTable.Rows.Count > 0)
            {
                wrongHeaderRows.AddRange(
                    wrongDocs.Select(doc => new Association<DataRow, int>(doc, dhView.Find(doc["id"])))
                    .Where(c => c.indexRow >= 0)
                    .Select(c => dhView[c.indexRow].Row)
                    .ToList());
            }

            // dr
            var wrongSpecRows = new List<DataRow>();
            var specTableName = FindDocumentTableNameInBOByPrefix(tables, DocJournal, "dr");
            if (!string.IsNullOrEmpty(specTableName) && retData.Tables[specTableName].Rows.Count > 0)
            {
                var specTable = retData.Tables[specTableName];
                // Sorted on idDoc so FindRows returns every specification row of one document.
                DataView drView = new DataView(specTable, null, "idDoc", DataViewRowState.CurrentRows);
                foreach (var docRows in wrongDocs.Select(doc => drView.FindRows(doc["id"])))
                    wrongSpecRows.AddRange(docRows.Select(c => c.Row));
            }

            // удаление из всех отобранных коллекций
            wrongDocs.ForEach(doc => doc.Delete());
            // All three lists are collected before any row is deleted, so the views above still
            // show every row while the lookups run.
            wrongHeaderRows.ForEach(dh => dh.Delete());
            wrongSpecRows.ForEach(dr => dr.Delete());

            // Loaded rows are Unchanged, so Delete only marks them; AcceptChanges removes them. It
            // also accepts every other pending edit in the DataSet, so no row stays Added or
            // Modified afterwards.
            retData.AcceptChanges();

            #region compat support of db export

            // Outside Mt3Client_To_Chicago, documents with idStatus 3 stay but get deleted = 1.
            // The AcceptChanges below makes that edit part of the rows' original values.
            if (!_transport.TransferMode.Equals(SqliteTransferMode.Mt3Client_To_Chicago))
            {
                var deletedRows = docTable.Select("idStatus = 3");
                if (deletedRows.Length == 0)
                    return;

                // для инфорации отмечаем, что данный док удален, структуры сервера должна быть обязательно равно 1.
                // для документов, равных 0, предусмотрено грузирование в ас, где обработается данный статус
                foreach (var row in deletedRows)
                    row["deleted"] = 1;
            }
            retData.AcceptChanges();

            #endregion
        }

        /// <summary>
        /// Adds idValueType to refAttributesValues and fills it from the local refAttributes.
        /// idValueType is cached per attribute, keyed by the attribute id as a string, so each
        /// attribute is queried only once. For types 3075 and 3076, values found as ids in
        /// refAttributesListValues are replaced with that entry's value column; other types only
        /// get idValueType.
        /// </summary>
        private void ProcessAttributeListValuesForAS(DataSet retData)
        {
            var dictionary = new Dictionary<string, int>();
            var processedRows = new List<DataRow>();
            var command = _db.DbCommands.ConnectionToLocal.CreateCommand();
            if (!retData.Tables["refAttributesValues"].Columns.Contains("idValueType"))
                retData.Tables["refAttributesValues"].Columns.Add("idValueType", typeof(int));

            // The Where is evaluated lazily, so rows marked by the inner loop are skipped when the
            // outer loop reaches them. Rows whose lookup failed are not marked, and they are tried
            // again when a later row with the same idAttribute comes up.
            foreach (var attributesValuesRow in retData.Tables["refAttributesValues"].Rows.Cast<DataRow>().Where(row => !processedRows.Contains(row)))
            {
                if (!dictionary.ContainsKey(attributesValuesRow["idAttribute"].ToString()))
                {
                    command.CommandText = "SELECT idValueType FROM refAttributes WHERE id = @id";
                    command.Parameters.AddWithValue("@id", attributesValuesRow["idAttribute"]);
                    var result = command.ExecuteScalar();
                    command.Parameters.Clear();
                    // An unknown attribute is logged and its row skipped, leaving idValueType
                    // NULL. Nothing is cached for it, so the query runs again for the next row of
                    // that attribute.
                    if (result == null)
                    {
                       _transport.Log(LogLevel.Error,
                                             String.Format(
                                                 ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "AttributeNotFound"),
                                                 attributesValuesRow["idAttribute"]));
                        continue;
                    }
                    dictionary.Add(attributesValuesRow["idAttribute"].ToString(), Convert.ToInt32(result));
                }

                // For types 3075 and 3076, all rows of this attribute are handled at once,
                // selected with an idAttribute filter expression.
                if (dictionary[attributesValuesRow["idAttribute"].ToString()] == 3076 ||
                    dictionary[attributesValuesRow["idAttribute"].ToString()] == 3075)
                {
                    var attrValRows = retData.Tables["refAttributesValues"].Select(String.Format(
                                                         "idAttribute = {0}", attributesValuesRow["idAttribute"]));

                    foreach (
                        var row in
                            attrValRows.Where(attValRow => !processedRows.Contains(attValRow)))
                    {
                        row["idValueType"] = dictionary[attributesValuesRow["idAttribute"].ToString()];
                        // For type 3075, when refAttributesListValues already has a Value equal to
                        // the outer row's value, this row is skipped without being marked. Its
                        // value stays as loaded, but idValueType is already set.
                        if (dictionary[attributesValuesRow["idAttribute"].ToString()] == 3075)
                        {
                            command.CommandText =
                                "SELECT id FROM refAttributesListValues WHERE Value = @value";
                            command.Parameters.AddWithValue("@value",attributesValuesRow["value"]);
                                var temp = command.ExecuteScalar();
                                command.Parameters.Clear();
                                if (temp != null)
                                    continue;
                        }                                           

                        // The row's value is read as a refAttributesListValues id and replaced
                        // with that entry's value. For example, value 42 becomes the value stored
                        // for list id 42.
                        command.CommandText = "SELECT value FROM refAttributesListValues WHERE id = @id";
                        command.Parameters.AddWithValue("@id", row["value"]);
                        var result = command.ExecuteScalar();
                        command.Parameters.Clear();
                        // A missing list entry is logged; the row keeps its value and stays
                        // unmarked.
                        if (result == null)
                        {
                            _transport.Log(LogLevel.Error,
                                                  String.Format(
                                                    ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport","ListAttributeNotFound"), row["value"],row["idAttribute"]));
                            continue;
                        }
                        else
                            row["value"] = result;

                        processedRows.Add(row);
                    }

                }
                else
                    attributesValuesRow["idValueType"] = dictionary[attributesValuesRow["idAttribute"].ToString()];
            }
        }

        /**
         * Замены FK на id, который актуален для следующего уровня иерархии
         * используется только для MT5<->MT6 репликации
         */
        private void ProcessLinksOnMainIdReference(DataTable dataTable)
        {
            // A column is remapped only when it exists, is not NULL and is not 0. The (long) casts
            // require the loaded values to be boxed Int64.
            foreach (DataRow row in dataTable.Rows)
            {
                #region replace links with Main's

                /** DocJournal */
                if (dataTable.TableName.Equals(DocJournal, StringComparison.OrdinalIgnoreCase))
                {
                    // idClient is remapped only in DocJournal and idDeliveryBuypoint only in
                    // dhPreOrder. idBuyPoint is remapped in DocJournal and the four tables listed
                    // below.
                    if (dataTable.Columns.Contains("idClient") && row["idClient"] != DBNull.Value && (long)row["idClient"] != 0)
                        FindAndSetDistributorReferenceByIdMain("refCounteragentsEx", row, "idClient");
                }
                else
                    if(dataTable.TableName.Equals("dhPreOrder", StringComparison.OrdinalIgnoreCase))
                    {
                        if (dataTable.Columns.Contains("idDeliveryBuypoint") && row["idDeliveryBuypoint"] != DBNull.Value && (long)row["idDeliveryBuypoint"] != 0)
                            FindAndSetDistributorReferenceByIdMain("refBuyPoints", row, "idDeliveryBuypoint");                        
                    }

                /** DocJournal и его наследники, в которых есть такое поле*/
                if (dataTable.TableName.Equals(DocJournal, StringComparison.OrdinalIgnoreCase) ||
                    dataTable.TableName.Equals("dhPreOrder", StringComparison.OrdinalIgnoreCase) ||
                    dataTable.TableName.Equals("dhSales", StringComparison.OrdinalIgnoreCase) ||
                    dataTable.TableName.Equals("dhReceiptCashOrder", StringComparison.OrdinalIgnoreCase) ||
                    dataTable.TableName.Equals("drReceiptCashOrder", StringComparison.OrdinalIgnoreCase))
                    if (dataTable.Columns.Contains("idBuyPoint") && row["idBuyPoint"] != DBNull.Value && (long)row["idBuyPoint"] != 0)
                        FindAndSetDistributorReferenceByIdMain("refBuyPoints", row, "idBuyPoint");
                #endregion

                // idBuyer and idCounteragent are remapped in any table that has them.
                if (dataTable.Columns.Contains("idBuyer") && row["idBuyer"] != DBNull.Value && (long)row["idBuyer"] != 0)
                    FindAndSetDistributorReferenceByIdMain("refBuyers", row, "idBuyer");
                if (dataTable.Columns.Contains("idCounteragent") && row["idCounteragent"] != DBNull.Value && (long)row["idCounteragent"] != 0)
                    FindAndSetDistributorReferenceByIdMain("refCounteragentsEx", row, "idCounteragent");
            }
        }

        /// <summary>
        /// On the destination connection, finds the row of tableName whose idMain equals the
        /// current value and whose idDistributor matches the distributor of route _db.RouteId, and
        /// stores that row's id. For example, idBuyPoint 500 becomes 812 if refBuyPoints row 812
        /// has idMain 500 and this route's distributor. With no match the value is kept; with
        /// several matches ExecuteScalar takes the first row.
        /// </summary>
        private void FindAndSetDistributorReferenceByIdMain(string tableName, DataRow row, string columnName)
        {
            string cmd = string.Format("SELECT ref.id FROM {0} AS ref INNER JOIN refRoutes AS routes ON ref.idDistributor = routes.idDistributor WHERE ref.idMain = @idMain AND routes.id = @routeId", tableName);
            SQLiteCommand selectCmd = new SQLiteCommand(cmd, _db.DbCommands.ConnectionToDest);
            selectCmd.Parameters.AddWithValue("@idMain", row[columnName]);
            selectCmd.Parameters.AddWithValue("@routeId", _db.RouteId);
            var id = selectCmd.ExecuteScalar();
            if (id != null)
                row[columnName] = id;
        }

        /// <summary>
        /// In Mt3Client_To_AccountSystem mode, each row's outercode is taken from the local
        /// refOutercodes where idItem = id, or set to an empty string when there is none. In other
        /// modes every outercode is set to an empty string. An id column is required, and the
        /// row-count check keeps the IN list from being empty.
        /// </summary>
        private void ProcessOutercodeColumn(DataSet retData, string table)
        {
            if (retData.Tables[table].Columns.Contains("outercode") && retData.Tables[table].Rows.Count > 0)
            {
                if (_transport.TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem)
                {
                    LogAdapter.LogPerformance(PerformanceStatus.Start, "ProcessOutercodeColumn", string.Format("Обработка аутеркодов для таблицы '{0}'.", table));
                    // The IN list is built by appending each row's id. For example, ids 5 and 7
                    // give "... where idItem in ( 5 , 7 )", because the last id is closed with "
                    // )" instead of " , ".
                    string getOuterCodeCmd = "select idItem, outercode from refOutercodes where idItem in ( ";
                    for (int rowIndex = 0; rowIndex < retData.Tables[table].Rows.Count; rowIndex++)
                    {
                        if (rowIndex == retData.Tables[table].Rows.Count - 1)
                            getOuterCodeCmd += retData.Tables[table].Rows[rowIndex]["id"] + " )";
                        else
                            getOuterCodeCmd += retData.Tables[table].Rows[rowIndex]["id"] + " , ";
                    }
                    var retOut = new DataTable("refOutercodes");
                    var cmdtest = new SQLiteCommand(getOuterCodeCmd, _db.DbCommands.ConnectionToLocal);
                    retOut.Load(cmdtest.ExecuteReader());
                    foreach (DataRow rowOut in retData.Tables[table].Rows)
                    {
                        // When an item has several refOutercodes rows, only the first one found is
                        // used.
                        DataRow[] foundRow = retOut.Select("idItem =" + rowOut["id"]);
                        if (foundRow != null && foundRow.Length > 0)
                            rowOut["outercode"] = foundRow[0]["outercode"];
                        else
                            rowOut["outercode"] = string.Empty;
                    }
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "ProcessOutercodeColumn", string.Format("Обработка аутеркодов для таблицы '{0}'.", table));
                }
                else //самообработка если данных нет (поле при видится таким, как в старой синхронизации)
                    foreach (DataRow row in retData.Tables[table].Rows)
                        row["outercode"] = string.Empty;
            }
        }

        /// <summary>
        /// Copies every schema entry of the destination whose TABLE_TYPE is "table" (compared in
        /// lowercase) into a new DataSet, one DataTable per table name. It then commits and closes
        /// the destination connection.
        /// </summary>
        public DataSet ReadFullData()
        {
            var ds = new DataSet();
            DataTable tables = _db.DbCommands.ConnectionToDest.GetSchema("Tables");
            foreach (DataRow table in tables.Rows)
            {
                if (table["TABLE_TYPE"].ToString().ToLower() != "table")
                    continue;

                var da = new SQLiteDataAdapter("SELECT * FROM " + table["TABLE_NAME"],
                                               _db.DbCommands.ConnectionToDest);
                da.Fill(ds, table["TABLE_NAME"].ToString());
            }
            _db.DbCommands.CommitTrans();
            _db.DbCommands.CloseConnection();

            return ds;
        }

        #region Read

        /// <summary>
        /// Outside Mt3Client_To_Chicago, returns every journal row with id != 0 that has a row in
        /// the BO's dh table. In that mode the document must also have a buy point matched by
        /// idMain that is its own idDoubleMain, the buy point's distributor must have NodeID equal
        /// to ObmetroHelper.OurNodeId, and both PDADocNum and verstamp must be nonzero.
        /// </summary>
        private string GetSelectQueryForDocJournal(List<string> tables)
        {
            if (_transport.TransferMode != SqliteTransferMode.Mt3Client_To_Chicago)
                return string.Format(@"SELECT doc.* FROM {0} as doc inner join {1} on doc.id = {1}.id WHERE doc.id != 0", DocJournal, FindDocumentTableNameInBOByPrefix(tables, DocJournal, "dh"));
            else
                /**
                 * На сервере считываем только документы, которые должны передаваться дистрибьютору
                 * Выполняется проверка, что дока наша, документ от дистрибьютора дужен быть сохранен
                 * Перед передачей js должны выполнится условия:
                 *   * документ закрыт (PDADocNum > 0)
                 *   * отгружен
                 */
                return string.Format(@"SELECT doc.* FROM {0} AS doc 
                                    INNER JOIN {1} AS dh ON doc.id = dh.id 
                                    INNER JOIN refBuypoints AS bp ON doc.idBuyPoint = bp.idMain  
                                    INNER JOIN refDistributors AS dis ON bp.idDistributor = dis.id  
                                   WHERE doc.id != 0 AND bp.id = bp.idDoubleMain AND doc.PDADocNum != 0 AND dis.NodeID = {2} AND doc.verstamp != 0", DocJournal, FindDocumentTableNameInBOByPrefix(tables, DocJournal, "dh"), ObmetroHelper.OurNodeId);                                      
        }

        /// <summary>
        /// Called only in DBExport. Both forms read Temp_obmetroIDs, which the "dh" branch fills from
        /// the DocJournal rows already loaded. So a "dr" table must come after its "dh" table, or
        /// it reads ids left by an earlier fill.
        /// </summary>
        private string GetSelectQueryForDhAndDrTablesInDbExport(string tableName, DataSet retData)
        {
            // The journal rows must already be in retData, so DocJournal has to come before the dh
            // table in the BO. Its ids fill the temp table that both the header and the
            // specification queries select from.
            if (tableName.StartsWith("dh"))
            {
                _db.InsertIDsIntoTempTable(retData.Tables[DocJournal]);
                return string.Format("SELECT dh.* FROM {0} AS dh WHERE dh.id IN (SELECT id FROM Temp_obmetroIDs)", tableName);
            }
            else if (tableName.StartsWith("dr"))
            {
                string cmd = @"SELECT dr.* FROM {0} AS dr 
                                    {1}
                                    WHERE dr.idDoc IN (SELECT id FROM Temp_obmetroIDs)
                                    {2}";
                /** Отфильтровка на стороне сервера спецификаций товаров, не принадлежащих дистрибьютору - это требование обусловлено сценарием работы с дистрибьютором, пришедшим от заказчика. Это просто одно из требовний к процессу синхронизации */
                if (retData.Tables[tableName].Columns.Contains("idGoods"))
                    cmd = string.Format(cmd, tableName, @"INNER JOIN refGoods AS g ON dr.idGoods = g.id 
                          INNER JOIN refDistributors as d on g.idDistributor = d.id  ", " AND d.NodeID = " + ObmetroHelper.OurNodeId);
                else
                    //для технический таблиц выборка только по документам
                    cmd = string.Format(cmd, tableName, string.Empty, string.Empty);

                return cmd;
            }

            // Reached only for names without a dh or dr prefix, which the caller does not pass.
            return null;
        }

        /// <summary>
        /// Walks the schema relations in which parentTable is the parent and returns the schema
        /// spelling of the first child table that is in the BO (compared in lowercase), is not the
        /// journal, and starts with prefix (case-sensitive). It returns an empty string if none
        /// qualifies. For example, parent DocJournal with prefix "dh" and BO tables docjournal and
        /// dhpreorder gives "dhPreOrder" if the schema relates them.
        /// </summary>
        private string FindDocumentTableNameInBOByPrefix(List<String> boTables, String parentTable, string prefix)
        {
            var dt = DbSchema.Tables[parentTable];
            foreach (DataRelation rel in dt.ChildRelations)
                if (boTables.Contains(rel.ChildTable.TableName.ToLower()) &&
                    !rel.ChildTable.TableName.Equals(DocJournal, StringComparison.OrdinalIgnoreCase) &&
                    rel.ChildTable.TableName.StartsWith(prefix))
                    return rel.ChildTable.TableName;

            return string.Empty;
        }

        /// <summary>
        /// Builds the query for refAttributesValues (values whose idElement is a row of the parent
        /// table) or for refAttributes (definitions used by such values). For a document BO the
        /// parent is the dh table, and the dr table's rows are added with UNION, which also drops
        /// duplicate rows. Otherwise the parent is the first BO table; for example "refgoods" gives
        /// "inner join refgoods as parent on attr.idElement = parent.id".
        /// </summary>
        private String GetSelectQueryForAttributes(List<String> tables, string currentTable, bool isDocument)
        {
            var isAttributeValues = currentTable.Equals("refAttributesValues", StringComparison.OrdinalIgnoreCase);

            var commandText = string.Empty;

            var commandTemplate = string.Empty;
            if (isAttributeValues)
            {
                commandTemplate =
                    "select attr.* from refAttributesValues as attr inner join {0} as parent on attr.idElement = parent.id " +
                    " where attr.id != 0 and parent.id != 0";

                // Deleted attribute values are excluded only in the two Mt3Client modes named
                // here.
                if (_transport.TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem || _transport.TransferMode == SqliteTransferMode.Mt3Client_To_Chicago)
                    commandTemplate += " and attr.deleted = 0";
            }
            else
            {
                commandTemplate =
                    @"select attr.* from refAttributes as attr inner join refAttributesValues as attrVal on attr.id = attrVal.idAttribute inner join {0} as parent on attrVal.idElement = parent.id where attr.id != 0 and parent.id != 0";
            }
            if (isDocument)
            {
                var headTable = FindDocumentTableNameInBOByPrefix(tables, DocJournal, "dh");
                commandText = string.Format(commandTemplate, headTable);
                // The dr table is looked up among the children of the dh table, not of the
                // journal.
                var specTable = FindDocumentTableNameInBOByPrefix(tables, headTable, "dr");
                if (!string.IsNullOrEmpty(specTable))
                    commandText = string.Format("{0} union {1} ", commandText, string.Format(commandTemplate, specTable));
            }
            else
            {
                commandText = string.Format(commandTemplate, tables[0]);
            }

            return commandText;
        }

        #endregion

        #region Merge

        /// <summary>
        /// Обновление данных в счетах и справочниках пришедших с сервера.
        /// </summary>
        /// <param name="ds">Содержит таблицу локального хранилища или дельту.</param>
        private void UpdateLocalStorageWithMTData(DataSet ds)
        {
            // Each incoming table is merged into the local store. Tables with id are matched
            // through Temp_obmetroIDs. Tables without id are matched on their primary key through a
            // Temp_<table> copy. A table with neither is logged and skipped.
            foreach (DataTable table in ds.Tables)
            {
                // Empty tables are skipped, so they never touch the temp tables or the local
                // store.
                if (table.Rows.Count == 0)
                    continue;

                var selectSQL = string.Empty;
                // Если таблица имеет идентификатор
                if (table.Columns.Contains("id"))
                {
                    // Temp_obmetroIDs is refilled for each table, so its select must run before
                    // the next table's ids are inserted. The Fill below in the same iteration
                    // keeps that order.
                    _db.InsertIDsIntoTempTable(table);
                    selectSQL = string.Format("SELECT * FROM {0} WHERE id in (SELECT id FROM Temp_obmetroIDs) ", table.TableName);
                }
                else
                {
                    // rglastprintdocnum gets the key idRoute, idFirm, CodeKey here, so it takes
                    // the key-join path below instead of being skipped.
                    if (table.TableName.Equals("rglastprintdocnum", StringComparison.OrdinalIgnoreCase))
                        table.PrimaryKey = new DataColumn[] { table.Columns["idRoute"], table.Columns["idFirm"], table.Columns["CodeKey"] };

                    if (table.PrimaryKey != null && table.PrimaryKey.Length > 0)
                    {
                        _db.InsertDataFromDataTableToTempTable(table, _db.DbCommands.ConnectionToLocal);

                        // For example, a key (a, b) on table t gives "SELECT tbl.* FROM t AS tbl
                        // INNER JOIN Temp_t AS tmp ON tbl.a = tmp.a AND tbl.b = tmp.b"; the first
                        // key column opens with ON and every later one adds AND.
                        selectSQL = string.Format("SELECT tbl.* FROM {0} AS tbl INNER JOIN Temp_{0} AS tmp ", table.TableName);

                        foreach (DataColumn keyCol in table.PrimaryKey)
                        {
                            if (table.PrimaryKey.First() == keyCol)
                                selectSQL += string.Format(" ON tbl.{0} = tmp.{0} ", keyCol.ColumnName);
                            else
                                selectSQL += string.Format(" AND tbl.{0} = tmp.{0} ", keyCol.ColumnName);
                        }
                    }
                    else
                    {
                        _transport.Log(LogLevel.Error, string.Format("Данные по таблице {0} не возможно обновить в локальном хранилище!", table.TableName));
                        continue;
                    }
                }

                // The matching local rows are what InsertOrUpdateLocalStorageData compares against
                // and then writes back.
                var retData = new DataTable(table.TableName);
                var da = new SQLiteDataAdapter(selectSQL, _db.DbCommands.ConnectionToLocal);
                da.Fill(retData);

                InsertOrUpdateLocalStorageData(table, retData);
            }
        }

        /// <summary>
        /// Обновляет локальную базу данных данными с сервера.
        /// </summary>
        /// <param name="theirsTable">Таблица с данными от сервера.</param>
        /// <param name="oursTable">Локальная таблица данных.</param>
        private void InsertOrUpdateLocalStorageData(DataTable theirsTable, DataTable oursTable)
        {
            // Both version columns are left out of row comparisons and, on the composite-key path,
            // out of parameter filling.
            List<String> ignoredCols = new List<String> { SVersionStamp, "ReplicationVerstamp" }; // Исключаемые колонки
            
            // On the id path, missing rows are appended and differing rows are overwritten in
            // oursTable. The whole table is then saved through a command builder, which inserts
            // Added rows and updates Modified ones.
            if (theirsTable.Columns.Contains("id"))
            {
                var viewOurs = new DataView(oursTable, null, "id", DataViewRowState.CurrentRows);
                foreach (var row in theirsTable.Rows.Cast<DataRow>())
                {
                    var ourRows = viewOurs.FindRows(row["id"]).Select(rv => rv.Row).ToArray();

                    if (ourRows.Length == 0)
                    {
                        var newRow = oursTable.NewRow();
                        // ItemArray copies by position, so the incoming columns must be in the
                        // same order as those of the local select.
                        newRow.ItemArray = row.ItemArray;
                        oursTable.Rows.Add(newRow);
                    }
                    else if (!ObmetroDataHelper.CompareDataRows(ourRows[0], row, ignoredCols)) // Если строки различаются.
                    {
                        foreach (DataColumn col in theirsTable.Columns.Cast<DataColumn>().Where(col => oursTable.Columns.Contains(col.ColumnName)))
                            ourRows[0][col.ColumnName] = row[col.ColumnName];
                    }
                }

                // Сохраняем.
                var da = new SQLiteDataAdapter("SELECT * FROM " + theirsTable.TableName, _db.DbCommands.ConnectionToLocal);
                var cb = new SQLiteCommandBuilder(da);
                cb.ConflictOption = ConflictOption.OverwriteChanges;
                da.Update(oursTable);
            }
            else if(theirsTable.PrimaryKey != null && theirsTable.PrimaryKey.Length > 0)
            {
                // The view is sorted on the key columns in key order, so FindRows can take one
                // value per key column in that same order.
                var view = new DataView(oursTable, null, string.Join(",", theirsTable.PrimaryKey.Select(c => c.ColumnName)), DataViewRowState.CurrentRows);
                // The insert and update commands are built once per call and reused for every row;
                // only their parameter values change.
                var insertCommand = _db.DbCommands.GetCustomInsertCommand(theirsTable, view, ignoredCols.ToArray(), _db.DbCommands.ConnectionToLocal, theirsTable.TableName);
                var updateCommand =_db.DbCommands.GetCustomUpdateCommand(theirsTable, view, ignoredCols.ToArray(), theirsTable.PrimaryKey, _db.DbCommands.ConnectionToLocal, theirsTable.TableName);

                foreach (var row in theirsTable.Rows.Cast<DataRow>())
                {
                    var ourRows = view.FindRows(theirsTable.PrimaryKey.Select(col => row[col]).ToArray());
                    SQLiteCommand currentCommand;
                    if (ourRows.Length == 0)
                        currentCommand = insertCommand;
                    else
                    {
                        // A row equal to the local one, ignoring the version columns, is skipped.
                        if (ObmetroDataHelper.CompareDataRows(ourRows[0].Row, row, ignoredCols))
                        {
                            continue;
                        }
                        else
                            currentCommand = updateCommand;
                    }

                    // Parameters are named "@" plus the lowercased column name. Version columns
                    // and columns missing locally are not set.
                    foreach (var col in theirsTable.Columns.Cast<DataColumn>().Where(col => view.Table.Columns.Contains(col.ColumnName) && !ignoredCols.Contains(col.ColumnName)))
                        currentCommand.Parameters["@" + col.ColumnName.ToLower()].Value = row[col];

                    // Each row is written at once, one statement per row.
                    currentCommand.ExecuteNonQuery();
                }
            }
            else
            {
                _transport.Log(LogLevel.Error, string.Format("Данные по таблице {0} не возможно обновить в локальном хранилище!", theirsTable.TableName));   
            }
        }

        /**
         * Мержинг таблиц данных из "поставки" в таблицы для записи в локальное хранилище
         * 
         */

        public Boolean MergeData(DataSet ds)
        {
            // Merges each incoming table that has rows and an id column with its existing local
            // rows, then replaces that table's rows in ds with the merged ones. It returns false
            // on the first failure, before any table in ds has its rows replaced.
            var retData = new DataSet();
            using (var da = new SQLiteDataAdapter())
            {
                using (var command = _db.DbCommands.ConnectionToLocal.CreateCommand())
                {
                    // The select runs inside the local transaction.
                    command.Transaction = _db.DbCommands.TransactionToLocal;
                    da.SelectCommand = command;

                    foreach (DataTable table in ds.Tables)
                    {
                        if (table.Rows.Count == 0 || !table.Columns.Contains("id"))
                            continue;

                        var tableName = table.TableName;
                        var isOuterCode = ds.Tables[tableName].Columns.Contains("outercode");
                        // GetSelectCommand reads Temp_obmetroIDs, so it must be filled with this
                        // table's ids right before the select.
                        if (!_db.InsertIDsIntoTempTable(ds.Tables[tableName], "id", _db.DbCommands.ConnectionToLocal))
                        {
                            _transport.Log(LogLevel.Error,
                                          ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport","ErrorInsertingIDsInObmetroIDs"));
                            return false;
                        }

                        da.SelectCommand.CommandText = GetSelectCommand(tableName);
                        if (!GetExistingData(da, ds, retData, tableName, isOuterCode))
                            return false;

                        // With resolveNullValues false, NULLs on new rows are kept; with
                        // isSendingData false, ReplicationVerstamp is never stamped here.
                        if (!MergeTableData(ds, retData, tableName, false, true, false))
                            return false;
                    }
                }
            }

            foreach (DataTable table in retData.Tables)
            {
                // Clearing and accepting leaves the table empty with no Deleted rows. Merge with
                // preserveChanges true then copies the merged rows in along with their Added or
                // Modified states.
                ds.Tables[table.TableName].Rows.Clear();
                ds.Tables[table.TableName].AcceptChanges();
                ds.Tables[table.TableName].Merge(table, true);
            }

            return true;
        }

        /** Загрузить данные с мобильного клиента на сервер */
        public Boolean SendData(DataSet ds, bool isPackegeMode)
        {
            // Writes each non-empty table in ds to the target chosen by TransferMode. It returns
            // false as soon as SendSyncTable fails; a table without a usable composite key is only
            // logged inside SendTableWithoutId.
            foreach (DataTable table in ds.Tables.Cast<DataTable>().Where(dt => dt.Rows.Count != 0))
            {
                if (_transport.TransferMode != SqliteTransferMode.AccountSystem_To_LocalStorage)
                {
                    // Грузим данные по идентификаторам, хранившимся в базе sync
                    if (table.TableName.ToLower() == "chgetid")
                    {
                        // Outside AccountSystem_To_LocalStorage, a chGetId table is written
                        // straight to the destination with a command builder. The transaction is
                        // committed and the table's rows are cleared from ds before moving on.
                        var chGetId = new SQLiteDataAdapter("select * from chGetId", _db.DbCommands.ConnectionToDest);
                        // ReSharper disable UnusedVariable
                        var commandBuilder = new SQLiteCommandBuilder(chGetId);
                        // ReSharper restore UnusedVariable
                        
                        chGetId.Update(table);
                        _db.DbCommands.CommitTrans();
                        table.Clear();
                        continue;
                    };

                    // In package mode the table is first created from the schema template.
                    if(isPackegeMode)
                        CreateTableIfNotExists(table);
                }

                // In AccountSystem_To_LocalStorage outside package mode, the current version stamp
                // is updated when it is below the sent one.
                if (_transport.TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage && !isPackegeMode &&
                    _db.CurrentVerstamp != _db.SentVerstamp && _db.CurrentVerstamp < _db.SentVerstamp)
                    _db.UpdateCurrentVerstamp();

                LogAdapter.LogPerformance(PerformanceStatus.Start, "SendData_Table", string.Format("Отправка данных по таблице {0}.", table.TableName));
                // A table that is missing from the schema template stops the whole send with an
                // exception.
                if (DbSchema.Tables[table.TableName] == null)
                    throw new Exception(string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                      "TableAbsentInTemplate"), table.TableName, _db.DBSchemePath));
                
                // Parsed as (PrimaryKey not null and longer than one column) or (schema table has
                // no id). Composite-key tables and tables without id go through
                // SendTableWithoutId; the rest are matched by id.
                if(table.PrimaryKey != null &&
                    table.PrimaryKey.Length > 1 ||
                    !DbSchema.Tables[table.TableName].Columns.Contains("id"))//ведь и в такую таблицу данные загружаем, не так ли?
                    SendTableWithoutId(table);
                else if (!SendSyncTable(ds, table.TableName, isPackegeMode))
                        return false;
                
                LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendData_Table", string.Format("Отправка данных по таблице {0}.", table.TableName));
            }

            return true;
        }

        private void SendTableWithoutId(DataTable dt)
        {
            // AccountSystem_To_LocalStorage writes ReplicationVerstamp itself, so only verstamp is
            // ignored there; the other modes ignore both version columns.
            string[] ignoredColumns = _transport.TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage
                                          ? new[] { SVersionStamp }
                                          : new[] { SVersionStamp, "ReplicationVerstamp" };

                string[] addPrmKey = null;
                // rgLastPrintDocNum has fallback key columns chosen by mode. They are used only
                // when neither dt nor the schema has a composite key.
                if (dt.TableName.Equals("rgLastPrintDocNum", StringComparison.OrdinalIgnoreCase))
                {
                    if (_transport.TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client)
                        addPrmKey = new[] {"idRoute", "idGUID"};
                    else
                        addPrmKey = new[] { "idRoute", "idFirm", "CodeKey" };
                }


                SQLiteConnection currentConnection;
                // The Mt3Client-bound modes write to the destination and
                // AccountSystem_To_LocalStorage writes to the local store; any other mode throws.
                switch (_transport.TransferMode)
                {
                    case SqliteTransferMode.Chicago_To_Mt3Client:
                    case SqliteTransferMode.LocalStorage_To_Mt3Client:
                    case SqliteTransferMode.Mt2_To_Mt3Client:
                        currentConnection = _db.DbCommands.ConnectionToDest;
                        break;
                    case SqliteTransferMode.AccountSystem_To_LocalStorage:
                        currentConnection = _db.DbCommands.ConnectionToLocal;
                        break;
                    default:
                        throw new ArgumentException(String.Format("Для обмена в режиме {0} не предусмотрена отправка таблиц.", _transport.TransferMode));
                }

                LogAdapter.LogPerformance(PerformanceStatus.Start, "SendTableWithoutId_Prepering", string.Format("Подготовка к отправке данных по таблице {0}.", dt.TableName), true);

                var tab = DbSchema.Tables[dt.TableName];
                DataColumn[] keyColumns;
                // A key counts only when it has more than one column. For example, a schema key of
                // just id falls through to addPrmKey, and with no fallback the table is logged and
                // skipped.
                if (dt.PrimaryKey != null && dt.PrimaryKey.Length > 1)
                    keyColumns = dt.PrimaryKey;
                else if (tab.PrimaryKey != null && tab.PrimaryKey.Length > 1)
                    keyColumns = tab.PrimaryKey;
                else if (addPrmKey != null && addPrmKey.Length > 1)
                {
                    keyColumns = new DataColumn[addPrmKey.Length];
                    for (int i = 0; i < addPrmKey.Length; i++)
                        keyColumns[i] = tab.Columns[addPrmKey[i]];
                }
                else
                {
                    _transport.Log(LogLevel.Error, string.Format(
                        ResourcesManager.Instance().
                        GetMember("obmetro_SQLiteTransport", "ErrorTableDoesntHaveCompositePrimaryKey"), dt.TableName));
                    return;
                }

                string tmpTableName = string.Format("Temp_{0}", dt.TableName);
                // Incoming rows are copied to Temp_<table> on the chosen connection, so existing
                // rows can be found by joining on all key columns.
                _db.InsertDataFromDataTableToTempTable(dt, currentConnection);

                var tableView = new DataTable(tab.TableName);

                string selectTableCondition = string.Format("SELECT tbl.* FROM [{0}] AS tbl INNER JOIN {1} AS tmp ON ", dt.TableName, tmpTableName);
                // The first key column opens the condition and each later one is joined with AND.
                // For example, idRoute and idFirm give " tbl.idRoute = tmp.idRoute  AND tbl.idFirm
                // = tmp.idFirm ".
                selectTableCondition = keyColumns.Aggregate(selectTableCondition, (current, col) => current + ((keyColumns[0] == col) ? string.Format(" tbl.{0} = tmp.{0} ", col.ColumnName) : string.Format(" AND tbl.{0} = tmp.{0} ", col.ColumnName)));

                var selectTableData = new SQLiteCommand(selectTableCondition, currentConnection);
                tableView.Load(selectTableData.ExecuteReader());

                // Builds a comma-separated sort string. For example, idRoute, idFirm and CodeKey
                // become "idRoute", then "idRoute, idFirm", then "idRoute, idFirm, CodeKey".
                string viewSortExpr = keyColumns.Aggregate(string.Empty, (current, col) => (keyColumns[0] == col)? col.ColumnName: current + ", " + col.ColumnName);
                var repTableData = new DataView(tableView, null, viewSortExpr, DataViewRowState.CurrentRows);

                if (_transport.TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage && dt.Columns.Contains("ReplicationVerstamp"))
                {
                    // When the sent and current stamps are equal, the next number is used;
                    // otherwise the sent stamp is used. For example, 10 and 10 give 11, while sent
                    // 11 and current 10 give 11.
                    long repVerstamp = _db.SentVerstamp == _db.CurrentVerstamp ? _db.SentVerstamp + 1 : _db.SentVerstamp;
                    foreach (var row in dt.Rows.Cast<DataRow>())
                        row["ReplicationVerstamp"] = repVerstamp;
                }

                LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendTableWithoutId_Prepering", string.Format("Подготовка к отправке данных по таблице {0}.", dt.TableName));

                // Writes dt against the existing rows in repTableData, matched on keyColumns, with
                // ignoredColumns skipped.
                _db.DbCommands.UpdateDataForCompositeKey(dt, repTableData, tab, false, ignoredColumns, keyColumns);
        }

        private void CreateTableIfNotExists(DataTable dt)
        {
            // Tables missing from the template are skipped here; SendData then throws for them
            // right afterwards.
            if(!DbSchema.Tables.Contains(dt.TableName))
               return;
            
            _db.CreateTableFromEmpty(dt.TableName, false);
        }

        private Boolean SendSyncTable(DataSet ds, string tableName, bool isPackegeMode = false)
        {
            _transport.Log(LogLevel.Info,
                                 string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                           "TableContainsRows"), tableName, ds.Tables[tableName].Rows.Count));

            // The three *_To_Mt3Client modes write to the destination through UpdateDestDB, where
            // any exception is logged and reported as false. Every other mode goes to
            // SendTableDataInFullMode on the local connection.
            if (_transport.TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client || _transport.TransferMode == SqliteTransferMode.Mt2_To_Mt3Client  || _transport.TransferMode == SqliteTransferMode.Chicago_To_Mt3Client)
            {
                try
                {
                    // Выгружаем их в рабочую таблицу.
                    if (!UpdateDestDB(ds, tableName))
                        return false;
                }
                catch (Exception e)
                {
                    _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport","ErrorUpdatingDatabaseReplicatedData"), tableName), e);
                    return false;
                }

                _transport.Log(LogLevel.Debug,
                                 "Updating DB with replica data from " + tableName + " - Ok.");
            }
            else
                return SendTableDataInFullMode(ds, tableName, isPackegeMode);

            return true;
        }

        private bool SendTableDataInFullMode(DataSet ds, string tableName, bool isPackegeMode = true)
        {
            // Reset for each table so the flag reflects only rows stamped during this table's
            // merge.
            _newRowsInTable = false;
            using (var da = new SQLiteDataAdapter())
            {
                using (var command = _db.DbCommands.ConnectionToLocal.CreateCommand())
                {
                    var retData = new DataSet();
                    command.Transaction = _db.DbCommands.TransactionToLocal;
                    da.SelectCommand = command;

                    LogAdapter.LogPerformance(PerformanceStatus.Start, "SendTableDataInFullMode_InsertIDsIntoTempTable", "Вставка Id во временную таблицу.", true);
                    // Temp_obmetroIDs receives this table's ids on the local connection; the
                    // select built next reads it.
                    if (!_db.InsertIDsIntoTempTable(ds.Tables[tableName], "id", _db.DbCommands.ConnectionToLocal))
                    {
                        _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorInsertingIDsInObmetroIDs"));
                        return false;
                    }
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendTableDataInFullMode_InsertIDsIntoTempTable", "Вставка Id во временную таблицу.");

                    da.SelectCommand.CommandText = GetSelectCommand(tableName);

                    bool isOuterCode = ds.Tables[tableName].Columns.Contains("outercode");

                    LogAdapter.LogPerformance(PerformanceStatus.Start, "SendTableDataInFullMode_GetExistingData", "Поиск ранее загруженных записей.");
                    if (!GetExistingData(da, ds, retData, tableName, isOuterCode))
                        return false;
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendTableDataInFullMode_GetExistingData", "Поиск ранее загруженных записей.");

                    LogAdapter.LogPerformance(PerformanceStatus.Start, "SendTableDataInFullMode_MergeTableData", "Мержинг данных.");
                    // resolveNullValues true fills NULLs in non-nullable columns of new rows with
                    // defaults. When isPackegeMode is false, every matched row goes through
                    // EndEdit and, in AccountSystem_To_LocalStorage, gets stamped even if no value
                    // differs.
                    if (!MergeTableData(ds, retData, tableName, true, isPackegeMode))
                        return false;
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendTableDataInFullMode_MergeTableData", "Мержинг данных.");

                    // Rows come back with self-referenced parents ahead of their children, or null
                    // on failure, in which case nothing is written below.
                    DataRow[] rows = SortRowsById(retData, tableName);

                    // The table is registered for sending only when the merge stamped
                    // ReplicationVerstamp on at least one row.
                    if (_newRowsInTable)
                        _db.DbCommands.AddTableToObmetroTablesToSend(tableName);

                    // Формируем комманды добавления и удаления данных на основе ранее выбранных.
                    Tuple<SQLiteCommand, SQLiteCommand> commands;
                    // Commands are built from the current select on the first use of a table name
                    // and cached as clones with their connection and transaction cleared. They are
                    // then attached to the current local connection and transaction.
                    if(!_comandsCacheToLocal.TryGetValue(tableName, out commands))
                    {
                        var cb = new SQLiteCommandBuilder(da) { ConflictOption = ConflictOption.OverwriteChanges };
                        var icommand = (SQLiteCommand)((ICloneable)cb.GetInsertCommand()).Clone();
                        icommand.Connection = null;
                        icommand.Transaction = null;
                        var ucommand = (SQLiteCommand)((ICloneable)cb.GetUpdateCommand()).Clone();
                        ucommand.Connection = null;
                        ucommand.Transaction = null;
                        commands = new Tuple<SQLiteCommand, SQLiteCommand>(icommand, ucommand);
                        _comandsCacheToLocal.Add(tableName, commands);
                        // Detaching unhooks the builder from the adapter's updates, so only the
                        // cached clones are used.
                        cb.DataAdapter = null;
                    }

                    da.InsertCommand = commands.Item1;
                    da.InsertCommand.Connection = _db.DbCommands.ConnectionToLocal;
                    da.InsertCommand.Transaction = _db.DbCommands.TransactionToLocal;
                    da.UpdateCommand = commands.Item2;
                    da.UpdateCommand.Connection = _db.DbCommands.ConnectionToLocal;
                    da.UpdateCommand.Transaction = _db.DbCommands.TransactionToLocal;
                    try
                    {
                        LogAdapter.LogPerformance(PerformanceStatus.Start, "SendTable_UpdateData", "Вставка\\обновление записей.");

                        // The update runs only when at least one row is not Unchanged, and the
                        // rows are passed in sorted order.
                        if (rows != null && rows.Count( r => r.RowState != DataRowState.Unchanged) > 0)
                            da.Update(rows);

                        LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendTable_UpdateData", "Вставка\\обновление записей.");
                    }
                    catch (SQLiteException e)
                    {
                        // SQLite errors are logged as warnings and other errors as errors; both
                        // make the table's send report false.
                        _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                "ErrorUpdatingDatabaseReplicatedData"), tableName), e);
                        return false;
                    }
                    catch (Exception e)
                    {
                        _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                "ErrorUpdatingDatabaseReplicatedData"), tableName), e);
                        return false;
                    }
                    finally
                    {
                        // Disposing the adapter would dispose its commands, which the cache keeps.
                        da.InsertCommand = null;
                        da.UpdateCommand = null;
                    }

                    _transport.Log(LogLevel.Debug,
                                          "Updating DB with replica data from " + tableName + " - Ok.");
                }
            }
            return true;
        }

        /// <summary>
        /// Selects the existing rows of tableName whose id is in Temp_obmetroIDs. For example:
        /// SELECT refGoods.* FROM refGoods INNER JOIN Temp_obmetroIDs i ON refGoods.id = i.id.
        /// </summary>
        private static string GetSelectCommand(string tableName)
        {
            return String.Format("SELECT {0}.* FROM {0} INNER JOIN Temp_obmetroIDs i ON {0}.id = i.id", tableName);
        }

        /// <summary>
        /// Обновляет данные в таблице назначения другой базы данных.
        /// </summary>
        /// <param name="ds">Содержит таблицу изменений.</param>
        /// <param name="tableName">имя таблицы, которая содержится в наборе данных.</param>
        private Boolean UpdateDestDB(DataSet ds, string tableName)
        {
            // Same flow as SendTableDataInFullMode, but on the destination connection and
            // transaction, with its own command cache and a rewritten update command. Exceptions
            // are not caught here; they reach SendSyncTable.
            using (var da = new SQLiteDataAdapter())
            {
                using (var command = _db.DbCommands.ConnectionToDest.CreateCommand())
                {
                    command.Transaction = _db.DbCommands.TransactionToDest;
                    da.SelectCommand = command;

                    var retData = new DataSet();

                    LogAdapter.LogPerformance(PerformanceStatus.Start, "SendTable_InsertIDsIntoTempTable", "Вставка Id во временную таблицу.", true);
                    if (!_db.InsertIDsIntoTempTable(ds.Tables[tableName], "id", command.Connection))
                    {
                        _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorInsertingIDsInObmetroIDs"));
                        return false;
                    }
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendTable_InsertIDsIntoTempTable", "Вставка Id во временную таблицу.");

                    da.SelectCommand.CommandText = GetSelectCommand(tableName);

                    LogAdapter.LogPerformance(PerformanceStatus.Start, "SendTable_GetExistingData", "Поиск ранее загруженных записей.");
                    if (!GetExistingData(da, ds, retData, tableName, false))
                        return false;
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendTable_GetExistingData", "Поиск ранее загруженных записей.");

                    //_newRowsInTable - процедура не задействована для cервера. Однако если такая схема уже будет Использоваться, то нам необходимо учесть что новые записи в репликационной таблице генерируются только на сервере (они приходят от АС)
                    LogAdapter.LogPerformance(PerformanceStatus.Start, "SendTable_MergeTableData", "Мержинг данных.");
                    // Package mode and sending are on. Rows that did not change are cancelled, and
                    // ReplicationVerstamp is not stamped because the modes that call this are not
                    // AccountSystem_To_LocalStorage.
                    if (!MergeTableData(ds, retData, tableName, true))
                        return false;
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendTable_MergeTableData", "Мержинг данных.");
                    
                    DataRow[] rows = SortRowsById(retData, tableName);
                    // Nothing to write counts as success, and a null sort result counts as nothing
                    // to write.
                    if (rows == null || rows.Count(r => r.RowState != DataRowState.Unchanged) == 0)
                        return true;

                    // Формируем комманды добавления и удаления данных на основе ранее выбранных.
                    Tuple<SQLiteCommand, SQLiteCommand> commands;
                    if (!_comandsCacheDest.TryGetValue(tableName, out commands))
                    {
                        var cb = new SQLiteCommandBuilder(da) { ConflictOption = ConflictOption.OverwriteChanges };
                        var icommand = (SQLiteCommand)((ICloneable)cb.GetInsertCommand()).Clone();
                        icommand.Connection = null;
                        icommand.Transaction = null;
                        var ucommand = (SQLiteCommand)((ICloneable)cb.GetUpdateCommand()).Clone();
                        ucommand.Connection = null;
                        ucommand.Transaction = null;

                        // The update text is cut at WHERE and split on "@param", which gives one
                        // piece more than there are SET parameters. For example, "... SET [a] =
                        // @param1, [b] = @param2 " splits into three pieces, so the first three
                        // parameters are kept and the command ends with "WHERE id = @param3".
                        var ucommandText = ucommand.CommandText;
                        ucommandText = ucommandText.Remove(ucommandText.IndexOf("where", StringComparison.OrdinalIgnoreCase));
                        var verStampParamNum = ucommandText.ToLower().Split(new[] { "@param" }, StringSplitOptions.RemoveEmptyEntries).Length;
                        while (ucommand.Parameters.Count > verStampParamNum) //удаляем конфликтные параметры
                            ucommand.Parameters.RemoveAt(verStampParamNum);
                        ucommand.CommandText = ucommandText + " WHERE id = @param" +
                                               verStampParamNum.ToString(CultureInfo.InvariantCulture);
                        commands = new Tuple<SQLiteCommand, SQLiteCommand>(icommand, ucommand);
                        _comandsCacheDest.Add(tableName, commands);
                        cb.DataAdapter = null;
                    }
                    
                    da.InsertCommand = commands.Item1;
                    da.InsertCommand.Connection = _db.DbCommands.ConnectionToDest;
                    da.InsertCommand.Transaction = _db.DbCommands.TransactionToDest;
                    da.UpdateCommand = commands.Item2;
                    da.UpdateCommand.Connection = _db.DbCommands.ConnectionToDest;
                    da.UpdateCommand.Transaction = _db.DbCommands.TransactionToDest;

                    LogAdapter.LogPerformance(PerformanceStatus.Start, "SendTable_UpdateData", "Вставка\\обновление записей.");
                    // Inserts Added rows and updates Modified rows by id, in sorted order, within
                    // the destination transaction.
                    da.Update(rows);
                    da.InsertCommand = null;
                    da.UpdateCommand = null;
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendTable_UpdateData", "Вставка\\обновление записей.");
                }
            }
            return true;
        }

        /// <summary>
        /// Получает записи из базы данных с места назначения.
        /// </summary>
        /// <param name="da">адаптер базы данных.</param>
        /// <param name="srcData">Набор данных</param>
        /// <param name="retData">Возвращаемые данные.</param>
        /// <param name="tableName">Условное имя таблицы. </param>
        private bool GetExistingData(SQLiteDataAdapter da, DataSet srcData, DataSet retData, string tableName, bool isOuterCode)
        {
            // id becomes the incoming table's primary key, so that table must not hold duplicate
            // or NULL ids.
            var primarykey = new[] { srcData.Tables[tableName].Columns["id"] };
            srcData.Tables[tableName].PrimaryKey = primarykey;

            var table = new DataTable(tableName);
            // An empty table with this name is added before Fill loads into it, so retData must
            // not already contain a table of that name.
            retData.Tables.Add(table);

            // Rows keep their Added or Modified state after the adapter writes them.
            da.AcceptChangesDuringUpdate = false;

            // Failed row updates are logged with the row's id, and with its outercode when the
            // table has one.
            da.RowUpdated += (sender, e) =>
                                 {
                                     if (e.Status == UpdateStatus.ErrorsOccurred)
                                         _transport.Log(LogLevel.Warn, string.Format("{0}{1}{2}",
                                             ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorUpdatingRows"),
                                             e.Row["id"], isOuterCode ? " outercode = " + e.Row["outercode"] : ""));
                                 };

            try
            {
                // Loads only the local rows whose ids the caller has just put in Temp_obmetroIDs.
                da.Fill(retData, tableName);
                _transport.Log(LogLevel.Debug,
                                      string.Format("Got records of {0} table from DB which id's in Temp_obmetroIDs table. ({1} row(s))",
                                                    tableName, retData.Tables[tableName].Rows.Count));
            }
            catch (SQLiteException e)
            {
                _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                        "ErrorGettingRowsFromTbl"), tableName), e);
                return false;
            }
            catch (Exception e)
            {
                _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                        "ErrorGettingRowsFromTbl"), tableName), e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Осуществляет слияние данных из одного набора всех строк набора данных (заменяя одни значения другими).
        /// </summary>
        /// <param name="srcData">набор данных с исходными данными.</param>
        /// <param name="destData">конечный набор данных.</param>
        /// <param name="tableName">имя таблицы.</param>
        /// <param name="resolveNullValues">устанавливает необходимоть обработки пустых значений.</param>
        /// <param name="isSendingData">В Режиме DBSYNC истина, если данное передается обратно в АС</param>
        private bool MergeTableData(DataSet srcData, DataSet destData, string tableName, bool resolveNullValues,  bool isPackegeMode = true, bool isSendingData = true)
        {
            // Merges the incoming rows into destTable, which holds the existing rows. A matched
            // row takes every non-NULL incoming value that differs as text; an unmatched row is
            // added, with its NULLs optionally replaced by defaults. Returns false when any row
            // fails; rows merged before the failure stay in destTable.
            var destTable = destData.Tables[tableName];
            destTable.PrimaryKey = new[] { destTable.Columns["id"] };

            long newVerstamp = -1;
            // Only AccountSystem_To_LocalStorage stamps rows; the stamp is the next number when
            // the sent and current stamps are equal, and the sent stamp otherwise.
            if (_transport.TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage)
                newVerstamp = _db.SentVerstamp == _db.CurrentVerstamp ? _db.SentVerstamp + 1 : _db.SentVerstamp;


            _transport.Log(LogLevel.Debug,
                       "Trying merge data from DB with obmetro data for " + tableName);

            DataTable srcTable = srcData.Tables[tableName];
            DataTable schemaTable = DbSchema.Tables[tableName];
            var dbScheme = _db.GetTableSchema(tableName);

            // Incoming columns that are missing locally are never copied, so this only logs.
            if (srcTable.Columns.Count > destTable.Columns.Count)
                _transport.Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                  "MergeTmpColumnWarning"), tableName));

            // Non-nullable schema columns that exist locally but not in the incoming data are
            // added to it empty. They then join the copied columns, and with resolveNullValues new
            // rows receive their defaults.
            foreach (DataColumn col in destTable.Columns)
            {
                if (schemaTable.Columns.Contains(col.ColumnName)
                    && !srcTable.Columns.Contains(col.ColumnName)
                    && !schemaTable.Columns[col.ColumnName].AllowDBNull)
                    srcTable.Columns.Add(col.ColumnName, col.DataType, col.Expression);
            }

            #region Процедуры ответственные за совместимость менаду старыми версиями МТ4
            // For these two sets an includevat column is added to the local table, so incoming
            // includevat values have somewhere to be copied.
            if (srcData.DataSetName.Equals("preorders", StringComparison.OrdinalIgnoreCase) && tableName.Equals("dhPreOrder", StringComparison.OrdinalIgnoreCase))
                destData.Tables[tableName].Columns.Add("includevat", typeof(bool));
            if (srcData.DataSetName.Equals("invoices", StringComparison.OrdinalIgnoreCase) && tableName.Equals("dhSales", StringComparison.OrdinalIgnoreCase))
                destData.Tables[tableName].Columns.Add("includevat", typeof(bool));
            #endregion

            var cols = new List<string>();
            {
                var isVerstampNull = false;
                // cols lists the incoming columns that also exist locally; only these are ever
                // copied. A verstamp column whose type differs between the two tables makes new
                // rows get 0 there.
                foreach (DataColumn col in from DataColumn col in srcTable.Columns where destTable.Columns.Contains(col.ColumnName) select col)
                {
                    if (col.ColumnName.Equals(SVersionStamp, StringComparison.InvariantCultureIgnoreCase) &&
                        srcTable.Columns[col.ColumnName].DataType != destTable.Columns[col.ColumnName].DataType)
                    {
                        isVerstampNull = true;
                    }
                    cols.Add(col.ColumnName);
                }

                // Defaults are looked up once per column, not once per row.
                var defValues = new Dictionary<string, object>();
                foreach (var col in cols)
                {
                    var defValue = _db.DbCommands.GetDefaultValue(destTable.Columns[col], dbScheme);
                    defValues.Add(col, defValue);
                }

                try
                {
                    foreach (DataRow srcRow in srcTable.Rows)
                    {
                        // Find works because the destination key was set to id above.
                        DataRow destRow = destTable.Rows.Find(srcRow["id"]);
                        if (destRow != null)
                        {
                            destRow.BeginEdit();
                            // isModifyRow stays true only while no column changes; the first
                            // differing value sets it to false.
                            var isModifyRow = true;
                            //Заполнение строки
                            foreach (var colNm in cols)
                            {
                                // Version columns are never copied onto existing rows.
                                if (colNm.Contains(SVersionStamp))
                                    continue;

                                // An incoming refGoods ImageBody longer than one byte is not
                                // copied, so the local image is kept.
                                if (tableName.Equals("refGoods", StringComparison.InvariantCultureIgnoreCase) &&
                                    colNm.Equals("ImageBody", StringComparison.InvariantCultureIgnoreCase) &&
                                    srcRow["ImageBody"] is byte[] && ((byte[]) srcRow["ImageBody"]).LongLength > 1)
                                    continue;

                                object val = srcRow[colNm];
                                // Values are compared as text, so a local 5 stored as a number and
                                // an incoming "5" count as equal. An incoming NULL never
                                // overwrites a local value.
                                if (val != DBNull.Value &&
                                    (destRow[colNm] == DBNull.Value || !destRow[colNm].ToString().Equals(val.ToString())))
                                {
                                    isModifyRow = false;
                                    destRow[colNm] = val;
                                }
                            }

                            // The edit is committed when something changed or when not in package
                            // mode; otherwise CancelEdit drops it and the row keeps its state.
                            if (!isModifyRow || !isPackegeMode)
                            {
                                if (destRow.Table.Columns.Contains("ReplicationVerstamp") && _transport.TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage)
                                    if (isSendingData)
                                    {
                                        destRow["ReplicationVerstamp"] = newVerstamp;
                                        if (!_newRowsInTable)
                                            _newRowsInTable = true;
                                    }

                                destRow.EndEdit();
                            }
                            else
                                destRow.CancelEdit();
                        }
                        else
                        {
                            DataRow destinRow = destTable.NewRow();
                            foreach (var colNm in cols)
                            {
                                var tmp = srcRow[colNm];
                                object val = tmp;
                                if (resolveNullValues)
                                {
                                    // NULLs in non-nullable columns other than id get the column
                                    // default, but only when the caller asks for it.
                                    if (val == DBNull.Value && 
                                        !colNm.Equals("id", StringComparison.InvariantCultureIgnoreCase) &&
                                        !schemaTable.Columns[colNm].AllowDBNull)
                                        val = defValues[colNm];
                                }

                                // On new refGoods rows, an incoming ImageBody longer than one byte
                                // is replaced with the column default.
                                if (tableName.Equals("refGoods", StringComparison.InvariantCultureIgnoreCase) &&
                                    colNm.Equals("ImageBody", StringComparison.InvariantCultureIgnoreCase) &&
                                    srcRow["ImageBody"] is byte[] && ((byte[])srcRow["ImageBody"]).LongLength > 1)
                                    val = defValues[colNm];

                                if (isVerstampNull && colNm.Equals(SVersionStamp, StringComparison.InvariantCultureIgnoreCase))
                                    val = 0;

                                destinRow[colNm] = val;
                            }

                            if (destinRow.Table.Columns.Contains("ReplicationVerstamp") && _transport.TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage)
                                if (isSendingData)
                                {
                                    destinRow["ReplicationVerstamp"] = newVerstamp;
                                    if (!_newRowsInTable)
                                        _newRowsInTable = true;
                                }

                            // The new row enters as Added, so the later adapter update inserts it.
                            destTable.Rows.Add(destinRow);
                        }
                    }
                }
                catch (Exception e)
                {
                    _transport.Log(LogLevel.Error,
                                          string.Format(
                                              ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "FailedDatasetMerger"),
                                              tableName), e);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Сортировка строк, с учётом родительских отношений.
        /// </summary>
        private DataRow[] SortRowsById(DataSet destData, string tableName)
        {
            // Returns the rows to write in order: sorted by id, or parent-first for tables with a
            // self-referencing relation, with DocJournal excluded by exact name. Returns null
            // after logging when the parent-first sort does not place every row or when anything
            // throws.
            DataRow[] rows = null;

            var outputRows = destData.Tables[tableName].Clone();
            try
            {
                // The self-reference columns are the child columns of schema relations whose
                // parent is this same table.
                var table = destData.Tables[tableName];

                // Список колонок, которые ссылаются на свою таблицу (parent->child).
                List<string> childColumns = DbSchema.Tables[tableName].ParentRelations
                    .Cast<DataRelation>().Where(dataRel => dataRel.ParentTable.TableName == table.TableName)
                    .Select(dataRel => dataRel.ChildColumns[0].ColumnName).ToList();

                if (childColumns.Count != 0 && tableName != DocJournal)
                {
                    SortTableRelatedOnItSelf(table, ref outputRows, ref childColumns);
                    // The sorted output is used only when it holds as many rows as the input.
                    if (table.Rows.Count == outputRows.Rows.Count)
                    {
                        var tempRow = new DataRow[outputRows.Rows.Count];
                        int c = 0;
                        foreach (DataRow row in outputRows.Rows)
                        {
                            tempRow[c] = row;
                            c++;
                        }

                        rows = tempRow;
                    }
                    else
                    {
                        _transport.Log(LogLevel.Error,
                                              ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                                     "ErrorRecursiveSortingRecordsInTable") +
                                              tableName);
                    }
                }
                else
                    rows = destData.Tables[tableName].Select("", "id");
            }
            catch (Exception e)
            {
                _transport.Log(LogLevel.Error,
                                      ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorSortRecordsById"), e);
            }

            return rows;
        }

        /// <summary>
        /// Сортировка записей для таблиц которые ссылаются на себя же.
        /// </summary>
        /// <param name="inputTable">Таблица с входными данными для сорторвки.</param>
        /// <param name="outputRows">Выходная таблица, в результат данного метода туда добавляются данные.
        /// должна быть такой же структуры как и inputTable.</param>
        /// <param name="arrayChildColumns">Кандитаты колонок для сорторвки в порядке от самого высокого
        /// приоритетности до низкого.</param>
        private void SortTableRelatedOnItSelf(DataTable inputTable, ref DataTable outputRows, ref List<String> arrayChildColumns)
        {
            // Makes repeated passes, copying a row once every self-reference column is NULL, 0,
            // the row's own id, an id not in the input, or an id already copied. For example, rows
            // 1 (parent 0), 2 (parent 3) and 3 (parent 1): the first pass copies 1 and 3, the
            // second copies 2, giving the order 1, 3, 2.
            var wayRows = inputTable.Select();
            // Counts the rows examined since the last row was copied; it equals the row count only
            // after a full pass copies nothing.
            int objCounter = 0;

            foreach (DataRow rowQ in wayRows)
            {
                objCounter++;
                bool status = false;
                // Both tables need id as their key so Rows.Find can test membership by id.
                if (outputRows.PrimaryKey.Length == 0)
                    outputRows.PrimaryKey = new[] { outputRows.Columns["id"] };
                if (inputTable.PrimaryKey.Length == 0)
                    inputTable.PrimaryKey = new[] { inputTable.Columns["id"] };

                if (outputRows.Rows.Find(rowQ["id"]) == null)
                {
                    foreach (string value in arrayChildColumns)
                    {
                        // A NULL in a reference column counts as a root reference, like 0.
                        if (rowQ[value] == DBNull.Value || Equals(rowQ[value], rowQ["id"]) || Equals((long)rowQ[value], 0L) ||
                            inputTable.Rows.Find(rowQ[value]) == null || outputRows.Rows.Find(rowQ[value]) != null)
                            status = true;
                        else
                        {
                            status = false;
                            break;
                        }
                    }

                    if (status)
                    {
                        // ImportRow keeps the row's state and versions, so Added and Modified rows
                        // are still written by the adapter afterwards.
                        outputRows.ImportRow(rowQ);
                        objCounter = 0;
                    }
                }
            }

            // A full pass with nothing copied means no remaining row can be placed. The rest is
            // merged in unsorted, which ends the recursion, and a warning is logged.
            if (inputTable.Rows.Count == objCounter)
            {
                outputRows.Merge(inputTable);
                _transport.Log(LogLevel.Warn,
                                      ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                             "PossibleErrorsWhenInsertingData"));
            }

            // Each recursive call is another pass over all input rows, continuing until every row
            // has been copied.
            if (outputRows.Rows.Count != inputTable.Rows.Count)
                SortTableRelatedOnItSelf(inputTable, ref outputRows, ref arrayChildColumns);
        }

        #endregion

        #endregion

        #endregion
    }

    // Ассоциация
    struct Association<T, TR>
    {
        /// <summary>
        /// Pairs a value with a lookup position. FilterDocsToAs stores a journal row with the
        /// DataView.Find position of its header, which is -1 when there is none.
        /// </summary>
        public T data;
        public TR indexRow;
        public Association(T data, TR indexRow)
        {
            this.data = data;
            this.indexRow = indexRow;
        }
    }
}
