/*
 * Serves as the shared base for readers that load one business object into a DataSet and then
 * clean it before import. Derived readers implement Init(object, string), ReadObject and
 * CurrentBOName. The protected Init(object) validates the schema DataSet, strips the dataset-name
 * prefix from its table names, prepares the processing context and stores the schema in _busObj.
 * The other methods work on _returnObj, whose first table holds the main rows and whose other
 * tables hold child rows linked by relations; they read its SyncObject and MainTable extended
 * properties and the schema's SyncGroup. FilterDoubles, CheckForDateFormat, FilterOnlyNew and
 * FilterByHash delete rows and call AcceptChanges, while CheckCode and CheckFieldHasValue only log
 * or return a verdict. FilterOnlyNew keeps codes in _loadDataTable across calls until Close clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using OBMETRO.SharedInterfaces;
using OBMETRO.SharedInterfaces.Realization;
using System.Globalization;
using System.Threading;
using SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    /// <summary>
    /// Отвечает за чтение выгруженной бизнесобъекта и сохранение его в дата-сет
    /// </summary>
    abstract internal class ObjectReader
    {
        #region Fields
        /// <summary>
        /// Schema DataSet of the business object, set by Init(object) after validation and cleared
        /// by Close. FilterByHash reads its DataSetName and its SyncGroup, GroupReplRule and
        /// MainTable extended properties.
        /// </summary>
        protected DataSet _busObj;
        /// <summary>
        /// Owning transport, used for logging, settings, the current mode and every database
        /// request in this class.
        /// </summary>
        protected SyncTransport _transport;
        /// <summary>
        /// Таблица для загрузки.
        /// </summary>
        protected DataTable _loadDataTable;
        #endregion

        #region Properties

        /// <summary>
        /// Готовый объект (обработанное бизнесобъекта)
        /// </summary>
        protected DataSet _returnObj;

        /// <summary>
        /// Created on the first Init(object) call and reused afterwards; each Init re-initialises
        /// it with the current business-object name.
        /// </summary>
        protected DataProcessingContext _processingContext;

        /// <summary>
        /// Размер пакета с данными
        /// </summary>
        private int _packageSize = 10;

        /// <summary>
        /// Number of records per data package; 10 unless set.
        /// </summary>
        public int PackageSize
        {
            get {return _packageSize;}
            set { _packageSize = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="transport">Транспорт-родитель</param>
        public ObjectReader(SyncTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Возвращает имя текущего бизнес-объекта
        /// </summary>
        /// <returns></returns>
        public abstract string CurrentBOName();

        /// <summary>
        /// Открывает чтение соответсвующего объекта их источника
        /// </summary>
        /// <param name="BisObject">схема с объектом</param>
        /// <param name="sourcePath">путь к источнику, либо к БД - источнику</param>
        /// <returns>наличие ошибок при открытии (как обработанных, так и необработанных)</returns>
        public abstract bool Init(object BisObject, string sourcePath);

        /// <summary>
        /// Загружает данные из локального хранилища
        /// </summary>
        /// <returns></returns>
        public abstract DataSet ReadObject();

        /// <summary>
        /// Метод закрывает объект
        /// </summary>
        /// <returns></returns>
        public virtual bool Close()
        {
            // Drops the schema and the cached code table, so the next FilterOnlyNew call reloads
            // codes from the database; _returnObj and the processing context are kept.
            _busObj = null;
            _loadDataTable = null;
            return true;
        }
	
        /// <summary>
        /// Инициализирует объект для закрузки данных
        /// </summary>
        /// <param name="BisObject">схема с объектом</param>
        protected bool Init(object BisObject)
        {
            // A null schema, an empty table set or an unnamed first table logs an error and
            // returns false; nothing is stored then, so _busObj keeps its previous value.
            if (BisObject == null)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "SchemaOfBussinesObjectIsNull"));
                return false;
            }
            if (((DataSet)BisObject).Tables.Count == 0)
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "schemaOfBussinesobjectIsEmpty"));
                return false;
            }
            if (((DataSet)BisObject).Tables[0].TableName == "")
            {
                _transport.Log(LogLevel.Error, ResourcesManager.Instance().GetMember("solriTor", "NameOfBussinesObjectIsEmpty"));
                return false;
            }
            _busObj = (DataSet)BisObject;
            // Удалим в именах таблиц имена объектов
            foreach (DataTable table in _busObj.Tables)
            {
                // Strips a leading DataSetName prefix plus one separator character: with
                // DataSetName 'order', the table 'order_item' becomes 'item', while 'order' itself
                // and tables not starting with the name stay unchanged.
                int index = table.TableName.IndexOf(_busObj.DataSetName);
                if (index != -1 && index == 0 && table.TableName.Length > _busObj.DataSetName.Length)
                    table.TableName = table.TableName.Substring(_busObj.DataSetName.Length + 1);
            }
            // The context is created once and then only re-initialised for the current object.
            if (_processingContext == null)
            {
                _processingContext = new DataProcessingContext(_transport);
            }
            _processingContext.Init(_busObj.DataSetName);
            return true;
        }

        /// <summary>
        /// Удаляет повторяющиеся объекты
        /// </summary>
        protected void FilterDoubles()
        {
            // Does nothing before a result exists and for the 'classifiers' object.
            if (_returnObj == null) {return;}

            // не надо забивать БУ дублями
            if (_returnObj.DataSetName.Equals("classifiers"))
                return;
            // Prefers 'outercode' over 'code'; when the first table has neither, no filtering
            // happens.
            string codeColumn = null;
            // ключ по коду внешнему, если есть
            if (_returnObj.Tables[0].Columns.Contains("outercode"))
                codeColumn = "outercode";
            else 
                if (_returnObj.Tables[0].Columns.Contains("code"))
                    codeColumn = "code";

            if (codeColumn != null)
            {
                LogAdapter.LogPerformance(PerformanceStatus.Start, "XMLReader_FilterDoubles", "Отсекаем дубли по внешнему коду");
                // Groups the main-table rows by lower-cased code, so codes differing only in
                // letter case count as duplicates.
                Dictionary<string, List<DataRow>> d_dict = new Dictionary<string, List<DataRow>>();
                DataTable dtReceived = _returnObj.Tables[0];
                // если документ перегружается повторно
                List<DataRow> rowsToDelete = new List<DataRow>();
                for (int i = 0; i < dtReceived.Rows.Count; i++)
                {
                    DataRow r = dtReceived.Rows[i];
                    string key = (string)r[codeColumn];
                    if (!d_dict.ContainsKey(key.ToLower()))
                        d_dict.Add(key.ToLower(), new List<DataRow>());
                    d_dict[key.ToLower()].Add(r);
                }
                foreach (var obj in d_dict)
                    if (obj.Value.Count > 1)
                    {
                        // Every row but the last in each group is queued and logged once, so the
                        // most recently read occurrence wins. Example: codes 'A1', 'a1', 'A1' form
                        // one group of three; the first two rows are deleted and the third stays.
                        for (int i = 0; i < obj.Value.Count - 1; i++)
                        {
                            rowsToDelete.Add(obj.Value[i]);
                            _transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ObjectIsRepeated"), obj.Key));
                        }
                    }

                // удаление дубликатов
                foreach (DataRow delRow in rowsToDelete)
                    delRow.Delete();
                // Commits the deletions so the removed rows leave the table before any later
                // filter runs.
                _returnObj.AcceptChanges();

                LogAdapter.LogPerformance(PerformanceStatus.Finish, "XMLReader_FilterDoubles", "Отсекаем дубли по внешнему коду");
            }
        }

        /// <summary>
        /// Проверяет формат даты
        /// </summary>
        /// <param name="row">Дата строки</param>
        /// <param name="column">Вставляемый столбец</param>
        /// <param name="syncTable">Таблица из синхронизации</param>
        /// <param name="delRows">Список на удаление</param>
        /// <param name="dataFormat">массив форматов даты</param>
        private void CheckForDateFormatForNestedTables(string tableName, DataRow row, DataColumn column, SyncTable syncTable, List<DataRow> delRows, string[] dataFormat)
        {
            // Walks the sync description tree recursively: only the node whose XMLName equals
            // tableName has its fields checked, and only a field whose XMLName equals the column
            // name and whose type is 'DateTime' triggers parsing.
            SyncTableFields fields = syncTable.Fields;
            SyncTables tables = syncTable.Tables;
            if (fields.Count > 0 && syncTable.XMLName.Equals(tableName))
            {
                foreach (SyncTableField field in fields)
                {
                    if (column.ColumnName.Equals(field.XMLName) && field.FildDataType != null)
                        if (field.FildDataType.Equals("DateTime"))
                            if (!string.IsNullOrEmpty(row[column.ColumnName].ToString()))
                            {
                                System.DateTime date;
                                // Parses with the invariant culture against each configured
                                // format. A value matching none is logged with the expected format
                                // and queued for deletion, a match replaces the text with the
                                // parsed DateTime in the row, and empty values are skipped.
                                bool isDate = DateTime.TryParseExact(row[column.ColumnName].ToString(), dataFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                                if (!isDate)
                                {
                                    // The message names the registers format when the business
                                    // object is among the transport's register objects (compared
                                    // ignoring case), otherwise the general sync date format.
                                    string dateFormat = _transport.RegistersObjects.Any(c => c.Equals(_returnObj.DataSetName, StringComparison.OrdinalIgnoreCase)) ? Settings.Instance<SyncTransportSettings>().SyncDateFormatForRegisters.ToString() : Settings.Instance<SyncTransportSettings>().SyncDateFormat.ToString();
                                    _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "CheckForDateFormat"),
                                                   row[column.ColumnName], dateFormat, _returnObj.DataSetName, tableName));
                                    delRows.Add(row);
                                }
                                else
                                {
                                    row[column.ColumnName] = date;
                                }
                            }
                }
            }
            if (tables.Count > 0)
            {
                // Descends only into child nodes that have nested tables or fields, or whose
                // XMLName matches tableName; a node's fields are still checked only when it has
                // any.
                foreach (SyncTable table in tables.Where(table => table.Tables.Count != 0 || table.Fields.Count != 0 || tableName.Equals(table.XMLName)))
                {
                    CheckForDateFormatForNestedTables(tableName, row, column, table, delRows, dataFormat);
                }
            }
        }


        /// <summary>
        /// Проверяет формат присланной в Транспорт даты
        /// </summary>
        protected void CheckForDateFormat()
        {
            // Returns early when nothing was read; otherwise the SyncObject extended property of
            // _returnObj must be present.
            if (_returnObj == null) return;

            LogAdapter.LogPerformance(PerformanceStatus.Start, "XMLReader_CheckForDateFormat", "Проверка формата даты");
            SyncObject Object = (SyncObject)_returnObj.ExtendedProperties["SyncObject"];
            List<DataRow> delRows = new List<DataRow>();
            // Register objects use their own list of accepted date formats, all other objects the
            // general list.
            string[] dataFormat = _transport.RegistersObjects.Any(c => c.Equals(_returnObj.DataSetName, StringComparison.OrdinalIgnoreCase)) ? Settings.Instance<SyncTransportSettings>().GetDateFormatForRegs() : Settings.Instance<SyncTransportSettings>().GetDateFormat();
            // The thread culture is replaced for the scan and restored in finally even if a check
            // throws.
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // A fresh copy of the current culture without user overrides, whose number and
                // currency decimal separators both come from the transport settings.
                CultureInfo ci = new CultureInfo(CultureInfo.CurrentCulture.Name, false);
                string decimalSeparator = _transport.SettingsGetUniqueInstance().GetDecimalSeparator();
                ci.NumberFormat.NumberDecimalSeparator = decimalSeparator;
                ci.NumberFormat.CurrencyDecimalSeparator = decimalSeparator;

                Thread.CurrentThread.CurrentCulture = ci;
                foreach (DataTable TXTTable in _returnObj.Tables)
                {
                    string[] tableNameSplitted = TXTTable.TableName.Split('_');
                    // Dataset tables are matched against the description by their last
                    // underscore-separated segment: 'order_item' is matched as 'item', and a name
                    // without an underscore is used as it is.
                    string table = tableNameSplitted.Length > 1 ? tableNameSplitted[tableNameSplitted.Length - 1] : TXTTable.TableName;
                    foreach (DataRow row in TXTTable.Rows)
                    {
                        foreach (DataColumn column in TXTTable.Columns)
                        {
                            // Every column of every row is checked against the whole description
                            // tree, starting at its root table.
                            CheckForDateFormatForNestedTables(table, row, column, Object.Table, delRows, dataFormat);
                        }
                    }
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oldCulture;
            }
            // Rows are deleted only after the scan so the row collections are not changed while
            // being enumerated.
            foreach (DataRow row in delRows)
            {
                row.Delete();
            }
            _returnObj.AcceptChanges();
            LogAdapter.LogPerformance(PerformanceStatus.Finish, "XMLReader_CheckForDateFormat", "Проверка формата даты");
        }

	
        /// <summary>
        /// Отсекает старые объекты
        /// </summary>
        protected void FilterOnlyNew()
        {
            // Requires a 'code' column in the main table and the MainTable extended property; if
            // either is missing only a warning is logged and no rows are removed.
            if (_returnObj.Tables[0].Columns.Contains("code"))
            {
                if (_returnObj.ExtendedProperties["MainTable"] != null)
                {
                    string[] fields;
                    // On the first call the main table is requested with "outercode" and "name",
                    // or with "outercode" only if it has no "name" column.
                    if (_loadDataTable == null)
                    {
                        fields = new string[] { "code", "name" };
                        
                        // The fields list matches the columns requested for _loadDataTable, so the
                        // later Merge adds the new codes, and names when present, in the same
                        // shape.
                        if ((bool)_transport.IfTableHasColumn((string)_returnObj.ExtendedProperties["MainTable"], "name"))
                        {
                            _loadDataTable = (DataTable)_transport.RequestTable((string)_returnObj.ExtendedProperties["MainTable"], new string[] { "outercode", "name" });
                        }
                        else
                        {
                            fields = new string[] { "code" };
                            _loadDataTable = (DataTable)_transport.RequestTable((string)_returnObj.ExtendedProperties["MainTable"], new string[] { "outercode" });
                        }
                    }
                    else
                    {
                        // On later calls the loaded table is kept, and only the codes are merged
                        // from the new package.
                        fields = new string[] { "code" };
                    }

                    // добавлен отсеч по существованию, т.к. документы так себя не очищают
                    DataTable dtReceived = _returnObj.Tables[0];

                    // A received row is dropped when its code already exists in the loaded table,
                    // unless the stored row is marked as waiting by its name; in that case the
                    // received row is kept.
                    List<DataRow> rowsToDelete = new List<DataRow>();
                    foreach (DataRow r in dtReceived.Rows)
                    {
                        // Single quotes are doubled to escape them inside the Select filter
                        // literal, so the code O'K is searched as 'O''K'.
                        DataRow[] rows = _loadDataTable.Select("outercode = '" + r["code"].ToString().Replace("'", "''") + "'");
                        if (rows.Length > 0 && IsNotWaitRow(rows[0]))
                        {
                            rowsToDelete.Add(r);
                        }
                    }
                    foreach (DataRow r in rowsToDelete)
                        r.Delete();

                    // забиваем временное хранилище только что лежащее в загрузке
                    DataView viewTemp = new DataView(dtReceived);
                    // The view shows only current rows, so the rows just deleted are excluded and
                    // only codes that will be imported reach the cache; the column is then renamed
                    // to match the cached 'outercode'.
                    DataTable selectedTable = viewTemp.ToTable(false, fields);
                    selectedTable.Columns["code"].ColumnName = "outercode";
                    
                    // Merging into the cache lets later packages treat these codes as already
                    // present, until Close clears the cache.
                    _loadDataTable.Merge(selectedTable);

                    _returnObj.AcceptChanges();
                }
                else
                    _transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "NotFoundMainTable"));
            }
            else
                _transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "ObjectNotCountainsField"));
        }

        /// <summary>
        /// Проверяет можно ли очищать данные
        /// </summary>
        /// <param name="row">строка, с которой будет произдена проверка</param>
        /// <returns></returns>
        protected bool IsNotWaitRow(DataRow row)
        {
            // Rows without a 'name' column can always be cleared; otherwise only those whose name
            // differs from the waiting marker.
            if (!row.Table.Columns.Contains("name"))
            {
                return true;
            }
            return row["name"].ToString() != ObmetroDataHelper.WaitNameRow;
        }

        /// <summary>
        /// Validates a row's code: 'outercode' is preferred over 'code', an empty or DBNull value
        /// is rejected after logging every column value of the row, a value longer than the
        /// transport's outercode length is rejected, and a row with neither column passes. Example:
        /// with a length of 10, the 11-character code 'ABCDEFGHIJK' returns false.
        /// </summary>
        public bool CheckCode(DataRow dataRow)
        {
            DataColumn col;
            if (dataRow.Table.Columns.Contains("outercode"))
                col = dataRow.Table.Columns["outercode"];
            else if (dataRow.Table.Columns.Contains("code"))
                col = dataRow.Table.Columns["code"];
            else
                col = null;

            if (col != null) 
            {
                int outercodeMaxlenght = _transport.GetOutercodeLength();
                if (dataRow[col] == DBNull.Value || dataRow[col].ToString() == string.Empty)
                {
                    _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "FieldValueCodeIsEmpty"), col.ColumnName.ToLower()));
                    foreach (DataColumn debugCol in dataRow.Table.Columns)
                    {
                        // Each value is logged on its own line, and a failing read is logged with
                        // an empty value, so one bad column does not stop the dump.
                        try
                        {
                            _transport.Log(LogLevel.Warn, dataRow.Table.TableName + "[" + debugCol.ColumnName + "] = " + dataRow[debugCol.ColumnName]);
                        }
                        catch
                        {
                            _transport.Log(LogLevel.Warn, dataRow.Table.TableName + "[" + debugCol.ColumnName + "] = ");
                        }
                    }
                    return false;
                }
                else if (dataRow[col].ToString().Length > outercodeMaxlenght)
                {
                    _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "FieldValueCodeIsTooLong"), dataRow[col].ToString(), col.ColumnName.ToLower(), outercodeMaxlenght));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Фильтрация по полю hash
        /// </summary>
        internal void FilterByHash()
        {
            // Hash filtering is skipped in initial import mode.
            if (_transport.CurrentDeMode == DEMode.InitialImport)
            {
                return;
            }

            bool isDoc = ((SyncGroup)_busObj.ExtendedProperties["SyncGroup"]).Name == "documents";  // Выполняется перед синхронизацией или инициализацией.
            bool isRef = ((SyncGroup)_busObj.ExtendedProperties["SyncGroup"]).Name == "references"
                         && (!_returnObj.DataSetName.Equals("classifiers", StringComparison.OrdinalIgnoreCase)  // Удаление в течение синхронизации.
                             || _returnObj.ExtendedProperties.ContainsKey("deleteInTypeSet"));                  // Удаление в конце синхронизации (deleteAfterSynchronize persist-документа).
            // Only documents and the qualifying references are filtered; other groups return
            // unchanged.
            if (!isDoc && !isRef)
            {
                return;
            }

            // Without a hash column in the outercodes table there is nothing to compare against,
            // so only a warning is logged.
            if (!_transport.IsHashInOutercodesTable)
            {
                _transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("solriTor", "TableRefOutercodesMissingColumnHash"));
                return;
            }

            // Unlike FilterDoubles, 'code' is preferred here over 'outercode'; with neither the
            // method returns before doing any work.
            string codeColumn = null;
            // ключ по коду внешнему, если есть
            if (_returnObj.Tables[0].Columns.Contains("code"))
                codeColumn = "code";
            else if (_returnObj.Tables[0].Columns.Contains("outercode"))
                codeColumn = "outercode";
            if (codeColumn == null)
                return;

            // Техническое протоколирование.
            LogAdapter.LogPerformance(PerformanceStatus.Start, "XMLReader_FilterByHash", "Отсечение документов по полю hash.");
            // Составляем список полей для игнорирования при расчете хэша
            List<string> ignoreFields = new List<string>();
            // Parent key columns of all relations are left out of the hash, as are columns in any
            // table whose names contain one of those names; a relation keyed on 'id' also excludes
            // 'orderid'. This keeps relation key values out of the hash, so only content is
            // compared.
            foreach (DataRelation relation in _returnObj.Relations)
            {
                if (!ignoreFields.Contains(relation.ParentColumns[0].ColumnName))
                    ignoreFields.Add(relation.ParentColumns[0].ColumnName);
            }
            List<string> fieldsToIgnore = new List<string>(ignoreFields);
            foreach (DataTable dt in _returnObj.Tables)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    foreach (string fieldToIgnore in ignoreFields)
                    {
                        if (column.ColumnName.Contains(fieldToIgnore) && !ignoreFields.Contains(column.ColumnName))
                        {
                            fieldsToIgnore.Add(column.ColumnName);
                        }
                    }
                }
            }

            #region Для корректного рассчета хешей для документов c полем SKUCode выполняем сортировку позиций
            /* Из-за того что в процессе можно поменять порядок SKU в документах
               Необходимо отсортировать позиции по skuCode.
               После сортировки на стороне Бух происходит перерасчет хэша. РО тоже присыла ему перерасчитанный хэш
               Если хэш одинаков, то документ не обновляется.
              */
            if (_returnObj.Tables.Contains(_returnObj.DataSetName + "_item") && _returnObj.Tables[_returnObj.DataSetName + "_item"].Columns.Contains("skucode"))
            {
                if (_returnObj.Tables[_returnObj.DataSetName + "_item"].Rows.Count > 1)
                {
                    // Constraints are switched off while the item table is emptied and refilled in
                    // sorted order; re-enabling them afterwards validates the restored rows.
                    _returnObj.EnforceConstraints = false;
                    DataView dv = _returnObj.Tables[_returnObj.DataSetName + "_item"].DefaultView;
                    // The sort key is skucode, then whichever of quantity, price, amount,
                    // discountamount and vatrate exist, for example 'skucode asc,quantity
                    // asc,price asc'.
                    dv.Sort = "skucode asc";
                    string[] sortCol = new string[] { "quantity", "price", "amount", "discountamount", "vatrate"};
                    for (int i = 0; i < sortCol.Length; i++)
                    {
                        string s = sortCol[i];
                        if (_returnObj.Tables[_returnObj.DataSetName + "_item"].Columns.Contains(s))
                        {
                            dv.Sort += ("," + s + " asc");
                        }
                    }
                    // Rows are copied out in sorted order, then the table is cleared and refilled,
                    // so its row order, which the hash concatenation reads, follows the sort.
                    DataTable tmpTable = dv.ToTable().Copy();
                    _returnObj.Tables[_returnObj.DataSetName + "_item"].Clear();
                    _returnObj.Tables[_returnObj.DataSetName + "_item"].Merge(tmpTable, true);
                    _returnObj.Tables[_returnObj.DataSetName + "_item"].AcceptChanges();
                    _returnObj.EnforceConstraints = true;
                }
            }
            #endregion

            // Request table: the outercode and computed hash of each main row, plus the document
            // type as idOperation for documents.
            DataTable dtOuterCodes = new DataTable();
            DataColumn clmnOuterCode = new DataColumn("outercode", typeof(string));
            DataColumn clmnHash = new DataColumn("hash", typeof(byte[]));
            if (isDoc)
            {
                DataColumn clmnIdOperation = new DataColumn("idOperation", typeof(long));
                dtOuterCodes.Columns.Add(clmnIdOperation);
            }
            dtOuterCodes.Columns.Add(clmnOuterCode);
            dtOuterCodes.Columns.Add(clmnHash);


            // Общая для всех таблиц бизнес-объекта
            long idOperation = (int)ObmetroDataHelper.GetDocumentTypeByBOName(_busObj.DataSetName);
            // Новый список хэшей для загружаемых документов.
            List<Wintellect.PowerCollections.Pair<byte[], DataRow>> newHashObjects = new List<Wintellect.PowerCollections.Pair<byte[], DataRow>>();
            // For each main row, the row and all its descendants are copied into a separate
            // DataSet. The string values of their non-ignored columns are concatenated in table,
            // row and column order, and the transport hashes that string.
            foreach (DataRow dr in _returnObj.Tables[0].Rows)
            {
                DataSet dsTemp = new DataSet();
                dsTemp = GetObjectByMainRow(_returnObj, dr);

                string accumulatedStrForNewHash = "";
                #region Накопление строк для расчета хэша
                foreach (DataTable dt in dsTemp.Tables)
                {
                    foreach (DataRow dr2 in dt.Rows)
                    {
                        foreach (DataColumn dc in dt.Columns)
                        {
                            // Пропускаем поля, которые не учитываются при расчете хэша
                            if (fieldsToIgnore.Contains(dc.ColumnName))
                                continue;

                            accumulatedStrForNewHash += dr2[dc.ColumnName].ToString();
                        }
                    }
                }
                #endregion

                byte[] hashNewInBytes;

                hashNewInBytes = _transport.ComputeHashBytes(accumulatedStrForNewHash);
                newHashObjects.Add(new Wintellect.PowerCollections.Pair<byte[], DataRow>(hashNewInBytes, dr));

                DataRow drTemp = dtOuterCodes.NewRow();
                drTemp["outercode"] = dr[codeColumn];
                    drTemp["hash"] = hashNewInBytes;
                    if (isDoc)
                    {
                        drTemp["idOperation"] = idOperation;
                    }

                    dtOuterCodes.Rows.Add(drTemp);
            }
            DataTable dataTableTemp = null;
            // Fetches the stored hashes for the sent outercodes from the main table.
            dataTableTemp = (DataTable)_transport.GetFieldValue(_busObj.ExtendedProperties["MainTable"].ToString(), "hash", "outercode", dtOuterCodes, false);

            var outercodesHash = new Dictionary<string, byte[]>();
            List<DataRow> rowsToDelete = new List<DataRow>();
            // Unchanged objects are queued for deletion; changed or new ones record outercode to
            // new hash, keeping the first hash if a code repeats.
            Action<bool, KeyValuePair<byte[], DataRow>> operationOnPair = delegate(bool isPresent, KeyValuePair<byte[], DataRow> pair)
            {
                if (isPresent)
                {
                    rowsToDelete.Add(pair.Value);
                }
                else
                {
                    if (!outercodesHash.ContainsKey(pair.Value[codeColumn].ToString()))
                    {
                        outercodesHash.Add(pair.Value[codeColumn].ToString(), pair.Key);
                    }
                }
            };

            // From 2000 objects on, the stored rows are indexed by outercode through a sorted
            // DataView; below that, each object scans all stored rows.
            if (newHashObjects.Count >= 2000)
            { // Только при большом числе записей
                DataView dataViewGuids = new DataView(dataTableTemp, null, "outercode", DataViewRowState.CurrentRows);
                // Выделяем совпавшие выгружаемые документы.
                foreach (KeyValuePair<byte[], DataRow> pair in newHashObjects)
                {
                    bool isPresent = false;
                    // Поиск по количеству документов в БД большого количества новых документов
                    // с индексами оказался очень быстрым и эквивалентным линейному проходу по новым документам.
                    int idx = dataViewGuids.Find(pair.Value[codeColumn]);
                    // A matching code counts as unchanged only when the stored and new hash bytes
                    // are equal.
                    if (idx >= 0)
                    {
                        // Вычисленный ранее хэш в БД для документа с определенным outercode.
                        byte[] dbHash = (byte[])dataViewGuids[idx]["hash"];
                        // Хэш не изменился.
                        isPresent = ObmetroHelper.CompareByteArraysByWord(dbHash, pair.Key);
                    }
                    operationOnPair(isPresent, pair);
                }
            }
            else
            { // Использовать прямой проход, таблица из-за размера запроса может оказаться не экономичной.
                foreach (KeyValuePair<byte[], DataRow> pair in newHashObjects)
                {
                    bool isPresent = false;
                    // When several stored rows share the code, the comparison with the last of
                    // them decides.
                    foreach (DataRow rowOld in dataTableTemp.Rows)
                    {
                        if (rowOld["outercode"].ToString() == pair.Value[codeColumn].ToString())
                            isPresent = ObmetroHelper.CompareByteArraysByWord((byte[])rowOld["hash"], pair.Key);
                    }
                    operationOnPair(isPresent, pair);
                }
            }

            // References whose replication rule ignores hashes are never removed here (an MT
            // exchange has no replication rule). The warning reports how many records were removed
            // out of how many were sent.
            if (isDoc || (isRef && !(((Group)_busObj.ExtendedProperties["GroupReplRule"])?.IgnoreHashRefs ?? false)))
            {// Справочники, которые загружаются всегда, не фильтруются.
                if (rowsToDelete.Count > 0)
                {
                    _transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("solriTor", "ObjectWillNotBeImportedTheHashIsSame"), _returnObj.DataSetName, rowsToDelete.Count, dtOuterCodes.Rows.Count));
                }

                // Удаление дубликатов
                foreach (DataRow delRow in rowsToDelete)
                    delRow.Delete();
            }
            // Commits even when nothing was deleted. When hash filtering is off for references,
            // unchanged rows stay in the result but are absent from outercodesHash.
            _returnObj.AcceptChanges();

            if (_returnObj.Tables[0].Rows.Count >= 1)
            {
                // The outercode-to-hash map is attached to the main table only when rows remain.
                _returnObj.Tables[0].ExtendedProperties.Add("outercodesHash", outercodesHash);
            }

            // Техническое протоколирование.
            LogAdapter.LogPerformance(PerformanceStatus.Finish, "XMLReader_FilterByHash", "Отсечение документов по полю hash.");
        }

        private DataSet GetObjectByMainRow(DataSet ds, DataRow dr)
        {
            // Clone copies schema and relations without data; importing the main row and its
            // descendants leaves exactly one object in the result.
            DataSet dsTemp = ds.Clone();
            DataRow[] rows = { dr };
            CopyRowsFromRoot(dsTemp, rows);
            return dsTemp;
        }

        private void CopyRowsFromRoot(DataSet dataSetObject, DataRow[] arRows)
        {
            foreach (DataRow r in arRows)
            {
                // Imports the row into the table of the same name, then recurses through each
                // child relation, skipping relations from a table to itself.
                dataSetObject.Tables[r.Table.TableName].ImportRow(r);
                foreach (DataRelation dr in r.Table.ChildRelations)
                {
                    if (dr.ChildTable == dr.ParentTable) continue;
                    DataRow[] childs = r.GetChildRows(dr);
                    if (childs.Length > 0)
                    {
                        CopyRowsFromRoot(dataSetObject, childs);
                    }
                }
            }
        }
        /// <summary>
        /// Проверяет на пустое значение обязательные поля
        /// </summary>
        public void CheckFieldHasValue(SyncTable chkTable = null)
        {
            // Runs only in OnlyNew mode and only after a read. Called without an argument, it
            // starts at the root description table and then recurses into the nested tables.
            if (_returnObj == null) { return; }
            if (_transport.CurrentDeMode != DEMode.OnlyNew) { return; }
            SyncObject Object = (SyncObject)_returnObj.ExtendedProperties["SyncObject"];
            SyncTable curTable = null;
            if (chkTable == null)
            {
                curTable = ((SyncObject)_returnObj.ExtendedProperties["SyncObject"]).Table;
            }
            else
            {
                curTable = chkTable;
            }
            // A reader whose exact runtime type is ObjectReaderXML uses XML names, every other
            // reader TXT names, for both the table and its fields.
            string tableName = GetType() == typeof(ObjectReaderXML) ? curTable.XMLName : curTable.TXTName;
            string datasetTableName = Object.Name + "_" + tableName;
            // A missing table ends the check for this branch, nested tables included.
            if (_returnObj.Tables[datasetTableName] == null) { return; }
            DataColumn outercodeCol = GetOutercodeColByTable(datasetTableName);
            List<SyncTableField> checkingFields = curTable.Fields.FindAll(delegate(SyncTableField f)
                {
                    return f.CheckFieldHasValue;
                });
            if (checkingFields.Count > 0)
            {
                List<string> nullFields = new List<string>();
                foreach (DataRow row in _returnObj.Tables[datasetTableName].Rows) // строки с пустыми обязательными полями
                {
                    foreach (SyncTableField checkingField in checkingFields)
                    {
                        string checkingFieldName = GetType() == typeof(ObjectReaderXML) ? checkingField.XMLName : checkingField.TXTName;
                        // A field counts as empty when it is DBNull or blank after trimming;
                        // nullFields collects the empty fields of one row and is cleared after
                        // each report.
                        if (row[checkingFieldName] == DBNull.Value || row[checkingFieldName].ToString().Trim().Length == 0)
                        {
                            nullFields.Add(checkingFieldName);
                        }
                    }
                    if (nullFields.Count != 0)
                    {
                        // Root rows are identified by their own code or, without a code column, by
                        // all their non-key values; nested rows also name the code of their
                        // topmost ancestor.
                        if (chkTable == null)
                        {
                            if (outercodeCol != null)
                            {
                                LogAdapter.Log(LogLevel.Warn, _transport.Name, string.Format(ResourcesManager.Instance().GetMember("solriTor", "CheckFieldHasValueMessage1"), Object.Name,
                                    row[outercodeCol], String.Join(", ", nullFields)));
                            }
                            else
                            {
                                LogAdapter.Log(LogLevel.Warn, _transport.Name, string.Format(ResourcesManager.Instance().GetMember("solriTor", "CheckFieldHasValueMessage2"), Object.Name,
                                    GetColValueString(row), String.Join(", ", nullFields)));
                            }
                        }
                        else
                        {
                            DataRow mainParentRow = GetMainParentRow(row); // outercode родительской таблицы
                            DataColumn outercodeMainCol = GetOutercodeColByTable(mainParentRow.Table.TableName);

                            if (outercodeCol != null)
                            {
                                LogAdapter.Log(LogLevel.Warn, _transport.Name, string.Format(ResourcesManager.Instance().GetMember("solriTor", "CheckFieldHasValueMessage3"), Object.Name,
                                        mainParentRow[outercodeMainCol], tableName, row[outercodeCol], String.Join(", ", nullFields)));
                            }
                            else
                            {
                                LogAdapter.Log(LogLevel.Warn, _transport.Name, string.Format(ResourcesManager.Instance().GetMember("solriTor", "CheckFieldHasValueMessage4"), Object.Name,
                                        mainParentRow[outercodeMainCol], tableName, GetColValueString(row), String.Join(", ", nullFields)));
                            }
                        }
                        nullFields.Clear();
                    }
                }
            }
            foreach (SyncTable t in curTable.Tables)
            {
                CheckFieldHasValue(t);
            }
        }

        /// <summary>
        /// Возвращает строку вида "поле = 'значение', поле = 'значение'..."
        /// </summary>
        private static string GetColValueString(DataRow row)
        {
            string valStr = string.Empty;
            foreach (DataColumn col in row.Table.Columns)
            {
                // Child columns of parent relations are left out. Removing the last character
                // drops only the final space, giving for example: name = 'Tea', price = '5',
                if (!row.Table.ParentRelations.Cast<DataRelation>().Any(rel => rel.ChildColumns.Contains(col)))
                {
                    valStr += string.Format("{0} = '{1}', ", col.ColumnName, row[col]);
                }
            }
            valStr = valStr.Remove(valStr.Length - 1);
            return valStr;
        }

        /// <summary>
        /// Возвращает колонку с кодом для таблицы из бизнес-объекта
        /// </summary>
        private DataColumn GetOutercodeColByTable(string datasetTableName)
        {
            DataColumn res = null;
            // Prefers 'outercode', then 'code'; returns null when the table has neither.
            if (_returnObj.Tables[datasetTableName].Columns.Contains("outercode"))
                res = _returnObj.Tables[datasetTableName].Columns["outercode"];
            else if (_returnObj.Tables[datasetTableName].Columns.Contains("code"))
                res = _returnObj.Tables[datasetTableName].Columns["code"];
            return res;
        }

        /// <summary>
        /// Возвращает родительскую таблицу со всеми предками
        /// </summary>
        private DataRow GetMainParentRow(DataRow childRow)
        {
            // Follows the first parent relation upward until a table has no parent relations and
            // returns that topmost row; a root row is returned as it is.
            if (childRow.Table.ParentRelations.Count == 0)
            {
                return childRow;
            }
            return GetMainParentRow(childRow.GetParentRow(childRow.Table.ParentRelations[0]));
        }

        #endregion // Methods
    }
}
