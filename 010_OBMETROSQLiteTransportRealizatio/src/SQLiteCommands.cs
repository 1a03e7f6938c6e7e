/*
 * Gives the transport SQL access to SQLite databases. Each database file is first copied into its
 * own in-memory database, and queries and writes then work on that copy. The current transfer mode
 * decides which copies exist: a local one from _dbLocalPath, a destination one from DbPath, and a
 * read-only connection to the scheme file. The mode is read from the transport at construction and
 * follows its OnTransferModeChanged event. The Connection* properties open connections and
 * transactions lazily, CommitTrans or RollbackTrans end the transactions, and CloseConnection
 * writes the memory copies back to their files with the SQLite backup API.
 * UpdateDataForCompositeKey builds one INSERT and one UPDATE per table and runs one of them for
 * each row, filling NOT NULL gaps with defaults read from the scheme database.
 */
namespace OBMETRO.SQLiteTransport.Realization
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SQLite;
    using System.Linq;
    using System.Text;

    using OBMETRO.SharedInterfaces.Realization;

    using global::SharedInterfaces.Realization;

    /// <summary>
    /// Implements ObmetroDbCommands over System.Data.SQLite. Every query method here runs on
    /// ConnectionToLocal, while UpdateDataForCompositeKey may write to the destination copy
    /// instead.
    /// </summary>
    public class SqliteCommands : ObmetroDbCommands
    {
        #region Fields

        /// <summary>
        /// Путь до БД для передачи.
        /// </summary>
        private string _dbSchemePath;

        /// <summary>
        /// Путь до локальной БД.
        /// </summary>
        private string _dbLocalPath;

        /// <summary>
        /// Подключение к локальной БД.
        /// </summary>
        private SQLiteConnection _connectionToLocal;

        /// <summary>
        /// Подключение к БД удаленной базы.
        /// </summary>
        private SQLiteConnection _connectionToDest;

        /// <summary>
        /// Подключение к БД схемы.
        /// </summary>
        private SQLiteConnection _connectiontoScheme;

        /// <summary>
        /// Транзакция для локального подключения.
        /// </summary>
        private SQLiteTransaction _transactionToLocal;

        /// <summary>
        /// Транзакция для удаленного подключения.
        /// </summary>
        private SQLiteTransaction _transactionToDest;

        #endregion

        #region Properties

        /// <summary>
        /// Путь до Удаленной БД.
        /// </summary>
        public string DbPath { get; set; }

        /// <summary>
        /// Текущий режим работы.
        /// </summary>
        private SqliteTransferMode TransferMode { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Инициализация класса <see cref="SqliteCommands"/>.
        /// </summary>
        /// <param name="dbSchemePath">Путь до схемы базы данных.</param>
        /// <param name="dbLocalPath">Путь до локальной базы данных.</param>
        /// <param name="transport">Эксземпляр класса транспорта.</param>
        public SqliteCommands(string dbSchemePath, string dbLocalPath, SQLiteTransport transport)
        {
            _dbSchemePath = dbSchemePath;
            _dbLocalPath = dbLocalPath;
            TransferMode = transport.TransferMode;
            // The handler only changes TransferMode. Connections and transactions that are already
            // open are not reopened, and the new mode takes effect on the next read of a
            // Connection* property.
            transport.OnTransferModeChanged += newMode => TransferMode = newMode;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Получение данных по запросу.
        /// </summary>
        /// <param name="query">Текст запроса.</param>
        /// <param name="tableName">Имя возвращаемой таблицы.</param>
        /// <param name="sqlParameters">Параметры запроса.</param>
        /// <returns>Результат запроса в таблице.</returns>
        public override DataTable GetTableForQuery(
            string query,
            string tableName = null,
            DbParameter[] sqlParameters = null,
            CommandType type = CommandType.Text)
        {
            DataTable dt = new DataTable();
            if (!string.IsNullOrEmpty(tableName))
            {
                dt.TableName = tableName;
            }

            // ConnectionToLocal opens the in-memory copy and its transaction on first use, so a
            // query can be the call that loads the local file into memory.
            using (SQLiteCommand cmd = new SQLiteCommand(query, ConnectionToLocal))
            {
                cmd.CommandType = type;
                // Null and empty parameter arrays are both skipped.
                if (sqlParameters != null && sqlParameters.Length > 0)
                {
                    cmd.Parameters.AddRange(sqlParameters);
                }

                SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd);
                try
                {
                    // Fill adds both the result columns and the rows to dt, and the table name set
                    // above is kept.
                    adapter.Fill(dt);
                }
                catch (Exception ex)
                {
                    LogAdapter.Log(
                        LogLevel.Error,
                        "obmetro_SQLiteTransport",
                        string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorGettingDataForQuery"), query),
                        ex);
                    // Failures are logged with the query text and reported as null rather than
                    // thrown, so callers must check the result for null.
                    return null;
                }
            }

            return dt;
        }

        /// <summary>
        /// Возвращает одно значение по указанному запросу.
        /// </summary>
        /// <param name="query">Строка запроса.</param>
        /// <param name="useCache">Признак использования кеша запроса.</param>
        /// <param name="parameters">Параметры запроса.</param>
        /// <param name="type">Тип запроса.</param>
        /// <returns>Возвращаемое значение.</returns>
        public override object ExecuteScalarQuery(string query, bool useCache = true, DbParameter[] parameters = null, CommandType type = CommandType.Text)
        {
            // The command runs on the local in-memory copy inside its open transaction, so it sees
            // changes that are not yet committed.
            SQLiteCommand cmd = new SQLiteCommand(query, ConnectionToLocal);
            cmd.CommandType = type;
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }

            object res = null;
            try
            {
                // ExecuteScalar yields the first column of the first row, or null when the query
                // returns no rows.
                res = cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                LogAdapter.Log(
                    LogLevel.Error,
                    "obmetro_SQLiteTransport",
                    string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorGettingDataForQuery"), query),
                    ex);
                // Unlike GetTableForQuery, the error is rethrown after logging; throw; keeps the
                // original stack trace.
                throw;
            }

            return res;
        }

        /// <summary>
        /// Выполняет запрос, не возвращающий результат.
        /// </summary>
        /// <param name="query">Строка запроса</param>
        /// <param name="parameters">Параметры запроса</param>
        /// <param name="type">Тип запроса</param>
        /// <returns>Количество обработанных строчек</returns>
        public override int ExecuteNonQuery(string query, DbParameter[] parameters = null, CommandType type = CommandType.Text)
        {
            // Exceptions are not caught here. The change stays in the local transaction and in
            // memory until CommitTrans and CloseConnection write it out.
            SQLiteCommand cmd = new SQLiteCommand(query, ConnectionToLocal);
            cmd.CommandType = type;
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns an open reader on the local in-memory connection. behavior is passed to
        /// ExecuteReader unchanged, so a behavior that closes the connection with the reader would
        /// also drop the in-memory copy.
        /// </summary>
        public override DbDataReader ExecuteDataReader(
            string query, 
            DbParameter[] parameters = null, 
            CommandType type = CommandType.Text,
            CommandBehavior behavior = CommandBehavior.Default)
        {
            SQLiteCommand cmd = new SQLiteCommand(query, ConnectionToLocal);
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }

            cmd.CommandType = type;

            return cmd.ExecuteReader(behavior);
        }

        /// <summary>
        /// Отправляет данные таблицы с составным первичным ключом в транспорт.
        /// </summary>
        /// <param name="dtDataToSend">Таблица для отправки в транспорт.</param>
        /// <param name="dvExistingData">Таблица имеющихся записей выгружаемой таблицы в транспорте.</param>
        /// <param name="dtScheme">Таблицы, в которыую предполагается вставка записи (для определения ошибки null).</param>
        /// <param name="containsOutercode">Признак, содержит ли таблица свойство Outercode.</param>
        /// <param name="ignoredFields">Перечень полей, которые не следует учитывать при обновлении данных</param>
        /// <param name="primaryKey">Отдельное перечисление первичных ключей.(Если передано null, получаются сами).</param>
        public override bool UpdateDataForCompositeKey(
            DataTable dtDataToSend,
            DataView dvExistingData,
            DataTable dtScheme,
            bool containsOutercode,
            string[] ignoredFields = null,
            DataColumn[] primaryKey = null)
        {

            if (ignoredFields == null)
            {
                // An empty array lets the Contains checks below run without null tests.
                ignoredFields = new string[0];
            }

            // Without a given key, the key of the rows to send is used, else the scheme's key.
            if (primaryKey == null)
            {
                primaryKey = dtDataToSend.PrimaryKey.Length > 0 ? dtDataToSend.PrimaryKey : dtScheme.PrimaryKey;
            }

            // connTo picks the database that receives the rows. It is the destination copy for the
            // three *_To_Mt3Client modes and the local copy for AccountSystem_To_LocalStorage. Any
            // other mode returns false before a command is built.
            SQLiteConnection connTo = null;
            switch (TransferMode)
            {
                case SqliteTransferMode.LocalStorage_To_Mt3Client:
                case SqliteTransferMode.Chicago_To_Mt3Client:
                case SqliteTransferMode.Mt2_To_Mt3Client:
                    connTo = this.ConnectionToDest;
                    break;
                case SqliteTransferMode.AccountSystem_To_LocalStorage:
                    connTo = this.ConnectionToLocal;
                    break;
                default:
                    return false;
            }

            // The statements use the scheme table's name, while dtDataToSend.TableName is used
            // below only to read column defaults.
            string tableName = dtScheme.TableName;

            // insertCmd holds the UPDATE statement and updateCmd holds the INSERT statement. The
            // row loop uses them that way round, so a key already present leads to UPDATE and a
            // new key leads to INSERT.
            SQLiteCommand insertCmd = GetCustomUpdateCommand(dtDataToSend, dvExistingData, ignoredFields, primaryKey, connTo, tableName);
            SQLiteCommand updateCmd = GetCustomInsertCommand(dtDataToSend, dvExistingData, ignoredFields, connTo, tableName);
            // Either builder returns null when no column passes its filters, and then nothing is
            // written.
            if (insertCmd == null || updateCmd == null)
            {
                return false;
            }

            try
            {
                // The key values must be in the same order as the sort of dvExistingData for
                // FindRows to match.
                object[] keys = new object[primaryKey.Length];

                int count = dvExistingData.Count;
                int countIns = 0, countUpd = 0;

                DataTable schema = new DataTable(dtDataToSend.TableName);
                FillSchema(schema, dtDataToSend.TableName);
                var defValues = new Dictionary<string, object>();

                // Defaults are worked out once per column before the row loop, not once per row. A
                // parse failure in GetDefaultValue is not a SQLiteException, so it leaves this
                // method instead of returning false.
                foreach (DataColumn col in dtDataToSend.Columns)
                {
                    var dflt_value = GetDefaultValue(col, schema);
                    defValues.Add(col.ColumnName, dflt_value);
                }

                LogAdapter.LogPerformance(PerformanceStatus.Start, "SendTableWithoutId_UpdateDataForCompositeKey", "Вставка/обновление записей");
                foreach (DataRow row in dtDataToSend.Rows)
                {
                    for (int i = 0; i < primaryKey.Length; i++)
                    {
                        // Values are taken in primaryKey order. For key (A, B) and a row with A=1,
                        // B=2, keys becomes {1, 2}. The same array is reused for every row.
                        keys[i] = row[primaryKey[i].ColumnName];
                    }

                    SQLiteCommand cmdToUse = null;
                    // FindRows returns every view row whose sort key equals keys, and an empty
                    // result means the key is not stored yet.
                    DataRowView[] existingRows = dvExistingData.FindRows(keys);

                    if (existingRows.Length == 0)
                    {
                        cmdToUse = updateCmd;
                    }
                    else
                    {
                        cmdToUse = insertCmd;
                    }

                    foreach (DataColumn col in dtDataToSend.Columns)
                    {
                        // Only columns that the existing data also has and that are not ignored
                        // get a value. These are the columns both builders turned into parameters,
                        // so the lookup by lower-cased name below finds a parameter for each.
                        if (dvExistingData.Table.Columns.Contains(col.ColumnName)
                            && !ignoredFields.Contains(col.ColumnName))
                        {
                            // A DBNull in a column the scheme marks NOT NULL is replaced by the
                            // column default, and the replacement is written into the row of
                            // dtDataToSend itself. Example: a NOT NULL int column without a
                            // default gets 0.
                            if (row[col] == DBNull.Value && !dtScheme.Columns[col.ColumnName].AllowDBNull)
                            {
                                row[col] = defValues[col.ColumnName];
                            }
                            cmdToUse.Parameters["@" + col.ColumnName.ToLower()].Value = row[col];
                        }
                    }

                    // Only in PrepareDb does a change mark the table for sending, and only when
                    // the row is new or differs from the stored row outside ignoredFields;
                    // identical rows are still written but leave obmetroTablesToSend alone.
                    if (this.TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage &&
                        (existingRows.Count() == 0 || !ObmetroDataHelper.CompareDataRows(row, existingRows[0].Row, ignoredFields)))
                    {
                        this.AddTableToObmetroTablesToSend(tableName);
                    }

                    // Runs on connTo inside that connection's open transaction, so nothing reaches
                    // the file until commit and CloseConnection.
                    cmdToUse.ExecuteNonQuery();

                    //обновляем статистику
                    if (existingRows.Length > 0)
                    {
                        // A row counts as updated whenever a stored row had its key, even if no
                        // value changed.
                        countUpd++;
                    }
                    else
                    {
                        countIns++;
                    }
                }
                LogAdapter.LogPerformance(PerformanceStatus.Finish, "SendTableWithoutId_UpdateDataForCompositeKey", string.Format("Вставлено/обновлено {0} строк.", countIns + countUpd));

                LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport",
                    string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "RowCountAddedOrModyfiedInDb"), tableName, countUpd, countIns));
            }
            catch (SQLiteException ex)
            {
                // Only SQLite errors become false. Rows written before the error stay in the open
                // transaction until the caller commits or rolls back.
                LogAdapter.Log(LogLevel.Error, "obmetro_SQLiteTransport", ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "Error"), ex);
                return false;
            }

            return true;
        }

        public SQLiteCommand GetCustomInsertCommand(
            DataTable dtDataToSend,
            DataView dvExistingData,
            string[] ignoredFields,
            SQLiteConnection currConnection,
            string tableName)
        {
            SQLiteCommand insertCmd = currConnection.CreateCommand();
            string insFields = string.Empty;
            string insValues = string.Empty;

            foreach (DataColumn col in dtDataToSend.Columns)
            {
                if (dvExistingData.Table.Columns.Contains(col.ColumnName)
                    && !ignoredFields.Contains(col.ColumnName))
                {
                    // divider is "(" before the first column and "," after it, so the opening
                    // parenthesis arrives with the first name. Columns Id and Name give "( [Id],
                    // [Name]" before the closing ")" is added.
                    string divider = string.IsNullOrEmpty(insFields) ? "(" : ",";
                    insFields = string.Format("{0}{1} [{2}]", insFields, divider, col.ColumnName);
                    insValues = string.Format("{0}{1} @{2}", insValues, divider, col.ColumnName);
                    insertCmd.Parameters.Add(new SQLiteParameter(string.Format("@{0}", col.ColumnName.ToLower())));
                }
            }

            // Without any usable column the command is not built: the error is logged and null
            // returned.
            if (string.IsNullOrEmpty(insFields) || string.IsNullOrEmpty(insValues))
            {
                LogAdapter.Log(LogLevel.Error, "obmetro_SQLiteTransport",
                    string.Format(
                        ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorCantCreateInsertCommand"),
                        tableName));
                return null;
            }

            insFields += ")";
            insValues += ")";
            // The table name goes into the text as given, without brackets or quoting.
            insertCmd.CommandText = string.Format("INSERT INTO {0} {1} VALUES {2}", tableName, insFields, insValues);
            return insertCmd;
        }

        public SQLiteCommand GetCustomUpdateCommand(
            DataTable dtDataToSend,
            DataView dvExistingData,
            string[] ignoredFields,
            DataColumn[] primaryKey,
            SQLiteConnection currConnection,
            string tableName)
        {
            SQLiteCommand updateCmd = currConnection.CreateCommand();
            string updateSql = string.Format("UPDATE {0} SET ", tableName);
            foreach (DataColumn col in dtDataToSend.Columns)
            {
                if (dvExistingData.Table.Columns.Contains(col.ColumnName)
                    && !ignoredFields.Contains(col.ColumnName)
                    && primaryKey.Count(c => c.ColumnName.Equals(col.ColumnName, StringComparison.OrdinalIgnoreCase)) <= 0)
                {
                    // The comma is left out while the text still ends in SET, as it does before
                    // the first assignment. Example: columns Name and Qty give "SET [Name] =
                    // @name, [Qty] = @qty".
                    string divider = updateSql.TrimEnd().EndsWith("SET", StringComparison.OrdinalIgnoreCase) ? string.Empty : ",";
                    updateSql = string.Format("{0}{1} [{2}] = @{3}", updateSql, divider, col.ColumnName, col.ColumnName.ToLower());
                    updateCmd.Parameters.Add(new SQLiteParameter(string.Format("@{0}", col.ColumnName.ToLower())));
                }
            }

            // Ending in SET here means every column was a key, ignored or absent from the existing
            // data. Nothing could be changed, so null is returned.
            if (updateSql.TrimEnd().EndsWith("SET", StringComparison.OrdinalIgnoreCase))
            {
                LogAdapter.Log(LogLevel.Error, "obmetro_SQLiteTransport",
                    string.Format(
                        ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorCantCreateUpdateCommand"),
                        tableName));
                return null;
            }

            updateSql += " WHERE ";

            // Every key column goes into WHERE and gets a parameter, whether or not it is ignored
            // or present in dvExistingData.
            for (int i = 0; i < primaryKey.Length; i++)
            {
                string divider = (i == 0) ? string.Empty : " AND ";
                updateSql = string.Format(
                    "{0}{1} [{2}] = @{3}",
                    updateSql,
                    divider,
                    primaryKey[i].ColumnName,
                    primaryKey[i].ColumnName.ToLower());
                updateCmd.Parameters.Add(new SQLiteParameter(string.Format("@{0}", primaryKey[i].ColumnName.ToLower())));
            }
            updateCmd.CommandText = updateSql;

            return updateCmd;
        }

        /// <summary>
        /// Заполняет таблицу для структры указанной таблицы.
        /// </summary>
        /// <param name="dt">Таблица для заполнения.</param>
        /// <param name="tableName">Имя таблицы для фильтрации данных</param>
        public override void FillSchema(DataTable dt, string tableName)
        {
            string cmdText = string.Format("PRAGMA table_info('{0}');", (tableName ?? string.Empty).Replace("'", "''"));
            // The scheme file is read, not the local or destination copy, so structure and
            // defaults always come from the scheme.
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmdText, ConnectionToScheme))
            {
                da.Fill(dt);
            }
        }

        public override bool HasConnection
        {
            // Reading ConnectionToLocal opens the in-memory copy and a transaction if none is
            // held, so this check can itself load the local database.
            get { return this.ConnectionToLocal.State == ConnectionState.Open; }
        }

        /// <summary>
        /// SQLite has no snapshot isolation; its transactions are serializable, so the usual
        /// transactions are started.
        /// </summary>
        public override bool StartSnapshotTransaction()
        {
            BeginTransaction();
            return true;
        }

        /// <summary>
        /// The SQLite transport writes rows through UpdateDataForCompositeKey and its own
        /// commands; the generic row update of the server databases is not offered here.
        /// </summary>
        public override int UpdateData(DataRow[] rows, string select, string[] ignoreCols = null, Delegate updatedRow = null,
            bool isDirtyTable = false, int batchSize = 0, bool аcceptChangesInTable = true)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Возвращает значение по умолчанию для заданного атрибута
        /// </summary>
        /// <param name="column">Атрибут</param>
        /// <returns>Значение по умолчанию для указанного атрибута</returns>
        public object GetDefaultValue(DataColumn column, DataTable tableStructure)
        {
            Type type = column.DataType;
            object defaultValue = null;
            try
            {
                defaultValue = tableStructure.Select(string.Format("name = '{0}'", column.ColumnName))[0]["dflt_value"];
            }
            catch
            { }
            // A missing default, an empty one or the literal NULL falls back by type: empty
            // string, the boxed int 0 for each numeric type and for bool, DBNull for DateTime, and
            // an empty array for byte[]. Any other type gets null at the end.
            if (defaultValue == null || string.IsNullOrEmpty(defaultValue.ToString())
                || defaultValue.ToString().Equals("NULL", StringComparison.OrdinalIgnoreCase))
            {
                if (type == typeof(string))
                {
                    return string.Empty;
                }
                if (type == typeof(Int64) || type == typeof(int) || type == typeof(Int16) || type == typeof(byte))
                {
                    return 0;
                }
                if (type == typeof(DateTime))
                {
                    return DBNull.Value;
                }
                if (type == typeof(decimal))
                {
                    return 0;
                }
                if (type == typeof(bool))
                {
                    return 0;
                }
                if (type == typeof(double))
                {
                    return 0;
                }
                if (type == typeof(byte[]))
                {
                    return new byte[0];
                }
            }
            else
            {
                string strDefaultValue = defaultValue.ToString();
                if (type != typeof(string))
                {
                    // SQLite reports quoted defaults with their quotes, so '5' becomes 5 before
                    // parsing for non-string types. A string default such as 'abc' is returned
                    // with its quotes.
                    strDefaultValue = strDefaultValue.Replace("'", "");
                }

                if (type == typeof(string))
                {
                    // Only the empty literals '' and "" become string.Empty.
                    if (strDefaultValue == "''" || strDefaultValue == "\"\"")
                    {
                        strDefaultValue = string.Empty;
                    }
                    return strDefaultValue;
                }
                if (type == typeof(Int64))
                {
                    return Int64.Parse(strDefaultValue);
                }
                if (type == typeof(int))
                {
                    return int.Parse(strDefaultValue);
                }
                if (type == typeof(Int16))
                {
                    return Int16.Parse(strDefaultValue);
                }
                if (type == typeof(byte))
                {
                    return byte.Parse(strDefaultValue);
                }
                if (type == typeof(DateTime))
                {
                    // CURRENT_TIMESTAMP yields the local time at the moment of the call, and any
                    // other text goes to DateTime.Parse with the current culture.
                    if (strDefaultValue == "CURRENT_TIMESTAMP")
                    {
                        return DateTime.Now;
                    }
                    return DateTime.Parse(strDefaultValue);
                }
                if (type == typeof(decimal))
                {
                    return decimal.Parse(strDefaultValue);
                }
                if (type == typeof(bool))
                {
                    if (strDefaultValue == "1")
                    {
                        return true;
                    }
                    if (strDefaultValue == "0")
                    {
                        return false;
                    }
                    // A bool default other than 1 or 0 is returned as its text, not as a bool.
                    return strDefaultValue;
                }
                if (type == typeof(double))
                {
                    return double.Parse(strDefaultValue);
                }
                if (type == typeof(byte[]))
                {
                    // byte[] defaults are the UTF-16 bytes of the default text, two bytes per
                    // character.
                    return Encoding.Unicode.GetBytes(strDefaultValue);
                }
            }
            // Types not handled above, such as float or Guid, get null.
            return null;
        }

        /// <summary>
        /// Добавляет таблицу в список таблиц, подлежащих отправке на планшет.
        /// </summary>
        /// <param name="tableName">Имя таблицы.</param>
        public void AddTableToObmetroTablesToSend(string tableName)
        {
            // Runs on ConnectionToLocal, so the check and the insert both work on the local
            // in-memory copy and its transaction. A null scalar is taken to mean no row has this
            // table name.
            object obj = this.ExecuteScalarQuery(
                "SELECT * FROM obmetroTablesToSend WHERE TableName = @tableName",
                true,
                new DbParameter[] { new SQLiteParameter("@tableName", tableName) });

            if (obj == null)
            {
                string cmdText = "INSERT INTO obmetroTablesToSend([TableName]) VALUES (@tableName);";
                // Inserting only when no row was found keeps one entry per table name, however
                // many rows of that table change.
                SQLiteCommand cmd = new SQLiteCommand(cmdText, this.ConnectionToLocal);
                cmd.Parameters.Add(new SQLiteParameter("@tableName", tableName));
                cmd.ExecuteNonQuery();
            }
        }
        #endregion

        #region Connections
        /// <summary>
        /// Подключение к локальной БД.
        /// </summary>
        public SQLiteConnection ConnectionToLocal
        {
            get
            {
                // Only these four modes have a local database; any other mode gets null.
                if (TransferMode != SqliteTransferMode.Mt3Client_To_AccountSystem
                    && TransferMode != SqliteTransferMode.AccountSystem_To_LocalStorage
                    && TransferMode != SqliteTransferMode.LocalStorage_To_Mt3Client
                    && TransferMode != SqliteTransferMode.Mt3FlashDrive_To_AccountSystem)
                {
                    return null;
                }
                // In Mt3FlashDrive_To_AccountSystem the destination copy loaded from DbPath serves
                // as the local one.
                if (TransferMode == SqliteTransferMode.Mt3FlashDrive_To_AccountSystem)
                {
                    return this.ConnectionToDest;
                }
                // A missing, closed or cleared transaction triggers CreateTransactionForLocal.
                // After CommitTrans or RollbackTrans the next access starts a new transaction on
                // the same in-memory connection.
                if (_connectionToLocal == null || _connectionToLocal.State == ConnectionState.Closed || _transactionToLocal == null)
                {
                    CreateTransactionForLocal();
                }
                return _connectionToLocal;
            }
        }

        /// <summary>
        /// Подключение к удаленной БД.
        /// </summary>
        public SQLiteConnection ConnectionToDest
        {
            get
            {
                // Same lazy opening as the local connection. In AccountSystem_To_LocalStorage,
                // CreateTransactionForDest returns at once, so the field stays as it was, null
                // unless an earlier mode opened it.
                if (_connectionToDest == null || _connectionToDest.State == ConnectionState.Closed || _transactionToDest == null)
                {
                    CreateTransactionForDest();
                }
                return _connectionToDest;
            }
        }

        /// <summary>
        /// Подключение к схеме БД.
        /// </summary>
        public SQLiteConnection ConnectionToScheme
        {
            get
            {
                // The scheme connection is reopened when closed and never gets a transaction,
                // because it is only read.
                if (_connectiontoScheme == null || _connectiontoScheme.State == ConnectionState.Closed)
                {
                    _connectiontoScheme = CreateConnectionToScheme();
                }
                return _connectiontoScheme;
            }
        }

        /// <summary>
        /// Транзакция для удаленной БД.
        /// </summary>
        public SQLiteTransaction TransactionToDest { get { return _transactionToDest; } }

        /// <summary>
        /// Транзакция для локальной БД.
        /// </summary>
        public SQLiteTransaction TransactionToLocal { get { return _transactionToLocal; } }

        /// <summary>
        /// Начать транзакцию для подключения к локальной БД.
        /// </summary>
        public override void BeginTransaction()
        {
            // Each helper returns at once for modes it does not serve and keeps an existing
            // transaction, so repeated calls do not start a second one.
            CreateTransactionForLocal();
            CreateTransactionForDest();
        }

        /// <summary>
        /// Создаёт транзакцию для локального подключения.
        /// </summary>
        private void CreateTransactionForLocal()
        {
            // This mode set matches CreateConnectionToLocal; Mt3FlashDrive_To_AccountSystem uses
            // the destination copy instead.
            if (TransferMode != SqliteTransferMode.AccountSystem_To_LocalStorage
                && TransferMode != SqliteTransferMode.LocalStorage_To_Mt3Client
                && TransferMode != SqliteTransferMode.Mt3Client_To_AccountSystem)
            {
                return;
            }
            // Each step runs only when needed: create the memory copy, open it if closed, then
            // begin a transaction if none is held.
            if (_connectionToLocal == null)
            {
                _connectionToLocal = CreateConnectionToLocal();
            }

            if (_connectionToLocal.State == ConnectionState.Closed)
            {
                _connectionToLocal.Open();
            }

            if (_transactionToLocal == null)
            {
                _transactionToLocal = _connectionToLocal.BeginTransaction();
            }
        }

        /// <summary>
        /// Создаёт транзакцию для подключения к удаленной базе.
        /// </summary>
        private void CreateTransactionForDest()
        {
            // Every other mode has a destination database.
            if (TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage)
            {
                return;
            }
            if (_connectionToDest == null)
            {
                // Создаем подключение к Дестам
                _connectionToDest = CreateConnection();
            }

            if (_connectionToDest.State == ConnectionState.Closed)
            {
                _connectionToDest.Open();
            }

            if (_transactionToDest == null)
            {
                _transactionToDest = _connectionToDest.BeginTransaction();
            }
        }

        /// <summary>
        /// Откатить транзакцию.
        /// </summary>
        /// <returns>Успешность отката транзакции.</returns>
        public override bool RollbackTrans()
        {
            // Both transactions end here and CloseTransaction clears the fields. The in-memory
            // connections stay open, now back at their last committed state, and the next access
            // begins a new transaction on them.
            if (_transactionToLocal != null)
            {
                _transactionToLocal.Rollback();
            }
            if (_transactionToDest != null)
            {
                _transactionToDest.Rollback();
                _transactionToDest.Dispose();
            }
            CloseTransaction();
            return true;
        }

        /// <summary>
        /// Подтвердить транзакцию.
        /// </summary>
        /// <returns></returns>
        public override bool CommitTrans()
        {
            // Commit changes only the in-memory databases; the files change only when
            // CloseConnection backs the copies up.
            if (_transactionToLocal != null)
            {
                _transactionToLocal.Commit();
            }
            if (_transactionToDest != null)
            {
                _transactionToDest.Commit();
                _transactionToDest.Dispose();
            }
            CloseTransaction();
            return true;
        }

        /// <summary>
        /// Закрыть соединение.
        /// </summary>
        public override bool CloseConnection(bool rollbackTrans = false)
        {
            if (_connectionToLocal != null)
            {
                if (_connectionToLocal.State != ConnectionState.Closed)
                {
                    // NewIdGenerator.Save gets the still-open local connection. Then the whole
                    // in-memory main database is copied onto the file at _dbLocalPath; -1 pages
                    // copies everything in one step. Closing the memory connection afterwards
                    // discards the copy.
                    NewIdGenerator.Save(_connectionToLocal);
                    SQLiteConnection conn = new SQLiteConnection("Data Source = " + _dbLocalPath);
                    conn.Open();
                    OptimizeDbOperations(conn, false);
                    _connectionToLocal.BackupDatabase(conn, "main", "main", -1, null, 0);
                    conn.Close();
                    _connectionToLocal.Close();
                }
                _connectionToLocal = null;
            }

            if (_connectionToDest != null)
            {
                // The destination copy is written back to DbPath and released only in the three
                // *_To_Mt3Client modes. In other modes it stays open and assigned, and only its
                // transaction reference is cleared below.
                if (this.TransferMode == SqliteTransferMode.Chicago_To_Mt3Client
                    || this.TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client
                    || this.TransferMode == SqliteTransferMode.Mt2_To_Mt3Client)
                {
                    SQLiteConnection conn = new SQLiteConnection("Data Source = " + DbPath);
                    conn.Open();
                    OptimizeDbOperations(conn, false);
                    _connectionToDest.BackupDatabase(conn, "main", "main", -1, null, 0);
                    conn.Close();
                    _connectionToDest.Close();
                    _connectionToDest.Dispose();
                    _connectionToDest = null;

                }
            }
            // The scheme connection is closed in every mode; the next ConnectionToScheme read
            // opens it again.
            if (_connectiontoScheme != null)
            {
                _connectiontoScheme.Close();
                _connectiontoScheme = null;
            }
            // Only the references are dropped here, so any commit must come before this call.
            CloseTransaction();

            return true;
        }

        /// <summary>
        /// Закрыть транзакции.
        /// </summary>
        private void CloseTransaction()
        {
            _transactionToLocal = null;
            _transactionToDest = null;
        }

        /// <summary>
        /// Создать подключение к удаленной БД.
        /// </summary>
        /// <returns>Подключение.</returns>
        private SQLiteConnection CreateConnection()
        {
            // Создаем подключение к БД в памяти
            SQLiteConnection connnMemory = new SQLiteConnection("FullUri=file::memory:");
            // Each connection to file::memory: gets its own private database, so the returned
            // connection is the only way to reach this copy. Settings are applied before the data
            // is copied in.
            connnMemory.Open();
            OptimizeDbOperations(connnMemory, true);

            // Подключаемся к файловой БД
            SQLiteConnection connFile = new SQLiteConnection("Data Source = " + DbPath);
            connFile.Open();
            OptimizeDbOperations(connFile, false);

            // Переносим данные из файловой БД в БД в памяти.
            connFile.BackupDatabase(connnMemory, "main", "main", -1, null, 0);
            connFile.Close();

            return connnMemory;
        }

        /// <summary>
        /// Создать подключение к БД схемы.
        /// </summary>
        /// <returns>Подключение.</returns>
        private SQLiteConnection CreateConnectionToScheme()
        {
            // Подключаемся к файловой БД.
            SQLiteConnection schemeConnection = new SQLiteConnection("Data Source = " + _dbSchemePath);
            // The scheme file is used directly, without a memory copy.
            schemeConnection.Open();
            return schemeConnection;
        }

        /// <summary>
        /// Создать подключение к локальной БД.
        /// </summary>
        /// <returns>Подключение.</returns>
        private SQLiteConnection CreateConnectionToLocal()
        {
            // Outside these modes no local copy is made and callers receive null.
            if (TransferMode != SqliteTransferMode.AccountSystem_To_LocalStorage
                && TransferMode != SqliteTransferMode.LocalStorage_To_Mt3Client
                && TransferMode != SqliteTransferMode.Mt3Client_To_AccountSystem)
            {
                return null;
            }

            // Создаем подключение к БД в памяти
            SQLiteConnection connnMemory = new SQLiteConnection("FullUri=file::memory:");
            connnMemory.Open();
            OptimizeDbOperations(connnMemory, true);

            // Подключаемся к файловой БД
            SQLiteConnection connFile = new SQLiteConnection("Data Source = " + _dbLocalPath);
            connFile.Open();
            OptimizeDbOperations(connFile, false);

            // Переносим данные из файловой БД в БД в памяти.
            connFile.BackupDatabase(connnMemory, "main", "main", -1, null, 0);
            connFile.Close();

            return connnMemory;
        }

        /// <summary>
        /// Оптимизировать базу данных.
        /// </summary>
        /// <param name="connFile">Соединение с базой данных.</param>
        /// <param name="isMemory">Определяет, нужно ли оптимизировать под транзакции в памяти.</param>
        private static void OptimizeDbOperations(SQLiteConnection connFile, bool isMemory)
        {
            // The timeout is cast from seconds to int; DefaultTimeout in System.Data.SQLite
            // is read in seconds.
            connFile.DefaultTimeout = (int)SQLiteTransportSettings.Instance.DBConnectionTimeout.TotalSeconds;
            // synchronous is 0 for memory databases and the configured DbPragmaSynchronous value
            // for files. The journal is kept in memory, and page_size and cache_size are set on
            // every connection made here.
            SQLiteCommand command = new SQLiteCommand(connFile)
                {
                    CommandText =
                        string.Format(
                            "Pragma synchronous = {0}; PRAGMA journal_mode = MEMORY; PRAGMA page_size = 20000;Pragma cache_size = 40000",
                            isMemory ? "0" : SQLiteTransportSettings.Instance.DbPragmaSynchronous.ToString())
                };
            command.ExecuteNonQuery();
        }
        #endregion
    }
}
