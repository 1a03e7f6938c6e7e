/*
 * Hands out blocks of consecutive 64-bit ids from a counter kept in the chGetId table and cached
 * in a static DataTable. GetNewId opens a transaction, CreateNewId reserves poolSize ids from the
 * cached row whose idRoute is 0, and GetNewId expands the start id into a table of ids. Init loads
 * the cache with LastID pushed forward by UpdateInterval, and Save writes LastID back once more
 * than UpdateInterval ids have been reserved since the last write. When no idRoute 0 row is
 * cached, GetIdForNewDistributor inserts a counter row and reloads the cache. All state is static
 * and guarded by three locks.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using OBMETRO.SharedInterfaces.Realization;
using System.Data;

namespace OBMETRO.SQLiteTransport.Realization
{
    public class NewIdGenerator
    {
        /// <summary>
        /// Scale for a new distributor's first id, which is the route index times this value plus
        /// one.
        /// </summary>
        private const long minIdNumber = 281474976710656;

        /// <summary>
        /// Serves both as the number of reserved ids between saves and as the amount added to
        /// LastID on every load, so ids reserved but not yet saved are skipped after a reload.
        /// </summary>
        private const long UpdateInterval = 1000;
        /// <summary>
        /// Cached chGetId rows keyed by idRoute, where Cnt counts ids reserved since the last Save.
        /// </summary>
        private static DataTable dtId;
        /// <summary>
        /// Cleared when a lookup fails so that the next CreateNewId reloads the cache.
        /// </summary>
        private static bool bInit = false;

        /// <summary>
        /// Serializes id reservation, and GetIdForNewDistributor re-enters it on the same thread,
        /// which Monitor locks allow.
        /// </summary>
        private static object lck = new object();
        private static readonly object lckSave = new object();
        private static readonly object lckInit = new object();

        /// <summary>
        /// Init uses this path when it gets no connection, so it must be set before Instance is
        /// first read.
        /// </summary>
        public static string _dbPath = null;
        private static NewIdGenerator _instance;

        public static NewIdGenerator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NewIdGenerator();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Loads the cache through its own connection to _dbPath.
        /// </summary>
        private NewIdGenerator()
        {
            Init(null);
        }

        private static long GetIdForNewDistributor(long idDistributor, SQLiteConnection conn)
        {
            long res = 0;
            lock (lck) //при начальной инициализации могут приходить на транспорт пакеты, т.к. на момент обработки пакета, GetID может прийти из пакета, который создает нового дистрибютора                       
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "select nodeid from refDistributors where id = @idDistributor";
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Parameters.Add(new SQLiteParameter("@idDistributor", idDistributor));
                    object nodeidValue = cmd.ExecuteScalar();
                    // A missing distributor and a null node id both count as 0.
                    short nodeid = (nodeidValue == null || nodeidValue == DBNull.Value) ? (short)0 : Convert.ToInt16(nodeidValue);
                    if (nodeid == 0)
                    {
                        cmd.Parameters.Clear();
                        // An unknown node is numbered one past the count of distributors other
                        // than id 0, so three such rows give node 4.
                        cmd.CommandText = "select Count(nodeid) from refDistributors where id != 0";
                        cmd.CommandType = System.Data.CommandType.Text;
                        nodeid = Convert.ToInt16(cmd.ExecuteScalar());
                        nodeid++;
                    }

                    // For example, route index 2 gives 2 * minIdNumber + 1, which becomes both the
                    // returned id and the stored LastID.
                    long newIdDist = SQLiteTransportSettings.Instance.CreateRouteIndex() * minIdNumber + 1;
                    // A new refDistributors row, stored under the computed id, is made only for
                    // distributor 0.
                    if (idDistributor == 0)
                    {
                        idDistributor = newIdDist;

                        cmd.Parameters.Clear();
                        cmd.CommandText = string.Format(@"INSERT INTO [refDistributors] ([id],[Code],[Name],[Address],[TelNumber],[deleted],[outercode],[NodeID],[IsRoot],[idParent],[IsReplicatable],[isActive],[idvDistrView])
                                                            VALUES ( {0}, '','','','',1,'',{1},0,0,0,1,0)", idDistributor, nodeid);
                        cmd.ExecuteNonQuery();
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandText = "insert into chGetId (idDistr, LastID) values (@idDistributor, @id)";
                    cmd.Parameters.Add(new SQLiteParameter("@idDistributor", idDistributor));
                    cmd.Parameters.Add(new SQLiteParameter("@id", (long)(newIdDist)));
                    res = newIdDist;
                    cmd.ExecuteNonQuery();

                    // Reloads the cache so that the new counter row is visible, with its LastID
                    // already raised by UpdateInterval.
                    Init(conn);
                }
            }
            return res;
        }

        private static long CreateNewId(long idDistributor, long poolSize, SQLiteConnection conn)
        {
            long newID = 0;

            lock (lck)
            {
                if (!bInit)
                {
                    Init(conn);
                }
                try
                {
                    // Only the idRoute 0 row is used, whatever idDistributor is.
                    var r = dtId.Select("idRoute = 0");
                    if (r == null || r.Length == 0)
                    {
                        newID = GetIdForNewDistributor(idDistributor, conn);
                        Save(conn);
                    }
                    else
                    {
                        // For example, LastID 5000 and poolSize 10 return 5001 and leave LastID at
                        // 5010, so the block runs from 5001 to 5010.
                        newID = (long)r[0]["LastID"] + 1;
                        r[0]["LastID"] = (long)r[0]["LastID"] + poolSize;
                        r[0]["Cnt"] = (long)r[0]["Cnt"] + poolSize;

                        if ((long)r[0]["Cnt"] > UpdateInterval) //Если после генерации id записана 1000, сохраняем LastID в базу
                        {
                            Save(conn);
                        }

                    }
                }
                catch (IndexOutOfRangeException)
                {
                    // The cache may no longer match the table, so a reload is forced on the next
                    // call before rethrowing.
                    bInit = false;
                    throw;
                }
                catch (NullReferenceException e)
                {
                    // Rethrows with the distributor id appended to the message.
                    throw new NullReferenceException(e.Message + "params: @idDistributor=" + idDistributor.ToString(), e);
                }
            }

            return newID;
        }

        /// <summary>
        /// Returns a one-column table of poolSize consecutive ids starting at the reserved id, and
        /// poolSize 0 yields an empty table.
        /// </summary>
        public DataTable GetNewId(long idDistributor, long poolSize, SQLiteConnection conn)
        {
            DataTable dtIds = new DataTable("IDs");
            dtIds.Columns.Add("id", typeof(long));

            // The reads and writes made while reserving run on conn while this transaction is open
            // and are committed at the end.
            using (SQLiteTransaction transact = conn.BeginTransaction())
            {

                long startID = CreateNewId(idDistributor, poolSize, conn);

                for (long i = 0; i < poolSize; i++)
                {
                    DataRow dr = dtIds.NewRow();
                    dr[0] = startID + i;
                    dtIds.Rows.Add(dr);
                }

                transact.Commit();
            }
            return dtIds;
        }


        /// <summary>
        /// Both branches run the same query, and the null branch opens and disposes its own
        /// connection to _dbPath.
        /// </summary>
        private static void Init(SQLiteConnection conn)
        {
            lock (lckInit)
            {
                if (conn != null)
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        // Cnt starts at UpdateInterval, so the first reservation with a positive
                        // poolSize after a load exceeds it and triggers a Save.
                        cmd.CommandText = string.Format(
                            @"select idDistr, idRoute, LastID + {0} as LastID, cast({1} as bigint) as Cnt from chgetid", UpdateInterval, UpdateInterval);
                        cmd.CommandType = CommandType.Text;
                        var da = new SQLiteDataAdapter(cmd);
                        dtId = new DataTable();
                        da.Fill(dtId);

                        bInit = true;
                        // The idRoute key lets Save find the counter row with Rows.Find(0).
                        dtId.PrimaryKey = new DataColumn[] { dtId.Columns["idRoute"] };
                    }
                }
                else
                {
                    using (conn = new SQLiteConnection("Data Source = " + _dbPath))
                    {
                        conn.Open();
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = string.Format(
                                @"select idDistr, idRoute, LastID + {0} as LastID, cast({1} as bigint) as Cnt from chgetid", UpdateInterval, UpdateInterval);
                            cmd.CommandType = CommandType.Text;
                            var da = new SQLiteDataAdapter(cmd);
                            dtId = new DataTable();
                            da.Fill(dtId);

                            bInit = true;
                            dtId.PrimaryKey = new DataColumn[] { dtId.Columns["idRoute"] };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the cached LastID of the idRoute 0 row back to chGetId, and does nothing if the
        /// cache is not loaded or has no such row.
        /// </summary>
        public static void Save(SQLiteConnection conn)
        {


            lock (lckSave)
            {
                if (dtId != null)
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = @"update chGetId set LastID = @id where idRoute = 0";
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add(new SQLiteParameter("@id", DbType.Int64));

                        var dr = dtId.Rows.Find(0);
                        if (dr != null)
                        {
                            cmd.Parameters["@id"].Value = (long)dr["LastID"];
                            cmd.ExecuteNonQuery();

                            // Restarts the count so that the next save comes after another
                            // UpdateInterval ids.
                            dr["Cnt"] = 0;                            
                        }
                    }
                }
            }
        }  
    }
}
