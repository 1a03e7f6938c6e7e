/*
 * Reads and writes DataTables as files named "<work directory><table name>.db" through the
 * ass_base.STDBase encoder, and reports failures through the owning transport's Log. Apart from
 * the WorkDirPath setter, errors come back as false or null after they are logged, not as
 * exceptions. Every table method builds its path from _workDirPath. Until that is set, the bare
 * "<name>.db" is used relative to the process's current directory. ReadDataSet and FillDataSet
 * walk a list of names or tables and call ReadTable or FillTable for each one.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.STDBaseTransport.Specification;

namespace OBMETRO.STDBaseTransport.Realization
{
    public partial class STDBaseAdapter : ISTDBase
    {
        #region Классовые поля и свойства

        /// <summary>
        /// One encoder serves every read and write of this adapter. Its GetData and PutTable keep
        /// the stream, header and field list in instance fields, so overlapping calls on one
        /// adapter share that state.
        /// </summary>
        private ass_base.STDBase _stdbase;

        /// <summary>
        /// Empty until WorkDirPath is set. Once set, it ends in a backslash, so a table name can be
        /// appended directly.
        /// </summary>
        private string _workDirPath = string.Empty;
        private STDBaseTransport _transport;

        #endregion

        #region Конструкторы
        
        /// <summary>
        /// Leaves the work directory empty, so paths stay "&lt;name&gt;.db" until WorkDirPath is
        /// set.
        /// </summary>
        public STDBaseAdapter(STDBaseTransport transport)
        {
            _transport =transport;
            Init();
        }

        public STDBaseAdapter(STDBaseTransport transport, string workDirPath)
        {
            _transport = transport;
            // The transport must be stored first, because this setter logs through it. If creating
            // the directory fails, the setter rethrows, so construction fails too.
            WorkDirPath = workDirPath;
            Init();
        }

        #endregion

        #region Вспомогательные методы инициализации

        private void Init()
        {
            _stdbase = new ass_base.STDBase();
        }

        #endregion

        #region Операции с таблицами и их данными в источнике

        public bool DeleteTable(string tableName)
        {
            // An empty name is logged and refused without touching any file.
            if (tableName.Length <= 0)
            {
                _transport.Log(LogLevel.Error, string.Format("Name of table '{0}' is null", tableName));
                return false;
            }

            try
            {
                // Delete the file with the given name
                FileInfo fi = new FileInfo(_workDirPath + tableName + ".db");
                // FileInfo.Delete does nothing when the file is missing, so deleting a table that
                // does not exist still returns true.
                fi.Delete();
            }
            catch (System.Security.SecurityException e)
            {
                // SecurityException is caught before the general case so that its action and its
                // first failing permission are logged as well.
                _transport.Log(LogLevel.Error, e.Message + "; Action = " + e.Action.ToString() + "; FirstPermissionThatFailed = " + e.FirstPermissionThatFailed);
                return false;
            }
            catch (Exception e)
            {
                _transport.Log(LogLevel.Error, e.Message);
                return false;
            }
            return true;
        }

        public DataSet ReadDataSet(IEnumerable list)
        {
            DataSet ReadDataSet = new DataSet();
            try
            {
                IEnumerator ListEnumerator = list.GetEnumerator();
                string tableName = string.Empty;

                while (ListEnumerator.MoveNext())
                {
                    tableName = ListEnumerator.Current.ToString();
                    // Blank names are skipped, so they add no table.
                    if (tableName.Length > 0)
                    {
                        // ReadTable returns null on failure, so setting TableName below then
                        // throws. The empty catch ends the loop, and the DataSet keeps only the
                        // tables read before the failing one.
                        DataTable dt = ReadTable(tableName);
                        dt.TableName = tableName;
                        ReadDataSet.Tables.Add(dt);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Never null; if the first read fails, the DataSet is empty.
            return ReadDataSet;
        }

        public DataTable ReadTable(string tableName)
        {
            DataTable ReadDataTable = new DataTable();
            try
            {
                // GetData builds the columns from the file's own field descriptors. For example,
                // an Int64 column that was written with code 'L' comes back as an int column.
                ReadDataTable = _stdbase.GetData(_workDirPath + tableName + ".db");
            }
            catch (Exception e)
            {
                _transport.Log(LogLevel.Error, e.Message);
                return null;
            }
            return ReadDataTable;
        }

        public string WorkDirPath
        {
            get { return _workDirPath; }
            set
            {
                _workDirPath = value;
                // For example, "C:\data" becomes "C:\data\", while "C:\data\" is kept as it is.
                if (_workDirPath[_workDirPath.Length - 1].ToString() != @"\")
                {
                    _workDirPath += @"\";
                }
                // The new path is already stored before this step. Each failure is logged with a
                // localized message plus the path and then rethrown. DirectoryNotFoundException
                // and PathTooLongException derive from IOException, so their catches must stay
                // above the IOException catch to get their own message.
                try
                {
                    if (!Directory.Exists(_workDirPath))
                    {
                        Directory.CreateDirectory(_workDirPath);
                    }
                }
                catch (NotSupportedException)
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("dravaTro", "NotSupportedError", true) + _workDirPath);
                    throw;
                }
                catch (DirectoryNotFoundException)
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("dravaTro", "DirectoryNotFoundError", true) + _workDirPath);
                    throw;
                }
                catch (PathTooLongException)
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("dravaTro", "PathTooLongError", true) + _workDirPath);
                    throw;
                }
                catch (ArgumentException)
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("dravaTro", "ArgumentError", true) + _workDirPath);
                    throw;
                }
                catch (IOException)
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("dravaTro", "IOError", true) + _workDirPath);
                    throw;
                }
                catch (UnauthorizedAccessException)
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("dravaTro", "UnauthorizedAccessError", true) + _workDirPath);
                    throw;
                }
            }
        }

        public bool FillDataSet(DataSet dataSet)
        {
            // Starts true, so a DataSet with no tables, or only unnamed ones, reports success.
            bool allFilled = true;
            try
            {
                foreach (DataTable dt in dataSet.Tables)
                {
                    // Работа с таблицей, которая не имеет имя таблицы, запрещена - просто переходим к следующей таблице
                    if (dt.TableName.Length > 0)
                    {
                        // A failed table does not stop the loop, but it makes the return value
                        // false. An exception here also gives false.
                        if (!FillTable(dt.TableName, dt))
                        {
                            allFilled = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _transport.Log(LogLevel.Error, e.Message);
                return false;
            }
            return allFilled;
        }

        public bool FillTable(string tableName, DataTable sourceTable)
        {
            try
            {
                // Если таблица - пустая - не записываем её
                if (0 >= sourceTable.Columns.Count)
                {
                    // A table with no columns writes no file and counts as success, so an existing
                    // file of that name is left unchanged.
                    return true;
                }
                // PutTable recreates the file, so the table replaces any earlier contents rather
                // than adding to them.
                _stdbase.PutTable(_workDirPath + tableName + ".db", sourceTable);
            }
            catch (Exception e)
            {
                _transport.Log(LogLevel.Error,e.Message+"; tableName = "+tableName);
                return false;
            }
            return true;
        }
        #endregion
    }
}
