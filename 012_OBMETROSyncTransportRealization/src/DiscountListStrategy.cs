/*
 * Prepares an incoming discount-list table for loading. It adds five recipient id columns, drops
 * rows whose recipient, condition code, dates, numbers or deleted flag cannot be used, and
 * rewrites code keys into enumeration ids. Outside Services mode this covers condition codes and
 * recipient-only type codes. In Services mode the recipients are first checked against
 * refOutercodes by outercode and table name. In every mode the itemcodes are looked up in
 * refClassifiers, so classifier recipients with id 0 are dropped or blanked. Rows are collected in
 * a list and removed only after each pass, and outgoing data is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    /// <summary>
    /// Стратегия обработки входящего файла обмена скидками
    /// и исходящего файла обмена продажами
    /// </summary>
    internal class DiscountListStrategy : DataProcessingStrategy
    {
        /// <summary>
        /// Кэш идентификаторов перечислений по кодКлючу
        /// </summary>
        private Dictionary<string, object> _enumsIdCache;

        #region .ctor

        public DiscountListStrategy(SyncTransport transport) : base(transport)
        {
            // Maps a code key to the id the transport returned for it. Null results are stored
            // too, so each key is asked of the transport at most once per strategy instance.
            _enumsIdCache = new Dictionary<string, object>();
        }

        #endregion .ctor


        #region DataProcessingStrategy Members

        /// <summary>
        /// Обработка DataSet, полученного при десериализации файла данных, полученного
        /// от репликатора (JournalDocuments и др.), перед загрузкой в МК
        /// </summary>
        internal override object ProcessingFromXml(object obj)
        {
            // Names of the recipient id columns added to the discount table. GetColNameByCodeKey
            // returns one of them as the target for itemcode. It spells idBuyPoint with different
            // letter case, which DataTable column lookup still resolves case-insensitively.
            List<string> Columnnames =
                new List<string>();
            Columnnames.Add("idbuypoint");
            Columnnames.Add("idbuyer");
            Columnnames.Add("idClassifierItem");
            Columnnames.Add("idBuypointType");
            Columnnames.Add("idCATreat");

            // Rows to drop are gathered here and removed after each loop, because removing rows
            // from a DataRowCollection while a foreach walks it breaks the enumeration.
            List<DataRow> rowsToRemove = new List<DataRow>();
            // Without the discount table nothing is changed and the DataSet is returned as
            // received.
            if (((DataSet)obj).Tables["discountlists_discountlist"] != null)
            {
                // The added string columns start as DBNull in every row. Columns.Add throws if the
                // table already has a column of that name, so this step can run only once per
                // table.
                foreach (string item in Columnnames)
                {
                    DataColumn col = new DataColumn();
                    col.DataType = System.Type.GetType("System.String");
                    col.ColumnName = item;
                    col.AutoIncrement = false;
                    col.Caption = item;
                    col.ReadOnly = false;
                    col.Unique = false;
                    ((DataSet)obj).Tables["discountlists_discountlist"].Columns.Add(col);
                }
                // Holds the reference table name for the current row; the server pass and the
                // later code both reuse it.
                string tableName = string.Empty;
                /* На сервере отбрасываем строки, получатель скидки которых
                 * не найден по внешнему коду в refOutercodes
                 * */

                if (_transport.CurrentDeMode == DEMode.Services)
                {
                    // Server pass: every row must name a known recipient type and a non-empty
                    // itemcode, and the pair of itemcode and table name must be found in
                    // refOutercodes. Any other row is dropped before the remaining processing.
                    var rows = ((DataSet)obj).Tables["discountlists_discountlist"];
                    // Gets one request row per discount row, keyed by outercode and table name, so
                    // a single GetFieldValue call checks the whole batch.
                    DataTable outers = new DataTable();
                    outers.Columns.Add("outercode");
                    outers.Columns.Add("TableName");
                    foreach (DataRow row in rows.Rows)
                    {
                        tableName = GetTableNameByCodeKey(row["itemtypecode"].ToString());
                        // An itemtypecode outside the six keys of GetTableNameByCodeKey gives an
                        // empty table name. For example, on the server a row that has only a
                        // classifiercode or SKUcode and no itemtypecode is dropped here.
                        if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(row["itemcode"].ToString()))
                        {
                            _transport.Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("solriTor", "WarnIncorrectFieldsInDiscountList", true), row["itemcode"], row["itemtypecode"]), null,
                                                           "solriTor.WarnIncorrectFieldsInDiscountList");
                            rowsToRemove.Add(row);
                            continue;
                        }
                        outers.Rows.Add(new object[] { row["itemcode"], tableName });
                    }
                    DataTable outerCodesDt = (DataTable)_transport.GetFieldValue("refOutercodes", "outercode", "idItem", outers, false);
                    // The view is sorted on outercode, then TableName, so Find takes its key
                    // values in that same order and returns -1 when no result row has both.
                    var finder = new DataView(outerCodesDt, null, "outercode, TableName", DataViewRowState.CurrentRows);

                    foreach (DataRow row in rows.Rows)
                    {
                        // Skips rows already flagged for an unknown type or an empty itemcode, so
                        // they are not logged or added a second time.
                        if (rowsToRemove.Contains(row)) continue;
                        tableName = GetTableNameByCodeKey(row["itemtypecode"].ToString());
                        // Recomputes the table name from itemtypecode; it comes out the same as in
                        // the first loop, since the mapping keeps no state.
                        var idx = finder.Find(new object[] { row["itemcode"], tableName });
                        if (idx == -1)
                        {
                            rowsToRemove.Add(row);
                            _transport.Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("solriTor", "WarnIncorrectFieldsInDiscountList", true), row["itemcode"], row["itemtypecode"]), null,
                                           "solriTor.WarnIncorrectFieldsInDiscountList");
                            continue;
                        }
                    }

                    foreach (var row in rowsToRemove)
                    {
                        rows.Rows.Remove(row);
                    }
                    // Clears the list after these removals, so the final removal in the main pass
                    // only sees rows flagged there. AcceptChanges then marks the remaining rows
                    // unchanged.
                    rowsToRemove.Clear();
                    rows.AcceptChanges();
                }

                /*Запрашиваем из refClassifiers ИД классификатора по его внешнему коду*/
                DataTable clNames = new DataTable();
                // Sends every remaining row's itemcode to refClassifiers, whatever its type,
                // though the result is read later only for the two classifier recipient types.
                clNames.Columns.Add(new DataColumn("outercode", typeof(string)));

                foreach (var item in ((DataSet)obj).Tables["discountlists_discountlist"].Rows)
                {
                    DataRow newRow = clNames.NewRow();
                    newRow["outercode"] = ((DataRow)item)["itemcode"];
                    clNames.Rows.Add(newRow);
                }
                clNames.AcceptChanges();

                DataTable outClNames = (DataTable)_transport.GetFieldValue("refClassifiers", "outercode", "id", clNames, false);
                // FindRows returns every result row for an itemcode, and only the first match's id
                // is checked later. An id of 0 is treated as no classifier object for that
                // outercode.
                var outClNamesByOutercode = new DataView(outClNames, null, "outercode", DataViewRowState.CurrentRows);

                // Main pass: each row is either flagged and skipped with continue, or normalised
                // in place. The checks run in this order: recipient, condition code, dates,
                // numbers, deleted flag. The first one that fails decides the log message.
                foreach (DataRow row in ((DataSet)obj).Tables["discountlists_discountlist"].Rows)
                {
                    // Set for a recipient-only discount, so the classifier/SKU branch below does
                    // not resolve its type code a second time.
                    bool isBuyerOrBuyPoint = false;
                    /*
                     * Проверяем не пустые ли поля itemtypecode, classifiercode, skucode
                     * если внешние коды обратного гиерархического справочника и классифкатора пустые игнорим строку
                     * */
                    if (string.IsNullOrEmpty(((DataRow)row)["itemtypecode"].ToString()) &&
                        string.IsNullOrEmpty(((DataRow)row)["classifiercode"].ToString()) &&
                        string.IsNullOrEmpty(((DataRow)row)["SKUcode"].ToString()))
                    {
                        // A row with no recipient type, classifier or SKU has nothing to apply the
                        // discount to, so it is dropped.
                        _transport.Log(LogLevel.Debug, "Строка не будет загружена так как поля itemtypecode, classifiercode, SKUcode не заполнены или равны 0");
                        rowsToRemove.Add(row);
                        continue;
                    }
                    /*Если код классификатора и код SKU пусты заполняем поля idBuyer/ idBayPoint/idBuypointType /idCaTreat */
                    if (string.IsNullOrEmpty(((DataRow)row)["classifiercode"].ToString()) &&
                        string.IsNullOrEmpty(((DataRow)row)["SKUcode"].ToString()) &&
                        !string.IsNullOrEmpty(((DataRow)row)["itemtypecode"].ToString()))
                    {
                        isBuyerOrBuyPoint = true;
                        // typeCode keeps the original code key, because itemtypecode may be
                        // overwritten with the numeric id before the column name is looked up.
                        string typeCode = ((DataRow)row)["itemtypecode"].ToString();
                        // Клиент получает ID NameKeyActionItems, сервер оставляет как есть.
                        if (_transport.CurrentDeMode != DEMode.Services)
                        {
                            // Only outside Services mode is itemtypecode replaced by the
                            // enumeration id. The cast expects a boxed int, and 0 means the key is
                            // unknown, so the row is dropped.
                            object typeDisc = GetEnumIDbyCodeKey(((DataRow)row)["itemtypecode"].ToString());
                            // устанавливаем ID NameKeyActionItems
                            if ((int)typeDisc != 0)
                                ((DataRow)row)["itemtypecode"] = typeDisc;
                            else
                            {
                                _transport.Log(LogLevel.Debug, "В системе нет типа получателя с codeKey = " +
                                                               typeCode +
                                                               ". Текущая скидка не будет импортирована");
                                rowsToRemove.Add(row);
                                continue;
                            }
                        }
                        // A non-empty itemcode is copied into the recipient column chosen by the
                        // code key; for example, Object_Name_Buyers puts it into idbuyer. An
                        // unknown key drops the row. An empty itemcode leaves every id column
                        // DBNull.
                        if (!string.IsNullOrEmpty(((DataRow)row)["itemcode"].ToString()))
                        {
                            /* Получаем по типу назначения какой код назначения в базе получателей скидки*/
                            string typeDiscCol = GetColNameByCodeKey(typeCode);
                            if (!string.IsNullOrEmpty(typeDiscCol))
                                ((DataRow)row)[typeDiscCol] = ((DataRow)row)["itemcode"];
                            else
                            {
                                _transport.Log(LogLevel.Debug, "В обработку скидок не внесен получатель с  CodeKey = " + typeCode +
                                                               ". Текущая скидка не будет импортирована");
                                rowsToRemove.Add(row);
                                continue;
                            }
                        }
                        /* так как обратный иерархический справочник отсутствует, на традиционный, проверяем находится в нем выбранный объект*/
                        if (typeCode.Equals("Object_Buyers_Classifiers") || typeCode.Equals("Object_BuyPoints_Classifiers"))
                        {
                            // For classifier recipients, an itemcode whose first refClassifiers
                            // match has id 0 drops the row. An itemcode with no matching result
                            // row keeps the row.
                            var foundRows = outClNamesByOutercode.FindRows(((DataRow)row)["itemcode"]);
                            if (foundRows.Length > 0 && Convert.ToInt64(foundRows[0]["id"]) == 0)
                            {
                                _transport.Log(LogLevel.Debug,
                                               "текущая сторока не будет импортирована, так как для получателя типа " +
                                               typeCode + " в базе нет объекта с внешним кодом  = " +
                                               ((DataRow)row)["itemcode"]);
                                rowsToRemove.Add(row);
                                continue;
                            }
                        }
                    }
                    // When itemtypecode is empty and classifiercode or SKUcode is empty too, both
                    // itemtypecode and itemcode become empty strings instead of DBNull.
                    // Recipient-only rows never reach this assignment, since their itemtypecode is
                    // not empty.
                    if (string.IsNullOrEmpty(((DataRow)row)["classifiercode"].ToString()) ||
                        string.IsNullOrEmpty(((DataRow)row)["SKUcode"].ToString()))
                    {
                        if (string.IsNullOrEmpty(((DataRow)row)["itemtypecode"].ToString()))
                        {
                            ((DataRow)row)["itemtypecode"] = string.Empty;
                            ((DataRow)row)["itemcode"] = string.Empty;
                        }
                    }
                    /*
                     * Если поле внешнего кода классификатора ИЛИ SKU заполнено заполняем соотвествующие поля для типа назначения 
                     * */
                    if (!string.IsNullOrEmpty(((DataRow)row)["classifiercode"].ToString()) ||
                        !string.IsNullOrEmpty(((DataRow)row)["SKUcode"].ToString()))
                    {
                        // Resolves the recipient type of a classifier or SKU row here in both
                        // modes. On failure the recipient is blanked rather than the row dropped,
                        // so the discount still loads for its classifier or SKU.
                        if (!string.IsNullOrEmpty(((DataRow)row)["itemtypecode"].ToString()) && !isBuyerOrBuyPoint)
                        {
                            // Saves the code key before itemtypecode is overwritten with the id,
                            // since the column and classifier checks below need the key.
                            string typeCode = ((DataRow)row)["itemtypecode"].ToString();

                            var typeDisc = GetEnumIDbyCodeKey(((DataRow)row)["itemtypecode"].ToString());
                            // An id of 0 clears both type and code, leaving a discount with no
                            // recipient.
                            if ((int)typeDisc == 0)
                            {
                                ((DataRow)row)["itemtypecode"] = string.Empty;
                                ((DataRow)row)["itemcode"] = string.Empty;
                            }
                            else
                            {
                                ((DataRow)row)["itemtypecode"] = typeDisc;
                                if (!string.IsNullOrEmpty(((DataRow)row)["itemcode"].ToString()))
                                {
                                    string typeDiscCol = GetColNameByCodeKey(typeCode);
                                    if (!string.IsNullOrEmpty(typeDiscCol))
                                        ((DataRow)row)[typeDiscCol] = ((DataRow)row)["itemcode"];
                                    else
                                    {
                                        // When the enumeration exists but has no recipient column,
                                        // the type id is kept and only itemcode is emptied.
                                        _transport.Log(LogLevel.Debug,
                                                       "В обработку скидок не внесен получатель с  CodeKey = " +
                                                       typeCode +
                                                       ". Значинию itemcode  присвоено 0");
                                        ((DataRow)row)["itemcode"] = string.Empty;
                                    }

                                }
                            }
                            /* Если объектом скидки является получатель и бай поинт, то  проверяем существует ли в обратном иерархическом справочнике данный получатель
                             * если нет присваиваем полям типа и кода назначения 0
                             */
                            if (typeCode.Equals("Object_Buyers_Classifiers") || typeCode.Equals("Object_BuyPoints_Classifiers"))
                            {
                                // Same refClassifiers check as for recipient-only rows, but a zero
                                // id blanks type and code instead of removing the row. When
                                // typeDisc was 0, itemcode is already empty at this point.
                                var foundRows = outClNamesByOutercode.FindRows(((DataRow)row)["itemcode"]);
                                if (foundRows.Length > 0 && Convert.ToInt64(foundRows[0]["id"]) == 0)
                                {
                                    ((DataRow)row)["itemtypecode"] = string.Empty;
                                    ((DataRow)row)["itemcode"] = string.Empty;
                                }
                            }

                        }
                    }

                    /* Определяем получателя скидки
                     * обрабатывая поле conditioncode
                     * */
                    if (_transport.CurrentDeMode != DEMode.Services)
                    {
                        // Outside Services mode conditioncode is required and replaced by its
                        // enumeration id, and an empty or unknown code drops the row. On the
                        // server the value is left as received, even when empty.
                        if (!string.IsNullOrEmpty(((DataRow)row)["conditioncode"].ToString()))
                        {
                            var typeDisc = GetEnumIDbyCodeKey(((DataRow)row)["conditioncode"].ToString());
                            // устанавливаем ID NameKeyActionItems для свойства conditioncode - получатель условия принятия решения о скидке
                            if ((int)typeDisc != 0)
                                ((DataRow)row)["conditioncode"] = typeDisc;
                            else
                            {
                                _transport.Log(LogLevel.Debug, "В системе нет объекта с codeKey = " +
                                                               ((DataRow)row)["conditioncode"] +
                                                               ". Текущая скидка не будет импортирована");
                                rowsToRemove.Add(row);
                                continue;
                            }
                        }
                        else
                        {
                            _transport.Log(LogLevel.Debug, "текущая сторока не будет импортирована, так поле conditioncode не заполнено.");
                            rowsToRemove.Add(row);
                            continue;
                        }
                    }

                    /*
                     * Проверяем заполнены ли поля startdate enddate и корректность сравнения
                     * */
                    bool isStrartDateNull = string.IsNullOrEmpty(((DataRow)row)["startdate"].ToString());
                    // Empty dates are allowed and skip their checks. The start-versus-end
                    // comparison is guarded by isStrartDateNull, so the MinValue initial value is
                    // never compared.
                    bool isEndDateNull = string.IsNullOrEmpty(((DataRow)row)["enddate"].ToString());
                    DateTime strartDateTime = DateTime.MinValue;
                    DateTime endDateTime = DateTime.MinValue;
                    if (!isStrartDateNull)
                    {
                        // Parses with the current culture's date format; an unparseable startdate
                        // drops the row.
                        bool canConvertDate = DateTime.TryParse(((DataRow)row)["startdate"].ToString(), out strartDateTime);
                        if (!canConvertDate)
                        {
                            _transport.Log(LogLevel.Debug,
                                           "Текущая строка не будет загружена так как поле startdate имеет не правильный формат - " + ((DataRow)row)["startdate"]);
                            rowsToRemove.Add(row);
                            continue;
                        }
                    }
                    if (!isEndDateNull)
                    {
                        // An enddate must parse and must not precede startdate. Equal start and
                        // end values pass.
                        bool canConvertDate = DateTime.TryParse(((DataRow)row)["enddate"].ToString(), out endDateTime);
                        if (canConvertDate)
                        {
                            if (!isStrartDateNull && strartDateTime > endDateTime)
                            {
                                _transport.Log(LogLevel.Debug,
                                               "Текущая строка не будет загружена так как startDateTime > endDateTime");
                                rowsToRemove.Add(row);
                                continue;
                            }
                            // Compared with the current local time. An enddate given without a
                            // time parses to midnight, so on that same day DateTime.Now is already
                            // later and the row is dropped.
                            if (DateTime.Now > endDateTime)
                            {
                                _transport.Log(LogLevel.Debug,
                                               "Текущая строка не будет загружена так как endDate < текущей даты");
                                rowsToRemove.Add(row);
                                continue;
                            }
                        }
                        else
                        {
                            _transport.Log(LogLevel.Debug,
                                           "Текущая строка не будет загружена, поле endDate имеет не правильный формат");
                            rowsToRemove.Add(row);
                            continue;
                        }
                    }


                    /*
                     * Проверяем поля priority, conditionvalue, discountlimit, discountrate на корректность введенных данных
                     * */

                    if (!TryToParse(((DataRow)row)["priority"].ToString(), "int"))
                    {
                        // The numeric checks form one else-if chain, so only the first invalid
                        // field is logged. TryToParse rejects empty text, which makes all four
                        // fields mandatory.
                        _transport.Log(LogLevel.Debug,
                                       "Текущая строка не будет загружена, поле priority имеет не правильный формат или не заполнено." +
                                       "Значение поля -" + ((DataRow)row)["priority"]);
                        rowsToRemove.Add(row);
                    }
                    else if (!TryToParse(((DataRow)row)["conditionvalue"].ToString(), "double"))
                    {
                        _transport.Log(LogLevel.Debug,
                                       "Текущая строка не будет загружена, поле conditionvalue имеет не правильный формат или не заполнено. " +
                                       "Значение поля -" + ((DataRow)row)["conditionvalue"]);
                        rowsToRemove.Add(row);
                    }
                    else if (!TryToParse(((DataRow)row)["discountlimit"].ToString(), "double"))
                    {
                        _transport.Log(LogLevel.Debug,
                                       "Текущая строка не будет загружена, поле discountlimit имеет не правильный формат или не заполнено. " +
                                       "Значение поля -" + ((DataRow)row)["discountlimit"]);
                        rowsToRemove.Add(row);
                    }
                    else if (!TryToParse(((DataRow)row)["discountrate"].ToString(), "double"))
                    {
                        _transport.Log(LogLevel.Debug,
                                       "Текущая строка не будет загружена, поле discountrate имеет не правильный формат или не заполнено. " +
                                       "Значение поля -" + ((DataRow)row)["discountrate"]);
                        rowsToRemove.Add(row);
                    }
                    else if (string.IsNullOrEmpty(((DataRow)row)["deleted"].ToString()) ||
                             (!string.IsNullOrEmpty(((DataRow)row)["deleted"].ToString()) &&
                              !(((DataRow)row)["deleted"].ToString().Equals("0") ||
                                ((DataRow)row)["deleted"].ToString().Equals("1") ||
                                ((DataRow)row)["deleted"].ToString().ToLower().Equals("false") ||
                                ((DataRow)row)["deleted"].ToString().ToLower().Equals("true"))))
                    {
                        // deleted accepts exactly 0 or 1, or true/false in any letter case. For
                        // example, TRUE passes, while a value with a leading space, or an empty
                        // one, drops the row.
                        _transport.Log(LogLevel.Debug,
                                       "Текущая строка не будет загружена, поле deleted имеет не правильный формат или не заполнено. " +
                                       "Значение поля -" + ((DataRow)row)["deleted"]);
                        rowsToRemove.Add(row);
                    }
                    else ((DataRow)row)["itemcode"] = string.Empty;

                }
                // Only rows that passed every check reach the final else, which empties itemcode.
                // From then on their recipient is carried only by the id column filled earlier, or
                // by none if itemcode was empty. Flagged rows are removed here and AcceptChanges
                // commits the whole DataSet.
                foreach (var row in rowsToRemove)
                {
                    ((DataSet)obj).Tables["discountlists_discountlist"].Rows.Remove(row);
                }
                ((DataSet)obj).AcceptChanges();
            }
            return obj;
        }
        /// <summary>
        /// Parses val as an int or a double with the current culture and discards the number, so
        /// whether a decimal point or comma is accepted depends on that culture. Any type other
        /// than int or double yields false.
        /// </summary>
        private bool TryToParse(string val, string type)
        {
            bool retVal = false;
            int num;
            double dbl;
            switch (type)
            {
                case "int":
                    retVal = int.TryParse(val, out num);
                    break;
                case "double":
                    retVal = double.TryParse(val, out dbl);
                    break;
            }
            return retVal;

        }
        /// <summary>
        /// Метод возвращает имя поля в хранимой процедуре, где передается идентификатор получателя скидки,
        /// в зависимости от кодКлюча скидки
        /// </summary>
        private string GetColNameByCodeKey(string codeKey)
        {
            // Unknown code keys return an empty string, which callers treat as having no recipient
            // column. Both classifier keys share idClassifierItem.
            string retVal = string.Empty;
            switch (codeKey)
            {
                case "Object_Name_Buypoints":
                    retVal = "idBuyPoint";
                    break;
                case "Object_Name_Buyers":
                    retVal = "idbuyer";
                    break;
                case "Object_Name_BuyPointTypes":
                    retVal = "idBuypointType";
                    break;
                case "Object_Name_CATreaties":
                    retVal = "idCATreat";
                    break;
                case "Object_Buyers_Classifiers":
                    retVal = "idClassifierItem";
                    break;
                case "Object_BuyPoints_Classifiers":
                    retVal = "idClassifierItem";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Метод возвращает имя таблицы в справочнике, в соответствии с кодКлюча из IS - оглавления
        /// </summary>
        private string GetTableNameByCodeKey(string codeKey)
        {
            // Used only in the server pass to pair an itemcode with its reference table for
            // refOutercodes. An unknown key returns an empty string, and that row is dropped.
            string retVal = string.Empty;
            switch (codeKey)
            {
                case "Object_Name_Buypoints":
                    retVal = "refBuyPoints";
                    break;
                case "Object_Name_Buyers":
                    retVal = "refBuyers";
                    break;
                case "Object_Name_BuyPointTypes":
                    retVal = "refBuypointTypes";
                    break;
                case "Object_Name_CATreaties":
                    retVal = "refCATreaties";
                    break;
                case "Object_Buyers_Classifiers":
                    retVal = "refClassifiers";
                    break;
                case "Object_BuyPoints_Classifiers":
                    retVal = "refClassifiers";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Обработка по бизнес-правилам DataSet, сформированного из бизнес-объектов
        /// перед маршализацией в XML для передачи на репликатор
        /// (подготовка к выгрузке документов и справочников для репликатора)
        /// </summary>
        internal override object ProcessingToXml(object obj)
        {
            // Outgoing data gets no discount-specific preparation and is returned unchanged.
            return obj;
        }
        /// <summary>
        /// Метод возвращает ID перечисления по кодКлючу, кэшируя полученные значения
        /// </summary>
        private object GetEnumIDbyCodeKey(string codeKey)
        {
            // The first lookup for a key asks the transport and caches whatever comes back, null
            // included. Later lookups read the cache and log only when the cached id is null, so a
            // missing key is logged on repeat lookups but not on the first query.
            object retVal = null;
            if (_enumsIdCache.ContainsKey(codeKey))
            {
                _enumsIdCache.TryGetValue(codeKey, out retVal);
                if (retVal == null)
                {
                    // Если по кодКлючу не удалось получить ID, то пишем в лог
                    _transport.Log(LogLevel.Debug,
                                   string.Format("Не найден ID для перечисления с CodeKey = '{0}'.", codeKey));
                }
            }
            else
            {
                retVal = _transport.GetEnumIdByCodeKey(codeKey);
                _enumsIdCache.Add(codeKey, retVal);
            }
            return retVal;
        }
        #endregion DataProcessingStrategy Members
    }
}
