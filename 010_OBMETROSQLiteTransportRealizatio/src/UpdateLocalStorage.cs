/*
 * Brings every LocalStorage.db3 found in the subfolders of the protocols folder up to date, then
 * normalises two column details in each copy. Execute collects version-named .sql scripts from the
 * updates folder, all nested destination folders, and the database copies in them. With no
 * scripts, copies whose BuildVersion is lower than the master copy's are backed up and
 * overwritten, and absent copies are created. With scripts, each outdated copy runs the newer
 * scripts in ascending version order. Afterwards every copy gets the replication column and has
 * non-long verstamp columns rebuilt. The static dictionary filled during the replication step
 * decides which tables the verstamp step rebuilds, so the two steps must run in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

using SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SQLiteTransport.Realization
{
    public sealed class UpdateLocalStorage
    {
        const string FROM = @".\MT\Updates";
        const string TO = @".\MT\MT_Protocols";
        private readonly List<DirectoryInfo> _destinationDirectory = new List<DirectoryInfo>();
        /// <summary>
        /// Master copy sitting directly in TO. Its Name, "LocalStorage.db3", is also the search
        /// pattern for the copies in the subfolders.
        /// </summary>
        private readonly FileInfo _fileSource = new FileInfo(string.Format(@"{0}\LocalStorage.db3", TO));
        private readonly List<FileInfo> _scripts = new List<FileInfo>();
        private readonly List<FileInfo> _destinationFiles = new List<FileInfo>();
        /// <summary>
        /// Each entry pairs a copy with the BuildVersion read from it. That version is the lower
        /// bound for the scripts it still needs.
        /// </summary>
        private readonly List<ExtentionFileInfo> _fileWhichNeedToUpdate = new List<ExtentionFileInfo>();
        /// <summary>
        /// BuildVersion is read from the Settings table of each database and must parse as a
        /// Version.
        /// </summary>
        private const string SQL_GET_VERSION_MT = "SELECT Value FROM 'Settings' where CodeKey = 'BuildVersion'";
        
        const string ReplicationVerstampName = "ReplicationVerstamp";
        const int ReplicationVerstampDefValue = 0;

        /// <summary>
        /// Script names are meant to be versions, e.g. "3.0.35.sql" for version 3.0.35. Other .sql
        /// files are still collected but never pass CheckVersion. They do, however, switch Execute
        /// into script mode.
        /// </summary>
        private void LoadFilesToCollection()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(FROM);
            if (!directoryInfo.Exists) return;

            foreach (FileInfo fileInfo in directoryInfo.GetFiles("*.sql"))
            {
                _scripts.Add(fileInfo);
            }
        }
        private void LoadDestinationFiles()
        {
            foreach (DirectoryInfo directoryInfo in _destinationDirectory)
            {
                foreach (FileInfo fileInfo in directoryInfo.GetFiles(_fileSource.Name))
                {
                    _destinationFiles.Add(fileInfo);
                }
            }
        }

        /// <summary>
        /// Depth-first walk that adds every nested folder, a parent before its children, e.g. TO\A
        /// then TO\A\B. TO itself is never added, so the master copy is never treated as a
        /// destination.
        /// </summary>
        private void LoadDirectoriesToCollection(DirectoryInfo directory)
        {
            if (!directory.Exists) return;

            foreach (DirectoryInfo directoryInfo in directory.GetDirectories())
            {
                if (directoryInfo.Exists)
                {
                    _destinationDirectory.Add(directoryInfo);
                    if (directoryInfo.GetDirectories().Length > 0)
                    {
                        LoadDirectoriesToCollection(directoryInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Overwrite mode. An existing copy is always backed up, but only replaced when
        /// GenerateFilesForOverwrite queued its exact full path. A folder without a copy receives a
        /// fresh one. A failure in one folder is logged, and the loop moves on to the next.
        /// </summary>
        private void CopyFiles()
        {
            foreach (DirectoryInfo directoryInfo in _destinationDirectory)
            {
                if (!directoryInfo.Exists) continue;

                string fileNameDestination = Path.Combine(directoryInfo.FullName, _fileSource.Name);

                try
                {
                    if (File.Exists(fileNameDestination))
                    {
                        BackupFile(new FileInfo(fileNameDestination));
                        // The match compares full paths with case-sensitive Equals against the
                        // FileInfo collected by LoadDestinationFiles.
                        if (_fileWhichNeedToUpdate.Any(f => f.FileInfo.FullName.Equals(fileNameDestination)))
                        {
                            File.Copy(_fileSource.FullName, fileNameDestination, true);
                        }
                    }
                    else
                    {
                        File.Copy(_fileSource.FullName, fileNameDestination, true);
                    }
                }
                catch
                {
                    LogAdapter.Log(LogLevel.Error, "obmetro_SQLiteTransport",
                                                   string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                                 "ErrorCopyingFile", true), _fileSource.FullName, fileNameDestination));
                }

                    
            }
        }

        /// <summary>
        /// Script mode. A copy is queued if at least one script's version is above its
        /// BuildVersion. For example, BuildVersion 3.0.34 with scripts 3.0.30 and 3.0.35 queues the
        /// copy with version 3.0.34.
        /// </summary>
        private void GenerateFilesForUpdateByScripts()
        {
            foreach (FileInfo destinationFile in _destinationFiles)
            {
                SQLiteConnection sqliteConnection = DataBase.CreateConnection(destinationFile.FullName);
                Version versionMT = Version.Parse(DataBase.GetScalarForQuery(sqliteConnection, SQL_GET_VERSION_MT).ToString());
                DataBase.CloseConnection(sqliteConnection);
                if (_fileSource.Name.Equals(destinationFile.Name)) // если локалСторейдж
                {
                    if (_scripts.Any(s => CheckVersion(Path.GetFileNameWithoutExtension(s.Name), versionMT))) // сприпты подходят, но проверим версию файла
                    {
                        // если версия файла устарела, то добавляем в файлы для обновления
                        _fileWhichNeedToUpdate.Add(new ExtentionFileInfo {FileInfo = destinationFile, Version = versionMT});
                    }
                }
            }
        }

        /// <summary>
        /// Overwrite mode. The master's BuildVersion is read once and compared with each copy's.
        /// For example, master 3.1.0 against copy 3.0.9 queues the copy, while equal or newer
        /// copies are left alone.
        /// </summary>
        private void GenerateFilesForOverwrite()
        {
            SQLiteConnection sqliteConnection = DataBase.CreateConnection(_fileSource.FullName);
            Version versionMT = Version.Parse(DataBase.GetScalarForQuery(sqliteConnection, SQL_GET_VERSION_MT).ToString());
            DataBase.CloseConnection(sqliteConnection);
            foreach (var destinationFile in _destinationFiles)
            {
                // если файл устарел то добавляем в файлы которые необходимо обновить
                sqliteConnection = DataBase.CreateConnection(destinationFile.FullName);
                var versionLs = Version.Parse(DataBase.GetScalarForQuery(sqliteConnection, SQL_GET_VERSION_MT).ToString());
                DataBase.CloseConnection(sqliteConnection);

                if (versionMT > versionLs)
                {
                    _fileWhichNeedToUpdate.Add(new ExtentionFileInfo {FileInfo = destinationFile, Version = versionLs});
                }
            }
        }
        
        /// <summary>
        /// Returns true only for a parsable version strictly above versionDB. For example, "3.0.35"
        /// against 3.0.34 gives true, "3.0.34" gives false, and "readme" gives false.
        /// </summary>
        private bool CheckVersion(string fileVersion, Version versionDB)
        {
            Version version;
            bool isVersion = Version.TryParse(fileVersion, out version);
            return isVersion && version > versionDB;
        }

        /// <summary>
        /// Each queued copy is backed up once before its first script. Scripts are filtered against
        /// the version recorded at queue time. Every script gets its own connection and
        /// transaction, so earlier scripts stay committed if a later one fails.
        /// </summary>
        private void UpdateProcessByScripts()
        {
            // первоначально в _fileWhichNeedToUpdate собраны файлы которым надо обновиться и к каждому свои сриптики нужные

            foreach (var fileWhichNeedToUpdate in _fileWhichNeedToUpdate)
            {
                // для cоздания бэкапа
                BackupFile(fileWhichNeedToUpdate.FileInfo);

                // Sorting by Version rather than by name puts 3.0.9 before 3.0.10.
                var scripts = _scripts.Where(s => CheckVersion(Path.GetFileNameWithoutExtension(s.Name), fileWhichNeedToUpdate.Version))
                                      .OrderBy(s => Version.Parse(Path.GetFileNameWithoutExtension(s.Name))).ToList();

                // только если необходимо обновиться
                foreach (var script in scripts)
                {
                    SQLiteConnection sqliteConnection = DataBase.CreateConnection(fileWhichNeedToUpdate.FileInfo.FullName);
                    SQLiteTransaction sqliteTransaction = sqliteConnection.BeginTransaction();

                    // Before the script named 3.0.35.sql runs, the replication column is added on
                    // the same connection to every eligible table that lacks it.
                    if (script.FullName.EndsWith("3.0.35.sql", StringComparison.OrdinalIgnoreCase))
                    {
                        var command = sqliteConnection.CreateCommand();
                        foreach (var table in GetDbTablesToAddReplicationVerstamp(sqliteConnection))
                        {
                            command.CommandText = string.Format("ALTER TABLE {0} ADD {1} integer NOT NULL DEFAULT {2};", table, ReplicationVerstampName, ReplicationVerstampDefValue);
                            command.ExecuteNonQuery();
                        }
                    }

                    string query = File.ReadAllText(script.FullName);

                    // выполняем обновление
                    try
                    {
                        // If the script throws an SQLiteException, only this script is rolled
                        // back, and the break skips the remaining scripts for this copy.
                        DataBase.ExecuteNonQuery(sqliteConnection, query, sqliteTransaction);

                        // обновление выполнилос
                        LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport",
                                                                   string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                                                 "UpdateScriptIsExecuted", true), script.Name, fileWhichNeedToUpdate.FileInfo.FullName));
                    }
                    catch (SQLiteException sqlLiteException)
                    {
                        // что то случилось
                        LogAdapter.Log(LogLevel.Error, "obmetro_SQLiteTransport",
                                                       string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                                     "ErrorGettingDataForQuery", true), query), sqlLiteException);
                        sqliteTransaction.Rollback();
                        DataBase.CloseConnection(sqliteConnection);
                        break;
                    }

                    sqliteTransaction.Commit();
                    DataBase.CloseConnection(sqliteConnection);
                }
            }
        }

        private void BackupFile(FileInfo fileInfo)
        {
            File.Copy(fileInfo.FullName, string.Format("{0}.bak", fileInfo.FullName), true);

            LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport",
                                       string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport",
                                                     "CreatedBackupLocalStorage", true), string.Format("{0}.bak", fileInfo.FullName), fileInfo.FullName));
        }
        
        /// <summary>
        /// Collection must finish before either mode runs, because both modes read _scripts and
        /// _destinationFiles. _destinationFiles is fixed before any copy is created, so a copy
        /// freshly created by CopyFiles is not part of the later column checks in this run.
        /// </summary>
        public void Execute()
        {
            LoadFilesToCollection();
            LoadDirectoriesToCollection(new DirectoryInfo(TO));

            LoadDestinationFiles();
            // если скриптов нет то выгружаем обычный файл
            if (_scripts.Count == 0)
            {
                GenerateFilesForOverwrite();
                CopyFiles();
            }
            else  // в обратном случае скриптуем опили
            {
                GenerateFilesForUpdateByScripts();
                UpdateProcessByScripts();
            }

            // This step fills _tablesHaveVerstamp, which CheckAndUpdateVerstampType reads next.
            // Swapping the two calls would leave that dictionary empty or stale for these files.
            CheckAndUpdateReplicationVerstamp();
            CheckAndUpdateVerstampType();
        }


        
        
        #region UpdateVerstampType
        /// <summary>
        /// These tables never receive the replication column. The list is used only in
        /// GetDbTablesToAddReplicationVerstamp.
        /// </summary>
        private static readonly string[] IgnoredTables = new[] { "chGetId", "Settings", "sqlite_sequence", "obmetroExchangeStatus", "obmetroTablesToSend" };
        /// <summary>
        /// Key is "&lt;connection string&gt;:&lt;table&gt;". The value is true when the table has
        /// no verstamp column or that column's type is long. The dictionary is static, so entries
        /// persist across instances and calls.
        /// </summary>
        private static Dictionary<string, bool> _tablesHaveVerstamp = new Dictionary<string, bool>();        
        /// <summary>
        /// For each copy, one transaction rebuilds every table whose verstamp is not long. It
        /// copies the rows to a temporary table, drops the table, recreates it from rewritten DDL,
        /// and copies the rows back. Any SQLiteException rolls back all tables of that copy, and
        /// the next copy is still processed.
        /// </summary>
        private void CheckAndUpdateVerstampType()
        {
            LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport"
                                              , ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "CheckMtVerstamp", true));
            foreach (FileInfo destinationFile in _destinationFiles)
            {
                SQLiteConnection conn = null;
                SQLiteTransaction trans = null;
                try
                {
                    LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport"
                                              , string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "StartCheckMtVerstamp", true), destinationFile.FullName));
                    conn = new SQLiteConnection("Data Source = " + destinationFile.FullName);
                    conn.Open();
                    trans = conn.BeginTransaction();

                    SQLiteCommand command = conn.CreateCommand();
                    foreach (string table in GetDbTablesToUpdateVerstamp(conn))
                    {
                        // {1} holds every sqlite_master entry for the table, including its indexes
                        // and triggers, which the DROP removes. INSERT ... SELECT * relies on the
                        // rewritten DDL keeping the columns in their original order.
                        command.CommandText = string.Format(@"DROP TABLE IF EXISTS bak_{0};
                            CREATE TEMPORARY TABLE bak_{0} AS SELECT * FROM {0};
                            DELETE FROM {0};
                            DROP TABLE {0};
                            {1}
                            INSERT INTO {0} SELECT * FROM bak_{0}; DROP TABLE bak_{0};", table, GetCreateTableString(conn, table));
                        command.ExecuteNonQuery();
                        LogAdapter.Log(LogLevel.Debug, "obmetro_SQLiteTransport", string.Format("Создали поле {0}.verstamp", table));
                    }
                    // obmetroExchangeStatus is always rebuilt with this fixed schema; its rows must
                    // have exactly four columns in this order, or the insert fails and the whole
                    // file's transaction rolls back.
                    command.CommandText = @"DROP TABLE IF EXISTS bak_obmetroExchangeStatus;
                            CREATE TEMPORARY TABLE bak_obmetroExchangeStatus AS SELECT * FROM obmetroExchangeStatus;
                            DROP TABLE obmetroExchangeStatus;
                            CREATE TABLE [obmetroExchangeStatus] (
                                [idRoute]	integer NOT NULL  REFERENCES [refRoutes]([id])DEFAULT 0,
                                [idLastSession] integer NOT NULL DEFAULT 0,
                                [idPhotoSession] integer NOT NULL DEFAULT 0,
                                [idExchangeCommand] integer REFERENCES [enExchangeCommands]([id]) DEFAULT 0);
                            INSERT INTO obmetroExchangeStatus SELECT * FROM bak_obmetroExchangeStatus; DROP TABLE bak_obmetroExchangeStatus;";
                    command.ExecuteNonQuery();
                    trans.Commit();

                    LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport"
                                              , string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "FinishCheckMtVerstamp", true), destinationFile.FullName));
                }
                catch (SQLiteException ex)
                {
                    LogAdapter.Log(LogLevel.Error, "obmetro_SQLiteTransport"
                        , string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorCheckMtVerstamp", true), destinationFile.FullName, ex.Message + ex.StackTrace));
                    if (trans != null)
                        trans.Rollback();
                }
                finally
                {
                    if (conn != null && conn.State == ConnectionState.Open)
                        conn.Close();
                }
            }
        }

        /// <summary>
        /// Builds the DDL that recreates a table. In the table's CREATE statement, the first
        /// verstamp column definition is replaced up to the next comma or closing parenthesis. For
        /// example, "[verstamp] timestamp NOT NULL, [x] int)" becomes "[verstamp] integer NOT NULL
        /// DEFAULT 0, [x] int)". Index and trigger statements are appended unchanged, each ending
        /// in "; ".
        /// </summary>
        private string GetCreateTableString(SQLiteConnection conn, string tableName)
        {
            SQLiteCommand command = conn.CreateCommand();
            command.CommandText = "SELECT * FROM sqlite_master WHERE tbl_name=@tableName;";
            command.Parameters.AddWithValue("@tableName", tableName);
            string result = string.Empty;

            DataTable dt = new DataTable();
            dt.Load(command.ExecuteReader());
            foreach (DataRow row in dt.Rows)
            {
                if (row["type"].ToString().Equals("table", StringComparison.OrdinalIgnoreCase))
                {
                    string tempRowSql = row["sql"].ToString();
                    // The bracketed form is tried first; "verstamp " with a trailing space is the
                    // fallback for unbracketed names.
                    int index = tempRowSql.IndexOf("[verstamp]");
                    if (index == -1)
                        index = tempRowSql.IndexOf("verstamp ");
                    if (index != -1)
                    {
                        int index2 = tempRowSql.Substring(index).IndexOf(",");
                        if (index2 == -1)
                            index2 = tempRowSql.Substring(index).IndexOf(")");
                        index2 += index;
                        if (index2 != -1)
                            tempRowSql = tempRowSql.Substring(0, index) + "[verstamp] integer NOT NULL DEFAULT 0" + tempRowSql.Substring(index2);
                    }
                    result += tempRowSql + "; " + Environment.NewLine;
                }
                else
                {
                    result += row["sql"] + "; " + Environment.NewLine;
                }
            }
            return result;
        }

        /// <summary>
        /// Picks this connection's entries whose value is false. The table name is taken after the
        /// last ':' because the connection string itself contains ':' in a drive path. For example,
        /// "Data Source = C:\x\LocalStorage.db3:refSku" yields "refSku". The prefix only matches if
        /// both steps build the connection string the same way.
        /// </summary>
        private IEnumerable<string> GetDbTablesToUpdateVerstamp(SQLiteConnection conn)
        {
            List<string> result = new List<string>();
            string conStr = conn.ConnectionString + ":";
            IEnumerable<string> tables = _tablesHaveVerstamp.Keys.AsEnumerable().Where(table => table.StartsWith(conStr));
            foreach (string table in tables)
            {
                if (!_tablesHaveVerstamp[table])
                {
                    string[] arr = table.Split(new char[] { ':' });
                    string tableName = arr.Last();
                    result.Add(tableName);
                }
            }
            return result;
        }
        #endregion UpdateVerstampType
        #region ReplicationVerstamp

        private void CheckAndUpdateReplicationVerstamp()
        {
            LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport"
                                               , ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "CheckReplicationVerstamp", true));
            foreach (FileInfo destinationFile in _destinationFiles)
            {
                CheckReplicationVerstampInDb(destinationFile.FullName);
            }
        }
                
        /// <summary>
        /// Used both here and by MtExtensionsUpdater. In one transaction it adds
        /// ReplicationVerstamp as integer NOT NULL DEFAULT 0 to each table that qualifies. The
        /// default is needed because SQLite rejects adding a NOT NULL column without one. As a side
        /// effect it refreshes _tablesHaveVerstamp for this file.
        /// </summary>
        public static void CheckReplicationVerstampInDb(string fullFileName)
        {
            SQLiteConnection conn = null;
            SQLiteTransaction trans = null;
            try
            {
                LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport"
                                      , string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "StartCheckReplicationVerstamp", true), fullFileName));
                conn = new SQLiteConnection("Data Source = " + fullFileName);
                conn.Open();
                trans = conn.BeginTransaction();

                SQLiteCommand command = conn.CreateCommand();
                foreach (string table in GetDbTablesToAddReplicationVerstamp(conn))
                {
                    command.CommandText = string.Format("ALTER TABLE {0} ADD {1} integer NOT NULL DEFAULT {2};",
                                                        table, ReplicationVerstampName, ReplicationVerstampDefValue);
                    command.ExecuteNonQuery();
                }
                trans.Commit();

                LogAdapter.Log(LogLevel.Info, "obmetro_SQLiteTransport"
                                          , string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "FinishCheckReplicationVerstamp", true), fullFileName));
            }
            catch (SQLiteException e)
            {
                LogAdapter.Log(LogLevel.Error, "obmetro_SQLiteTransport"
                    , string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorCheckReplicationVerstamp", true), fullFileName, e.Message + e.StackTrace));
                // trans is null when opening the connection failed, so there is nothing to roll
                // back.
                if (trans != null)
                    trans.Rollback();
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }
        #endregion ReplicationVerstamp


        /// <summary>
        /// Reads the schema of every table. It records each table's verstamp state in the shared
        /// dictionary, even for ignored tables, and returns the non-ignored tables that lack the
        /// replication column.
        /// </summary>
        private static IEnumerable<string> GetDbTablesToAddReplicationVerstamp(SQLiteConnection conn)
        {
            var dataSet = GetDatabaseSchemeByConn(conn);

            List<string> result = new List<string>();
            foreach (DataTable dataTable in dataSet.Tables)
            {
                // запоняем глобальную переменную _tablesHaveVerstamp
                // определяемя по имеющийся типу колонки
                string conTableStr = conn.ConnectionString + ":" + dataTable.TableName;
                _tablesHaveVerstamp[conTableStr] =   !dataTable.Columns.Contains("verstamp")
                                                   || dataTable.Columns["verstamp"].DataType == typeof(long);

                // создаём список таблиц для перебора
                if (!IgnoredTables.Contains(dataTable.TableName) && !dataTable.Columns.Contains(ReplicationVerstampName))
                    result.Add(dataTable.TableName);
            }

            return result;
        }
        
        /// <summary>
        /// Works on the caller's open connection without its own transaction. It first deletes rows
        /// with deleted = 1 from those listed *Sets tables that exist. It then prunes old rows only
        /// when no refRoutes row for the current context has a ReplicationVerstamp below
        /// Settings.SendedVerstamp.
        /// </summary>
        public static void RemoveOldDataFromLS(SQLiteConnection sqliteConnection)
        {
            var dataSet = GetDatabaseSchemeByConn(sqliteConnection);
            SQLiteCommand command = sqliteConnection.CreateCommand();

            // Удаляем null записи из таблиц *sets
            List<string> tablesWithNullDeleted = new List<string>
                                                     {
                                                         "refBuypointSets",
                                                         "refPositionSets",
                                                         "refDistributorSets",
                                                         "refSkuSets",
                                                         "refStoreSets",
                                                         "refAddressSets"
                                                     };
            foreach (string table in tablesWithNullDeleted)
            {
                if (dataSet.Tables.Contains(table))
                {
                    command.CommandText = string.Format("DELETE FROM {0} WHERE deleted = 1", table);
                    int removedRecords = command.ExecuteNonQuery();
                    LogAdapter.Log(LogLevel.Debug, "obmetro_SQLiteTransport", string.Format("Удалено {0} записей из таблицы {1}",
                                                                                            removedRecords, table));
                }
            }

            // Проверим был ли маршрут отправлен успешно. Если отправка прошла успешно, то удаляем старые данные
            command.CommandText = string.Format("SELECT {0}, Code FROM refRoutes WHERE Code = @code AND  {0} < (SELECT Value FROM Settings WHERE CodeKey = 'SendedVerstamp')",
                                                ReplicationVerstampName);
            // The parameters are cleared after the read so the later DELETE commands, which reuse
            // this command object, carry no stale parameter.
            command.Parameters.AddWithValue("@code", ObmetroHelper.ContextString);
            DataTable lastRouteSendingResult = new DataTable();
            lastRouteSendingResult.Load(command.ExecuteReader());
            command.Parameters.Clear();
            if (lastRouteSendingResult.Rows.Count > 0) //Отправка не прошла успешно - ничего не делаем
            {
                return;
            } 

            foreach (DataTable dataTable in dataSet.Tables)
            {
                // теперь удаляем все не нужные записи (где verstamp меткой меньше чем последняя успешно отправленная метка)
                if (dataTable.Columns.Contains(ReplicationVerstampName))
                {
                    // Rows with ReplicationVerstamp 0, the column default, are kept. With
                    // SendedVerstamp 100, rows stamped 0, 100 or 150 stay, while a row stamped 50
                    // is deleted.
                    command.CommandText = string.Format("DELETE FROM {0} WHERE {1} > 0 AND {1} < (SELECT Value FROM Settings WHERE CodeKey = 'SendedVerstamp')",
                                                        dataTable.TableName, ReplicationVerstampName);
                    int removedRecords = command.ExecuteNonQuery();
                    LogAdapter.Log(LogLevel.Debug, "obmetro_SQLiteTransport", string.Format("Удалено {0} записей из таблицы {1}",
                        removedRecords, dataTable.TableName));
                }
            }
        }

        /// <summary>
        /// Returns one DataTable per table with columns, types and keys, but no rows. FillSchema
        /// only reads the schema of the LIMIT 1 query, and AddWithKey adds primary key information.
        /// </summary>
        private static DataSet GetDatabaseSchemeByConn(SQLiteConnection conn)
        {
            // each table
            DataSet dataSet = new DataSet();
            DataTable tables = conn.GetSchema("Tables");
            foreach (DataRow row in tables.Rows)
            {
                string tableName = row["TABLE_NAME"].ToString();

                // Add a new table to the SCHEMA
                SQLiteDataAdapter adapter = new SQLiteDataAdapter("SELECT * FROM " + row["TABLE_NAME"] + " LIMIT 1", conn);
                try
                {
                    adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    adapter.FillSchema(dataSet, SchemaType.Source, tableName);
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            return dataSet;
        }

        /// <summary>
        /// True only when both the folder named by the context string and the LocalStorage.db3
        /// inside it exist.
        /// </summary>
        public static bool ContainsStorageForAgent()
        {
            if (Directory.Exists(Path.Combine(TO, ObmetroHelper.ContextString))
                && File.Exists(Path.Combine(TO, ObmetroHelper.ContextString, "LocalStorage.db3")))
                return true;

            return false;
        }

        /// <summary>
        /// VACUUM rebuilds the current context's database file to release free pages. The using
        /// block closes the connection even if the command throws.
        /// </summary>
        internal static void ClearFileMemory()
        {
            using (SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source = " + Path.Combine(TO, ObmetroHelper.ContextString, "LocalStorage.db3")))
            {
                sqliteConnection.Open();
                SQLiteCommand command = sqliteConnection.CreateCommand();
                command.CommandText = "VACUUM;";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Pairs a database copy with the BuildVersion it had when queued.
        /// </summary>
        private class ExtentionFileInfo
        {
            public FileInfo FileInfo { get; set; }
            public Version Version { get; set; }
        }
    }


}
