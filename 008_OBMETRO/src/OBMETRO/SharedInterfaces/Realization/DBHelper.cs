/*
 * Static helpers for MS SQL Server. They list servers through native ODBC browsing, list the
 * databases on one server via sp_databases, and convert connection strings to and from a Hashtable
 * with lower-cased keys. EnumerateSQLServers passes a fixed driver string to RetrieveInformation,
 * which allocates ODBC environment and connection handles, calls SQLBrowseConnect and extracts the
 * braced server list from the output. CreateConnectionString parses its input with
 * ParseConnectionString, optionally encrypts or decrypts the password, and rebuilds a normalized
 * string for either SQL or integrated authentication.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using GalriTec.Utils;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Helper-класс работы функций с базами данных MSSQL
    /// </summary>
    public static class DBHelper
    {
        private static string _SQLServer;
        
        public const int MaxCodeLength = 50;

        // ODBC definition
        // http://support.microsoft.com/kb/130964
        [DllImport("odbc32.dll")]
        private static extern short SQLSetEnvAttr(
        IntPtr environmentHandle, int attribute,
        IntPtr valuePtr, int stringLength);

        [DllImport("odbc32.dll")]
        private static extern short SQLAllocHandle(
           short handleType,
           IntPtr inputHandle,
           out IntPtr outputHandlePtr);

        [DllImport("odbc32.dll", CharSet = CharSet.Ansi)]
        private static extern short SQLBrowseConnect(
         IntPtr handleConnection,
         StringBuilder inConnection,
         short stringLength,
         StringBuilder outConnection,
         short bufferLength,
         out short stringLength2Ptr);

        [DllImport("odbc32.dll")]
        private static extern short SQLFreeHandle(
         short hType,
         IntPtr Handle);

        /// <summary>
        ///  To call SQLBrowseConnect:
        ///  1. Call SQLAllocHandle to obtain a connection handle.
        ///
        ///  2. Call SQLSetEnvAttr, if required.
        ///
        ///  3. Set connection attributes, if required.
        ///
        ///  4. (dis) and set statement attributes, if required.
        ///  5. Call SQLBrowseConnect to obtain connection information.
        ///
        /// ConnectionString example for MSSQLServer:
        /// "DRIVER=SQL SERVER;APP=Name-Your-Application;"
        /// </summary>
        /// <param name="InputParam"></param>
        /// <returns></returns>
        private static string[] RetrieveInformation(string InputParam)
        {
            // Both handles start at zero, so the finally block frees only the handles that were
            // actually allocated.
            IntPtr henv = IntPtr.Zero, hconn = IntPtr.Zero;

            // SQL_HANDLE_DBC
            const short SQL_HANDLE_DBC = 2;
            // SQL_NULL_HANDLE
            IntPtr SQL_NULL_HANDLE = IntPtr.Zero;
            // SQL_HANDLE_ENV
            const short SQL_HANDLE_ENV = 1;
            // SQL_NEED_DATA
            const short SQL_NEED_DATA = 99;
            // SQL_ATTR_ODBC_VERSION
            const int SQL_ATTR_ODBC_VERSION = 200;
            // SQL_OV_ODBC3
            IntPtr SQL_OV_ODBC3 = (IntPtr)3;

            // Connection String
            var inConnection = new StringBuilder(InputParam);
            // The input length is passed to the native call explicitly, cast to short to match its
            // signature.
            var stringLength = (short)inConnection.Length;

            // The browse result is written into a fixed 1024-character buffer, and bufferLength
            // must match this capacity.
            var outConnection = new StringBuilder(1024);
            var bufferLength = (short)1024;

            short stringLengthPtr = 0;

            try
            {
                // Each step runs only if the previous call returned 0. Any other code silently
                // skips the remaining steps, which leaves outConnection empty, so the method
                // returns null.
                if (SQLAllocHandle(SQL_HANDLE_ENV, SQL_NULL_HANDLE, out henv) == 0)
                {

                    // The ODBC 3 version attribute has to be set on the environment before a
                    // connection handle can be allocated from it.
                    if (SQLSetEnvAttr(henv, SQL_ATTR_ODBC_VERSION, SQL_OV_ODBC3, 0) == 0)
                    {
                        if (SQLAllocHandle(SQL_HANDLE_DBC, henv, out hconn) == 0)
                        {
                            // Given only the driver keyword, the browse call returns SQL_NEED_DATA
                            // (99) when the driver asks for more keywords. Its output then lists
                            // the choices, with the server names enclosed in braces.
                            if (SQL_NEED_DATA == SQLBrowseConnect(hconn, inConnection,
                                                                  stringLength, outConnection,
                                                                  bufferLength, out stringLengthPtr))
                            {
                                stringLengthPtr = 0;
                                // A second browse call is made with the same input. Any result
                                // other than SQL_NEED_DATA from it raises a localized error.
                                if (SQL_NEED_DATA != SQLBrowseConnect(hconn, inConnection,
                                                                      stringLength, outConnection,
                                                                      bufferLength, out stringLengthPtr))
                                {
                                    throw new ApplicationException(ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "NoDataReturned", true));
                                }
                            }
                        }

                    }

                }
            }
            catch (Exception e)
            {
                // Every failure, including the one thrown above, is rethrown with a localized
                // prefix followed by the original message. The finally block still releases the
                // handles.
                throw new ApplicationException(ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "ErrorDetectionSQLServers", true) + e.Message);
            }
            finally
            {
                // The connection handle is freed before the environment handle it was allocated
                // from.
                FreeConnection(hconn);
                FreeConnection(henv);
            }

            // An empty buffer means browsing produced no output, and the caller gets null rather
            // than an empty array.
            if (outConnection.ToString() != String.Empty)
            {
                return ParseSQLOutConnection(outConnection.ToString());
            }

            return null;

        }

        /// <summary>
        /// Takes the text between the first '{' and the first '}' and splits it on commas. For
        /// "SERVER:Server={A,B\X};UID:..." it returns ["A","B\X"]. If either brace is missing, or
        /// nothing lies between them, the text becomes empty. Split then returns one empty string,
        /// not an empty array.
        /// </summary>
        private static string[] ParseSQLOutConnection(string outConnection)
        {
            int s = outConnection.IndexOf("{") + 1;
            int end = outConnection.IndexOf("}") - s;
            if (s > 0 && end > 0)
            {
                outConnection = outConnection.Substring(s, end);
            }
            else
            {
                outConnection = string.Empty;
            }

            return outConnection.Split(",".ToCharArray());
        }

        /// <summary>
        /// Frees a handle only if it is non-zero; zero handles left over from a failed allocation
        /// are skipped.
        /// </summary>
        private static void FreeConnection(IntPtr handleToFree)
        {
            // SQL_HANDLE_DBC
            const short SQL_HANDLE_DBC = 2;
            // SQL_NULL_HANDLE
            var SQL_NULL_HANDLE = IntPtr.Zero;

            if (handleToFree != SQL_NULL_HANDLE)
            {
                SQLFreeHandle(SQL_HANDLE_DBC, handleToFree);
            }
        }

        /// <summary>
        /// Метод получения информации о базах серверах MS SQL
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        public static DataTable EnumerateSQLServersDatabases(string connStr)
        {
            // создаём подключение для получения инфы
            var connection = new SqlConnection(connStr);
            // The connection starts closed, and SqlDataAdapter.Fill opens it and closes it again.
            // The table gets one row per database, as returned by sp_databases, and the command is
            // allowed 300 seconds.
            var sqlCom = connection.CreateCommand();

            // таймаут
            sqlCom.CommandTimeout = 300;

            // задаём хранимую процедуру
            sqlCom.CommandText = "sp_databases";

            // подготавливаем её выполнение
            sqlCom.CommandType = CommandType.StoredProcedure;

            // создаём адаптер
            var adapter = new SqlDataAdapter(sqlCom);

            // создаём таблицу для хранения результатов выполнения хранимой процедуры
            var sqlTable = new DataTable();

            // заполняем таблицу
            adapter.Fill(sqlTable);

            // возвращаем таблицу
            return sqlTable;
        }

        /// <summary>
        /// Метод получения списка доступных серверов MS SQL
        /// </summary>
        /// <returns></returns>
        public static string[] EnumerateSQLServers()
        {
            // The bare driver keyword makes the SQL Server ODBC driver report the servers it can
            // reach. The result is null when browsing yields nothing.
            return RetrieveInformation("DRIVER=SQL SERVER");
        }

        /// <summary>
        /// Перегная строка подключения
        /// </summary>
        public static string SQLServer
        {
            // Write-only property; the value is kept in the shared static field _SQLServer.
            set
            {
                _SQLServer = value;
            }
        }

        /// <summary>
        /// Метод получения строки подключения из кэш таблицы Hashtable
        /// </summary>
        /// <param name="htCS"></param>
        /// <returns></returns>
        public static string MergeConnectionString(Hashtable htCS)
        {
            // Each entry becomes "key=value;" in Hashtable enumeration order, which need not match
            // insertion order. For example, {data source: S, user id: U} may produce "user
            // id=U;data source=S;". An empty table yields an empty string.
            string strConnection = string.Empty;

            foreach (string key in htCS.Keys)
            {
                strConnection += key + "=" + htCS[key].ToString() + ";";
            }

            return strConnection;
        }

        /// <summary>
        /// Метод конвертации строки подключения в кэш таблицу Hashtable
        /// </summary>
        /// <param name="sCS"></param>
        /// <returns></returns>
        public static Hashtable ParseConnectionString(string sCS)
        {
            // One trailing ';' is removed so that the split does not produce an empty last piece.
            // An empty input skips this check.
            if (sCS.Length > 0)
            {
                if (sCS[sCS.Length - 1] == ';')
                {
                    sCS = sCS.Substring(0, sCS.Length - 1);
                }
            }

            // Splitting stops at 8 pieces, so the eighth piece keeps all the remaining text. With
            // nine pairs, the last piece is "k8=v8;k9=v9", which gives the key "k8" and the value
            // "v8;k9=v9".
            string[] bounds = sCS.Split(new[] { ';' }, 8);

            var pairs = new Hashtable();
            foreach (var pair in bounds)
            {
                // Pieces without '=' are ignored. Splitting into at most two parts keeps any
                // further '=' characters inside the value.
                if (pair.IndexOf("=") >= 0)
                {
                    string key = pair.Split(new[] { '=' }, 2)[0];
                    string value = pair.Split(new[] { '=' }, 2)[1];
                    // Keys are lower-cased and then trimmed, so lookups such as "data source" work
                    // regardless of the input's case; values keep their case. Double quotes are
                    // stripped only from the server and password values.
                    key = key.ToLower();
                    if (key == "data source" || key == "password")
                    {
                        value = value.Replace("\"", "");
                    }
                    // Hashtable.Add throws ArgumentException when the same key appears twice after
                    // lower-casing and trimming.
                    pairs.Add(key.Trim(), value);
                }
            }

            return pairs;
        }
        /// <summary>
        /// Метод создания строки подключения из входной строки
        /// </summary>
        /// <param name="strConnection"></param>
        /// <param name="cryptPassword">если TRUE, то зашифровать пароль. Если FALSE, то расшифровать. </param>
        /// <returns></returns>
        public static string CreateConnectionString(string strConnection, bool? cryptPassword = null, bool fastConnection = false)
        {
            if (string.IsNullOrEmpty(strConnection)) return string.Empty;

            string strConnectionNew = string.Empty;

            string sServer = string.Empty;
            string sUID = string.Empty;
            string sPWD = string.Empty;
            string sDB = string.Empty;

            int connTimeOut;
            // A fast connection uses a fixed 15-second connect timeout. Otherwise the command
            // timeout from the transport settings singleton is reused as the connect timeout.
            if (fastConnection)
                connTimeOut = 15;
            else
            {
                connTimeOut = MSSQLTransportSettings.Instance.CommandTimeOut;
            }

            var pairs = ParseConnectionString(strConnection);

            if (pairs == null)
                return strConnectionNew;

            if (pairs.Count > 0)
            {
                bool IsConnect;
                // IsConnect selects integrated authentication. An explicit "integrated security"
                // value is parsed after trimming single quotes, and any value that bool.TryParse
                // rejects, such as SSPI, gives false. Without that key, integrated authentication
                // is assumed unless "persist security info" is present.
                if (pairs.ContainsKey("integrated security"))
                {
                    bool.TryParse(pairs["integrated security"].ToString().Trim('\''), out IsConnect);
                }
                else
                {
                    IsConnect = !pairs.ContainsKey("persist security info");
                }

                if (pairs.ContainsKey("data source"))
                {
                    sServer = (string)pairs["data source"];
                    sServer = sServer.Replace("'", "");
                }

                if (pairs.ContainsKey("user id"))
                {
                    sUID = (string)pairs["user id"];
                    sUID = sUID.Replace("'", "");
                }

                if (pairs.ContainsKey("password"))
                {
                    sPWD = (string)pairs["password"];
                    sPWD = sPWD.Replace("'", "");
                    // The password is converted only for SQL authentication and only when
                    // cryptPassword is given: true encrypts it, false decrypts it, both with a
                    // fixed key. Null leaves the password as read.
                    if (!IsConnect && cryptPassword != null)
                    {
                        try
                        {
                            if (cryptPassword.Value)
                                sPWD = Crypt.Encrypt(sPWD, "MSSQL777");
                            else
                                sPWD = Crypt.Decrypt(sPWD, "MSSQL777");
                        }
                        catch
                        {
                            // If encryption or decryption fails, the failure is logged at debug
                            // level and the password keeps its unconverted value.
                            global::SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Debug, MssqlConstants.PluginName, ResourcesManager.Instance().GetMember(MssqlConstants.PluginName, "PasswordNotEncoded", true), "obmetro_MSSQLTransport.PasswordNotEncoded");
                        }
                    }
                }

                if (pairs.ContainsKey("initial catalog"))
                {
                    sDB = (string)pairs["initial catalog"];
                    sDB = sDB.Replace("'", "");
                }

                // When no application name is given, the fixed name ST-Replication is used.
                string appName = pairs.ContainsKey("application name")
                                     ? ((string)pairs["application name"]).Replace("'", "")
                                     : "ST-Replication";

                if (!IsConnect)
                {
                    // SQL authentication needs user, database and server. If any of them is empty,
                    // the whole result is an empty string.
                    if ((sUID == string.Empty) || (sDB == string.Empty) || (sServer == string.Empty))
                        return string.Empty;
                    // For "Data Source=srv;Initial Catalog=db;User ID=u;Password=p;Persist
                    // Security Info=True" with fastConnection, this produces "data
                    // source='srv';initial catalog='db';user id='u';password='p';persist security
                    // info=False; Connection Timeout = 15; application name=ST-Replication;
                    // MultipleActiveResultSets=True".
                    strConnectionNew = "data source='" + sServer + "';" +
                                        "initial catalog='" + sDB + "';" +
                                        "user id='" + sUID + "';" +
                                        "password='" + sPWD + "';" +
                                        "persist security info=False; " +
                                        "Connection Timeout = " + connTimeOut + "; " +
                                        "application name=" + appName + "; " +
                                        "MultipleActiveResultSets=True";
                }

                if (IsConnect)
                {
                    // Integrated authentication needs only database and server. The user id and
                    // password are still written, and are empty when absent from the input.
                    if ((sDB == string.Empty) || (sServer == string.Empty))
                        return string.Empty;

                    strConnectionNew = "data source='" + sServer + "';" +
                                        "initial catalog='" + sDB + "';" +
                                        "user id='" + sUID + "';" +
                                        "password='" + sPWD + "';" +
                                        "integrated security='True'; " +
                                        "Connection Timeout = " + connTimeOut + "; " +
                                        "application name=" + appName + "; " +
                                        "MultipleActiveResultSets=True";
                }
            }

            // Input that contains no key=value pairs ends here with an empty string.
            return strConnectionNew;
        }
    }
}
