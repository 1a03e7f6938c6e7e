/*
 * Builds and wires the storage objects for one transfer version. The constructor creates a
 * DataBase from the schema and route paths the subclass supplies, hands it to a DataProcessing and
 * an SQLiteProvider, and points NewIdGenerator at the same route file. For three transfer modes it
 * also makes sure the route database file exists. Subclasses implement the GetData, SendData and
 * CheckSendedData steps. Init must run before TryClearOutputFolder, because that method works on
 * the OutputPath that Init sets.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;

using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SQLiteTransport.Realization
{
    public abstract class AbstractVersion
    {
        public delegate void SendInitCompleted();

        protected SQLiteTransport _transport;
        protected DataSet _dbShema;
        protected SQLiteProvider _provider;
        protected DataProcessing _dataProcessing;
        protected bool _isPackageMode;

        public event SendInitCompleted OnSendInitComplete;

        /// <summary>
        /// Lets subclasses signal the end of send initialisation; the null check skips the call
        /// when nobody has subscribed.
        /// </summary>
        protected void RaiseOnSendInitComplete()
        {
            if (OnSendInitComplete != null)
                OnSendInitComplete();
        }

        public DataSet DbSchema
        {
            get
            {
                // The first read takes the schema from Database and caches it, so later reads
                // return that same DataSet.
                if (_dbShema == null)
                    _dbShema = Database.DbSchema;

                return _dbShema;
            }
        }

        protected abstract String _dbSchemeFilePath { get; }
        protected abstract String _localStorageGeneralFilePath { get; }
        protected abstract String _localStorageRouteFilePath { get; }

        /// <summary>
        /// Флаг, показывающий были ли инициализированы объекты для соответствующей версии.
        /// </summary>
        public bool IsInitialized { get; protected set; }

        /// <summary>
        /// Поле, содержащее ссылку на объект, к которому можно обратиться для получения или записи данных в БД.
        /// </summary>
        public DataBase Database
        {
            get;
            private set;
        }

        /// <summary>
        /// Метод, предназначенный для получения данных синхронизации.
        /// </summary>
        /// <param name="objects">Массив идентификаторов объектов синхронизации.</param>
        /// <returns>Массив объектов, подлежащих помещению в буфер передачи.</returns>
        public abstract object GetData(ArrayList objects);

        /// <summary>
        /// Метод, предназначенный для отправки данных синхронизации.
        /// </summary>
        /// <param name="Buffer">Объект передачи данных.</param>
        public abstract bool SendData(object Buffer);

        /// <summary>
        /// Метод, предназначенный для проведения всех необходимых действий на этапе обработки загруженных данных.
        /// </summary>
        public abstract void CheckSendedData();

        /// <summary>
        /// Поле, содержащее признак того, что были переданы все данные.
        /// </summary>
        public bool IsFullDataRead { get; set; }

        public string OutputPath
        {
            get;
            private set;
        }

        public string InputPath
        {
            get;
            private set;
        }

        public AbstractVersion(SQLiteTransport transport, Boolean isPackageMode)
        {
            _transport = transport;
            _isPackageMode = isPackageMode;

            // The abstract path properties are read here, before any derived constructor body
            // runs, so their overrides must not depend on state that body sets. Database is
            // created first because DataProcessing and SQLiteProvider both take it.
            Database = new DataBase(_transport, _dbSchemeFilePath, _localStorageRouteFilePath);
            _dataProcessing = new DataProcessing(_transport, Database, _isPackageMode);
            _provider = new SQLiteProvider(_transport, Database);
            // The field is static, so the version constructed last decides the path for every user
            // of NewIdGenerator.
            NewIdGenerator._dbPath = this._localStorageRouteFilePath;

            // Only these three modes need a local route database; other modes create neither the
            // folder nor the file.
            if (_transport.TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage ||
                _transport.TransferMode == SqliteTransferMode.Mt3Client_To_AccountSystem ||
                _transport.TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client)
            {
                if (!Directory.Exists(Path.GetDirectoryName(_localStorageRouteFilePath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(_localStorageRouteFilePath));

                if (!File.Exists(_localStorageRouteFilePath))
                {
                    // In package mode a missing route file is not created from the general copy;
                    // construction fails with a localized message instead.
                    if (_isPackageMode)
                        throw new InvalidOperationException(OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "Error", true));

                    // Reached only when the destination is absent, so File.Copy never has to
                    // overwrite.
                    File.Copy(_localStorageGeneralFilePath, _localStorageRouteFilePath); // создаем БД у абонента
                }
            }
        }

        public void Init(string inputPath, string outputPath)
        {
            InputPath = inputPath;
            OutputPath = outputPath;
            // Resets the flag so that each run starts as not fully read.
            IsFullDataRead = false;
        }

        /// <summary>
        /// Tries to delete every file directly in OutputPath and logs each failure. It stops and
        /// returns false only when the file that failed matches dbPath exactly. That match is plain
        /// string equality, so dbPath must have the form Directory.GetFiles returns. With dbPath
        /// null, failures are only logged and the result is true. A missing folder is created and
        /// counts as success.
        /// </summary>
        public bool TryClearOutputFolder(string dbPath = null)
        {
            if (Directory.Exists(OutputPath))
            {
                String[] fileNames = Directory.GetFiles(OutputPath);

                foreach (String fileName in fileNames)
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception e)
                    {
                        _transport.Log(LogLevel.Error, String.Format(OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorOnDeletingFile", true), fileName, e.Message));

                        if (fileName == dbPath)
                            return false;
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(OutputPath);
            }

            return true;
        }
    }

}
