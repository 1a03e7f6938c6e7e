using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;

using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;

namespace OBMETRO.SQLiteTransport.Realization
{
    /// <summary>
    /// Accept DOT and dispatch to a specific data source provider
    /// </summary>
    public class Version_3_0 : AbstractVersion
    {
        private List<string> loadedFiles;
        private int _lastLoadedFile = -1;
        private int _lastLoadedBO = -1;

        #region Protected members

        /// <summary>
        /// Initialize a new instance of object
        /// </summary>
        /// <param name="transport">SQLiteTransport instance</param>
        /// <param name="isPackageMode">If false TotalReplication mode</param>
        public Version_3_0(SQLiteTransport transport, bool isPackageMode)
            : base(transport, isPackageMode)
        {
        }
        #endregion

        #region Internals

        protected override string _dbSchemeFilePath
        {
            get
            {
                return Environment.CurrentDirectory + @"\MT\MT_Protocols\GeneralScheme.db3";
            }
        }

        /// <summary>
        /// Путь к файлу шаблона Send-бд 
        /// </summary>
        protected string _dbTemplateSendFilePath
        {
            get
            {
                return Environment.CurrentDirectory + @"\MT\MT_Protocols\template_Send.db3";
            }
        }

        protected override string _localStorageGeneralFilePath
        {
            get
            {
                return Environment.CurrentDirectory + @"\MT\MT_Protocols\LocalStorage.db3";
            }
        }

        protected override string _localStorageRouteFilePath
        {
            get
            {
                return Environment.CurrentDirectory + @"\MT\MT_Protocols\" + ObmetroHelper.ContextString + @"\LocalStorage.db3";
            }
        }
        /// <summary>
        /// Путь к файлу шаблона FullSend-бд 
        /// </summary>
        protected string _dbTemplateFullSendFilePath
        {
            get
            {
                return Environment.CurrentDirectory + @"\MT\MT_Protocols\template_FullSend.db3";
            }
        }
        #endregion

        #region Implemented Methods

        public override object GetData(ArrayList objects)
        {
            if (!IsInitialized)
            {
                //Получение и проверка файлов на наличие бд и базы-образца
                loadedFiles = new List<string>(Directory.GetFiles(InputPath));
                // The input folder must contain a file named DestDBName plus DestDBExtension.
                // Otherwise the method logs an error and returns null without marking itself
                // initialized, so the next call checks again.
                string db3File = Path.Combine(InputPath, SQLiteTransportSettings.Instance.DestDBName + SQLiteTransportSettings.Instance.DestDBExtension);

                if (loadedFiles.Count == 0)
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "errorGettingFilesFromInputDirectory") + InputPath);
                    return null;
                }

                if (!File.Exists(db3File))
                {
                    _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "errorGettingSQLiteFileFromInputDirectory") + InputPath);
                    return null;
                }

                // The database file is moved to the end of the list so plain files are handed out
                // before any business objects are read from the database.
                loadedFiles.RemoveAll(obj => obj == db3File);
                loadedFiles.Add(db3File);

                // добавление файлов, если они есть, из определённой папки
                if (!string.IsNullOrEmpty(SQLiteTransportSettings.Instance.InputAdditionalFilesFolder))
                {
                    if (Directory.Exists(Path.Combine(InputPath, SQLiteTransportSettings.Instance.InputAdditionalFilesFolder)))
                    {
                        foreach (string xfile in Directory.GetFiles(Path.Combine(InputPath, SQLiteTransportSettings.Instance.InputAdditionalFilesFolder)))
                        {
                            if (!xfile.EndsWith(SQLiteTransportSettings.Instance.DestDBExtension))
                            {
                                // Additional files are inserted at the front, ahead of both the
                                // input-folder files and the database. Files ending in the
                                // database extension are skipped so that only one file is read as
                                // the database.
                                loadedFiles.Insert(0, xfile);
                            }
                        }
                    }
                }

                Database.InitDestDB(db3File);

                _lastLoadedFile = 0;
                _lastLoadedBO = 0;
                IsInitialized = true;
            }
            // Resumable cursor: each call continues from the saved file and business-object
            // positions and returns at most one result, so the caller calls repeatedly until null
            // comes back.
            for (int fileIndex = _lastLoadedFile; fileIndex < loadedFiles.Count; fileIndex++)
            {
                // Если файл из бд
                if (Path.GetExtension(loadedFiles[fileIndex]) == SQLiteTransportSettings.Instance.DestDBExtension)
                {
                    // Если нужно получить полные данные - возвращается представление всего содержания
                    if (IsFullDataRead)
                    {
                        // The counter is advanced before returning, so the next call skips this
                        // database file. With full-data reading, the whole file is therefore
                        // returned in one call.
                        _lastLoadedFile++;
                        return _provider.ReadFullData();
                    }

                    // Only the first ReadObject in this call passes true to the performance log.
                    bool isFirstReadingBO = true;                    
                    // Для каждого БО
                    for (int boIndex = _lastLoadedBO; boIndex < objects.Count; boIndex++)
                    {
                        // если БО последний в списке
                        if (boIndex == objects.Count - 1)
                        {
                        	// When the last business object is reached, the file cursor moves on,
                        	// so a later call does not read this file again. _lastLoadedBO is
                        	// never reset, so a second database file in the list would start from
                        	// the saved business-object index.
                        	_lastLoadedFile++;
                        }
                        // The counter is advanced before reading, so a business object whose read
                        // returns null is not retried on the next call.
                        _lastLoadedBO++;
                        LogAdapter.LogPerformance(PerformanceStatus.Start, "ReadObject", String.Format("Чтение БО '{0}' из бд МТ3.", ((BusinessObject)objects[boIndex]).Name), isFirstReadingBO);
                        DataSet resultBO = _provider.ReadObject((BusinessObject)objects[boIndex]);
                        LogAdapter.LogPerformance(PerformanceStatus.Finish, "ReadObject", String.Format("Чтение БО '{0}' из бд МТ3.", ((BusinessObject)objects[boIndex]).Name));
                        if (resultBO != null)
                        {
                            return resultBO;
                        }
                        isFirstReadingBO = false;
                    }
                }
                else //Если файл нужно просто отправить
                {
                    // In DirectCopyFileByName mode, non-database files are skipped without being
                    // returned, and the loop continues with the next file.
                    _lastLoadedFile++;
                    if (_transport.TransferMode != SqliteTransferMode.Mt3Client_To_Mt2)
                    {
                        return loadedFiles[fileIndex];
                    }
                }
            }
            return null;
        }

        public override bool SendData(object buffer)
        {
            // Инициализация БД-образца
            if (_transport.TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client ||
               _transport.TransferMode == SqliteTransferMode.Chicago_To_Mt3Client ||
               _transport.TransferMode == SqliteTransferMode.Mt2_To_Mt3Client)
            {
                // Инициализация БД-образца
                if (!IsInitialized)
                {
                    _transport.Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "CreatingNewDB3FromEmpty"));

                    // Если возвращен false - пакет принимался ранее
                    string sendFile = Path.Combine(OutputPath, SQLiteTransportSettings.Instance.DestDBName + SQLiteTransportSettings.Instance.DestDBExtension);
                    // A false result means the package was already received earlier, so nothing is
                    // sent and the folder is left as it is.
                    if (!base.TryClearOutputFolder(sendFile))
                        return false;

                    // Копирование файла-шаблона в файл, по которому будет осуществляться отправка-генерация данных
                    if (!_isPackageMode)
                    {
                        //Копирование шаблона в папку передачи до мт
                        File.Copy(_dbTemplateFullSendFilePath, sendFile, true);

                        //Копирование файла-доп. хранилища в папку передачи
                        string emptyDB = Path.Combine(OutputPath, Path.GetFileName(SQLiteTransportSettings.Instance.EmptyDBName + SQLiteTransportSettings.Instance.EmptyDBExtension));
                        File.Copy(_dbTemplateSendFilePath, emptyDB, true);
                    }

                    //Путь к файлу шаблона
                    string sendTemplate = _isPackageMode ? _dbTemplateSendFilePath : _dbTemplateFullSendFilePath;
                    //Создание подключения к бд и его инициализация
                    Database.InitDestDB(sendFile, _isPackageMode, sendTemplate);
                
                    IsInitialized = true;

                    // Событие, наступившее после инициализации базы для отправки данных в МТ
                    RaiseOnSendInitComplete();
                }
            }

            // Если TotalReplication - копирование из локального хранилища
            if (_transport.TransferMode == SqliteTransferMode.LocalStorage_To_Mt3Client)
            {
                LogAdapter.LogPerformance(PerformanceStatus.Start, "Get_obmetroTablesToSend", "Подготовка к пересылке данных из локального хранилища в МТ3.", true);

                // Для каждой таблицы в структуре ЛХ
                DataTable dtTables = Database.DbCommands.GetTableForQuery(@"select * from obmetroTablesToSend");
                // A clone of the schema with no rows; each listed table is filled into it
                // separately.
                DataSet dsDB = Database.DbSchema.Clone();
                foreach (DataRow drTable in dtTables.Rows)
                {
                    string tableName = drTable[0].ToString();
                    // The name is wrapped in brackets with "]" doubled, so a table name containing
                    // "]" still forms a valid identifier. For example, a]b becomes [a]]b].
                    string quotedTableName = "[" + tableName.Replace("]", "]]") + "]";

                    // Получение из ЛХ данных, версия которых > 1
                    string sqlQuery = string.Format("select * from {0} where {0}.ReplicationVerstamp > {1}",
                        quotedTableName, Database.CurrentVerstamp);

                    // Только для режимов, отличных от ПРО (ПРО и ТПО уже имеет из бд ЛХ данные об удалении) - добавляем данные об удалении(поле deleted)
                    if (!_isPackageMode && dsDB.Tables[tableName].Columns.Contains("deleted"))
                    {
                        sqlQuery += string.Format(" and {0}.deleted = 0", quotedTableName);
                    }
                    // Заполнение структуры данными из запроса
                    dsDB.EnforceConstraints = false;
                    dsDB.Tables[tableName].Merge(Database.DbCommands.GetTableForQuery(sqlQuery), true);

                    DataTable tableSchema = Database.GetTableSchema(tableName);
                    // Подстановка null полей
                    foreach (DataRow dr in dsDB.Tables[tableName].Rows)
                    {
                        foreach (DataColumn dc in dsDB.Tables[tableName].Columns)
                        {
                            // For non-nullable columns that arrive as DBNull, a value is
                            // substituted from the table schema before constraints are checked
                            // again.
                            if ((dr[dc] == DBNull.Value) && (!dc.AllowDBNull))
                            {
                                Database.ResolveNullValue(dr, dc.ColumnName, tableSchema);
                            }
                        }
                    }
                    dsDB.EnforceConstraints = true;
                }
                LogAdapter.LogPerformance(PerformanceStatus.Finish, "Get_obmetroTablesToSend", "Подготовка к пересылке данных из локального хранилища в МТ3.", false);

                LogAdapter.LogPerformance(PerformanceStatus.Start, "provider_SendData", "Отправка данных из локального хранилища в МТ3.");
                _provider.SendData(dsDB, _isPackageMode);
                LogAdapter.LogPerformance(PerformanceStatus.Finish, "provider_SendData", "Отправка данных из локального хранилища в МТ3.");

                // Обновление верстамины отправки
                if (Database.SentVerstamp == Database.CurrentVerstamp)
                    Database.UpdateSentVerstamp(Database.CurrentVerstamp + 1);

                return true;
            }

            if (buffer is String)
            {
                // Устанавливаем путь для дополнительных файлов
                var additionalFilesPath = SQLiteTransportSettings.Instance.OutputAdditionalFilesFolder;

                // The extra-files subfolder is created before any copy. If the setting is empty,
                // Path.Combine below resolves to OutputPath itself.
                if (!string.IsNullOrEmpty(additionalFilesPath))
                {
                    if (!Directory.Exists(Path.Combine(OutputPath, additionalFilesPath)))
                    {
                        Directory.CreateDirectory(Path.Combine(OutputPath, additionalFilesPath));
                    }
                }

                //Проверка на то, является ли буфер картинкой
                if (global::SharedInterfaces.Realization.ImageValidator.IsImageFile(buffer.ToString()))
                {
                    //Отправка файла
                    File.Copy(buffer.ToString(), Path.Combine(OutputPath, additionalFilesPath, Path.GetFileName(buffer.ToString())), true);
                }
                else
                {
                    File.Copy(buffer.ToString(), Path.Combine(OutputPath, Path.GetFileName(buffer.ToString())), true);
                }

                _transport.Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "EndCopyngExternalFileToMT"), Path.GetFileName(buffer.ToString())));
            }
            else if (buffer is DataSet)
            {
                // Вставка данных из пакета
                _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "StartInsertingDataMT"));
                // This commits whatever transaction is open before InsertData starts its own, so
                // earlier work is not included in a rollback of this package.
                Database.DbCommands.CommitTrans();
                bool isSucceed = InsertData((DataSet)buffer);

                if (!isSucceed)
                {
                    return false;
                }
                _transport.Log(LogLevel.Info, ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "EndInsertingDataMT"));
            }
            else
            {
                // Only string file paths and DataSet values are accepted. A null buffer reaches
                // this line and throws NullReferenceException on ToString instead of
                // ArgumentException.
                throw new ArgumentException(String.Format("Invalid argument. This type is not suported: {0}.", buffer.ToString()));
            }
            return true;
        }

        public override void CheckSendedData()
        {
            //Если это пакетная репликация - идём до верхней БО, чистим папку, копируем туда шаблон пакета
            if ((!IsInitialized) && (_isPackageMode))
            {
                //Если вернулся false - была отправка данных в верхнюю БО
                string sendFile = Path.Combine(OutputPath, SQLiteTransportSettings.Instance.DestDBName + SQLiteTransportSettings.Instance.DestDBExtension);
                // Initialization happens only when clearing the folder succeeds. Otherwise
                // IsInitialized stays false and the next call tries again.
                if (base.TryClearOutputFolder(sendFile))
                {
                    //Инициализация файла для отправки
                    Database.InitDestDB(sendFile, _isPackageMode, _dbTemplateSendFilePath);
                    IsInitialized = true;
                }
            }
        }

        #endregion

        #region  Private Classes

        private string GetMainTableName(object buffer)
        {
            // The MainTable extended property is required; if it is missing, ToString throws. The
            // name is matched case-insensitively, and the table's actual casing is returned. If no
            // table matches, the method returns null.
            string mainBOTable = ((DataSet)buffer).ExtendedProperties["MainTable"].ToString();
            foreach (DataTable dataTable in ((DataSet)buffer).Tables)
            {
                if (dataTable.TableName.ToLower() == mainBOTable.ToLower())
                {
                    return dataTable.TableName;
                }
            }

            return null;
        }

        /// <summary>
        /// Добавление полученных данных 
        /// </summary>
        /// <param name="buffer">Полученные данные, представленные DataSet'ом</param>
        private bool InsertData(DataSet buffer)
        {
            // попытка отмены отката если менеджер транзакций переведен в состояние отката
            Database.DbCommands.BeginTransaction();
            try
            {

                //Если репликация - предварительное слияние и обработка данных
                if (_transport.TransferMode == SqliteTransferMode.AccountSystem_To_LocalStorage)
                {
                    //Предварительный обработчик данных

                    _dataProcessing.PreProcessData(buffer);
                    LogAdapter.LogPerformance(PerformanceStatus.Start, "InsertData_PreMergeData", "Предварительный мерж данных.", true);
                    // In package replication, order matters: pre-processing, then merging, then
                    // processing, then the final insert. A failed step rolls back the transaction and
                    // returns false. An exception also rolls back the transaction and is rethrown.
                    if (!_provider.MergeData(buffer))
                    {
                        Database.DbCommands.RollbackTrans();
                        return false;
                    }
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "InsertData_PreMergeData", "Предварительный мерж данных.");

                    LogAdapter.LogPerformance(PerformanceStatus.Start, "InsertData_ProcessData", "Обработка данных.");
                    if (!_dataProcessing.ProcessData(buffer))
                    {
                        Database.DbCommands.RollbackTrans();
                        return false;
                    }
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "InsertData_ProcessData", "Обработка данных.");
                }
                else if (_transport.TransferMode == SqliteTransferMode.Chicago_To_Mt3Client)
                {
                    LogAdapter.LogPerformance(PerformanceStatus.Start, "InsertData_ProcessData", "Обработка данных.", true);
                    //Если передача данных к учётным системам                
                    _dataProcessing.ProcessDataFromDb(buffer, OutputPath);
                    LogAdapter.LogPerformance(PerformanceStatus.Finish, "InsertData_ProcessData", "Обработка данных.");
                }

                //Окончательная вставка данных в БД
                if (!_provider.SendData(buffer, _isPackageMode))
                {
                    Database.DbCommands.RollbackTrans();
                    return false;
                }
                Database.DbCommands.CommitTrans();
                return true;
            }
            catch
            {
                Database.DbCommands.RollbackTrans();
                throw;
            }
        }

        /// <summary>
        /// Метод для получения DataSet'а, который содержит корневую строку БО и её дочерние строки
        /// с копированием их данных из ДатаСета. Это аддитивный метод-дополнение.
        /// </summary>
        /// <param name="ds">ДатаСет - содержащий данные всех бо</param>
        /// <param name="dr">ДатаРоу из ds, служащая корнем</param>
        /// <returns>ДатаСет, содержащий БО, соответствующий переданной корневой ДатаРоу, и его дочерние строки</returns>
        public DataSet GetObjectByMainRow(DataSet ds, DataRow dr)
        {
            //Создается структура ДатаСета, экземпляр которого будет возвращаться методом
            DataSet dsGettingBOByRoot = ds.Clone();

            //Берется корневая ДатаРоу, от которой будут собираться бизнес объекты
            DataRow[] arRows = { dr };

            //Копируются строки корневой таблицы
            CopyRowsFromRoot(dsGettingBOByRoot, arRows);

            //Копируются атрибуты для атрибутов-значений
            CopyAttributseForAttributtesValus(ds, dsGettingBOByRoot);

            return dsGettingBOByRoot;
        }

        void CopyAttributseForAttributtesValus(DataSet ds, DataSet bo)
        {
            // The check is made on the source DataSet, but rows are read from the target. Both
            // tables are expected in the clone because it is made with ds.Clone().
            if (!ds.Tables.Contains("refAttributesValues") || !ds.Tables.Contains("refAttributes"))
                return;

            foreach (DataRow drCurAttribVal in bo.Tables["refAttributesValues"].Rows)
            {
                object attribID = drCurAttribVal["idAttribute"];
                if (attribID != null && attribID != DBNull.Value)
                {
                    DataColumn[] pk = { bo.Tables["refAttributes"].Columns["id"] };
                    // The primary key is set on id so Rows.Contains can find attributes that were
                    // already copied.
                    bo.Tables["refAttributes"].PrimaryKey = pk;

                    //уже есть такой атрибут - пропускаем    
                    long intAttribID = (long)attribID;
                    if (bo.Tables["refAttributes"].Rows.Contains(intAttribID))
                        continue;

                    // Only the first matching attribute row is imported. If none is found, the
                    // attribute is skipped.
                    DataRow[] foundRows = ds.Tables["refAttributes"].Select(" id = " + intAttribID);
                    if (foundRows.Length > 0)
                    {
                        bo.Tables["refAttributes"].ImportRow(foundRows[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Копирует строки и все их дочерние строки из источника в ДатаСет-приемник
        /// </summary>
        /// <param name="bo">ДатаСет-приемник, содержащий в себе копию корневой строки и её дочерних строк после работы метода</param>
        /// <param name="arRows">Массив строк, откуда будет осуществляться копирование</param>
        void CopyRowsFromRoot(DataSet bo, DataRow[] arRows)
        {
            // Для всех элементов корневого массива строк БО
            foreach (DataRow drRoot in arRows)
            {
                // Задается ключ для корневой таблицы ДатаСета
                DataColumn[] pk = { bo.Tables[drRoot.Table.TableName].Columns["id"] };
                bo.Tables[drRoot.Table.TableName].PrimaryKey = pk;

                // Если ДатаСет не содержит такой строки, осуществляется дальнейшее копирование данной корневой строки и всех её дочерних строк
                if (!bo.Tables[drRoot.Table.TableName].Rows.Contains(drRoot["id"]))
                {
                    bo.Tables[drRoot.Table.TableName].ImportRow(drRoot);

                    // Для всех ДатаРелейшнов текущей корневой строки
                    foreach (DataRelation dr in drRoot.Table.ChildRelations)
                    {
                        // Self-relations are skipped, so child rows in the same table as their
                        // parent are not copied by this walk.
                        if (dr.ChildTable != dr.ParentTable)
                        {
                            // Производится копирование дочерних строк корневой строки
                            DataRow[] foundRows = drRoot.GetChildRows(dr);
                            if (foundRows.Length > 0)
                                CopyRowsFromRoot(bo, foundRows);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
