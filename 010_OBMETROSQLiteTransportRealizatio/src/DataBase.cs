using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;

namespace OBMETRO.SQLiteTransport.Realization
{
    /// <summary>
    /// Fills the abstract members of ObmetroDataBase in the region at the end of the class. Most
    /// queries run on one of the connections held by DbCommands, so that object must be ready
    /// before any member here is used.
    /// </summary>
    public class DataBase:global::SharedInterfaces.Realization.ObmetroDataBase
    {

        /// <summary>
        /// Cached result of DbSchema. While it is null, DbSchema rebuilds it or reloads it from the
        /// XML cache. InitRouteAndDistr sets it back to null, and TableExists reads it directly
        /// when it is already set.
        /// </summary>
        private DataSet _schema;   //Схема базы данных

        /// <summary>
        /// Supplies logging, the transfer mode, the company id and the photo marking setting used
        /// by the methods below.
        /// </summary>
        private SQLiteTransport _transport;//ссылка на транспорт
        /// <summary>
        /// Set by InitDestDB, which also passes the same path to DbCommands.DbPath.
        /// </summary>
        public string DBPath;
        /// <summary>
        /// Reported in version error messages, and hashed by ShemaIsNotModifyed to detect a changed
        /// scheme file.
        /// </summary>
        public string DBSchemePath;
        public string DBLocalPath;

        /// <summary>
        /// CodeKey searched in the Consts table by SendMTCompanyIdentifier; CheckMtLicense queries
        /// the same key in its own SQL text.
        /// </summary>
        private const string _companyIdCodeKey = "CompanyID";
        private const string _mtMarkingPhotosOnPda = "MT_MarkingPhotosOnPDA";
        /// <summary>
        /// Constants cache filled on the first GetConstant call. It is private and assigned only
        /// there, so later calls on this instance reuse the loaded rows.
        /// </summary>
        private DataTable _dtConsts;

        /// <summary>
        /// Reading this property runs a query whenever the cached id is not positive. A lookup that
        /// finds nothing returns 0, so the next read queries again.
        /// </summary>
        public long RouteId
        {
            get
            {//Вообще значение должно быть проинициализировано
                // Any positive id counts as initialized; 0 means unknown.
                if (_routeId > 0)
                    return _routeId;
                
                // The result of the context lookup is cached even when it is 0. Because the check
                // above needs a positive value, a 0 does not stop later reads from trying again.
                return _routeId = GetCurrentRouteByContext();
            }
            // Used only inside this class, by InitRouteAndDistr after allocating an id and by
            // CreateExchangeStatusStub.
            private set
            {
                _routeId = value;
            }
        }

        /// <summary>
        /// Distributor id, loaded lazily from chgetid. As with RouteId, a result of 0 is looked up
        /// again on the next read.
        /// </summary>
        public long DistrId
        {
            get
            {
                // A positive cached value is returned without touching the database.
                if (_distrId > 0)//Проинициализировано
                    return _distrId;

                // The row with idRoute = 0 holds the distributor. The local connection is used
                // when DbCommands has one; if ConnectionToLocal is null, the destination
                // connection is used instead.
                using (SQLiteCommand cmd = new SQLiteCommand("Select * from chgetid where idRoute = 0",
                                                      DbCommands.ConnectionToLocal ?? DbCommands.ConnectionToDest))//получить текущего дистрибьютора при первом запуске
                {
                    DataTable dtChgetid = new DataTable("chgetid");
                    dtChgetid.Load(cmd.ExecuteReader());
                    // Only the first row is used. A missing row gives 0, and long.Parse throws if
                    // idDistr cannot be read as a number.
                    if (dtChgetid.Rows.Count > 0)
                        return _distrId = long.Parse(dtChgetid.Rows[0]["idDistr"].ToString());
                    else
                        return _distrId = 0;
                }

            }
            // Public, so IdDistributor and outside callers can overwrite the id directly.
            set { _distrId = value; }//вызывается после инициализации.
        }

        /// <summary>
        /// Shared command helper holding the scheme, local and destination connections. The
        /// constructor creates it and also hands it to the base class.
        /// </summary>
        public SqliteCommands DbCommands { get; set; }

        /// <summary>
        /// Backing field of DistrId; 0 means not yet known.
        /// </summary>
        private long _distrId = 0;//Идентификатор текущего дистрибьютора
        private long _routeId = 0; //Иднетификатор текущего маршрута
        /// <summary>
        /// Cached value of the CurrentVerstamp setting; 0 means not yet read. UpdateCurrentVerstamp
        /// overwrites it.
        /// </summary>
        private long _currentVerstamp;

        /// <summary>
        /// Reads the CurrentVerstamp row from Settings through DbCommands on first use and caches
        /// the parsed number.
        /// </summary>
        public long CurrentVerstamp
        {
            get
            {
                // Concatenating with an empty string turns a null scalar into "". TryParse then
                // fails and leaves 0, so a missing or non-numeric setting is queried again on
                // every read.
                if (_currentVerstamp == 0)
                    long.TryParse(DbCommands.ExecuteScalarQuery("SELECT Value FROM Settings WHERE CodeKey = 'CurrentVerstamp'", true, null) + "", out _currentVerstamp);
                return _currentVerstamp;
            }
        }

        private long _sentVerstamp;
        /// <summary>
        /// Cached copy of the SendedVerstamp setting. It is loaded the same way as CurrentVerstamp
        /// and re-read while it stays 0.
        /// </summary>
        public long SentVerstamp
        {
            get
            {
                if (_sentVerstamp == 0)
                {
                    // Example: a stored value of "1500" caches 1500. An empty value, a null or a
                    // non-number leaves 0.
                    long.TryParse(DbCommands.ExecuteScalarQuery("SELECT Value FROM Settings WHERE CodeKey = 'SendedVerstamp'", true, null) + "", out _sentVerstamp);
                }
                return _sentVerstamp;
            }
        }

        /// <summary>
        /// Hash of the scheme file, computed in ShemaIsNotModifyed and stored as the 'hashfile'
        /// property when DbSchema writes a new cache. If ShemaIsNotModifyed returns before
        /// computing it, the field keeps its earlier value.
        /// </summary>
        private string _hashString;

        /// <summary>
        /// Static map from .NET types to DbType, shared by all instances and built on the first
        /// ConvertToDbType call.
        /// </summary>
        private static Hashtable _dbTypeTable;

        /// <summary>
        /// When set below 3.0.28, SortTables moves refAgentTasks in front of refScheduleObjects.
        /// </summary>
        public override System.Version DBVersion { get; set; }

        /// <summary>
        /// Для того чтобы при каждой выгрузке не создавать схему заново - будем сохранять её в файл.
        /// </summary>
        private readonly string _schemaCachePath = Environment.CurrentDirectory + @"\MT\DBSchema.xml";


        /// <summary>
        /// Only stores the paths and creates the command helper. No connection is opened and no
        /// table is touched here.
        /// </summary>
        public DataBase(SQLiteTransport transport, string dbSchemePath, string dbLocalPath)
        {
            DbCommands = new SqliteCommands(dbSchemePath, dbLocalPath, transport);
            // The same SqliteCommands instance is given to the base class, so code in
            // ObmetroDataBase and in this class work with one set of connections.
            base.DbCommands = DbCommands;
            _transport = transport;
            DBSchemePath = dbSchemePath;
            DBLocalPath = dbLocalPath;
        }


        /// <summary>
        /// Создаёт необходимые таблицы для работы в новой БД
        /// </summary>
        /// <param name="dbPath">Путь к новой БД</param>
        /// <param name="createNew">Необходимо ли удалить текущую БД с таким же именем и создать вновь</param>
        /// <param name="templatePath">Путь к пакету значений для Django</param>
        public void InitDestDB(string dbPath, bool createNew = false, string templatePath = null)
        {
            // Even when createNew is false the new path is recorded, so later destination work
            // uses this file.
            DBPath = dbPath;//Запомнили Путь к новой базе
            // DbCommands receives the path before any table is created, because
            // CreateTableFromEmpty and CreateAndFillTableForPackage write through
            // DbCommands.ConnectionToDest.
            DbCommands.DbPath = dbPath;


            // With createNew false the existing file and its tables are left as they are.
            if (createNew)
            {
                //Удаляем таблицу для расчета следующего идентификатора и создаем её вновь. 
                if (File.Exists(DBPath))
                    File.Delete(DBPath);
                // Creates an empty SQLite file. The tables below copy their column lists from the
                // scheme database.
                SQLiteConnection.CreateFile(DBPath);
                System.GC.Collect();

                //Создаем таблицы
                CreateTableFromEmpty("enExchangeCommands", false);
                CreateTableFromEmpty("obmetroExchangeStatus", true);
                CreateTableFromEmpty("chGetId", false);
                CreateTableFromEmpty("refOutercodes", false);
                CreateTableFromEmpty("refDistributors", false);
                CreateTableFromEmpty("enExchangeCommands", false);

                // Settings is the only table created here that is also filled with rows, copied
                // from the database at templatePath.
                CreateAndFillTableForPackage("Settings", templatePath);
            }
        }

        /// <summary>
        /// Clears the schema cache, then makes sure both ids exist, allocating new ones through
        /// NewIdGenerator on the local connection where needed. Afterwards it commits the pending
        /// transaction and closes the local connection through DbCommands.
        /// </summary>
        public void InitRouteAndDistr() 
        {
            // Forces the next DbSchema or TableExists call to rebuild or reload the schema.
            _schema = null;
            // Evaluating RouteId and DistrId here runs their lazy lookups first, so ids allocated
            // here are only for values that could not be found.
            if (RouteId == 0 || DistrId == 0)
            {
                if (DistrId == 0)
                {
                    // The distributor is allocated first, under parent 0, because the route id
                    // below is generated under that distributor. The first cell of the returned
                    // table is the new id.
                    DistrId = (long)NewIdGenerator.Instance.GetNewId(0, 1, DbCommands.ConnectionToLocal).Rows[0][0];
                }
                if (RouteId == 0)
                {
                    // One id is requested under the new or existing DistrId. Example: with DistrId
                    // 7, GetNewId(7, 1, ...) returns a one-row table whose first cell becomes
                    // RouteId.
                    RouteId = (long)NewIdGenerator.Instance.GetNewId(DistrId, 1, DbCommands.ConnectionToLocal).Rows[0][0];
                }
            }
            // Commits whatever DbCommands has pending, including any changes made by the id
            // generator, before the connection is closed.
            DbCommands.CommitTrans();
            DbCommands.CloseConnection(false);
        }

        /// <summary>
        /// Создает БД после скачавания бд с мт. 
        /// </summary>
        /// <param name="shema"></param>
        /// <returns></returns>
        public bool CreateDB(DataSet shema)
        {
            // CreateTable uses CREATE TABLE IF NOT EXISTS, so tables already present in the local
            // database keep their structure and rows.
            foreach (DataTable table in shema.Tables)
            {
                CreateTable(table, DbCommands.ConnectionToLocal);
            }

            // Always true; a failing CreateTable throws instead of returning false.
            return true;
        }


        //Перегонка идентификаторов агента
        public void AddAgentLastId(SQLiteConnection connFom, SQLiteConnection connTo)
        {
            // Reading both properties may run their lookups. The copy is skipped unless both ids
            // are positive.
            if (DistrId == 0 || RouteId == 0)
                return;
            // Reads only the chGetId rows for the current distributor and route from the source
            // connection.
            DataRowCollection idRows = GetRouteLastIdRow(connFom, DistrId, RouteId);
            if (idRows == null)
                return;
            SaveAgentLastId(connTo, idRows);
        }

        /// <summary>
        /// Upserts each chGetId row into the target: an existing (idDistr, idRoute) pair gets its
        /// LastID replaced and a missing pair is inserted. Each row runs its own statements with no
        /// explicit transaction.
        /// </summary>
        public void SaveAgentLastId(SQLiteConnection connTo, DataRowCollection idRows)
        {
            if (idRows == null || idRows.Count == 0)
                return;
            SQLiteCommand cmd = new SQLiteCommand(connTo);
            foreach (DataRow row in idRows)
            {
                // The command object is reused for every row, so parameters from the previous row
                // must be cleared first.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@idDistr", row["idDistr"]);
                cmd.Parameters.AddWithValue("@idRoute", row["idRoute"]);
                cmd.CommandText = "SELECT * FROM chGetId WHERE idDistr = @idDistr AND idRoute = @idRoute";

                var dtChgetId = new DataTable("chGetId");
                dtChgetId.Load(cmd.ExecuteReader());

                // @LastID is added after the SELECT has run, which ignores it, so the same
                // parameter set serves both the check and the write.
                cmd.Parameters.AddWithValue("@LastID", row["LastID"]);
                // Example: a target already holding (5, 12) with LastID 300 gets it changed to the
                // source value. A target with no (5, 12) row gets a new one.
                if (dtChgetId.Rows.Count > 0)
                {
                    cmd.CommandText = @"UPDATE chGetId SET LastID = @LastID WHERE idDistr = @idDistr AND idRoute = @idRoute";
                }
                else
                {
                    cmd.CommandText = @"INSERT INTO chGetId (idDistr, LastID, idRoute) VALUES (@idDistr, @LastID, @idRoute)";
                }
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the matching chGetId rows, or null instead of an empty collection when nothing
        /// matches.
        /// </summary>
        public DataRowCollection GetRouteLastIdRow(SQLiteConnection connFom, long distr = 0, long route = 0)
        {
            var cmd = new SQLiteCommand(connFom);
            // All rows are returned only when both filters are 0. If only one is 0, the query
            // still filters on that 0 value.
            if (distr == 0 && route == 0)
                cmd.CommandText = string.Format(@"SELECT * FROM chGetId");
            else
                cmd.CommandText = string.Format(@"SELECT * FROM chGetId WHERE idDistr = {0} AND idRoute = {1}", distr, route);

            var dtChgetId = new DataTable("chGetId");

            dtChgetId.Load(cmd.ExecuteReader());
            // The returned collection belongs to a DataTable local to this call, so callers hold
            // detached copies of the rows.
            if (dtChgetId.Rows.Count > 0)
                return dtChgetId.Rows;
            return null;

        }

        /// <summary>
        /// Finds the route whose Code equals the current context string. Route id 0 is excluded, so
        /// 0 can serve as the "not found" result.
        /// </summary>
        public long GetCurrentRouteByContext()
        {
            using (var cmd = new SQLiteCommand("SELECT * FROM refRoutes WHERE id != 0 AND Code = @code", DbCommands.ConnectionToLocal))
            {
                // A null context is searched as an empty code instead of passing a null parameter.
                cmd.Parameters.AddWithValue("@code", ObmetroHelper.ContextString ?? string.Empty);
                var dt = new DataTable("refRoutes");
                dt.Load(cmd.ExecuteReader());
                // With several matching routes only the first returned row is used.
                if (dt.Rows.Count == 0)
                    return 0;
                return long.Parse(dt.Rows[0]["id"].ToString());
            }
        }

        /// <summary>
        /// Opens its own connection to another database file and returns the Code of the route
        /// linked through chGetId to the distributor whose NodeID is ObmetroHelper.OurNodeId, or
        /// null.
        /// </summary>
        public string SeachRouteContextInDB(string path)
        {
            // A missing file returns null without creating an empty database, which connecting to
            // that path could do.
            if (!File.Exists(path))
                return null;

            DataTable idRow = new DataTable();
            // This connection is separate from DbCommands and is used only for this one query.
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + path);
            try
            {
                conn.Open();
                SQLiteCommand cmd = conn.CreateCommand();

                // The node id is formatted straight into the SQL text, so it must be a value
                // SQLite can read as a literal.
                cmd.CommandText =
                    string.Format(@"SELECT r.Code FROM refRoutes AS r INNER JOIN chGetId AS gid ON r.id = gid.idRoute INNER JOIN refDistributors AS d ON d.id = gid.idDistr WHERE d.NodeID = {0}",
                                  ObmetroHelper.OurNodeId);
                idRow.Load(cmd.ExecuteReader());
            }
            catch (SQLiteException sqlEx)
            {
                // SQLite errors, for example from a database lacking one of the three tables, are
                // logged. Execution then continues and returns null, since no rows were loaded.
                _transport.Log(LogLevel.Error, sqlEx.Message, sqlEx);
                if (conn.State != ConnectionState.Closed)
                    conn.Close();
            }

            // With several matches the first row's code wins.
            if (idRow.Rows.Count > 0)
                return idRow.Rows[0][0].ToString();
            return null;
        }

        /// <summary>
        /// Upserts the CompanyID row in the destination Consts table through a data adapter. The
        /// row is created with a new id if it is missing, then its Value, Description and Type are
        /// set.
        /// </summary>
        public void SendMTCompanyIdentifier()
        {
            //сначала запарсим наш MT и найдем нужное поле в Consts
            string query = "SELECT * FROM Consts WHERE CodeKey = '" + _companyIdCodeKey + "'";
            // The adapter keeps this SELECT so the command builder below can derive INSERT and
            // UPDATE statements from it.
            var localAdapter = new SQLiteDataAdapter(query, DbCommands.ConnectionToDest);
            var selectedRows = new DataTable("Consts");
            localAdapter.Fill(selectedRows);

            //если таких записей не нашли - добавим
            if (selectedRows.Rows.Count == 0)
            {
                // The new id comes from the highest existing id in Consts.
                var idCmd = new SQLiteCommand("SELECT MAX(id) FROM Consts", DbCommands.ConnectionToDest);
                //подготовим id для новой записи
                long id = 0;
                // Traces: MAX 57 gives 100101. MAX 100200 gives 100201. On an empty table MAX is
                // NULL, TryParse fails and sets id to 0, and the increment gives 1.
                if (long.TryParse(idCmd.ExecuteScalar().ToString(), out id) && id < 100101)
                {
                    //то формируем общий диапазон и тоже защищаемся от дурака
                    id = 100101;
                }
                else
                {
                    id++;
                }

                var drNew = selectedRows.NewRow();
                drNew["id"] = id;
                drNew["CodeKey"] = _companyIdCodeKey;
                selectedRows.Rows.Add(drNew);
            }

            // The company id held by the transport wins; the value from SQLiteTransportSettings is
            // used only when that one is null or empty.
            selectedRows.Rows[0]["Value"] = string.IsNullOrEmpty(_transport.CompanyId)
                                              ? SQLiteTransportSettings.Instance.CompanyID
                                              : _transport.CompanyId;

            // Description and Type are rewritten on every call, for existing rows as well as new
            // ones.
            selectedRows.Rows[0]["Description"] = "Идентификатор компании";

            selectedRows.Rows[0]["Type"] = "nvarchar(50)";


            // The builder is not read again, but creating it attaches it to the adapter, which
            // lets Update produce the INSERT or UPDATE for the changed row.
            var cb = new SQLiteCommandBuilder(localAdapter);
            localAdapter.Update(selectedRows);
        }

        /// <summary>
        /// Upserts the MT_MarkingPhotosOnPDA row in the destination Settings table. The value comes
        /// from the transport or the settings fallback, and is cut to an empty string if it exceeds
        /// the Value column length given by the schema.
        /// </summary>
        public void SendMtMarkingPhotosOnPda()
        {
            //сначала запарсим наш MT и найдем нужное поле в Consts
            string query = "SELECT * FROM Settings WHERE CodeKey = '" + _mtMarkingPhotosOnPda + "'";
            var localAdapter = new SQLiteDataAdapter(query, DbCommands.ConnectionToDest);
            var selectedRows = new DataTable("Settings");
            // Reading DbSchema may build or reload the whole schema on first use. The length limit
            // comes from the scheme database, not from the destination.
            var valueMaxLength = DbSchema.Tables["Settings"].Columns["Value"].MaxLength;
            localAdapter.Fill(selectedRows);

            //если таких записей не нашли - добавим
            if (selectedRows.Rows.Count == 0)
            {
                var idCmd = new SQLiteCommand("SELECT MAX(id) FROM Settings", DbCommands.ConnectionToDest);
                //подготовим id для новой записи
                long id;
                // Traces: MAX 40 gives 41. On an empty table MAX is NULL, parsing fails and the id
                // becomes long.MaxValue.
                if (!long.TryParse(idCmd.ExecuteScalar().ToString(), out id))
                {
                    //то формируем общий диапазон и тоже защищаемся от дурака
                    id = long.MaxValue;
                }
                else
                {
                    id++;
                }

                var drNew = selectedRows.NewRow();
                drNew["id"] = id;
                drNew["CodeKey"] = _mtMarkingPhotosOnPda;
                selectedRows.Rows.Add(drNew);
            }

            var settingsValue = string.IsNullOrEmpty(_transport.MtMarkingPhotosOnPda)
                                    ? SQLiteTransportSettings.Instance.MtMarkingPhotosOnPda
                                    : _transport.MtMarkingPhotosOnPda;

            // Example: with MaxLength 20, a 25-character value is replaced by an empty string and
            // a warning naming the limit is logged.
            if (settingsValue.Length > valueMaxLength)
            {
                settingsValue = string.Empty;
                LogAdapter.Log(LogLevel.Warn, _transport.Name,
                    string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "FieldValueIsTooLongInSettings", true), valueMaxLength));
            }

            selectedRows.Rows[0]["Value"] = settingsValue;


            var cb = new SQLiteCommandBuilder(localAdapter);
            localAdapter.Update(selectedRows);
        }

        /// <summary>
        /// Removes every row from Enums and Consts in the destination database in one command, then
        /// commits through DbCommands.
        /// </summary>
        public void ClearEnumsAndConstsTable()
        {
            var cmd = new SQLiteCommand("DELETE FROM Enums; DELETE FROM Consts;", DbCommands.ConnectionToDest);
            cmd.ExecuteNonQuery();
            // The delete runs on DbCommands' destination connection, so the commit there is what
            // makes it permanent.
            DbCommands.CommitTrans();
        }


        /// <summary>
        /// Reads BuildVersion from the scheme database each time it is read; nothing is cached. A
        /// missing row makes ToString fail on null, and a malformed value makes the Version
        /// constructor throw.
        /// </summary>
        public Version DbShemeVersion
        {
            get
            {
                var cmd = DbCommands.ConnectionToScheme.CreateCommand();
                cmd.CommandText = string.Format("SELECT Value FROM 'Settings' WHERE CodeKey = 'BuildVersion'");
                // Example: a stored "3.0.27" gives Version 3.0.27. AddressSetsInDB compares this
                // value.
                return new Version(cmd.ExecuteScalar().ToString());
            }
        }

        /// <summary>
        /// Проверяет соответствие версии Транспорта и версии схемы пакета
        /// </summary>
        /// <param name="mtVersionString"> Версия Транспорта </param>
        /// <param name="checkLocalStorage"> Проверять ли местное хранилище </param>
        /// <returns>True - если версии совестимы, иначе false</returns>
        public bool CheckMtVersions(string mtVersionString, bool checkLocalStorage)
        {
            // Every check runs even after one fails, so all problems are logged; any failure
            // leaves the result false.
            bool result = true;

            Version mtVersion = null;
            Version schemeVersion = null;

            //Получаем версию Транспорта
            try
            {
                // The Version constructor throws on null, empty or malformed text such as "3.x".
                // That case is logged and mtVersion stays null, which skips the build comparison
                // at the end.
                mtVersion = new Version(mtVersionString);
            }
            catch (Exception)
            {
                _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorIncorrectVersionOfMt", true), mtVersionString));
                result = false;
            }

            //Получаем версию схемы пакета
            string query1 = "SELECT Value FROM 'Settings' WHERE CodeKey = 'BuildVersion'";
            // The same command, with the same BuildVersion query, is later pointed at the local
            // database.
            var cmd = DbCommands.ConnectionToScheme.CreateCommand();
            cmd.CommandText = query1;

            try
            {
                // A missing or malformed BuildVersion in the scheme leaves schemeVersion null,
                // which also skips the local and build checks below.
                schemeVersion = new Version(cmd.ExecuteScalar().ToString());
            }
            catch (Exception)
            {
                _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorIncorrectVersionInFile", true), DBSchemePath));
                result = false;
            }

            //Проверяем совместимость схемы с текущим целевым пакетом
            if (checkLocalStorage && schemeVersion != null)
            {
                // Only the connection changes, so the identical query now reads the local
                // database's BuildVersion.
                cmd.Connection = DbCommands.ConnectionToLocal;
                try
                {
                    // The two versions must match exactly. A newer scheme logs the local path, an
                    // older scheme logs the scheme path, and an unreadable local value logs the
                    // local path.
                    var localVersion = new Version(cmd.ExecuteScalar().ToString());

                    //Несовешенство сравнения версии
                    if (schemeVersion > localVersion)
                    {
                        _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorIncorrectVersionInFile", true), DBLocalPath));
                        result = false;
                    }
                    else if (schemeVersion < localVersion)
                    {
                        _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorIncorrectVersionInFile", true), DBSchemePath));
                        result = false;
                    }
                }
                catch (Exception)
                {
                    _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorIncorrectVersionInFile", true), DBLocalPath));
                    result = false;
                }
            }

            //Проверяем схему с текущей версией Транспорта. Нельзя использовать старый Транспорт с новой схемой. Только с той, что поставлялась с ним в комплекте.
            if (schemeVersion != null && mtVersion != null && schemeVersion.Build < mtVersion.Build)
            {
                // Only the Build parts are compared. Example: scheme 3.0.27 with transport 3.0.28
                // fails because 27 < 28, while transport 3.0.26 passes.
                result = false;
                _transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorCurrentVersionOfMtNotSupport", true));
            }

            return result;
        }

        /// <summary>
        /// Overwrites the column in the row with the default that DbCommands derives for it from
        /// tableStructure. The column is looked up by name in the row's own table.
        /// </summary>
        public void ResolveNullValue(DataRow dr, string ColumnName, DataTable tableStructure)
        {
            var col = dr.Table.Columns[ColumnName];
            var defVal = DbCommands.GetDefaultValue(col, tableStructure);

            dr[ColumnName] = defVal;
        }

        /// <summary>
        /// Opens the database at path and requires, in order, a non-empty CompanyID in Consts and a
        /// readable runCoreVersion in settings. For core versions above 3.0.19 it also needs a
        /// non-empty binary key in refRouteKeys for a route listed in chGetId. Each failure logs
        /// its own message and returns false.
        /// </summary>
        public bool CheckMtLicense(string path)
        {
            var conn = new SQLiteConnection("Data Source=" + path);
            conn.Open();
            var cmd1 = new SQLiteCommand(conn);
            // The SQL rejects an empty Value, so a CompanyID row holding '' counts as missing.
            cmd1.CommandText = string.Format(@"SELECT Value FROM Consts WHERE CodeKey = 'CompanyID' and Value <> '';");
           
            try
            {
                // ExecuteScalar returns null when no row matches, which is the "company id
                // missing" case. A missing Consts table raises SQLiteException instead.
                if (cmd1.ExecuteScalar() == null)
                {
                    LogAdapter.Log(LogLevel.Error, Assembly.GetExecutingAssembly().GetName().Name, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorCompanyIdMiss", true));
                    return false;
                }
            }
            catch (SQLiteException)
            {
                LogAdapter.Log(LogLevel.Error, Assembly.GetExecutingAssembly().GetName().Name, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorTableConstsMiss", true));
                return false;
            }

            // The same command and connection are reused for the next checks.
            cmd1.CommandText = string.Format(@"SELECT Value FROM settings WHERE CodeKey = 'runCoreVersion';");

            object currentCoreVersion = null;

            try
            {
                 currentCoreVersion = cmd1.ExecuteScalar();
            }
            catch (SQLiteException)
            {
                LogAdapter.Log(LogLevel.Error, Assembly.GetExecutingAssembly().GetName().Name, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorTableSettingsMiss", true));
                return false;
            }
            

            // If the settings table exists but has no runCoreVersion row, the license key check is
            // skipped and the license is reported correct.
            if (currentCoreVersion != null)
            {
                System.Version coreVersion;
                // The text after the first '-' is parsed. Example: "core-3.0.20" yields 3.0.20.
                // Without a dash IndexOf gives -1, the substring starts at 0, and the whole value
                // is parsed.
                if (!System.Version.TryParse(currentCoreVersion.ToString().Substring(currentCoreVersion.ToString().IndexOf("-") + 1), out coreVersion))
                {
                    LogAdapter.Log(LogLevel.Error, Assembly.GetExecutingAssembly().GetName().Name, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorIncorrectVersionFormat", true));
                    return false;
                }

                // Example: 3.0.20 requires a license key, while 3.0.19 itself and older versions
                // do not.
                if (coreVersion > new System.Version("3.0.19"))
                {
                    //Лицензионный ключ

                    try
                    {
                        // Any key attached to a route present in chGetId qualifies. Only the first
                        // returned row is then examined.
                        cmd1.CommandText = string.Format(@"SELECT DISTINCT(k.Key) FROM refRouteKeys AS k INNER JOIN chGetId AS ch ON k.idRoute = ch.idRoute ");
                        var dtLicenseKey = new DataTable("refRouteKeys");
                        dtLicenseKey.Load(cmd1.ExecuteReader());

                        // The check fails on no rows, on a non-array value (a NULL key arrives as
                        // DBNull), on an empty array, or on an array whose first element is not a
                        // byte.
                        if (dtLicenseKey.Rows.Count == 0 || !(dtLicenseKey.Rows[0][0] is Array) || ((Array)dtLicenseKey.Rows[0][0]).Length == 0 ||
                            !(((Array)dtLicenseKey.Rows[0][0]).GetValue(0) is byte))
                        {
                            LogAdapter.Log(LogLevel.Error, Assembly.GetExecutingAssembly().GetName().Name, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorLicenseKeyMiss", true));
                            return false;
                        }
                    }
                    catch (SQLiteException)
                    {
                        LogAdapter.Log(LogLevel.Error, Assembly.GetExecutingAssembly().GetName().Name, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorLicenseKeyTableMiss", true));
                        return false;
                    }
                }

            }

            LogAdapter.Log(LogLevel.Info, Assembly.GetExecutingAssembly().GetName().Name, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "LicenseIsCorrect", true));
            return true;
        }


        /// <summary>
        /// Удаляем пустые неиспользуемые таблицы в Dest, автоматически сгенерированные пакетом
        /// </summary>
        public void DropEmptyTablesInDest()
        {
            // Works on the destination connection held by DbCommands.
            var connDest = DbCommands.ConnectionToDest;
            var localTables = new DataTable("Tables");
            var cmdLocal = connDest.CreateCommand();
            // The table names are loaded into a DataTable before the loop, so dropping tables
            // inside the loop does not disturb the list being walked.
            cmdLocal.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
            localTables.Load(cmdLocal.ExecuteReader());

            // Every table is checked, whatever created it. Any table with zero rows at this moment
            // is dropped.
            foreach (DataRow row in localTables.Rows)
            {
                cmdLocal.CommandText = string.Format("SELECT COUNT(*) FROM {0}", row[0]);
                var result = cmdLocal.ExecuteScalar();
                // Example: a COUNT of 0 drops the table, while 3 keeps it.
                if (result != null && long.Parse(result.ToString()) == 0)
                {
                    cmdLocal.CommandText = string.Format("DROP TABLE {0}", row[0]);
                    cmdLocal.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Tells whether the database at dbPath holds exchange data for the given route: true when
        /// the file is absent, otherwise true only if both obmetroExchangeStatus and chGetId
        /// mention the route.
        /// </summary>
        internal bool CheckDataForContext(object idRoute, string dbPath)
        {
            // With no file there is nothing to conflict with, so the context counts as matching.
            if (!File.Exists(dbPath))
            {
                return true;
            }

            // idRoute must be a boxed long when this condition is reached, since the unboxing cast
            // throws for any other boxed type. A route of 0 is replaced by the current RouteId,
            // except in the Mt3FlashDrive_To_AccountSystem mode or when there is no local
            // connection.
            if (_transport.TransferMode != SqliteTransferMode.Mt3FlashDrive_To_AccountSystem && (long)idRoute == 0 && DbCommands.ConnectionToLocal != null)
            {
                if (RouteId == 0)
                    return false;

                // A RouteId of 0 has already returned false above, so only a known route reaches
                // the queries.
                idRoute = RouteId;
            }


            // A separate connection to dbPath, disposed when the block ends, on every path out of
            // it.
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                // The one parameter serves both queries below.
                cmd.Parameters.AddWithValue("@idRoute", idRoute);

                try
                {
                    // The route must appear in both obmetroExchangeStatus and chGetId. A missing table
                    // also counts as a mismatch.
                    cmd.CommandText = "SELECT idRoute FROM obmetroExchangeStatus WHERE idRoute = @idRoute";
                    if (cmd.ExecuteScalar() == null)
                        return false;

                    cmd.CommandText = "SELECT idRoute FROM chGetId WHERE idRoute = @idRoute";
                    if (cmd.ExecuteScalar() == null)
                        return false;

                }
                catch (SQLiteException)
                {
                    // Any SQLite error, such as one of the two tables being absent, is treated as
                    // a mismatch.
                    conn.Close();
                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// Изменяет версию в БД
        /// </summary>
        public void UpdateCurrentVerstamp()
        {
            // The local connection is used for the update below and for the deletes from
            // obmetroTablesToSend.
            var cmd = DbCommands.ConnectionToLocal.CreateCommand();
            // Reading SentVerstamp here loads _sentVerstamp if it was still 0, which the next line
            // relies on.
            cmd.CommandText = string.Format("UPDATE Settings SET Value = {0} WHERE CodeKey = 'CurrentVerstamp'", SentVerstamp);
            cmd.ExecuteNonQuery();

            // Keeps the cached CurrentVerstamp equal to the value just written, without a new
            // query.
            _currentVerstamp = _sentVerstamp;

            //проставим obmetroTablesToSend
            //Query - если есть какие-то записи с версией большей чем выгружалась то ничего не делать в любом другом случае - удалить строку для данной выгружаемой таблицы из таблицы obmetroTablesToSend
            var tables = DbCommands.GetTableForQuery("SELECT * FROM obmetroTablesToSend");
            // The first column of each obmetroTablesToSend row is used as the table name, both as
            // the table to query and as the TableName value to delete.
            foreach (DataRow table in tables.Rows)
            {
                // A table stays queued in obmetroTablesToSend only while it still has rows stamped
                // after the sent version.
                var changedRows = DbCommands.GetTableForQuery(string.Format("SELECT * FROM {0} WHERE {0}.ReplicationVerstamp > {1}", table[0], SentVerstamp));
                // Example: with SentVerstamp 120, a table whose rows carry stamps up to 121 stays
                // queued, while a table whose highest stamp is 120 is removed from the queue.
                if (changedRows.Rows.Count <= 0)
                {
                    cmd.CommandText = string.Format("DELETE FROM obmetroTablesToSend WHERE TableName = '{0}'", table[0]);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Only the Settings row changes. If SentVerstamp was read earlier on this instance, it
        /// keeps returning the cached value.
        /// </summary>
        public void UpdateSentVerstamp(long sentVerstamp)
        {
            var cmd = DbCommands.ConnectionToLocal.CreateCommand();
            cmd.CommandText = string.Format("UPDATE Settings SET Value = {0} WHERE CodeKey = 'SendedVerstamp'", sentVerstamp);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Свойство. Возвращает схему базы данных, из файла, указанного в DbSchemePath
        /// </summary>
        public DataSet DbSchema
        {
            // Returns a copy of the cached structure, rebuilt from the scheme database only when
            // the XML cache is missing or out of date.
            get
            {
                // Clone copies tables, columns and relations but no rows, so callers cannot change
                // the cached set.
                if (_schema != null)
                    return _schema.Clone();

                // A fresh set for ShemaIsNotModifyed to read the cached XML into.
                _schema = new DataSet();

                // A valid cache is used as is, skipping table reading, sorting and relation
                // building.
                if (ShemaIsNotModifyed())
                    return _schema.Clone();

                // Throws away whatever a stale or partial cache put into the set before
                // rebuilding.
                _schema = new DataSet();

                _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "StartCreatingSchema", true));

                //взять названия таблиц
                var tablesOrig = DbCommands.ConnectionToScheme.GetSchema("Tables");

                // Загрузим схему по отдельным таблицам.
                foreach (DataRow table in tablesOrig.Rows)
                {
                    // Each scheme table becomes an empty DataTable with columns read through a
                    // SELECT *.
                    string tableName = table["TABLE_NAME"].ToString();
                    using (SQLiteDataAdapter adapter = new SQLiteDataAdapter("SELECT * FROM " + table["TABLE_NAME"], DbCommands.ConnectionToScheme))
                    {
                        // AddWithKey also brings over primary key information, so the tables carry
                        // keys that CreateTable can turn into PRIMARY KEY clauses.
                        adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                        adapter.FillSchema(_schema, SchemaType.Source, tableName);
                    }
                }

                #region Создаем список объектов для вызова сортировки
                // SortTables works on ObmetroObject items, so each table is wrapped under its own
                // name with the All action.
                ArrayList metaObjects = new ArrayList();
                foreach (DataTable tab in _schema.Tables)
                {
                    ObmetroObject obj = new ObmetroObject();
                    obj.Name = tab.TableName;

                    obj.TableName = tab.TableName;
                    obj.Action = SharedInterfaces.Specification.ObmetroObjectAction.All;
                    metaObjects.Add(obj);
                }

                #endregion


                // The empty second list means no table is treated as non-replicated, which also
                // makes SortTables log a warning on every rebuild. On failure the caller gets null
                // and no cache file is written.
                if (SortTables(ref metaObjects, new ArrayList()) == false)
                {
                    return null;
                }

                #region Добавляем таблицы, и ставим их в нужном порядке

                // Removing a table and adding its clone moves it to the end, so after the loop the
                // collection order equals the sorted order.
                for (int i = 0; i < metaObjects.Count; i++)
                {
                    var metaObject = (ObmetroObject)metaObjects[i];

                    // Clone takes the structure only; the scheme tables have no rows at this point
                    // anyway.
                    var tab = _schema.Tables[metaObject.TableName].Clone();
                    _schema.Tables.Remove(metaObject.TableName);
                    _schema.Tables.Add(tab);

                }

                #endregion
                // Relations are added only after reordering, because DataTableCollection.Remove
                // throws for a table that takes part in a relation.
                MakeRelation(_schema);

                int schemaVersion = -1;
                using (var pragmaCmd = new SQLiteCommand("PRAGMA schema_version", DbCommands.ConnectionToScheme))
                    int.TryParse(pragmaCmd.ExecuteScalar().ToString(), out schemaVersion);

                // WriteXmlSchema writes ExtendedProperties along with the structure, so both
                // values come back through ReadXmlSchema as strings.
                _schema.ExtendedProperties.Add("schema_version", schemaVersion);
                _schema.ExtendedProperties.Add("hashfile", _hashString);
                // The file is written inside the ObmetroLocker scope for the cache path, which
                // every read and write of that path in this class must share.
                using (ObmetroLocker.Create(_schemaCachePath))
                    _schema.WriteXmlSchema(_schemaCachePath);

                _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "FinishCreatingSchema", true));
                return _schema.Clone();
            }
        }

        private bool ShemaIsNotModifyed()
        {
            //Для того чтобы каждый раз не создавать схему, будем её кэшировать. Если версия совпадает с оригинальной - используем оригинальную.
            //Если файл не найден или совершенно иная схема - подгрузим её.
            if (!File.Exists(_schemaCachePath))
                return false;


            // Loads tables, relations and extended properties into _schema. If a later check
            // fails, DbSchema discards this set.
            _schema.ReadXmlSchema(_schemaCachePath);

            if (!_schema.ExtendedProperties.Contains("schema_version"))
                return false;
            if (!_schema.ExtendedProperties.Contains("hashfile"))
                return false;
            // The hash is computed before the version test and kept in _hashString, because a
            // rebuild stores it into the new cache.
            _hashString = ObmetroHelper.GetHashCodeOfFile(DBSchemePath);

            int currentSchemaVersion = -1;
            using (var pragmaCmd = new SQLiteCommand("PRAGMA schema_version", DbCommands.ConnectionToScheme))
                int.TryParse(pragmaCmd.ExecuteScalar().ToString(), out currentSchemaVersion);
            
            // Example: cached version 42 with current 43 rebuilds, and equal versions with a
            // different file hash also rebuild. The stored schema_version is a string after
            // reading, hence the parse.
            if (currentSchemaVersion == -1 || currentSchemaVersion != int.Parse(_schema.ExtendedProperties["schema_version"].ToString()) || !_hashString.Equals(_schema.ExtendedProperties["hashfile"]))
                return false;
            return true;
        }


        #region Сортировка и создание таблиц

        /// <summary>
        /// Сортируем таблицы, проверяем корректность выгрузки и пишем в лог после сортировки
        /// </summary>
        /// <param name="tbList">Список, который требуется отсортировать и проверить на корректность выгрузки</param>
        /// <returns></returns>
        private bool SortTables(ref ArrayList tbList, ArrayList notObmetroTables)
        {
            // Orders tables so every parent comes before the tables that reference it. Foreign key
            // pairs are repeatedly struck out: a child is appended once all its parents are
            // placed. Fixed tables are moved afterwards. Returns false for an empty list or an
            // unresolved cycle, and tbList is replaced by the sorted list.
            _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "StartSortingtables", true));
            // Nothing to sort counts as a failure, which makes DbSchema return null.
            if (tbList.Count == 0)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "NoTablesForSorting", true));
                return false;
            }

            // Only a warning; an empty list just means no parent is treated as already available
            // outside the sort.
            if (notObmetroTables.Count == 0)
            {
                _transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ListOfNotreplicatedTablesIsEmpty", true));
            }

            // All matching below is done on lower-case names.
            var tablesList = new ArrayList();

            #region Создаем список таблиц, которые надо отсортировать
            foreach (ObmetroObject item in tbList)
            {
                tablesList.Add(item.TableName.ToLower());
            }
            #endregion

            var notObmetroTablesList = new ArrayList();
            #region Создаем список не репликативных таблиц
            if (notObmetroTables.Count > 0)
                foreach (INotObmetroTable item in notObmetroTables)
                {
                    notObmetroTablesList.Add(item.Name.ToLower());
                }
            #endregion

            //достаем отношения таблиц по внешним ключам (foreignkey) из БД
            var FKConstraintsTable = GetRelations(tablesList, false); 
            // Set when a pass strikes out no relation while some remain, which triggers the cycle
            // search on the next pass.
            bool nullTable = false;

            #region Проверяем отношение таблиц

            // Receives table names in dependency order; parents are added before their children.
            var sortedList = new ArrayList();

            if (FKConstraintsTable != null)
            {
                var child = new ArrayList();
                var parent = new ArrayList();
                #region Исключаем все записи ссылающиеся на самих себя

                // A table referencing itself would never be placed, so such pairs are dropped. The
                // other pairs fill child and parent, with one entry per pair, so a child with two
                // parents appears twice in child.
                for (int i = 0; i < FKConstraintsTable.Rows.Count; i++)
                {
                    if (FKConstraintsTable.Rows[i]["ChildTable"].ToString() == FKConstraintsTable.Rows[i]["ParentTable"].ToString())
                    {
                        FKConstraintsTable.Rows[i].Delete();
                        // Deleting an added row removes it from the collection at once, so the
                        // index steps back to look at the row that moved into this slot.
                        i--;
                    }
                    else
                    {
                        child.Add(FKConstraintsTable.Rows[i]["ChildTable"].ToString());
                        parent.Add(FKConstraintsTable.Rows[i]["ParentTable"].ToString());
                    }
                }

                // Commits the deletions so Rows.Count and later loops see only the remaining
                // pairs.
                FKConstraintsTable.AcceptChanges();
                #endregion

                #region Определяем таблицы с минимальным количеством внешних ключей

                // Tables that are nobody's child have no unmet dependency and start the order.
                foreach (string t in tablesList)
                {
                    if (!child.Contains(t.ToLower()))
                        sortedList.Add(t.ToLower());
                }

                #endregion
           

                #region Производим сортировку таблиц
                // The cycle search is skipped on the first pass, because nothing has been tried
                // yet.
                bool firstStep = true;

                // Each pass strikes out every pair whose parent is already available. The loop
                // ends when no pairs remain, or earlier through break when a cycle is detected.
                do
                {
                    #region Ищем рекурсивные ссылки между таблицами

                    // Runs only after a pass that removed nothing.
                    if (!firstStep && nullTable)
                    {
                        parent = new ArrayList();

                        // Rebuilds parent as the distinct parent names of the remaining pairs.
                        foreach (DataRow parentRow in FKConstraintsTable.Rows.Cast<DataRow>().Where(dr => !parent.Contains(dr["ParentTable"].ToString())))
                        {
                            parent.Add(parentRow["ParentTable"].ToString());
                        }

                        // Example: pairs a→b and b→a leave two child entries and two distinct
                        // parents, which is reported as recursion and ends the sort.
                        if (child.Count == parent.Count)
                        {
                            _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "Rrecurcion", true));

                            for (int i = 0; i < child.Count; i++)
                            {
                                _transport.Log(LogLevel.Info, " < child table " + child[i] + " > refers on < " + parent[i] + " > parent table");
                            }

                            break;
                        }

                        // More child entries than distinct parents means some child waits on
                        // several parents, so another sweep with the same rules as the main step
                        // is run first.
                        if (child.Count > parent.Count)
                        {
                            foreach (DataRow dr in FKConstraintsTable.Rows)
                            {
                                // Removing one occurrence of the child and testing whether any
                                // remain means the child is placed only after its last parent is
                                // satisfied.
                                if (sortedList.Contains(dr["ParentTable"].ToString()))
                                {
                                    child.Remove(dr["ChildTable"].ToString());
                                    if (!child.Contains(dr["ChildTable"].ToString()))
                                    {
                                        sortedList.Add(dr["ChildTable"].ToString());
                                        dr.Delete();
                                    }
                                    else
                                    {
                                        dr.Delete();
                                    }
                                }
                                else
                                {
                                    // A parent that is not itself a child in the pending pairs
                                    // needs no placement, so its child can be placed.
                                    if (!child.Contains(dr["ParentTable"].ToString()))
                                    {
                                        sortedList.Add(dr["ChildTable"].ToString());
                                        dr.Delete();
                                    }
                                }
                            }

                            FKConstraintsTable.AcceptChanges();
                        }

                        // A single remaining pair is resolved by placing its child, and the flag
                        // is cleared so the next pass runs normally.
                        if (FKConstraintsTable.Rows.Count == 1)
                        {
                            sortedList.Add(FKConstraintsTable.Rows[0]["ChildTable"].ToString());
                            FKConstraintsTable.Rows[0].Delete();
                            FKConstraintsTable.AcceptChanges();

                            nullTable = false;
                            continue;
                        }

                        // Stops both the direct-pair search and the longer-chain search once one
                        // cycle has been reported.
                        bool shouldBreakFromRecurcion = false;

                        var tmpTable = FKConstraintsTable.Copy();
                        // Looks for two pending pairs pointing at each other, such as a→b and b→a,
                        // and logs the first one found.
                        foreach (DataRow recursionRow in tmpTable.Rows.Cast<DataRow>().TakeWhile(dr => !shouldBreakFromRecurcion).Where(dr => FKConstraintsTable.Rows.Cast<DataRow>().Any(drr => drr["ParentTable"].ToString().Equals(dr["ChildTable"].ToString()) & drr["ChildTable"].ToString().Equals(dr["ParentTable"].ToString()))))
                        {
                            LogAdapter.Log(LogLevel.Error, _transport.Name, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "SortingTablesRecurcion", true));
                            LogAdapter.Log(LogLevel.Error, _transport.Name, string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "TablesRelationship", true), recursionRow["ChildTable"], recursionRow["ParentTable"]));
                            shouldBreakFromRecurcion = true;
                        }

                        // If no direct pair exists, each pending relation is followed up its
                        // parents through FindRecursionTablesSequence on a fresh copy, to find a
                        // longer cycle such as a→b→c→a.
                        if (!shouldBreakFromRecurcion)
                        {
                            foreach (DataRow row in FKConstraintsTable.Rows)
                            {
                                var childTablesList = new ArrayList();
                                childTablesList.Add(row["ParentTable"].ToString());
                                tmpTable = FKConstraintsTable.Copy();
                                // The copy is consumed by the search, so every start uses a new
                                // one; the chain found is logged as a space-separated list.
                                if (FindRecursionTablesSequence(row["ParentTable"].ToString(), tmpTable, childTablesList))
                                {
                                    shouldBreakFromRecurcion = true;
                                    string tableSequence = childTablesList.Cast<string>().Aggregate(string.Empty, (current, tableName) => current + " " + tableName);
                                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "RecurcionBetweenTables", true) + tableSequence);
                                    break;
                                }
                            }
                        }

                        // A reported cycle ends the loop. nullTable stays set, so the method
                        // returns false below.
                        if (shouldBreakFromRecurcion)
                            break;

                    }
                    #endregion

                    #region Вычеркиваем связи родительских таблиц для тех таблиц, в которых ссылочный уровень дошел до минимума после добавления таблицы в отсортированный список

                    // Compared after the pass to detect a pass that made no progress.
                    int rowsCountBefore = FKConstraintsTable.Rows.Count;

                    // Skips pairs whose parent is still waiting as a child itself; the rest either
                    // have a placed parent or a parent outside the pending children.
                    foreach (DataRow row in FKConstraintsTable.Rows.Cast<DataRow>().Where(dr => !(!sortedList.Contains(dr["ParentTable"].ToString()) & child.Contains(dr["ParentTable"].ToString()))))
                    {
                        // A placed or non-replicated parent satisfies this pair. The child goes
                        // into the order once none of its pairs remain.
                        if (sortedList.Contains(row["ParentTable"]) || notObmetroTablesList.Contains(row["ParentTable"]))
                        {
                            child.Remove(row["ChildTable"].ToString());
                            if (!child.Contains(row["ChildTable"].ToString()))
                            {
                                sortedList.Add(row["ChildTable"].ToString());
                                row.Delete();
                            }
                            else
                            {
                                row.Delete();
                            }
                        }
                        else if (!sortedList.Contains(row["ParentTable"].ToString()) & !child.Contains(row["ParentTable"].ToString()))
                        {
                            // Same handling for a parent that is neither placed nor waiting on
                            // anything; such a parent does not block its children.
                            child.Remove(row["ChildTable"].ToString());
                            if (!child.Contains(row["ChildTable"].ToString()))
                            {
                                sortedList.Add(row["ChildTable"].ToString());
                                row.Delete();
                            }
                            else
                            {
                                row.Delete();
                            }
                        }
                    }


                    // Applies this pass's deletions before the counts are compared.
                    FKConstraintsTable.AcceptChanges();

                    int rowsCountAfter = FKConstraintsTable.Rows.Count;

                    // No pair struck out while some remain means the order is stuck, so the next
                    // pass looks for cycles.
                    if (rowsCountBefore == rowsCountAfter & FKConstraintsTable.Rows.Count > 0)
                    {
                        nullTable = true;
                    }

                    firstStep = false;
                    #endregion
                } while (FKConstraintsTable.Rows.Count != 0);

                #endregion

                // A cycle left unresolved makes the whole sort fail.
                if(nullTable)
                    return false;

                try
                {
                    #region Заполняем отсортированный список

                    // Starts as one empty-string placeholder per input item, so each table can be
                    // written to the slot given by its position in sortedList.
                    var sortedObmetroObjects = new ArrayList();

                    foreach (ObmetroObject item in tbList)
                    {
                        sortedObmetroObjects.Add(string.Empty);
                    }

                    // Example: if sortedList is [refdistributors, refroutes, docjournal], the item
                    // for docjournal goes to slot 2. An item missing from sortedList leaves its
                    // slot as the placeholder.
                    foreach (ObmetroObject item in tbList)
                    {
                        int index = sortedList.IndexOf(item.TableName.ToLower());
                        if (index != -1)
                        {
                            sortedObmetroObjects[index] = item;
                        }
                    }

                    // The ref parameter now points at the sorted list, which the caller and the
                    // moves below see.
                    tbList = sortedObmetroObjects;

                    #endregion


                    #region Записываем лог отсортированного списка

                    _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "SortedListOfTables", true));

                    // Placeholder slots are skipped in the log. The last table name gets a
                    // trailing line break.
                    for (int k = 0; k < tbList.Count; k++)
                    {
                        if (tbList[k].ToString() != string.Empty)
                        {
                            var obmetroObj = (IObmetroObject)tbList[k];

                            if (obmetroObj != null)
                            {
                                if (k != tbList.Count - 1)
                                {
                                    LogAdapter.Log(LogLevel.Info, _transport.Name, obmetroObj.TableName);
                                }
                                else
                                {
                                    LogAdapter.Log(LogLevel.Info, _transport.Name, obmetroObj.TableName + "\r\n");
                                }
                            }
                        }
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    _transport.Log(LogLevel.Error, ex.Message);
                }


                _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "sortingFinishedsuccessfully", true));

            #endregion
            }

            #region Переносим Consts и refDistributors в соответствующие начало/конец списка 

            //переносим Consts в конец последовательности
            var removeConsts = tbList.Cast<ObmetroObject>().FirstOrDefault(obj => obj.TableName.ToLower() == "consts");

            // Consts goes to the very end of the order. These moves expect consts, refdistributors
            // and refdiscountlist to be present in the list.
            tbList.Remove(removeConsts);
            tbList.Add(removeConsts);

            //переносим refDistributors в начало последовательности
            ObmetroObject removeDistrib = null;
            // refDistributors is found by a plain loop and moved to position 0.
            foreach (ObmetroObject item in tbList)
            {
                if (item.TableName.ToLower() == "refdistributors")
                {
                    removeDistrib = item;
                    break;
                }
            }

            // After this, refDistributors is first.
            tbList.Remove(removeDistrib);
            tbList.Insert(0, removeDistrib);

            //переносим refDiscountList в конец последовательности
            var removeDisc =
                tbList.Cast<ObmetroObject>().FirstOrDefault(obj => obj.TableName.ToLower() == "refdiscountlist");
            #endregion

            // Consts is last at this point, so inserting at Count - 1 after the removal puts
            // refDiscountList directly in front of it. Example: [d, a, x, c] with x removed gives
            // [d, a, c], and inserting at 2 gives [d, a, x, c] with x before Consts.
            tbList.Remove(removeDisc);
            // Because Consts has just been moved to the end, this index is always its position.
            tbList.Insert(tbList.Count - 1, removeDisc);
            #region Решение проблемы недосортировки таблиц refScheduleObjects и refAgentTasks
            // Positions of tables that need fixed neighbours, found in one pass. Each of these
            // tables must be in the list, since an index left at -1 makes the indexing below
            // throw.
            int agentIndex = -1;
            int schedIndex = -1;
            int propertiyIndex = -1;
            int buypointsIndex = -1;
            int attributeIndex = -1;
            int attrDefIndex = -1;

            // Positions are taken before any of the moves below. Each move shifts later items,
            // which can change the positions still to be used.
            for (int i = 0; i < tbList.Count; i++)
            {
                var tab = (ObmetroObject)tbList[i];
                string tableName = tab.TableName.ToLower();
                if (tableName == "refscheduleobjects") schedIndex = i;

                if (tableName == "refpropertieshistory") propertiyIndex = i;

                if (tableName == "refbuypoints") buypointsIndex = i;

                if (tableName == "refpropertieshistory") propertiyIndex = i;

                if (tableName == "refattributes") attributeIndex = i;

                if (tableName == "refattributesdefvalues") attrDefIndex = i;

                if (tableName == "refagenttasks") agentIndex = i;

                // Stops scanning once every position needed has been found.
                if (agentIndex >= 0 && schedIndex >= 0 && propertiyIndex>=1 && buypointsIndex>=1 && attributeIndex>=0 && attrDefIndex>=0) break;
            }
            // Example: agent at 3, schedule at 7. After RemoveAt(3) the schedule table sits at 6,
            // and inserting at 6 puts refAgentTasks directly before it.
            if (DBVersion != null && DBVersion < new Version("3.0.28"))
            {
                var removeAgenttask = (ObmetroObject)tbList[agentIndex];

                tbList.RemoveAt(agentIndex);
                tbList.Insert(schedIndex - 1, removeAgenttask);

            }
            // refPropertiesHistory is moved after refBuyPoints. Example: history at 9, buy points
            // at 4; after removal, inserting at 5 places it directly behind refBuyPoints.
            var removeProperty = (ObmetroObject)tbList[propertiyIndex];

            tbList.RemoveAt(propertiyIndex);
            tbList.Insert(buypointsIndex + 1, removeProperty);


            // refAttributesDefValues is moved behind refAttributes in the same way.
            var removeAttrDef = (ObmetroObject)tbList[attrDefIndex];

            tbList.RemoveAt(attrDefIndex);
            tbList.Insert(attributeIndex + 1, removeAttrDef);
            #endregion

            // Reached only after successful sorting; failure cases returned false earlier.
            return true;
        }

        /// <summary>
        /// Получаем таблицу с внешними ключами
        /// </summary>
        /// <param name="tablesName"></param>
        /// <param name="isFullRelations">Параметр, указывающий нужно ли создавать полное отношение таблиц</param>
        /// <returns></returns>
        private DataTable GetRelations(ArrayList tablesName, bool isFullRelations)
        {
            // Result table of relation pairs. CONSTRAINT_NAME is the key used to avoid duplicates.
            DataTable fKConstraintsTable = new DataTable("FKConstraints");
            fKConstraintsTable.Columns.Add("CONSTRAINT_NAME");
            fKConstraintsTable.Columns.Add("ParentTable");
            fKConstraintsTable.Columns.Add("ChildTable");

            // Full mode also records the column pair, which MakeRelation needs to build
            // DataRelations.
            if (isFullRelations)
            {
                fKConstraintsTable.Columns.Add("ParentColumn");
                fKConstraintsTable.Columns.Add("ChildColumn");
            }

            // Reused for every table. Its columns come from the first Fill, and its rows are
            // cleared after each table.
            var foreignKeyList = new DataTable();

            

            // The foreign keys are always read from the scheme database, whatever connection the
            // caller works with.
            foreach (string tableName in tablesName)
            {
                // In SQLite's foreign_key_list output, "table" is the referenced parent, "from"
                // the child column and "to" the parent column.
                string query = "PRAGMA foreign_key_list('{0}')";

                using (var adapter = new SQLiteDataAdapter(string.Format(query, tableName), DbCommands.ConnectionToScheme))
                    adapter.Fill(foreignKeyList);

                // Each foreign key column of tableName gives one candidate pair, with tableName as
                // the child.
                foreach (DataRow row in foreignKeyList.Rows)
                {
                    if (isFullRelations)
                    {
                        // Example: orders.idCustomer referencing customers.id becomes
                        // customers_orders_on_id_idCustomer. A second identical column pair is not
                        // added again.
                        if (fKConstraintsTable.Select(string.Format("CONSTRAINT_NAME = '{0}'", GetFullConstraintName(row["table"].ToString(), tableName, row["to"].ToString(), row["from"].ToString()))).Length == 0)
                        {
                            //составляем имя ограничения
                            fKConstraintsTable.Rows.Add(GetFullConstraintName(row["table"].ToString(), tableName, row["to"].ToString(), row["from"].ToString())
                                                        , row["table"].ToString()
                                                        , tableName
                                                        , row["to"].ToString()
                                                        , row["from"].ToString());
                        }
                    }
                    else
                    {
                        // Table-level mode keeps one pair per two tables. Several foreign keys
                        // from orders to customers still give a single customers_orders row.
                        if (fKConstraintsTable.Select(string.Format("CONSTRAINT_NAME = '{0}'", GetTableConstraintName(row["table"].ToString(), tableName.ToLower()))).Length == 0)
                        {
                            // The reverse name is also checked. When a→b is already present, b→a
                            // is not added, so each pair of tables shows up at most once.
                            if (fKConstraintsTable.Select(string.Format("CONSTRAINT_NAME = '{0}'", GetTableConstraintName(tableName.ToLower(), row["table"].ToString()
                                                                                                                         ))).Length == 0)
                            {
                                // Names are stored in lower case so they match the lower-case
                                // lists used in SortTables.
                                fKConstraintsTable.Rows.Add(GetTableConstraintName(row["table"].ToString().ToLower(), tableName.ToLower())
                                                            , row["table"].ToString().ToLower()
                                                            , tableName.ToLower());
                            }
                        }
                    }
                }
                // Without clearing, rows of earlier tables would be attributed to the next
                // tableName.
                foreignKeyList.Rows.Clear();
            }


            return fKConstraintsTable;
        }

        /// <summary>
        /// Example: ("customers", "orders", "id", "idCustomer") gives
        /// "customers_orders_on_id_idCustomer".
        /// </summary>
        private string GetFullConstraintName(string parentTable, string childTable, string parentCol, string childCol)
        {
            return string.Format("{0}_{1}_on_{2}_{3}", parentTable, childTable, parentCol, childCol);
        }

        /// <summary>
        /// Example: ("customers", "orders") gives "customers_orders".
        /// </summary>
        private string GetTableConstraintName(string parentTable, string childTable)
        {
            return string.Format("{0}_{1}", parentTable, childTable);
        }

        /// <summary>
        /// Рекурсивные ссылки между таблицами
        /// </summary>
        /// <param name="parentTableName">Имя parent таблицы</param>
        /// <param name="dt">Таблица в которой определяем ссылки между таблица</param>
        /// <param name="childTablesList">Список названий таблиц </param>
        /// <returns></returns>
        private bool FindRecursionTablesSequence(string parentTableName, DataTable dt, ArrayList childTablesList)
        {
            // Stays false when the chain ends at a table with no parent, meaning no cycle was
            // found from this start.
            bool isMatches = false;
            // Follows the first pending relation that has parentTableName as its child. The search
            // goes depth-first along one path only.
            foreach (DataRow row in dt.Rows)
            {
                if (row["ChildTable"].ToString().Equals(parentTableName))
                {
                    // A parent already in the list closes a loop. Otherwise the chain is extended
                    // by that parent.
                    if (!childTablesList.Contains(row["ParentTable"].ToString()))
                    {
                        try
                        {
                            string currentTable = row["ParentTable"].ToString();
                            childTablesList.Add(currentTable);
                            // The used relation is deleted from the copy so it is not followed
                            // twice. The method returns right after, so the loop never continues
                            // over the changed collection.
                            dt.Rows.Remove(row);
                            dt.AcceptChanges();

                            // Example: pairs a→b, b→c, c→a with the search starting at b. The list
                            // grows to [b, c, a], and the next step finds b again and returns
                            // true.
                            return FindRecursionTablesSequence(currentTable, dt, childTablesList);
                        }
                        catch (Exception ex)
                        {
                            _transport.Log(LogLevel.Error, ex.Message, ex);
                            continue;
                        }
                    }
                    else
                    {
                        // The parent is already on the path, so the chain in childTablesList forms
                        // a cycle.
                        isMatches = true;
                        break;
                    }

                }
            }
            return isMatches;
        }

        /// <summary>
        /// Adds a DataRelation for each foreign key column pair in the scheme between tables
        /// present in ds, skipping rpllog and deletedrecords. It returns false on the first
        /// relation that cannot be created.
        /// </summary>
        public bool MakeRelation(DataSet ds)
        {
            _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "StartedCreateRelationsToTables", true));
            
            var tablesName = new ArrayList();

            //тут будем хранить структуру связей
            DataTable fKConstraintsTable;

            //создадим список таблиц для обработки
            foreach (DataTable tab in ds.Tables.Cast<DataTable>().Where(tb => tb.TableName.ToLower() != "rpllog" && tb.TableName.ToLower() != "deletedrecords"))
            {
                // Names keep their original case here, so the Contains checks below only match
                // foreign key targets spelled exactly like the table names.
                tablesName.Add(tab.TableName);
            }

            //соберем все отношения между таблицами если есть что обрабатывать.
            if (tablesName.Count > 0)
            {
                // Full mode returns one row per column pair, each with its own constraint name.
                fKConstraintsTable = GetRelations(tablesName, true);//собираем все отношения между таблицами 

                //бежим по таблице FKConstraints
                foreach (DataRow fkRow in fKConstraintsTable.Rows)
                {
                    string constrName = fkRow["CONSTRAINT_NAME"].ToString();
                    string parentTable = fkRow["ParentTable"].ToString();
                    string childTable = fkRow["ChildTable"].ToString();
                    string parentColumn = fkRow["ParentColumn"].ToString();
                    string childColumn = fkRow["ChildColumn"].ToString();

                    // A relation is added only when both tables and both columns exist in the set.
                    if (tablesName.Contains(parentTable) && tablesName.Contains(childTable))
                    {
                        if (ds.Tables[parentTable].Columns.Contains(parentColumn) && ds.Tables[childTable].Columns.Contains(childColumn))
                        {
                            try
                            {
                                if (ds.Tables.Contains(parentTable) & ds.Tables.Contains(childTable))
                                {
                                    // An existing relation with the same name is left alone, so
                                    // calling this twice on one set adds nothing new.
                                    if (!ds.Relations.Contains(constrName))
                                    {
                                        // The last argument false creates the relation without
                                        // adding constraints, so rows later loaded into the set
                                        // need not satisfy the foreign key.
                                        var FKRelation = new DataRelation(constrName,
                                                                          ds.Tables[parentTable].Columns[parentColumn],
                                                                          ds.Tables[childTable].Columns[childColumn], false);
                                        ds.Relations.Add(FKRelation);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorCreatingConnectionToChildTable", true), childTable, parentTable), e);
                                // A failed relation stops processing. Relations added before it
                                // stay in ds.
                                return false;
                            }
                        }
                    }

                }
                _transport.Log(LogLevel.Info, ds.Relations.Count + ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "relationshipsWereCreated", true));
            } //end if отношения между таблицами
            _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "relationshipsMadeSuccessful", true));
            return true;
        }

        #endregion

        /// <summary>
        /// Maps values from searchValue[searchCol] to resCol in tableName. The values go into a
        /// temporary table on the local connection and are matched with IN. With genNew, a new id
        /// is generated for each value not found. The result is usually a DataTable of (resCol,
        /// searchCol) pairs.
        /// </summary>
        public object GetSqlMultiValues(string tableName, string resCol, string searchCol, DataTable searchValue, bool genNew)
        {
            // Several search columns switch to the multi-criteria join on a temp table; a hash
            // search (outercode and hash pairs) is answered from refOutercodes below.
            if (searchValue.Columns.Count > 1 && searchCol.ToLower() != "hash")
                return GetSqlMultiValuesMultiCriteria(tableName, resCol, searchCol, searchValue);

            // For DocJournal id lookups by outercode an empty input returns the boxed long 0
            // rather than a table, so callers must accept both result types.
            if (tableName.ToLower() == "docjournal" && resCol.ToLower() == "id" && searchCol.ToLower() == "outercode")
            {
                if (searchValue == null || searchValue.Rows.Count == 0)
                {
                    // searchValue must not be null at this point, because its columns were already
                    // read at the start of the method.
                    return 0L;
                }
            }
            var dt = new DataTable(tableName);

            string tempObmetroOutercodes;
            string sqlString;
	        // Decides between the nvarchar temp table and the numeric id table, and whether values
	        // are quoted when matched in the generation loop below.
	        bool isString = searchValue.Columns[searchCol].DataType == typeof (string);
            var command = new SQLiteCommand(DbCommands.ConnectionToLocal);
            
            string fieldInDb;
            string newTableName;

            // Hashes are staged in a binary temp table and string codes in an nvarchar one.
            // Numeric keys go through the shared Temp_obmetroIDs table.
            if (searchCol.ToLower() == "hash")
            {
                // Binary temp table for hash searches; the hash column is declared binary(16).
                newTableName = "Temp_obmetroHashes";
                // DROP and CREATE give each call an empty table. TEMP tables in SQLite belong to
                // one connection, so the staging is private to ConnectionToLocal.
                sqlString = "DROP TABLE IF EXISTS [{0}];\r\n" +
                                    "CREATE TEMP TABLE [{0}] ([hash] binary(16))";
                sqlString = string.Format(sqlString, newTableName);

                command.CommandText = sqlString;
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    throw new Exception("ErrorCreatingTableObmetroOutercodes", e);
                }
                tempObmetroOutercodes = newTableName;
                fieldInDb = "hash";
                // The private overload empties the table and inserts every value inside one
                // transaction. Its failure ends the lookup with null.
                if (!this.InsertFieldIntoDB(searchValue, tempObmetroOutercodes, searchCol, "hash", DbCommands.ConnectionToLocal))
                {
                    return null;
                }
            }
            else 
            {
                newTableName = "Temp_obmetroOutercodes";
                sqlString = "DROP TABLE IF EXISTS [{0}];\r\n" +
                                    "CREATE TEMP TABLE [{0}] ([outercode] nvarchar(100))";
                sqlString = string.Format(sqlString, newTableName);
                // String codes get their own nvarchar(100) temp table. Numeric values reuse
                // Temp_obmetroIDs.
                if (isString)
                {
                    
                    command.CommandText = sqlString;
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        throw new Exception("ErrorCreatingTableObmetroOutercodes", e);
                    }
                    tempObmetroOutercodes = newTableName;
                    fieldInDb = "outercode";
                    if (!this.InsertFieldIntoDB(searchValue, tempObmetroOutercodes, searchCol, "outercode", DbCommands.ConnectionToLocal))
                    {
                        return null;
                    }
                }
                else
                    {    
                        // Temp_obmetroIDs is created only if missing, and is emptied before
                        // filling by InsertFieldIntoDB.
                        tempObmetroOutercodes = "Temp_obmetroIDs";
                        fieldInDb = "id";
                        // The call dispatches to this class's override, which fills
                        // Temp_obmetroIDs on the local connection from searchCol.
                        if (!((ObmetroDataBase)this).InsertIDsIntoTempTable(searchValue, searchCol))
                        {
                            return null;
                        }
                    }
            }

            // DocJournal outercode lookups are handled before the general outercode branch, so
            // they also return idOperation for the duplicate handling below.
            if(tableName.Equals("docjournal", StringComparison.OrdinalIgnoreCase) && searchCol.ToLower() == "outercode")
            {
                // Takes documents with idStatus 1 first. For an outercode with none, it returns
                // the largest idItem among its idStatus 3 documents per operation. Example:
                // outercode A with status 3 docs 10 and 12 gives 12, but if A also has a status 1
                // doc 15 only 15 is returned.
                sqlString =
                                string.Format(
                                "SELECT o.idItem id, o.outercode, d.idOperation\r\n" +
                                "FROM refOutercodes o INNER JOIN DocJournal d ON d.id = o.idItem  \r\n" +
	                            "WHERE o.outercode in (SELECT {1} FROM {0}) AND o.TableName = 'DocJournal' AND d.idStatus = 1 \r\n" +
                                "/* а если нету записи с idStatus = 1 то достаем последнюю */\r\n" +
                                "UNION ALL \r\n" +
                                "SELECT MAX(o.idItem) id, o.outercode, d.idOperation\r\n" +
                                "FROM refOutercodes o  INNER JOIN DocJournal d ON d.id = o.idItem  \r\n" +
	                            "WHERE o.outercode in (SELECT {1} FROM {0}) AND o.TableName = 'DocJournal' AND d.idStatus = 3\r\n" +
                                "AND \r\n" +
                                "NOT EXISTS \r\n" +
	                            "(SELECT * FROM refOutercodes  INNER JOIN DocJournal ON DocJournal.id = refOutercodes.idItem \r\n" +
	                            "WHERE DocJournal.idStatus = 1 AND refOutercodes.outercode = o.outercode AND TableName = 'DocJournal'  \r\n" +
	                            ")\r\n" +
                                "GROUP BY o.outercode, d.idOperation", tempObmetroOutercodes, fieldInDb);
            }
            else if ((resCol.ToLower() == "outercode" || searchCol.ToLower() == "outercode") && searchCol.ToLower() != "hash")
            {
                //Для откатов нужен такой вот запрос. В любом случае - transName, documentId - не должно отличаться
                if (searchCol.ToLower() == "outercode")
                {
                    // Any result column other than id is read from the target table itself, joined
                    // to refOutercodes by id.
                    if (!resCol.Equals("id", StringComparison.OrdinalIgnoreCase))
                    {
                        sqlString =
                            string.Format(
                                "SELECT [{1}].[{0}] , refOutercodes.outercode FROM [{1}] JOIN refOutercodes ON [{1}].id = refOutercodes.idItem\r\n" +
                                "WHERE refOutercodes.{2} IN (SELECT {4} FROM {3}) ", resCol, tableName, searchCol,
                                tempObmetroOutercodes, fieldInDb);
                    }
                    else
                        sqlString =
                            string.Format(
                                @"SELECT DISTINCT idItem AS {0}, {1} FROM refOutercodes 
                                WHERE {1} IN (SELECT {3} FROM {2})", resCol, searchCol, tempObmetroOutercodes, fieldInDb);
                }

                else
                {
                    // Reverse direction: ids are matched against idItem and the outercode is
                    // returned, with the id column named after searchCol.
                    sqlString =
                        string.Format("SELECT {0}, idItem AS {1} FROM refOutercodes WHERE idItem IN (SELECT {3} FROM {2})", resCol, searchCol, tempObmetroOutercodes, fieldInDb);
                }
                // The TableName filter is appended to whichever query was built above. For lookups
                // on refOutercodes itself, the real table name comes from the TableName extended
                // property of searchValue.
                sqlString = string.Format(sqlString + " AND TableName = '{0}'", !tableName.Equals("refOutercodes", StringComparison.OrdinalIgnoreCase) ? tableName : searchValue.ExtendedProperties["TableName"]);

                //Обрабатываем причины визитов
                if (tableName.Equals("vVisitReasons", StringComparison.OrdinalIgnoreCase) && searchCol.Equals("id", StringComparison.OrdinalIgnoreCase))
                {
                    // Visit reasons replace the whole query. Ids come both from refOutercodes rows
                    // of refVisitReasons and from Enums rows whose CodeKey starts with
                    // ReasonVisit_, where the CodeKey acts as the outercode.
                    sqlString = string.Format(@"SELECT {0}, idItem AS {1} FROM refOutercodes
                                                WHERE [idItem] IN (SELECT {3} FROM {2}) AND [TableName] = 'refVisitReasons'
                                                UNION
                                                SELECT ens.[CodeKey] AS [outercode], ens.[id] AS [id] FROM Enums AS ens
                                                WHERE ens.[id] IN (SELECT {3} FROM {2}) AND ens.[CodeKey] LIKE 'ReasonVisit_%'", resCol, searchCol, tempObmetroOutercodes, fieldInDb );
                }
                else if (tableName.Equals("vVisitReasons", StringComparison.OrdinalIgnoreCase) && searchCol.Equals("outercode", StringComparison.OrdinalIgnoreCase))
                {
                    // The same union for lookups by outercode. The select list swaps the arguments
                    // so the outercode column comes first and the id column second.
                    sqlString = string.Format(@"SELECT {0}, idItem AS {1} FROM refOutercodes
                                                WHERE [outercode] in (SELECT {3} FROM {2}) AND TableName = 'refVisitReasons'
                                                UNION
                                                SELECT ens.[CodeKey] AS [outercode], ens.[id] AS [id] FROM Enums AS ens
                                                WHERE ens.[CodeKey] IN (SELECT {3} FROM {2}) AND ens.[CodeKey] LIKE 'ReasonVisit_%'", searchCol, resCol, tempObmetroOutercodes, fieldInDb);
                }
            }
            else if (searchCol.ToLower() == "hash")
            {
                // Hash lookups only cover DocJournal documents with idStatus 1, or idStatus 3
                // marked deleted. They return id, hash and outercode.
                sqlString = string.Format(@"SELECT o.idItem id, o.hash, o.outercode FROM refOutercodes o INNER JOIN DocJournal d ON d.id = o.idItem  
                                    WHERE o.hash in (SELECT {1} FROM {0}) AND o.TableName = 'DocJournal' AND (d.idStatus = 1 OR (idStatus = 3 and deleted = 1))", tempObmetroOutercodes, fieldInDb);
            }
            else
            {
                // Plain lookup in the target table, for example ids matched against ids, or codes
                // matched directly in a column.
                sqlString =
                    string.Format("SELECT {0}, {2} FROM {1}  WHERE {2} IN (SELECT {4} FROM {3})", resCol, tableName,
                                  searchCol, tempObmetroOutercodes, fieldInDb);
            }

            //Запрос выборки непосредственно

            command.CommandText = sqlString;
            try
            {
                dt.Load(command.ExecuteReader(CommandBehavior.Default));
            }
            catch
            {
                throw;
            }

            // For refAgentTasks outercode-to-id lookups with any input, a fixed row with id 1 and
            // SystemAgentTaskCode is always appended, whether or not that code was searched.
            if (tableName.Equals("refAgentTasks", StringComparison.OrdinalIgnoreCase) && searchCol.ToLower() == "outercode" && resCol.ToLower() == "id" && searchValue.Rows.Count > 0)
            {
                //добавляем задачу агента
                DataRow newRow = dt.NewRow();

                newRow["id"] = 1;
                newRow["outercode"] = ObmetroDataHelper.SystemAgentTaskCode;
                dt.Rows.Add(newRow);
            }

            //Нашло несколько дубликатов документов. Прибиваем дубликаты с idOperation = 18
            if (dt.Rows.Count > 2 && tableName.Equals("docjournal", StringComparison.OrdinalIgnoreCase) && searchCol.ToLower() == "outercode")
            {
                // Runs only with more than two rows. For each row with idOperation 18 whose id
                // also appears with idOperation 2, the first such idOperation 2 row is removed and
                // a warning is logged.
                var rowsOctypeSpecial = dt.Select("idOperation = 18");
                if (rowsOctypeSpecial.Length > 0)
                {
                    foreach (DataRow dr in rowsOctypeSpecial)
                    {
                        //если есть idOperation = 2 по этому id 
                        var docs = dt.Select("id = " + dr["id"] + " AND idOperation = 2");
                        // Example: rows (5, op 18), (5, op 2), (8, op 1) drop the (5, op 2) row,
                        // leaving two rows.
                        if (docs.Length > 0)
                        {
                           _transport.Log(LogLevel.Warn, "В бд найдено 2 документа дубля по аутеркоду с id = " + dr["id"] + " и idOperation = 2 и 18' ");
                            // Removing from dt does not affect the rowsOctypeSpecial array, which
                            // was taken before any removal.
                            dt.Rows.Remove(docs[0]);
                            //прибиваем idOperation = 2
                        }
                    }
                }
            }

            // After the duplicate step, the result carries only id and outercode like the other
            // branches.
            if (tableName.Equals("docjournal", StringComparison.OrdinalIgnoreCase) && searchCol.ToLower() == "outercode")
                dt.Columns.Remove("idOperation");

                //настало время сгенерить необходимое количество идентификаторов
                //Результирующий DataTable в "выходном" варианте
                int diffCount = searchValue.Rows.Count - dt.Rows.Count;
                // Example: 5 input values with 3 found give diffCount 2. With genNew, two ids are
                // generated under DistrId and given to the first two values that have no match.
                // Without genNew, unmatched values are simply absent from the result.
                if (dt.Rows.Count < searchValue.Rows.Count)
                {
                    if (genNew)
                    {
                        // Ids come from NewIdGenerator on the local connection under the current
                        // distributor, so DistrId may run its lookup here.
                        var ids = NewIdGenerator.Instance.GetNewId(DistrId, diffCount, DbCommands.ConnectionToLocal);

                        int currId = 0;
                        //важный пункт: для каждой переходной записи - может идти ровно один идентификатор - для бинарных операций он становится как бы не нужным, однако для Inlinе
                        //это сугубо необходимое условие - как и сужение SelectValue только до текущих ненайденных еще значений
                        if (ids != null && ids.Rows.Count > 0)
                        {
                            // Input rows are walked in order, and each missing value takes the
                            // next generated id.
                            foreach (DataRow searchValueRow in searchValue.Rows)
                            {
                                // Stops once every generated id has been used.
                                if (currId == diffCount)
                                    break;

                                var searchValueColumnNull = false;

                                // A null or DBNull search value always counts as missing and gets
                                // an id.
                                if (searchValueRow[searchCol] == null || searchValueRow[searchCol] == DBNull.Value)
                                    searchValueColumnNull = true;
                                else
                                {
                                    var searchValueColumnValue = searchValueRow[searchCol].ToString();
                                    // String values are quoted with inner apostrophes doubled for
                                    // the DataTable.Select filter; numbers go in unquoted.
                                    // Example: O'Neil becomes 'O''Neil'.
                                    if (isString)
                                        searchValueColumnValue = "'" + searchValueColumnValue.Replace("'", "''") + "'";

                                    // After a value gets an id it is in dt, so a repeated input
                                    // value finds it here and does not take a second id.
                                    searchValueColumnNull = dt.Select(string.Format("{0} = {1}", searchCol, searchValueColumnValue)).Length == 0;
                                }

                                // The new row pairs the search value with the generated id in
                                // resCol.
                                if (searchValueColumnNull)
                                {
                                    var newRow = dt.NewRow();
                                    newRow[searchCol] = searchValueRow[searchCol];
                                    newRow[resCol] = ids.Rows[currId]["id"];

                                    try
                                    {
                                        dt.Rows.Add(newRow);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The failing value is logged with its column name, then
                                        // the exception is passed on to the caller.
                                        _transport.Log(LogLevel.Error,
                                                       searchCol + "=" + searchValueRow[searchCol] + ";", ex);
                                        throw;
                                    }
                                    currId++;
                                }
                            }
                        }
                    }
                }
            return dt;
        }

        /// <summary>
        /// Empties tableName, then inserts the listed columns of every row of dataTable using one
        /// parameterized INSERT inside a transaction. The temp table must already exist with these
        /// columns.
        /// </summary>
        protected internal bool InsertFieldIntoDB(DataTable dataTable, string[] fieldsName, string tableName)
        {
            var command = new SQLiteCommand(DbCommands.ConnectionToLocal);
            // Emptying first means the table holds only this call's rows afterwards.
            command.CommandText = "DELETE FROM " + tableName;

            try
            {
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorDeletingRecords", true) + tableName, ex);
                // A failed delete, for example because the table does not exist, returns false
                // without inserting anything.
                return false;
            }

            try
            {
                // All inserts share one transaction. An exception leaves it uncommitted, and
                // disposal then rolls it back.
                using (SQLiteTransaction trans = DbCommands.ConnectionToLocal.BeginTransaction())
                {
                    using (SQLiteCommand cmd = DbCommands.ConnectionToLocal.CreateCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        // Example: fields {idA, idB} build "INSERT INTO T (idA,idB) VALUES
                        // (@Val1,@Val2)".
                        cmd.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES (", tableName, string.Join(",", fieldsName));

                        for (int i = 1; i <= fieldsName.Length; i++)
                        {
                            string keyName = "@Val" + i.ToString(CultureInfo.InvariantCulture);
                            if (i > 1)
                                cmd.CommandText += ",";
                            cmd.CommandText += keyName;
                            // Parameters are typed from the DataTable column types and added in
                            // field order, so parameter i - 1 belongs to fieldsName[i - 1].
                            cmd.Parameters.Add(keyName, ConvertToDbType(dataTable.Columns[fieldsName[i - 1]].DataType));
                        }
                        cmd.CommandText += ")";

                        // Only the parameter values change per row; the command text and types are
                        // built once.
                        foreach (DataRow row in dataTable.Rows)
                        {
                            for (int i = 0; i < fieldsName.Length; i++)
                            {
                                cmd.Parameters[i].Value = row[fieldsName[i]];
                            }
                            cmd.ExecuteNonQuery();
                        }
                    }
                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                foreach (string s in fieldsName)
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorInsertingIntoTable", true) + tableName +
                        string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "IncorrectInputData", true), s), ex);
                    // The rethrow sits inside the loop, so only the first field name is logged
                    // before the exception leaves the method.
                    throw;
                }
            }
            return true;
        }

        /// <summary>
        /// Empties tableName and copies one column, fieldName of dataTable, into the column
        /// fieldNameInDB, all inside one transaction. Errors are not caught, so this returns true
        /// or throws.
        /// </summary>
        private bool InsertFieldIntoDB(DataTable dataTable, string tableName, string fieldName, string fieldNameInDB, SQLiteConnection connection)
        {
            // The delete runs outside the transaction below.
            var command = new SQLiteCommand(connection) { CommandText = "DELETE from " + tableName };
            command.ExecuteNonQuery();


            // Commit happens only after every row is inserted. An exception disposes the
            // transaction uncommitted, which rolls the inserts back.
            using (SQLiteTransaction trans = connection.BeginTransaction())
            {
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES(@Val1)", tableName, fieldNameInDB);

                    // The parameter type comes from the source column's .NET type through
                    // ConvertToDbType.
                    SQLiteParameter par1 = cmd.Parameters.Add("@Val1", ConvertToDbType(dataTable.Columns[fieldName].DataType));


                    foreach (DataRow row in dataTable.Rows)
                    {
                        par1.Value = row[fieldName];
                        cmd.ExecuteNonQuery();
                    }

                }
                // Example: a table of three ids leaves exactly those three rows in the temp table.
                trans.Commit();
            }

            return true;
        }

        /// 
        /// Converts a .Net type into its rough equivalent DbType
        /// 
        /// The .Net type
        /// The very near DbType for the type
        private DbType ConvertToDbType(Type t)
        {
            // Built once on first use and shared by every instance through the static field.
            if (_dbTypeTable == null)
            {
                _dbTypeTable = new Hashtable();
                _dbTypeTable.Add(typeof(bool), DbType.Boolean);
                _dbTypeTable.Add(typeof(Int16), DbType.Int16);
                _dbTypeTable.Add(typeof(Int32), DbType.Int32);
                _dbTypeTable.Add(typeof(Int64), DbType.Int64);
                _dbTypeTable.Add(typeof(Double), DbType.Single);
                _dbTypeTable.Add(typeof(decimal), DbType.Decimal);
                _dbTypeTable.Add(typeof(string), DbType.String);
                _dbTypeTable.Add(typeof(DateTime), DbType.DateTime);
                _dbTypeTable.Add(typeof(byte[]), DbType.Binary);
                _dbTypeTable.Add(typeof(Guid), DbType.Guid);
            }
            try
            {
                // The Hashtable indexer returns null for an unmapped type, and unboxing null
                // throws. The catch turns that into DbType.Object; float, for example, is not in
                // the map and gives Object.
                return (DbType)_dbTypeTable[t];
            }
            catch
            {
                // Object lets the SQLite provider choose the storage from the value itself.
                return DbType.Object;
            }
        }

        /// <summary>
        /// Recreates tableName from dataTable's columns and copies every row into it in one
        /// transaction. Any existing table of that name is dropped first.
        /// </summary>
        private bool InsertTableIntoDB(DataTable dataTable, string tableName, SQLiteConnection connection)
        {
            // Dropping first means the new table takes its column types from dataTable even if an
            // earlier table with this name had other columns.
            string sqlString = string.Format("DROP TABLE IF EXISTS [{0}];", tableName);
            using (SQLiteCommand command = new SQLiteCommand(sqlString, connection))
            {
                command.ExecuteNonQuery();
            }

            // The clone takes structure only, renamed so CreateTable creates the target name. A
            // name containing "temp_" becomes a TEMP table.
            DataTable modifiedTable = dataTable.Clone();
            modifiedTable.TableName = tableName;
            CreateTable(modifiedTable, connection);

            // All inserts share one transaction and commit only at the end.
            using (SQLiteTransaction trans = connection.BeginTransaction())
            {
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    var columnNamesSb = new StringBuilder();
                    var columnValuesSb = new StringBuilder();
                    var columnParams = new List<SQLiteParameter>();
                    
                    int paramIndex = 0;
                    foreach (DataColumn column in dataTable.Columns)
                    {
                        if (paramIndex > 0)
                        {
                            columnNamesSb.Append(",");
                            columnValuesSb.Append(",");
                        }
                        columnNamesSb.Append(column.ColumnName);
                        var paramName = string.Format("@Val{0}", paramIndex++);
                        columnValuesSb.Append(paramName);
                        var param = cmd.Parameters.Add(paramName, ConvertToDbType(column.DataType));
                        columnParams.Add(param);
                    }
                    // Example: columns (code, date) give "INSERT INTO T (code,date)
                    // VALUES(@Val0,@Val1)". Parameter i is bound to column i for each row.
                    cmd.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES({2})", tableName, columnNamesSb, columnValuesSb);
                    foreach (DataRow row in dataTable.Rows)
                    {
                        paramIndex = 0;
                        foreach (DataColumn column in dataTable.Columns)
                        {
                            var param = columnParams[paramIndex];
                            param.Value = row[column];
                            paramIndex++;
                        }
                        cmd.ExecuteNonQuery();
                    }
                }
                trans.Commit();
            }
            return true;
        }

        /// <summary>
        /// Issues CREATE TABLE IF NOT EXISTS with one column per DataColumn, using the .NET type
        /// name as the declared type, plus the primary key of the DataTable.
        /// </summary>
        private void CreateTable(DataTable table, SQLiteConnection conn)
        {
            // A table without a name is skipped silently.
            if (string.IsNullOrEmpty(table.TableName))
                return;

            var _sqlCommand = new StringBuilder();
            var cmd = new SQLiteCommand(conn);

            // The name test ignores case, so Temp_X and temp_x both give a TEMP table, visible
            // only on this connection.
            _sqlCommand.Append(table.TableName.ToLower().Contains("temp_")
                                   ? string.Format("CREATE TEMP TABLE IF NOT EXISTS {0} (\n", table.TableName)
                                   : string.Format("CREATE TABLE IF NOT EXISTS {0} (\n", table.TableName));

            #region заполняем все поля таблицы
            for (int i = 0; i < table.Columns.Count; i++)
            {
                var col = table.Columns[i];
                string type = "";
                // Example: id Int64 gives "[id] long", and Name String gives "[Name] String".
                // SQLite accepts any type name and derives the column affinity from it by its own
                // rules.
                if (col.DataType.Name == "Int64")
                    type = "[" + col.ColumnName + "]" + " long ";
                else
                    type = "[" + col.ColumnName + "]" + " " + col.DataType.Name + " ";

                _sqlCommand.Append(type);
                if (i < table.Columns.Count - 1)
                    _sqlCommand.Append(",\n");
            }
            #endregion
            //проверяем наличие PrimaryKey
            var primaryKey = new List<DataColumn>(table.PrimaryKey);
            if (primaryKey.Count > 0)
            {
                // DataColumn.ToString returns the column name, so the key is written as "PRIMARY
                // KEY (a, b)" without brackets.
                _sqlCommand.Append(", PRIMARY KEY (");
                for (int i = 0; i < table.PrimaryKey.Length; i++)
                {
                    if (i + 1 < table.PrimaryKey.Length)
                        _sqlCommand.Append(table.PrimaryKey[i] + ", ");
                    else
                        _sqlCommand.Append(table.PrimaryKey[i]);
                }

                _sqlCommand.Append(")");
            }
            _sqlCommand.Append(");\n");
            cmd.CommandText = _sqlCommand.ToString();

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates tableName in the destination from the scheme structure, then inserts every row
        /// from the same table in the database at pathToData.
        /// </summary>
        public void CreateAndFillTableForPackage(string tableName, string pathToData)
        {
            // The destination table is created without default values and without outercode or
            // ReplicationVerstamp columns, so the source rows must not need those columns.
            CreateTableFromEmpty(tableName, false);

            // The source file is read once through its own connection and closed right after the
            // fill.
            var conn = new SQLiteConnection("Data Source=" + pathToData);
            conn.Open();
            var localAdapter = new SQLiteDataAdapter(string.Format("SELECT * FROM {0}", tableName), conn);
            var selectedRows = new DataTable(tableName);
            localAdapter.Fill(selectedRows);

            conn.Close();

            // The adapter on the destination connection supplies the command builder with the
            // table structure for the INSERT.
            localAdapter = new SQLiteDataAdapter(string.Format("SELECT * FROM {0}", tableName), DbCommands.ConnectionToDest);

            // The generated INSERT is disposed at the end of the block, after the update it
            // serves.
            using (localAdapter.InsertCommand = new SQLiteCommandBuilder(localAdapter).GetInsertCommand())
            {
                foreach (DataRow row in selectedRows.Rows)
                {
                    // SetAdded works only on Unchanged rows, so modified rows are first accepted.
                    if (row.RowState == DataRowState.Modified)
                        row.AcceptChanges();

                    // Rows from Fill arrive Unchanged. Marking them Added makes Update insert
                    // every one of them.
                    if (row.RowState == DataRowState.Unchanged)
                        row.SetAdded();
                }

                // Inserts all rows; the adapter then accepts them, leaving them Unchanged.
                localAdapter.Update(selectedRows);
            }

            localAdapter.Update(selectedRows);
        }

        public void CreateTableFromEmpty(string tableName, bool createDefValues)
        {
            // table_info returns name, type, dflt_value and pk for each column. A table unknown to
            // the scheme gives no rows, and the CREATE statement then has no columns and fails.
            string query = string.Format("pragma table_info('{0}')", tableName);
            var selectedRows = new DataTable(tableName);
            var cmd = new SQLiteCommand(query, DbCommands.ConnectionToScheme);
            selectedRows.Load(cmd.ExecuteReader());


            var sb = new StringBuilder();
            sb.Append(string.Format("CREATE TABLE IF NOT EXISTS {0} (\n", tableName));

            var isFirst = true;
            foreach (DataRow row in selectedRows.Rows)
            {
                // outercode columns are left out of every table except refOutercodes.
                if (row["name"].ToString().Equals("outercode", StringComparison.OrdinalIgnoreCase) &&
                    !tableName.Equals("refoutercodes", StringComparison.OrdinalIgnoreCase)) continue;

                // ReplicationVerstamp is never copied into the created table.
                if (row["name"].ToString().Equals("ReplicationVerstamp", StringComparison.OrdinalIgnoreCase)) continue;



                if (!isFirst) sb.Append("," + Environment.NewLine);


                sb.Append(string.Format("[{0}] ", row["name"]));
                sb.Append(row["type"]);

                // Defaults are copied as raw SQL text. Example: a dflt_value of 0 adds "DEFAULT
                // 0".
                if (createDefValues && row["dflt_value"] != DBNull.Value)
                    sb.Append(string.Format(" DEFAULT {0}", row["dflt_value"]));

                isFirst = false;
            }

            // Columns with pk = 1 form the key. Example: a table with id at pk 1 gets ", PRIMARY
            // KEY (id)".
            var primaryKey = selectedRows.Select("pk = 1");

            if (primaryKey.Length > 0)
            {
                sb.Append(", PRIMARY KEY (");
                for (int i = 0; i < primaryKey.Length; i++)
                {
                    if (i + 1 < primaryKey.Length)
                        sb.Append(primaryKey[i]["name"] + ", ");
                    else
                        sb.Append(primaryKey[i]["name"]);
                }

                sb.Append(")");
            }
            sb.Append(");\n");


            // The statement runs on the destination connection; IF NOT EXISTS keeps an existing
            // table unchanged.
            var cmdInsert = new SQLiteCommand(DbCommands.ConnectionToDest);
            cmdInsert.CommandText = sb.ToString();
            cmdInsert.ExecuteNonQuery();
        }

        /// <summary>
        /// Matches rows of tableName on all columns of searchValue at once, by copying searchValue
        /// into a temp table and inner joining on every column. It returns resCol together with all
        /// criteria columns and never generates ids.
        /// </summary>
        private object GetSqlMultiValuesMultiCriteria(string tableName, string resCol, string searchCol, DataTable searchValue)
        {
            var dt = new DataTable(tableName);

           

            // One fixed temp table name is used for every call on the local connection, so only
            // one criteria lookup can use it at a time.
            const string newTableName = "Temp_obmetroCriteriaTable";
            string sqlString = "DROP TABLE IF EXISTS {0};\r\n" +
                               "CREATE TEMP TABLE {0} ";
            sqlString = string.Format(sqlString, newTableName) + "({0})";

            string sqlFields = "";
            // Example: criteria (outercode, TableName) on refOutercodes with resCol idItem gives
            // "SELECT [tb].[idItem], [tb].[outercode], [tb].[TableName] FROM refOutercodes AS tb
            // INNER JOIN Temp_obmetroCriteriaTable AS tmp ON ((tb.outercode = tmp.outercode) AND
            // (tb.TableName = tmp.TableName))".
            string sqlSelect = "SELECT {0} FROM " + tableName + " AS tb INNER JOIN " + newTableName + " AS tmp ON ({1})";
            string connectionString = "";

            string[] colNames = GetColumnsNames(searchValue);

            bool isFirst = true;
            var tempFields = new List<string>(colNames);
            tempFields.Insert(0, resCol);
            var allFields = new string[tempFields.Count];
            allFields = tempFields.ToArray();
            // The result column comes first, followed by the criteria columns in searchValue
            // order.
            var selected = FormFieldExpression(allFields, "tb");
            foreach (string colName in colNames)
            {
                if (!isFirst)
                {
                    sqlFields += ", ";
                    connectionString += " AND ";
                }
                else
                    isFirst = false;

                sqlFields += colName + " nvarchar(150)";

                // DateTime columns are compared through SQLite's datetime(), so values stored in
                // different text formats for the same moment still match.
                var isDateTime = searchValue.Columns[colName].DataType == typeof(DateTime);
                if (!isDateTime)
                    connectionString += string.Format("(tb.{0} = tmp.{0})", colName);
                else
                    connectionString += string.Format("(datetime(tb.{0}) = datetime(tmp.{0}))", colName);

            }

            var cmd = new SQLiteCommand(DbCommands.ConnectionToLocal);
            cmd.CommandText = string.Format(sqlString, sqlFields);
            cmd.ExecuteNonQuery();

            // InsertTableIntoDB drops the temp table and recreates it from the DataTable's own
            // columns before copying every criteria row into it.
            InsertTableIntoDB(searchValue, newTableName, DbCommands.ConnectionToLocal);

            //Запрос выборки непосредственно
            string sqlString2 = string.Format(sqlSelect, selected, connectionString);
            // The join keeps only target rows that match every criterion of some searchValue row.
            cmd.CommandText = sqlString2;
            
            dt.Load(cmd.ExecuteReader(CommandBehavior.Default));
            
            // For outercode lookups of refAgentTasks items in refOutercodes, a fixed row with
            // idItem 1, SystemAgentTaskCode and TableName refAgentTasks is appended, whether or
            // not it was searched.
            if (tableName.Equals("refoutercodes", StringComparison.OrdinalIgnoreCase) && searchCol.ToLower() == "outercode" && resCol.ToLower() == "iditem" && searchValue.Columns.Contains("TableName") && searchValue.Rows.Count > 0 && searchValue.Rows[0]["TableName"].ToString().Equals("refAgentTasks", StringComparison.OrdinalIgnoreCase))
            {
                //добавляем задачу агента
                DataRow newRow = dt.NewRow();

                newRow["idItem"] = 1;
                newRow["outercode"] = ObmetroDataHelper.SystemAgentTaskCode;
                newRow["TableName"] = "refAgentTasks";
                dt.Rows.Add(newRow);
            }
           
            return dt;
        }

        /// <summary>
        /// Column names in table order; FormFieldExpression and the join above rely on this order.
        /// </summary>
        private static string[] GetColumnsNames(DataTable dt)
        {
            var colNames = new string[dt.Columns.Count];
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                colNames[i] = dt.Columns[i].ColumnName;
            }
            return colNames;
        }

        /// <summary>
        /// Example: (["idItem", "outercode"], "tb") gives "[tb].[idItem], [tb].[outercode]"; an
        /// empty array gives an empty string.
        /// </summary>
        private string FormFieldExpression(string[] fields, string tableName)
        {
            if (fields.Length == 0)
                return string.Empty;

            string result = string.Empty;
            // Despite its name, the flag means "a field is already written" and decides whether a
            // comma is needed.
            bool isFirst = false;
            foreach (string f in fields)
            {
                if (isFirst)
                    result += ", ";
                else
                    isFirst = true;

                result += string.Format("[{0}].[{1}]", tableName, f);
            }
            return result;
        }


        /// <summary>
        /// Reads a constant by CodeKey and converts it to the requested type. All constants are
        /// loaded once into _dtConsts, and a row for the current distributor is preferred over the
        /// shared idDistr 0 row. Every failure logs and returns null.
        /// </summary>
        public object GetConstant(string codeKey, Type type)
        {
            // Only the first call queries the database; later calls search the cached table.
            if (_dtConsts == null)
            {
                var dtCmd = new SQLiteCommand(DbCommands.ConnectionToLocal);
                // Rows marked deleted are excluded, except that the UNION always brings back the
                // UsePreorderApproval rows.
                dtCmd.CommandText = @"SELECT CodeKey, Value, idDistr, IsLocal FROM consts WHERE deleted = 0
                                    UNION
                                    SELECT CodeKey, Value, idDistr, IsLocal FROM consts WHERE codekey = 'UsePreorderApproval'";
                dtCmd.CommandText = string.Format(dtCmd.CommandText, DistrId);

                // The table is assigned before Fill, so after a failed load it stays empty but
                // non-null. Later calls then find no constants and do not retry the query.
                _dtConsts = new DataTable("Consts");

                var daConst = new SQLiteDataAdapter(dtCmd);
                try
                {
                    daConst.Fill(_dtConsts);
                }
                catch (Exception e)
                {
                    // A load failure returns null for this call.
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorGettingConstsFromDB", true), e);
                    return null;
                }
            }

            DataRow[] selectedRows;

            DataRow selectedRow;
            string value;

            object resultValue;
            try
            {
                
                // Example: key Discount with DistrId 7 uses the idDistr 7 row when present;
                // otherwise the query below takes the idDistr 0 row.
                selectedRows = _dtConsts.Select("CodeKey = '" + codeKey + "' AND idDistr = " + DistrId);
                if (selectedRows.Length == 0)
                    selectedRows = _dtConsts.Select("CodeKey = '" + codeKey + "' AND (idDistr = 0 )");

                // A missing key becomes an exception, which the catch below turns into a log entry
                // and null.
                if (selectedRows.Length == 0)
                   throw new Exception(string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ConstsNotFound", true), codeKey));


                selectedRow = selectedRows[0];
                if (selectedRow == null)
                {
                    _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ConstWithKeyNotFound", true), codeKey));
                    return null;
                }

                // A NULL Value fails this cast and is handled by the catch, ending in null like a
                // missing key.
                value = (string)selectedRow["Value"];

                // An empty value is reported and returns null rather than being converted.
                if (value == string.Empty)
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "StringValueEmptyForConstant", true) + codeKey);
                    return null;
                }

                resultValue = null;

                // Numbers and dates are parsed with the current culture's formats. A type without
                // a branch here returns null without any error.
                if (type == typeof(string))
                    resultValue = value;
                else if (type == typeof(int))
                    resultValue = int.Parse(value);
                else if (type == typeof(long))
                    resultValue = long.Parse(value);
                else if (type == typeof(double))
                    resultValue = double.Parse(value);
                else if (type == typeof(float))
                    resultValue = float.Parse(value);
                else if (type == typeof(bool))
                {
                    // Booleans accept "0" and "1" as well as the forms bool.Parse knows, such as
                    // "True".
                    if (value == "0")
                        resultValue = false;
                    else if (value == "1")
                        resultValue = true;
                    else
                        resultValue = bool.Parse(value);
                }
                else if (type == typeof(DateTime))
                    resultValue = DateTime.Parse(value);
                else if (type == typeof(decimal))
                    resultValue = decimal.Parse(value);
            }
            catch (Exception e)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorGetingValueForConstant", true) + codeKey + ". ", e);
                return null;
            }

            return resultValue;
        }

        /// <summary>
        /// Функция проверки существует ли уже в рабочей базе данных вообще какой-либо аутеркод docType из того пакета, который мы собираемся в базу вносить
        /// </summary>
        /// <param name="docOutercode"></param>
        /// <param name="docName"></param>
        /// <returns></returns>
        public bool CheckRowHasDoubleInOutercodesForDocs(string docOutercode, string docName)
        {
            //Query составляется по двум таблицам DocJournal и refOutercodes по параметру документа типа: если документ из пакета - никогда не открывался - то в таблице DocJournal его не должно быть.

            var cmd1 = DbCommands.ConnectionToLocal.CreateCommand();
            // Looks for an existing document with this outercode whose operation type differs from
            // the type expected for docName.
            cmd1.CommandText = string.Format(@"SELECT idItem FROM refOutercodes AS o
                                INNER JOIN DocJournal AS d ON o.idItem = d.id
                                INNER JOIN enOperationTypes AS t ON d.idOperation = t.id 
                                WHERE o.outercode = @docOutercode AND t.id != @docType");
            cmd1.Parameters.AddWithValue("@docOutercode", docOutercode);

            // The expected type comes from the document name through
            // DataProcessing.GetDocTypeByBO, and is passed as its integer value.
            DataProcessing.DocumentType idType = DataProcessing.GetDocTypeByBO(docName);
            cmd1.Parameters.AddWithValue("@docType", (int)idType);

            // Any matching row makes the result true. A document with the same outercode and the
            // same type does not count.
            return !(cmd1.ExecuteScalar() == null);
        }

        /// <summary>
        /// Функция проверки существует ли в базе items ключ выгружаемого объекта. 
        /// </summary>
        /// <param name="innercode"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool CheckInnercodeInDb(string innercode, string tableName)
        {
            // True once the key is found in refOutercodes or in the table itself.
            bool result; //Флаг существования записи с таким ключом
            //Запрос на рефоутеркоды (вдруг аутеркод уже создавался - тогда ничего делать не надо)
            var cmd2 = DbCommands.ConnectionToLocal.CreateCommand();
            // The key is first searched as an idItem in refOutercodes.
            cmd2.CommandText = "SELECT idItem FROM refOutercodes WHERE idItem = @innercode";
            cmd2.Parameters.AddWithValue("@innercode", innercode);
            
            // A SQLite error, such as a missing refOutercodes table, counts as not found.
            try
            {
                result = (cmd2.ExecuteScalar() != null);
            }
            catch (SQLiteException)
            {
                result = false;
            }


            // Falls back to the table's own id column. tableName must exist in DbSchema, because
            // an unknown name gives a null table and the Columns access throws.
            if (!result && DbSchema.Tables[tableName].Columns.Contains("id"))
            {
                cmd2.CommandText = string.Format("SELECT id FROM {0} WHERE id = @innercode", tableName);
                try
                {
                    result = (cmd2.ExecuteScalar() != null);
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }
            return result;

        }
        
        /// <summary>
        /// Установка ExchangeStatus. 
        /// </summary>
        public bool UpdateCurrentSession()
        {
            // Both session rows are read with the route filter that GetSession applies for the
            // current transfer mode.
            DataRow mtSession = GetSession(DbCommands.ConnectionToDest);
            DataRow localSession = GetSession(DbCommands.ConnectionToLocal);
            // With no local row, the destination row is copied into the local database. If the
            // destination has none either, a fresh row with counters 1 and 1 is created for
            // RouteId.
            if (localSession == null)
            {
                CreateNewExchangeStatus(DbCommands.ConnectionToLocal, mtSession);
            }
            else
            {
                // Returns whether the local counters were raised to the destination values.
                return SetExchangeStatus(DbCommands.ConnectionToLocal, mtSession, localSession);
            }
            return true;
        }
        /// <summary>
        /// Заводим в ExchangeStatus следующую сессию 
        /// </summary>
        public void SendCurrentSessionToMT()
        {
            //Query текущий ExchangeStatus в строчку (таблицу одну - строчка)
            DataRow localSession = GetSession(DbCommands.ConnectionToLocal);
            //Query не отчитывались еще на пк - так и не загружали компанию. Это проверка на то была ли загружена компания до этого и пиздец.
      
            if (localSession == null)
            {
                // Both databases get a fresh session row with counters 1 and 1 for RouteId.
                CreateNewExchangeStatus(DbCommands.ConnectionToDest, null);
                CreateNewExchangeStatus(DbCommands.ConnectionToLocal, null);
                return;
            }
            //Query отчитались уже по этой таблице? - формируем новую сессию
            //уменьшение на 1 выполняется для того, чтобы в качестве последней сессии отправить то что было сделано до текущего момента
            //Ведь последняя сессия это текущая. Мы вот отчитались что пришел пакет и нихуя не сделали.
            localSession["idLastSession"] = int.Parse(localSession["idLastSession"].ToString()) + 1;
            localSession["idPhotoSession"] = int.Parse(localSession["idPhotoSession"].ToString()) + 1;

            // Example: local row 7/3 inserts 8/4 into the destination. The increments change only
            // the in-memory row, so the local database keeps 7/3.
            CreateNewExchangeStatus(DbCommands.ConnectionToDest, localSession);
        }

        /// <summary>
        /// The caller's DataRow is modified in place before its values are written to the
        /// destination.
        /// </summary>
        public void SendCurrentSessionToMT(DataRow session)
        {
            // Example: a session holding 4 and 2 is written as 5 and 3, and the caller's row now
            // holds those values too.
            session["idLastSession"] = int.Parse(session["idLastSession"].ToString()) + 1;
            session["idPhotoSession"] = int.Parse(session["idPhotoSession"].ToString()) + 1;

            CreateNewExchangeStatus(DbCommands.ConnectionToDest, session);

            // The address is taken from the proxy setting first, then HTTP, then HTTPS, and is
            // written as empty text when all three are empty.
            var _httpAddress = SheduleSettings.Instance.HTTP_Proxy;
            if (string.IsNullOrEmpty(_httpAddress))
            {
                _httpAddress = SheduleSettings.Instance.HTTP;
            }
            if (string.IsNullOrEmpty(_httpAddress))
            {
                _httpAddress = SheduleSettings.Instance.HTTPS;
            }
            
            // Adds a new Settings row with the next free id on every call, rather than updating an
            // existing ReplicationHTTPAddress row.
            var SetHTTPAddres = @"INSERT INTO [Settings](id, Value, CodeKey) SELECT MAX(id) + 1, @address, 'ReplicationHTTPAddress' FROM [Settings];";

            var cmd = DbCommands.ConnectionToDest.CreateCommand();
            cmd.CommandText = SetHTTPAddres;
            cmd.Parameters.AddWithValue("@address", _httpAddress ?? string.Empty);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the first obmetroExchangeStatus row on the given connection, or null when there
        /// is none.
        /// </summary>
        private DataRow GetSession(SQLiteConnection conn)
        {
            var dtSession = new DataTable("obmetroExchangeStatus");
            string sessionQuery = string.Empty;
            // Only these three transfer modes restrict the row to the current RouteId, which may
            // trigger its lookup. Other modes take whichever row the table returns first.
            if (_transport.TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem || _transport.TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client || _transport.TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage)
                sessionQuery = string.Format("SELECT * FROM [obmetroExchangeStatus] WHERE [idRoute] = {0}", RouteId);
            else
               sessionQuery = "SELECT * FROM [obmetroExchangeStatus]";

            using (var cmd = new SQLiteCommand(sessionQuery, conn))
            {
                dtSession.Load(cmd.ExecuteReader());
            }
            // The row belongs to a DataTable local to this call, so changing it does not touch the
            // database.
            if (dtSession.Rows.Count > 0)
                return dtSession.Rows[0];
            return null;
        }

        /// <summary>
        /// Inserts a new obmetroExchangeStatus row on conn, either with the counters and route of
        /// session or, when session is null, with counters 1 and 1 for RouteId.
        /// </summary>
        private void CreateNewExchangeStatus(SQLiteConnection conn, DataRow session)
        {
            int lastSession = 1;
            int photoSession = 1;
            long idRoute;
            // The values are parsed from text, so they must be numeric; a parse failure throws.
            if (session != null)
            {
                lastSession = int.Parse(session["idLastSession"].ToString());
                photoSession = int.Parse(session["idPhotoSession"].ToString());
                idRoute = long.Parse(session["idRoute"].ToString());
            }
            else
            {
                idRoute = RouteId;//значение не будет учитываться, инкремент будет сформирован с ноля.
            }

            // The numbers are formatted straight into the SQL text.
            var insertString = string.Format("INSERT INTO [obmetroExchangeStatus] ([idRoute],[idLastSession],[idPhotoSession]) VALUES ({0}, {1}, {2})", idRoute, lastSession, photoSession);

            using (var cmd = new SQLiteCommand(insertString, conn))
            {
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Raises the local counters only when the destination's idLastSession is higher. Example:
        /// destination 9 and local 7 update the local row to 9 and return true; 7 against 7 returns
        /// false.
        /// </summary>
        private bool SetExchangeStatus(SQLiteConnection conn, DataRow mtSession, DataRow localSession)
        {

            // Only idLastSession is compared; idPhotoSession is copied along with it without its
            // own check.
            if (int.Parse(mtSession["idLastSession"].ToString()) > int.Parse(localSession["idLastSession"].ToString()))
            {
                SetSessionNumber(conn, mtSession);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets RouteId to 1 without a lookup, then writes a 1/1 session row for route 1 into the
        /// destination.
        /// </summary>
        public void CreateExchangeStatusStub()
        {
            // RouteId is set first so CreateNewExchangeStatus picks up route 1.
            RouteId = 1;
            CreateNewExchangeStatus(DbCommands.ConnectionToDest, null);
        }

        /// <summary>
        /// Copies both counters from mtSession into the row of the current RouteId on conn. The
        /// route stored in mtSession itself is not used.
        /// </summary>
        private void SetSessionNumber(SQLiteConnection conn, DataRow mtSession)
        {
            var updateString = @"UPDATE [obmetroExchangeStatus] Set [idLastSession] = @idLastSession, [idPhotoSession] = @idPhotoSession Where [idRoute] = @idRoute";

            using (var cmd = new SQLiteCommand(updateString, conn))
            {
                cmd.Parameters.AddWithValue("@idLastSession", mtSession["idLastSession"]);
                cmd.Parameters.AddWithValue("@idPhotoSession", mtSession["idPhotoSession"]);
                // Reading RouteId may run its lookup. Nothing is updated if no row has this route.
                cmd.Parameters.AddWithValue("@idRoute", RouteId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Ищем команду Django
        /// </summary>
        /// <returns></returns>
        public string GetCurrentCommand()
        {
            // Finds the code of the current exchange command in the destination database, falling
            // back to the command with id 0 and then to an empty string.
            var dt = new DataTable();
            //Первый запрос на проверку какая команда - там самый первый в списке enExchangeCommands должна оказаться
            string query =
                "SELECT c.CodeKey FROM enExchangeCommands AS c INNER JOIN obmetroExchangeStatus AS s ON c.id = s.idExchangeCommand";

            using (var cmd = new SQLiteCommand(query, DbCommands.ConnectionToDest))
            {
                dt.Load(cmd.ExecuteReader());

                // With several status rows, the first joined command wins.
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["CodeKey"].ToString();
                }
                else
                {
                    // The same DataTable receives the second result; it held no rows, so any row
                    // now comes from the fallback query.
                    query = "SELECT c.CodeKey FROM enExchangeCommands AS c WHERE c.id = 0";
                    cmd.CommandText = query;
                    dt.Load(cmd.ExecuteReader());
                    if (dt.Rows.Count > 0)
                    {
                        return dt.Rows[0]["CodeKey"].ToString();
                    }
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Without a path, the session comes from the destination connection. With a path, a
        /// temporary connection to that file is used and closed afterwards.
        /// </summary>
        public DataRow GetSessionNumberFromMT(string dbPath = "")
        {
            // Both null and empty text mean the destination database held by DbCommands.
            if (string.IsNullOrEmpty(dbPath))
            {
                return GetSession(DbCommands.ConnectionToDest);
            }
            // The route filter of GetSession also applies to the other file, according to the
            // transport's mode.
            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                try
                {
                    return GetSession(conn);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Вобщем-то не используемый иcходя из текущей идеологии метод - создания подключения к БД
        /// </summary>
        /// <param name="pathDataBase"></param>
        /// <returns></returns>
        public static SQLiteConnection CreateConnection(string pathDataBase)
        {
            // Opens the connection before returning it; the caller owns it and must close it.
            var conn = new SQLiteConnection("Data Source=" + pathDataBase);
            conn.Open();

            return conn;
        }

        /// <summary>
        /// Вернуть результат query на существующем коннекте
        /// </summary>
        /// <param name="connection">Подключение к БД</param>
        /// <param name="query">Запрос к БД</param>
        /// <returns></returns>
        public static object GetScalarForQuery(SQLiteConnection connection, string query)
        {
            //Выполняем
            var cmd = new SQLiteCommand(query, connection);

            object result = null;
            try
            {
                result = cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                LogAdapter.Log(LogLevel.Error, Assembly.GetExecutingAssembly().GetName().Name,
                               string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorGettingDataForQuery", true), query), ex, true);
                // The failing query text goes into the log, then the exception reaches the caller.
                throw;
            }


            return result;
        }


        /// <summary>
        /// Выполнить запрос в БД без возврата результата Вызов выполняется на одном подключении.
        /// </summary>
        /// <param name="connection">Подключение к БД</param>
        /// <param name="query">Запрос к БД</param>
        /// <param name="transaction">Текущая транзакция (опционально)</param>
        public static void ExecuteNonQuery(SQLiteConnection connection, string query, SQLiteTransaction transaction = null)
        {
            var cmd = new SQLiteCommand(query, connection);
            // The optional transaction lets the statement join work already in progress on the
            // same connection; null runs it on its own.
            cmd.Transaction = transaction;
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                LogAdapter.Log(LogLevel.Error, Assembly.GetExecutingAssembly().GetName().Name,
                               string.Format(ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorGettingDataForQuery", true), query), ex, true);
                // Logged with the query text, then rethrown.
                throw;
            }
        }

        /// <summary>
        /// Закрыть подключение к БД
        /// </summary>
        /// <param name="connection">Подключение, указанное как закрываемое</param>
        public static void CloseConnection(SQLiteConnection connection)
        {
            // Closes the passed connection directly; it can be reopened later.
            connection.Close();
        }

        #region implement abstract class

        /// <summary>
        /// Goes through DistrId, so reading it can run the chgetid lookup.
        /// </summary>
        public override long IdDistributor
        {
            get { return DistrId; }
            set { DistrId = value; }
        }

        /// <summary>
        /// Must match the temp table name used by InsertIDsIntoTempTable and the numeric branch of
        /// GetSqlMultiValues.
        /// </summary>
        public override string tmp_obmetroIDs
        {
            get { return "Temp_obmetroIDs"; }
        }

        /// <summary>
        /// Fixed name reported to the base class; it is not used elsewhere in this class.
        /// </summary>
        public override string tmp_obmetroFullIDs
        {
            get { return "Temp_obmetroFullIDs"; }
        }


        /// <summary>
        /// True when the scheme's BuildVersion is at least 3.0.27. The scheme database is queried
        /// on every read.
        /// </summary>
        public override bool AddressSetsInDB
        {
            get
            {
                // Example: 3.0.27 and 3.0.30 give true, while 3.0.26 gives false.
                return DbShemeVersion >= new Version("3.0.27");
            }
        }


        /// <summary>
        /// Same as calling the two-argument overload with "id" as the source column.
        /// </summary>
        public override bool InsertIDsIntoTempTable(DataTable dataTable)
        {
            return InsertIDsIntoTempTable(dataTable, "id");
        }

        /// <summary>
        /// Fills Temp_obmetroIDs on the local connection from fieldName.
        /// </summary>
        public override bool InsertIDsIntoTempTable(DataTable dataTable, string fieldName)
        {
            return InsertIDsIntoTempTable(dataTable, fieldName, DbCommands.ConnectionToLocal);
        }

        /// <summary>
        /// Copies the rows into a clone of their table so the id list can be staged like a whole
        /// DataTable.
        /// </summary>
        public bool InsertIDsIntoTempTable(DataRow[] rows, string fieldName)
        {
            // An empty array returns false without touching the temp table.
            if (rows.Length == 0)
                return false;

            // All rows are assumed to come from the same table as the first one, since their item
            // arrays are added to its clone.
            var tempTable = rows[0].Table.Clone();
            foreach (var dataRow in rows)
            {
                tempTable.Rows.Add(dataRow.ItemArray);
            }

            return InsertIDsIntoTempTable(tempTable, fieldName, DbCommands.ConnectionToLocal);
        }

        /// <summary>
        /// Creates Temp_obmetroIDs with one bigint id column if it is missing, then replaces its
        /// contents with fieldName of every row.
        /// </summary>
        public bool InsertIDsIntoTempTable(DataTable dataTable, string fieldName, SQLiteConnection connection)
        {
            string newTableName = "Temp_obmetroIDs";
            // IF NOT EXISTS keeps the table between calls on the same connection. Its old rows are
            // cleared by InsertFieldIntoDB.
            string sqlString = "CREATE TEMP TABLE IF NOT EXISTS [{0}] (id bigint)";
            sqlString = string.Format(sqlString, newTableName);

            // A closed connection is reopened so the temp table lives on it.
            if (connection.State == ConnectionState.Closed)
                connection.Open();

            using (SQLiteCommand command = new SQLiteCommand(sqlString, connection))
            {
                command.ExecuteNonQuery();
            }

            // Returns true when every value was inserted; errors from the insert propagate instead
            // of returning false.
            return InsertFieldIntoDB(dataTable, newTableName, fieldName, "id", connection);
        }

        /// <summary>
        /// Creates a temp table of bigint columns named after fieldsName, then fills it from
        /// dataTable. fieldsName needs at least one entry, because the trailing-comma trim fails on
        /// empty text.
        /// </summary>
        public override bool InsertIDsIntoTempTable(DataTable dataTable, string[] fieldsName, string tempTableName)
        {
            const string sqlString = "CREATE TEMP TABLE IF NOT EXISTS [{0}] ({1})";
            // Example: {"idA", "idB"} gives " idA bigint, idB bigint," before the trim.
            var fields = fieldsName.Aggregate(string.Empty, (current, s) => current + string.Format(" {0} bigint,", s));
            // Drops the final comma. An existing table with this name keeps its old columns,
            // because of IF NOT EXISTS.
            fields = fields.Substring(0, fields.Length - 1);
            var tempTableQuery = string.Format(sqlString, tempTableName, fields);

            var command = new SQLiteCommand(DbCommands.ConnectionToLocal);
            command.CommandText = tempTableQuery;

            try
            {
                command.ExecuteNonQuery();
            }
            catch (SQLiteException ex)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorCreatingTemporaryTable", true) + tempTableName, ex);
                return false;
            }
            return InsertFieldIntoDB(dataTable, fieldsName, tempTableName);
        }

        /// <summary>
        /// Returns an empty table whose structure DbCommands reads for tableName.
        /// </summary>
        public override DataTable GetTableSchema(string tableName)
        {
            var schema = new DataTable(tableName);
            DbCommands.FillSchema(schema, tableName);
            return schema;
        }

        /// <summary>
        /// Returns a command bound to the local connection; the caller sets its text.
        /// </summary>
        public DbCommand CreateSqlCommand2()
        {
            return new SQLiteCommand("", DbCommands.ConnectionToLocal);
        }

        /// <summary>
        /// Delegates to NewIdGenerator on the local connection for count new ids under
        /// idDistributor.
        /// </summary>
        public override DataTable GetNewIDsFromDB(int count, long idDistributor)
        {
            return NewIdGenerator.Instance.GetNewId(idDistributor, count, DbCommands.ConnectionToLocal);
        }

        /// <summary>
        /// Same as above with the command text set.
        /// </summary>
        public DbCommand CreateSqlCommand2(string query)
        {
            return new SQLiteCommand(query, DbCommands.ConnectionToLocal);
        }

        /// <summary>
        /// Stages a whole DataTable as Temp_&lt;TableName&gt; on the local connection.
        /// </summary>
        public override bool InsertDataFromDataTableToTempTable(DataTable dataTable)
        {
            return InsertDataFromDataTableToTempTable(dataTable, DbCommands.ConnectionToLocal);
        }

        /// <summary>
        /// Drops and creates Temp_&lt;TableName&gt; with SQL types mapped from the column types,
        /// then copies the table through InsertTableIntoDB. That call drops and recreates the table
        /// again from the DataTable's columns before inserting every row.
        /// </summary>
        public bool InsertDataFromDataTableToTempTable(DataTable dataTable, SQLiteConnection connection)
        {
            // Example: a string column with MaxLength 50 maps to nvarchar(50), and one with no set
            // length to nvarchar(2000). Types without a mapping, such as double or byte[], give an
            // empty string and are left out of this CREATE.
            Func<Type, int, string> getSqlType = (type, maxLength) =>
                                                                  {
                                                                      //See http://www.sqlite.org/datatype3.html type affinity
                                                                      if (type == typeof(string))
                                                                          return maxLength>0 ? string.Format("{0}({1})", "nvarchar", maxLength) : string.Format("{0}(2000)", "nvarchar");
                                                                      if (type == typeof(short))
                                                                          return "smallint";
                                                                      if (type == typeof(int))
                                                                          return "integer";
                                                                      if (type == typeof(long))
                                                                          return "integer";
                                                                      if (type == typeof(decimal))
                                                                          return "numeric";
                                                                      if (type == typeof(bool))
                                                                          return "bit";
                                                                      if (type == typeof(DateTime))
                                                                          return "datetime";
                                                                      if (type == typeof(float))
                                                                          return "numeric";

                                                                      return string.Empty;
                                                                  };
            // Example: a DataTable named Orders is staged as Temp_Orders.
            var tempTableName = string.Format("Temp_{0}", dataTable.TableName);
            var sb = new StringBuilder();
            sb.AppendFormat("CREATE TEMP TABLE IF NOT EXISTS [{0}](", tempTableName);
            foreach (DataColumn column in dataTable.Columns)
            {
                string sqlType = getSqlType(column.DataType, column.MaxLength);
                // Columns whose type has no mapping are skipped in this statement.
                if (!string.IsNullOrEmpty(sqlType))
                    sb.AppendFormat("{0} {1} {2}",
                        dataTable.Columns.IndexOf(column) == 0 ? string.Empty : ",",
                        column.ColumnName,
                        sqlType);
            }

            sb.Append(")");

            // The drop runs first, so an earlier table of the same name with other columns does
            // not survive.
            var queries = new[] { string.Format("DROP TABLE IF EXISTS {0};", tempTableName), sb.ToString() };

            var cmd = connection.CreateCommand();
            try
            {
                foreach (var query in queries)
                {
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (DbException dbEx)
            {
                LogAdapter.Log(LogLevel.Error, _transport.Name, ResourcesManager.Instance().GetMember(Assembly.GetExecutingAssembly().GetName().Name, "ErrorCreatingTemporaryTable", true) + tempTableName, dbEx);
                return false;
            }

            // The table creation above failing returns false; errors during the copy propagate
            // from InsertTableIntoDB.
            return InsertTableIntoDB(dataTable, tempTableName, connection);
        }

        /// <summary>
        /// Uses the cached schema when it is already built; otherwise reading DbSchema builds or
        /// loads it.
        /// </summary>
        public override bool TableExists(string tableName)
        {
            return _schema != null ? _schema.Tables.Contains(tableName) : DbSchema.Tables.Contains(tableName);
        }
        #endregion
    }

}
