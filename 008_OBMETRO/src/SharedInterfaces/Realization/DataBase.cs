using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.Data.Common;

namespace SharedInterfaces.Realization
{
    /// <summary>
    /// Base for a database access layer; concrete subclasses supply the temp table names, ID
    /// distribution and schema queries.
    /// </summary>
    public abstract class ObmetroDataBase
    {
        /// <summary>
        /// Name of the temp table that the InsertIDsIntoTempTable overloads fill.
        /// </summary>
        public abstract string tmp_obmetroIDs { get;}
        public abstract string tmp_obmetroFullIDs { get;}

        /// <summary>
        /// Distributor used by GetNewIDsFromDB when that call is given no explicit one.
        /// </summary>
        public abstract long IdDistributor {get; set; }

        public abstract bool AddressSetsInDB { get; }
        /// <summary>
        /// Schema version of the connected database, suited for comparing with Between.
        /// </summary>
        public abstract Version DBVersion { get; set; }

        public abstract bool InsertIDsIntoTempTable(DataTable dataTable);
        public abstract bool InsertIDsIntoTempTable(DataTable dataTable, string fieldName);
        /// <summary>
        /// The most general overload takes the column names and the target temp table explicitly.
        /// </summary>
        public abstract bool InsertIDsIntoTempTable(DataTable dataTable, string[] fieldsName, string tempTableName);

        public abstract DataTable GetTableSchema(string tableName);
        public abstract bool InsertDataFromDataTableToTempTable(DataTable dataTable);

        /// <summary>
        /// The default of -1 means no distributor was passed, so the IdDistributor property
        /// applies.
        /// </summary>
        public abstract DataTable GetNewIDsFromDB(int count, long idDistributor = -1);

        /// <summary>
        /// Provides way to control database access.
        /// </summary>
        public ObmetroDbCommands DbCommands { get; set; }
        /// <summary>
        /// Determine whether table is exists in database.
        /// </summary>
        /// <returns></returns>
        public abstract bool TableExists(string tableName);
    }

    /// <summary>
    /// Provides way to control database access.
    /// </summary>
    public abstract class ObmetroDbCommands
    {
        /// <summary>
        /// Queue holds last <see cref="DbCommand"/>s.
        /// </summary>
        public Queue DbCache { get; set; }

        /// <summary>
        /// Executes query and return <see cref="DataTable"/>.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="tableName"></param>
        /// <param name="sqlParameters"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public abstract DataTable GetTableForQuery(
            string query,
            string tableName = null,
            DbParameter[] sqlParameters = null,
            CommandType type = CommandType.Text);

        /// <summary>
        /// Executes query to scalar result.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parameters"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public abstract object ExecuteScalarQuery(string query, bool useCache = true, DbParameter[] parameters = null, CommandType type = CommandType.Text);
        /// <summary>
        /// Execute not query.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parameters"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public abstract int ExecuteNonQuery(string query, DbParameter[] parameters = null, CommandType type = CommandType.Text);

        /// <summary>
        /// Execute query and returns DbReader for query.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parameters"></param>
        /// <param name="type"></param>
        /// <param name="behavior"></param>
        /// <returns></returns>
        public abstract DbDataReader ExecuteDataReader(
            string query,
            DbParameter[] parameters = null,
            CommandType type = CommandType.Text,
            CommandBehavior behavior = CommandBehavior.Default);

        /// <summary>
        /// Обновляет данные в defaultClientDB
        /// </summary>
        /// <param name="rows">Список строк обновляемой таблицы</param>
        /// <param name="select">Наименование обновляемой таблицы</param>
        /// <param name="ignoreCols">Перечень не обновляемых колонок</param>
        /// <param name="updatedRow">Приемник преобразований</param>
        /// <param name="isDirtyTable">Признак грязной таблицы</param>
        /// <param name="batchSize">Размер пакета</param>
        /// <param name="аcceptChangesInTable">Признак необходимости применять изменения</param>
        /// <returns>Количество обновленных строк</returns>
        public abstract int UpdateData(DataRow[] rows,
            string select,
            string[] ignoreCols = null,
            Delegate updatedRow = null,
            bool isDirtyTable = false,
            int batchSize = 0,
            bool аcceptChangesInTable = true);

        /// <summary>
        /// Обновляет данные для таблиц с комбинированным первичным ключом
        /// </summary>
        /// <param name="dtDataToSend"></param>
        /// <param name="dvExistingData"></param>
        /// <param name="dtScheme"></param>
        /// <param name="containsOutercode"></param>
        /// <param name="ignoredFields"></param>
        /// <param name="primaryKey"></param>
        /// <returns>bool whether or not operation ends up successful.</returns>
        public abstract bool UpdateDataForCompositeKey(
            DataTable dtDataToSend,
            DataView dvExistingData,
            DataTable dtScheme,
            bool containsOutercode,
            string[] ignoredFields = null,
            DataColumn[] primaryKey = null);
        

        /// <summary>
        /// Fills schema of the table.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="tableName"></param>
        public abstract void FillSchema(DataTable dt, string tableName);

        // Сведения о подключении к БД
        /// <summary>
        /// Begin DB transaction.
        /// </summary>
        public abstract void BeginTransaction();
        /// <summary>
        /// Initiate Snapshot Isolation transaction.
        /// </summary>
        /// <returns></returns>
        public abstract bool StartSnapshotTransaction();
        /// <summary>
        /// Close DB connection and dispose transaction.
        /// </summary>
        /// <param name="rollbackTrans"></param>
        /// <returns></returns>
        public abstract bool CloseConnection(bool rollbackTrans = false);
        /// <summary>
        /// Commit DB transaction.
        /// </summary>
        /// <returns></returns>
        public abstract bool CommitTrans();
        /// <summary>
        /// Rollback DB transaction.
        /// </summary>
        /// <returns></returns>
        public abstract bool RollbackTrans();

        /// <summary>
        /// Lets callers check for an open connection before starting or ending a transaction.
        /// </summary>
        public abstract bool HasConnection { get; }
    }
}
