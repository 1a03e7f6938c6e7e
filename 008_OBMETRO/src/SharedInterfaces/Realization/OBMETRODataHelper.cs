/*
 * Helpers for the replication import that reconcile incoming DataSet tables with rows already
 * stored in the database, plus lookups from business-object names to document types and
 * numerators. ProcessMessages and ProcessAgentTasks turn the children of each message or task into
 * set rows through AddSet, AddBuypointSet, AddPositionSet and AddDistrSet. They then call
 * ProcessReferencesChildElements, which reuses stored ids, drops unchanged rows and marks stale
 * stored rows deleted, and finally ProcessSets. ProcessTypeSets follows the same path for
 * set-based objects through UpdateTableName and FindSetDoubles. Queries that read tmp_obmetroIDs
 * or tmp_obmetroFullIDs run right after the InsertIDsIntoTempTable call that fills them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using OBMETRO.SharedInterfaces.Realization;

namespace SharedInterfaces.Realization
{
    /// <summary>
    /// All members are static. The only mutable state is the lazily filled _idBPStatusAttribute
    /// cache and the public static WaitNameRow, SystemAgentTaskCode and SetNames fields, which
    /// every caller in the process shares.
    /// </summary>
    public static class ObmetroDataHelper
    {
        #region "Notifications"
        /// <summary>
        /// Строка, обозначающая состояние "Ожидает загрузки" в refSets для создаваемых позиций врепл
        /// Если в refSets.Name указанное значение - подменяется значением Name из дистра
        /// </summary>
        public static string WaitNameRow = "Ожидает загрузку";

        /// <summary>
        /// Код БО AgentTask для системных заданий
        /// </summary>
        public static string SystemAgentTaskCode = "{AFFBCC2A-4D96-4DEE-A2AD-70D816451727}";

        #endregion

        #region "Temp settings"
        /// <summary>
        /// Cache for idBPStatusAttribute, where 0 means not loaded yet. Because it is static, it is
        /// filled from the first database passed in and then returned for every database used in
        /// the process.
        /// </summary>
        private static long _idBPStatusAttribute = 0;
        #endregion

        /// <summary>
        /// Название сета по объекту
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> SetNames = new Dictionary<string, Dictionary<string, string>>
        {
            {"refpositionsets", new Dictionary<string, string>
            {     
                {"", "Сет (орг.позиции)"},
                {"Position", "Орг. позиции"},
                {"Classifier", "Классификаторы орг. позиций"},
                
            }},
            {"refbuypointsets", new Dictionary<string, string>
            {     
                {"", " Сет (торговые точки)"},
                {"BuyPoint", "Торговые точки"},
                {"BuyPointType", "Типы торговых точек"},
                {"Classifier", "Классификаторы торговых точек"},
                {"NetworkClassifier", "Классификаторы сетей"},
                {"Network", "Сети"},
            }},
            {"refaddresssets", new Dictionary<string, string>
            {     
                {"", "Сет (адреса)"},
                {"Address", "Адреса"}
            }},
            {"refskusets", new Dictionary<string, string>
            {     
                {"", "Сет (товары)"},
                {"Sku", "Товары"},
                {"Classifier", "Классификаторы товаров"}
            }},
            {"refdistributorsets", new Dictionary<string, string>
            {     
                {"", "Сет (дистрибьюторы)"},
                {"Distributor", "Дистрибьюторы"}
            }},
            {"refstoresets", new Dictionary<string, string>
            {     
                {"", "Сет (склады)"},
                {"Store", "Склады"}
            }}			
        };

        /// <summary>
        /// Проверяет, что идентификатор не задан (null, DBNull или 0)
        /// </summary>
        public static bool IsNull(object id)
        {
            // Unboxes to long, so a value that is neither null nor DBNull must be a boxed long; a
            // boxed int or a string throws InvalidCastException. DBNull.Value is a singleton, so
            // the reference comparison is enough to detect it.
            return (id == null || id == DBNull.Value || (long)id == 0);
        }

        /// <summary>
        /// Типы документов репликации
        /// </summary>
        public enum DocumentType : int
        {
            // бизнес объекты
            Invoice = 2,
            /// <summary>
            /// Each member has an explicit value and none of them is 0, so the (DocumentType)0 that
            /// GetDocumentTypeByBOName returns for an unknown name never equals a member. The
            /// values are not in ascending order: PhotoReport (30) is declared after
            /// DistributorSales (46).
            /// </summary>
            ReceiptCashOrder = 3,
            ExpenseCashOrder = 4,
            SKUsRequest = 5,
            Merchandise = 7,
            Movement = 9,
            PreOrder = 18,
            GoodsReturn = 23,
            AdvertEquipment = 26,
            Survey = 33,
            GoodsReceipt = 34,
            PreOrderForShipping = 40,
            DistributorSales = 46,
            PhotoReport = 30,
            POSM = 39,
            WorkingdayOfAgent = 32,
            Audit = 45,
            BonusIssued = 47,
            ReturnToSupplier = 48,
            /// <summary>
            /// GoodsWriteOff has no case in GetDocumentTypeByBOName or in GetNmDocNumerator. It is
            /// therefore never produced from a name, and it maps to NmDocNumerators.None.
            /// </summary>
            GoodsWriteOff = 49,
            OtherTurnover = 50,
        }

        /// <summary>
        /// Очищает все строки в таблицах
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="tables"></param>
        public static void ClearTables(DataSet dataSet, params DataTable[] tables)
        {
            // The tables need not belong to dataSet. Only their rows are removed; columns,
            // constraints and relations stay in place.
            foreach (var table in tables)
            {
                table.Rows.Clear();
            }

            // AcceptChanges runs on the whole dataSet, so pending Added, Modified and Deleted
            // states in tables not passed here are committed as well.
            dataSet.AcceptChanges();
        }

        /// <summary>
        /// Клонирует строки из одной таблицы в другую
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="destTable"></param>
        public static void CloneRows(this DataTable sourceTable, DataTable destTable)
        {
            // Columns are matched by name only. A source column missing from destTable is skipped,
            // and a destTable column missing from the source keeps its default. Example: copying
            // source (id, name, temp) into dest (id, name) copies id and name for each row and
            // drops temp.
            foreach (DataRow row in sourceTable.Rows)
            {
                DataRow newRow = destTable.NewRow();
                newRow.BeginEdit();
                foreach (DataColumn column in sourceTable.Columns)
                {
                    // Contains on a DataColumnCollection ignores case, so a source column 'Name'
                    // fills a destination column 'name'.
                    if (destTable.Columns.Contains(column.ColumnName))
                    {
                        newRow[column.ColumnName] = row[column];
                    }
                }
                newRow.EndEdit();
                // Adding the row applies destTable's constraints. A primary-key value already
                // present in destTable throws and stops the copy, with the earlier rows already
                // added.
                destTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Преобразовать название БО в тип документа репликации
        /// </summary>
        public static DocumentType GetDocumentTypeByBOName(string BOname)
        {
            // Starts as 0, which is not a DocumentType member. Any name without a case below
            // returns it, so callers have to test for 0.
            DocumentType res = 0;
            // ToLower makes the match case-insensitive: 'SKUsReturns' becomes 'skusreturns' and
            // yields GoodsReturn (23). A null BOname throws NullReferenceException here.
            switch (BOname.ToLower())
            {
                case "invoices":
                    res = DocumentType.Invoice;
                    break;
                case "skusreturns":
                    res = DocumentType.GoodsReturn;
                    break;
                case "preorders":
                    res = DocumentType.PreOrder;
                    break;
                case "advertequipments":
                    res = DocumentType.AdvertEquipment;
                    break;
                case "merchandises":
                    res = DocumentType.Merchandise;
                    break;
                case "movements":
                    res = DocumentType.Movement;
                    break;
                case "receiptcashorders":
                    res = DocumentType.ReceiptCashOrder;
                    break;
                case "expensecashorders":
                    res = DocumentType.ExpenseCashOrder;
                    break;
                case "skusrequests":
                    res = DocumentType.SKUsRequest;
                    break;
                case "surveys":
                    res = DocumentType.Survey;
                    break;
                case "skusreceipts":
                    res = DocumentType.GoodsReceipt;
                    break;
                case "distributorsales":
                    res = DocumentType.DistributorSales;
                    break;
                case "photoreports":
                    res = DocumentType.PhotoReport;
                    break;
                case "posm":
                    res = DocumentType.POSM;
                    break;
                case "workingdayofagent":
                    res = DocumentType.WorkingdayOfAgent;
                    break;
                case "audit":
                    res = DocumentType.Audit;
                    break;
                // Two names, 'bonusissueddoc' and 'bonuses', both map to BonusIssued.
                case "bonusissueddoc":
                case "bonuses":
                    res = DocumentType.BonusIssued;
                    break;
                case "returntosuppliers":
                    res = DocumentType.ReturnToSupplier;
                    break;
                case "otherturnovers":
                    res = DocumentType.OtherTurnover;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Document numerators
        /// </summary>
        public enum NmDocNumerators
        {
            /// <summary>
            /// Returned by GetNmDocNumerator for document types that have no numerator of their
            /// own.
            /// </summary>
            None = 0,
            MoneyRequest = 1,
            Movement = 2,
            BankReceipt = 3,
            ExpenseCashOrder = 4,
            GoodsRequest = 5,
            ReceiptCashOrder = 6,
            Sales = 7,
            GoodsReturn = 8,
            GoodsReturnCompetent = 9,
            Preorder = 10,
            Merchandise = 11,
            BuyPointsCode = 12,
            CounteragentsCode = 13,
            Advert = 14,
            ExpenseCashOrderEmployee = 15,
            BuyersCode = 16,
            BuyerTypesCode = 17,
            DistributorsCode = 18,
            PhotoReport = 19,
            PhysicalPersons = 20,
            Visit = 21,
            WorkingDayOfAgent = 22,
            RoutesCode = 23,
            Address = 24,
            Survey = 25,
            GoodsReceipt = 26,
            SegmentsCode = 27,
            StoresCode = 28,
            OwnJuridicalPersons = 29,
            IndexOfPlanningCode = 30,
            PlanningCode = 31,
            PackageSales = 32,
            PackageGoodsReturn = 33,
            PackageRests = 34,
            PackageMovements = 35,
            Assortment = 36,
            Agreement = 37,
            AssortmentExceptions = 38,
            POSM = 39,
            BonusCalculationSchemas = 40,
            PeriodicStatusesCode = 41,
            LayoutStandardCode = 42,
            DistributorSales = 43,
            Stock = 44,
            Promo = 45,
        }

        /// <summary>
        /// Соответствие типа документа и нумератора
        /// </summary>
        public static NmDocNumerators GetNmDocNumerator(DocumentType docType)
        {
            // Several types map to a differently named numerator: Invoice gives Sales (7),
            // SKUsRequest gives GoodsRequest (5) and BonusIssued gives Promo (45). Types without a
            // case, such as Audit, ReturnToSupplier, GoodsWriteOff, OtherTurnover and
            // PreOrderForShipping, fall through to None.
            switch (docType)
            {
                case DocumentType.PreOrder:
                    return NmDocNumerators.Preorder;
                case DocumentType.Movement:
                    return NmDocNumerators.Movement;
                case DocumentType.Invoice:
                    return NmDocNumerators.Sales;
                case DocumentType.GoodsReturn:
                    return NmDocNumerators.GoodsReturn;
                case DocumentType.Merchandise:
                    return NmDocNumerators.Merchandise;
                case DocumentType.AdvertEquipment:
                    return NmDocNumerators.Advert;
                case DocumentType.GoodsReceipt:
                    return NmDocNumerators.GoodsReceipt;
                case DocumentType.ReceiptCashOrder:
                    return NmDocNumerators.ReceiptCashOrder;
                case DocumentType.ExpenseCashOrder:
                    return NmDocNumerators.ExpenseCashOrder;
                case DocumentType.SKUsRequest:
                    return NmDocNumerators.GoodsRequest;
                case DocumentType.PhotoReport:
                    return NmDocNumerators.PhotoReport;
                case DocumentType.WorkingdayOfAgent:
                    return NmDocNumerators.WorkingDayOfAgent;
                case DocumentType.Survey:
                    return NmDocNumerators.Survey;
                case DocumentType.POSM:
                    return NmDocNumerators.POSM;
                case DocumentType.DistributorSales:
                    return NmDocNumerators.DistributorSales;
                case DocumentType.BonusIssued:
                    return NmDocNumerators.Promo;
                default:
                    return NmDocNumerators.None;
            }
        }

        /// <summary>
        /// Returns the id of the refAttributesBase row whose attribute type and value type are the
        /// Enums rows with the two CodeKeys in the query. Only the first call queries the database;
        /// later calls return the cached value. ProcessReferencesChildElements calls this for every
        /// attribute child row, so the cache keeps those calls off the database.
        /// </summary>
        public static long idBPStatusAttribute(ObmetroDataBase db)
        {
            // 0 serves as the not-loaded marker, so a stored id of 0 would be queried again on
            // every call.
            if (_idBPStatusAttribute == 0)
                _idBPStatusAttribute = (long)db.DbCommands.ExecuteScalarQuery(@"
                        SELECT id FROM refAttributesBase
                        WHERE idAttrType = (SELECT id FROM Enums WHERE CodeKey = 'Attrs_Type_Periodic') AND
                              idValueType = (SELECT id FROM Enums WHERE CodeKey = 'Attrs_ValueType_Ref')", true, null, CommandType.Text);
            return _idBPStatusAttribute;
        }

        /// <summary>
        /// Удаляет временные колонки из структуры таблицы
        /// </summary>
        /// <param name="dSet">Набор данных</param>
        /// <param name="tableName">Таблица, из которрой будут удаляться временные колонки</param>
        public static void DeleteTempColumns(DataSet dSet, string tableName)
        {
            // Candidates are gathered first and removed in a second loop, because removing from
            // Columns while a foreach enumerates it throws InvalidOperationException.
            List<DataColumn> delColumns = new List<DataColumn>();
            // A tableName that is not in dSet gives null here, and the loop below then throws
            // NullReferenceException.
            DataTable tbl = dSet.Tables[tableName];
            // Добавляем все временные колонки в список
            foreach (DataColumn dataColumn in tbl.Columns)
            {
                // Only the presence of the TemporaryColumn key matters; its value is never read.
                if (dataColumn.ExtendedProperties.ContainsKey("TemporaryColumn"))
                {
                    delColumns.Add(dataColumn);
                }
            }
            // Удаляем все временные колонки из набора данных
            foreach (DataColumn dataColumn in delColumns)
            {
                tbl.Columns.Remove(dataColumn);
            }
        }

        /// <summary>
        /// Формирует CodeKey для таблицы Enums для классификаторов. При невозможности его определить - возвращает пустую строку
        /// </summary>
        /// <param name="columnName">Имя обрабатываемой колонки</param>
        /// <param name="currentBOName">Название текущего справочника</param>
        /// <param name="syncColumn">Имя текущей таблицы</param>
        /// <returns>CodeKey для таблицы Enums или пустую строку</returns>
        public static string GenerateClassifierCodeKey(string columnName, string currentBOName, string syncColumn)
        {
            // Stays 0 when neither parse below runs, and string.Format in the switch still uses
            // it.
            long number = 0;
            // Обработка справочника товаров
            if (columnName.Equals("idclassifier", StringComparison.OrdinalIgnoreCase) &&
                syncColumn.Contains("skuclassifier") &&
                long.TryParse(syncColumn.Replace("skuclassifier", string.Empty), out number))
            {
                // Sku path: columnName 'IdClassifier' (in any case) with syncColumn
                // 'skuclassifier3' strips to '3', so the result is 'GoodsClassifier3'. Contains
                // and Replace on syncColumn are case-sensitive, so syncColumn must be lowercase to
                // reach this branch.
                return string.Format("GoodsClassifier{0}", number);
            }

            // Обработка остальных таблиц
            if (columnName.Contains("idclassifier") &&
                !long.TryParse(columnName.Replace("idclassifier", string.Empty), out number))
            {
                // Reached when columnName contains the lowercase 'idclassifier' but the rest is
                // not a number, e.g. 'idclassifier' alone or 'idclassifierX'. A columnName without
                // that lowercase substring skips this test, keeps number at 0 and goes on to the
                // switch.
                return string.Empty;
            }

            // Обработка справочника классфиикаторов товаров
            switch (currentBOName.ToLower())
            {
                // Example: columnName 'idclassifier2' with currentBOName 'BuyPoints' parses 2
                // above and returns 'ClassifierTT2'. With columnName 'idnetwork' and currentBOName
                // 'Stores', nothing is parsed and the result is 'ClassifierStore0'.
                case "skus":
                    return string.Format("GoodsClassifier{0}", number);

                case "buypointsets":
                case "buypoints":
                    return string.Format("ClassifierTT{0}", number);

                case "buyers":
                    return string.Format("ClassifierBuyer{0}", number);

                case "positionsets":
                case "positions":
                    return string.Format("ClassifierPosition{0}", number);

                case "distributorsets":
                case "distributors":
                    return string.Format("ClassifierDistributor{0}", number);

                case "networks":
                    return string.Format("ClassifierNetwork{0}", number);

                case "stores":
                    return string.Format("ClassifierStore{0}", number);
            }

            // По умолчанию значение будет пустым
            return string.Empty;
        }

        /// <summary>
        /// Преобразование для дочерних справочников с участием fullIDs
        /// </summary>
        /// <param name="table"></param>
        /// <param name="baseField"></param>
        public static void ProcessReferencesChildElements(DataTable table, string baseField,
            string[] fieldsForSelect,
            string[] fieldsForUpdate,
            ObmetroDataBase dataBase,
            IObmetroDbTransport transport
            )
        {
            // Список стандартных полей, которые не надо обновлять в существующей записи
            List<string> skipColumns = new List<string> { table.TableName, "id", "outercode", "verstamp" };

            // Columns the transport reports as not replicated for this table join the skip list,
            // so the UPDATE below never copies them from incoming rows. The list starts with the
            // table's own name plus id, outercode and verstamp.
            List<string> notReplicFields = transport.GetNotReplicatedFieldsSync(table.TableName);
            if (notReplicFields != null && notReplicFields.Count > 0)
                skipColumns.AddRange(notReplicFields);

            // Joins the key fields with commas for use as the DataView sort, e.g. fieldsForSelect
            // {idParent, idChild} gives 'idParent,idChild'. The trailing comma is cut off just
            // below.
            string viewOrderColumns = fieldsForSelect.Aggregate(string.Empty, (current, column) => current + string.Format("{0},", column));
            if (!string.IsNullOrEmpty(viewOrderColumns))
                viewOrderColumns = viewOrderColumns.Substring(0, viewOrderColumns.Length - 1);

            // Builds the ON clause that pairs stored rows (base) with temp rows (tmp) on every key
            // field, e.g. 'base.idParent = tmp.idParent AND base.idChild = tmp.idChild'.
            string findJoinColumns = string.Empty;
            bool first = true;
            foreach (var str in fieldsForSelect)
            {
                if (first)
                {
                    findJoinColumns += string.Format("base.{0} = tmp.{0}", str);
                    first = false;
                }
                else
                {
                    findJoinColumns += string.Format(" AND base.{0} = tmp.{0}", str);
                }
            }

            // The database kind is detected from the runtime type name. MSSQL gets '#' temp tables
            // and a NOLOCK hint; any other type gets a 'Temp_' prefix and no hint.
            var isMssql = dataBase.GetType().ToString() == "OBMETRO.MSSQLTransport.Realization.MSSQL";
            string prefixTemp = isMssql ? "#" : "Temp_";
            string withNoLock = isMssql ? "WITH(NOLOCK)" : string.Empty;

            // The SELECT below joins against the temp table named prefix plus table.TableName, so
            // it relies on this call having filled that table with the incoming rows.
            dataBase.InsertDataFromDataTableToTempTable(table);

            string sql = string.Format("SELECT base.* FROM {1} AS base {3} INNER JOIN {2}{1} AS tmp ON {0}", findJoinColumns, table.TableName, prefixTemp, withNoLock);

            // Loads every stored row that shares all key fields with some incoming row.
            DataTable tableInDbSelect = dataBase.DbCommands.GetTableForQuery(sql, null, null, CommandType.Text);
            // The view is sorted on exactly the key fields, in fieldsForSelect order. That is what
            // lets Find below take an incoming row's key values, in the same order, as its
            // argument.
            DataView tableInDbView = new DataView(tableInDbSelect, null, viewOrderColumns, DataViewRowState.CurrentRows);

            // Keeps the incoming rows whose key tuple is found among the stored rows, i.e. rows
            // that already exist in the database. The remaining incoming rows have no stored
            // counterpart.
            var corespondingFindedRowsInDb = table.Rows.Cast<DataRow>().Select(rowDs => new
            {
                rowDs,
                findObjects = fieldsForSelect.Select(column => rowDs[column]).ToArray()
            }).Select(c => new { c, indexInDb = tableInDbView.Find(c.findObjects) }).Where(c => c.indexInDb >= 0).Select(c => c.c.rowDs).ToList();

            // If 'deleted' is in the skip list, the update keeps the stored flag; otherwise
            // matched stored rows are revived with deleted = 0.
            string setDeleteFlag = skipColumns.Any(c => c.Equals("deleted", StringComparison.OrdinalIgnoreCase)) ? "deleted = deleted" : "deleted = 0";

            // Appends each update field not in the skip list, compared case-insensitively.
            // Example: fieldsForUpdate {name, id, price} gives 'deleted = 0, name = tmp.name,
            // price = tmp.price'.
            setDeleteFlag = fieldsForUpdate.Where(c => !skipColumns.Any(s => s.Equals(c, StringComparison.OrdinalIgnoreCase))).Aggregate(setDeleteFlag, (current, col) => current + string.Format(", {0} = tmp.{0}", col));

            // CopyToDataTable throws on an empty sequence, so an empty clone takes its place when
            // nothing matched, and the UPDATE then changes no rows.
            DataTable dtRowsForReset = corespondingFindedRowsInDb.Count == 0 ? table.Clone() : corespondingFindedRowsInDb.CopyToDataTable();
            // The new name gives the matched rows their own temp table, prefix plus 'recallRows',
            // separate from the one that holds all incoming rows.
            dtRowsForReset.TableName = "recallRows";
            dataBase.InsertDataFromDataTableToTempTable(dtRowsForReset);

            // Copies the matched incoming values onto their stored rows, joined on the key fields.
            dataBase.DbCommands.ExecuteNonQuery(string.Format(@"UPDATE {1} SET {4} FROM {1} AS base {5} INNER JOIN {2}{3} AS tmp ON {0}", findJoinColumns, table.TableName, prefixTemp, dtRowsForReset.TableName, setDeleteFlag, withNoLock),
                null, CommandType.Text);

            // Matched rows are removed from the caller's table, so afterwards it holds only rows
            // that have no stored counterpart.
            foreach (DataRow addrIpsRow in corespondingFindedRowsInDb)
            {
                table.Rows.Remove(addrIpsRow);
            }

            // Marks the remaining rows Unchanged. Rows.Remove above has already taken the matched
            // rows out entirely.
            table.AcceptChanges();

            // Fills the temp table for the incoming rows again, now from the reduced table; the
            // final query reads it inside its UNION.
            dataBase.InsertDataFromDataTableToTempTable(table);

            // Marks stored rows deleted when their baseField value occurs among the incoming rows
            // (new or matched) but they match no recallRows row on the key fields. Example with
            // baseField idParent and keys (idParent, idChild): incoming (1,10),(1,11), stored
            // (1,10),(1,12). (1,10) was matched and updated, (1,11) remains in the table, and
            // stored (1,12) gets deleted = 1.
            dataBase.DbCommands.ExecuteNonQuery(string.Format(@"UPDATE {1} SET deleted = 1 FROM {1} AS base {5}
                                LEFT JOIN {2}{3} AS tmp ON {0}
                                INNER JOIN
                                (
                                    SELECT {4} FROM {2}{1}
                                    UNION
                                    SELECT {4} FROM {2}{3}
                                ) AS nested ON nested.{4} = base.{4}
                                WHERE tmp.{4} IS NULL", findJoinColumns, table.TableName, prefixTemp, dtRowsForReset.TableName, baseField, withNoLock),
                null, CommandType.Text);
        }

        /// <summary>
        /// Дочерних справочников
        /// </summary>
        public static void ProcessReferencesChildElements(DataSet dataSet, 
            string mainTableName, 
            Dictionary<string, string[]> childTables, 
            Dictionary<string, string> addParams,
            DataRelationCollection childRelations,
            ObmetroDataBase dataBase,
            IObmetroDbTransport transport
            )
        {
            // Такая пометка означает отдельный режим работы с данными: отчеты и конфы
            // Если равно true, то ничего не нужно делать
            if (dataSet.DataSetName.ToLower() == "confirmations")
                return;

            // Used only to add the NOLOCK hint to the child-table query and to gate the direct
            // per-parent UPDATE further down.
            bool isMssql = dataBase.GetType().ToString() == "OBMETRO.MSSQLTransport.Realization.MSSQL";

            // Stays an empty keyed table when refAttributesValues has no rows, so every Find below
            // then returns null. dataSet must contain a refAttributesValues table either way, or
            // the Rows access below throws.
            DataTable attrIdsTable = new DataTable();
            attrIdsTable.Columns.Add("id", typeof(long));

            if (dataSet.Tables["refAttributesValues"].Rows.Count > 0)
            {
                // Puts the idAttribute values of the incoming attribute rows into #tmpAttrIds. The
                // next query keeps those ids whose idValueType is one of the three listed values.
                dataBase.InsertIDsIntoTempTable(dataSet.Tables["refAttributesValues"], new[] { "idAttribute" }, "#tmpAttrIds");
                attrIdsTable = dataBase.DbCommands.GetTableForQuery(@"SELECT id FROM [dbo].[refAttributesBase] WHERE id IN (SELECT id FROM #tmpAttrIds) AND idValueType IN (3076, 3075, 7002)", null, null, CommandType.Text);
            }
            // The key makes Rows.Find(idAttribute) usable below to ask whether an incoming
            // attribute belongs to that value-type group.
            attrIdsTable.PrimaryKey = new DataColumn[] { attrIdsTable.Columns["id"] };

            // Never compared by CompareDataRows, together with each child table's key fields and
            // non-replicated fields.
            string[] generalColumns = new[] { "id", "outercode", "verstamp" };
            DataTable mainTable = dataSet.Tables[mainTableName];
            // Fills tmp_obmetroFullIDs with every parent id, so a single query per child table loads
            // the stored children of all parents.
            dataBase.InsertIDsIntoTempTable(mainTable, new[] { "id" }, dataBase.tmp_obmetroFullIDs);

            // Each child table is processed once for every relation in childRelations whose child
            // table has exactly that name (case-sensitive). The relation's first child column
            // serves as the link to the parent id.
            foreach (var refItem in childTables)
            {
                foreach (DataRelation childRelation in childRelations)
                {
                    if (childRelation.ChildTable.TableName.Equals(refItem.Key))
                    {
                        // Incoming children sorted by the link column, so FindRows(parent id)
                        // returns the rows of one parent.
                        DataView viewAddrs = new DataView(dataSet.Tables[refItem.Key], null, childRelation.ChildColumns[0].ColumnName, DataViewRowState.CurrentRows);

                        // Loads the stored children of every parent at once through
                        // tmp_obmetroFullIDs. dbTable then acts as the list of stored rows that
                        // may be marked deleted at the end.
                        string sqlRefAddrAttributes = string.Format(@"SELECT * FROM {0} {3} WHERE {0}.{1} IN (SELECT {2}.id FROM {2})", refItem.Key, childRelation.ChildColumns[0].ColumnName, dataBase.tmp_obmetroFullIDs, isMssql ? "WITH(NOLOCK)" : "");

                        DataTable dbTable = dataBase.DbCommands.GetTableForQuery(sqlRefAddrAttributes, null, null, CommandType.Text);
                        DataView viewObjAtrDb = new DataView(dbTable, null, childRelation.ChildColumns[0].ColumnName, DataViewRowState.CurrentRows);

                        // Key fields, general columns and non-replicated fields are left out when
                        // CompareDataRows decides whether an incoming row differs from its stored
                        // match.
                        List<string> skipColumns = new List<string>();
                        skipColumns.AddRange(refItem.Value);
                        skipColumns.AddRange(generalColumns);

                        List<string> notReplicFields = transport.GetNotReplicatedFieldsSync(refItem.Key);
                        if (notReplicFields != null && notReplicFields.Count > 0)
                            skipColumns.AddRange(notReplicFields);

                        // List.Contains is case-sensitive, so only a field listed as lowercase
                        // 'deleted' switches off the bulk delete below.
                        bool skipDeleted = skipColumns.Contains("deleted");

                        // Incoming rows that are identical to their stored match. They are removed
                        // from the dataSet at the end, since there is nothing in them to write.
                        List<DataRow> rowsForDel = new List<DataRow>();
                        // Stored rows to take out of dbTable before the bulk UPDATE; every row
                        // placed here is therefore kept rather than marked deleted.
                        HashSet<DataRow> removedRows = new HashSet<DataRow>(); // объекты для последующего удаления.

                        foreach (DataRow parentObj in mainTable.Rows)
                        {
                            // Incoming and stored children of the same parent, both found by the
                            // parent's id on the link column.
                            DataRowView[] rowsForParent = viewAddrs.FindRows(parentObj["id"]);

                            DataRowView[] childDataFromDbView = viewObjAtrDb.FindRows(parentObj["id"]);

                            // Attribute values follow extra rules: stored values of attributes
                            // that have no incoming row for this parent are kept, not marked
                            // deleted.
                            if (refItem.Key == "refAttributesValues")
                            {
                                // On databases at or above AttributesBaseVersion, if the incoming
                                // data has no row of the idBPStatusAttribute attribute for this
                                // parent, the stored rows of that attribute are protected too.
                                if (dataBase.DBVersion >= MssqlConstants.AttributesBaseVersion &&
                                    dataSet.Tables[refItem.Key].Select("idAttribute = " + idBPStatusAttribute(dataBase) + " AND idElement = " + parentObj["id"]).Length == 0)
                                {
                                    foreach (var childDataFromDbViewRow in childDataFromDbView.Where(childDataFromDbViewRow => (long)childDataFromDbViewRow["idAttribute"] == idBPStatusAttribute(dataBase))
                                        .Select(rows => rows.Row))
                                    {
                                        removedRows.Add(childDataFromDbViewRow);
                                    }
                                }

                                // Protects each stored value whose idAttribute has no incoming row
                                // for this parent. Equals on boxed values needs equal runtime
                                // types, so a long and an int holding the same number do not
                                // match.
                                foreach (DataRowView childDataFromDbViewRow in childDataFromDbView)
                                {
                                    if (!rowsForParent.Any(row => Equals(row["idAttribute"], childDataFromDbViewRow.Row["idAttribute"]))
                                        && !removedRows.Contains(childDataFromDbViewRow.Row))
                                    {
                                        removedRows.Add(childDataFromDbViewRow.Row);
                                    }
                                }
                            }

                            // Matching runs only when both sides have children for this parent. If
                            // only the incoming side has any, those rows keep their own ids.
                            if (rowsForParent.Length > 0)
                            {
                                if (childDataFromDbView.Length > 0)
                                {
                                    foreach (DataRowView rwChildDs in rowsForParent)
                                    {
                                        // Attribute values outside the attrIdsTable group, other
                                        // than the idBPStatusAttribute one, are not matched;
                                        // instead, every stored row of the same attribute is
                                        // protected. Given this outer condition, the continue
                                        // below always runs, so such incoming rows keep their own
                                        // ids.
                                        if (refItem.Key == "refAttributesValues" && attrIdsTable.Rows.Find(rwChildDs["idAttribute"]) == null && (long)rwChildDs["idAttribute"] != idBPStatusAttribute(dataBase))
                                        {
                                            AddRowToList(childDataFromDbView.Where(childDataFromDbViewRow => Equals(childDataFromDbViewRow["idAttribute"], rwChildDs["idAttribute"]))
                                                .Select(row => row.Row).ToArray(), removedRows);

                                            if (attrIdsTable.Rows.Find(rwChildDs["idAttribute"]) == null)
                                                continue;
                                        }

                                        // Narrows the parent's stored children to those equal to
                                        // the incoming row on every key field. Example for refSets
                                        // keyed {id, idItem}: incoming (100, 7) against stored
                                        // (100, 7) and (101, 7) leaves only stored 100.
                                        DataRowView[] rowsFromDbView = childDataFromDbView;
                                        foreach (var field in refItem.Value)
                                        {
                                            // For attribute values the startdate key is ignored
                                            // except for the idBPStatusAttribute attribute, so an
                                            // ordinary attribute matches its stored row whatever
                                            // the start date.
                                            if (refItem.Key == "refAttributesValues" && field.ToLower() == "startdate" && (long)rwChildDs["idAttribute"] != idBPStatusAttribute(dataBase))
                                                continue;

                                            rowsFromDbView = rowsFromDbView.Where(row => Equals(row[field], rwChildDs[field])).ToArray();
                                        }

                                        // On a match the incoming row takes the stored id and is
                                        // revived. If several stored rows match, the first one is
                                        // used.
                                        if (rowsFromDbView.Length != 0)
                                        {
                                            rwChildDs["id"] = rowsFromDbView[0]["id"];
                                            rwChildDs["deleted"] = 0;

                                            // An incoming row equal to the stored one outside the
                                            // skip columns is queued for removal from the dataSet.
                                            // The Contains check keeps one row from being queued
                                            // twice.
                                            if (CompareDataRows(rowsFromDbView[0].Row, rwChildDs.Row, skipColumns)
                                                && !rowsForDel.Contains(rwChildDs.Row))
                                            {
                                                rowsForDel.Add(rwChildDs.Row);
                                            }

                                            try
                                            {
                                                // The matched stored row is protected from the bulk
                                                // delete.
                                                if (!removedRows.Contains(rowsFromDbView[0].Row))
                                                    removedRows.Add(rowsFromDbView[0].Row);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No incoming children for this parent. If 'deleted' is
                                // replicated, the stored children are protected from the bulk
                                // delete; for MSSQL tables other than the three named ones, on a
                                // database at or above AttributesBaseVersion, they are instead
                                // marked deleted at once by a per-parent UPDATE. If 'deleted' is
                                // not replicated, skipDeleted also blocks the bulk delete, so
                                // these rows are left untouched.
                                if (!NotReplFieldsIncludeDel(refItem.Key, transport))
                                {
                                    AddRowToList(childDataFromDbView.Select(row => row.Row).ToArray<DataRow>(), removedRows);
                                    // Пометим данные о дочерних записях из базы на удаление
                                    if (isMssql &&
                                        !refItem.Key.Equals("refRouteTerritory") &&
                                        !refItem.Key.Equals("refPropertiesHistory") &&
                                        !refItem.Key.Equals("refAttributesValues") &&
                                        dataBase.DBVersion >= MssqlConstants.AttributesBaseVersion &&
                                        childDataFromDbView.Length != 0)
                                    {
                                        dataBase.DbCommands.ExecuteNonQuery(string.Format(@"UPDATE {0} SET deleted = 1 WHERE {1} = {2}",
                                            refItem.Key, childRelation.ChildColumns[0].ColumnName, parentObj["id"]), null, CommandType.Text);
                                    }
                                }
                            }
                        }

                        // What remains in dbTable are stored children that no incoming row
                        // matched, under parents that did send children. Only these are marked
                        // deleted below.
                        foreach (DataRow row in removedRows)
                        {
                            dbTable.Rows.Remove(row);
                        }

                        // The bulk delete is skipped when nothing remains, when 'deleted' is in
                        // the skip list, or when the incoming child table has no current rows at
                        // all. An import that sends no children of this kind therefore never
                        // deletes stored ones here.
                        if (dbTable.Rows.Count > 0 && !skipDeleted && viewAddrs.Count > 0)
                        {
                            // Fills tmp_obmetroIDs with the ids of the remaining stored rows,
                            // which the UPDATE reads straight away.
                            dataBase.InsertIDsIntoTempTable(dbTable);
                            string updateQuery = string.Format(@"UPDATE {0} SET deleted = 1 WHERE id IN (SELECT id FROM {1})", refItem.Key, dataBase.tmp_obmetroIDs);
                            string whereAdditions;

                            // An addParams entry for the table is appended verbatim after the
                            // WHERE clause, so it must start with its own connector, e.g. ' AND
                            // ...'.
                            if ((addParams != null && addParams.Count > 0) && addParams.TryGetValue(refItem.Key, out whereAdditions))
                            {
                                updateQuery += whereAdditions;
                            }
                            try
                            {
                                dataBase.DbCommands.ExecuteNonQuery(updateQuery, null, CommandType.Text);
                            }
                            catch (Exception ex)
                            {
                                // Failures surface as a plain Exception whose message carries the
                                // table entry and the original exception text.
                                throw new Exception("ошибка пометки на удаление записей в таблице" + refItem + ex);
                            }
                        }
                        // Removes the incoming rows that equal their stored match, then commits
                        // that table with AcceptChanges.
                        if (rowsForDel.Count > 0)
                        {
                            foreach (var dRow in rowsForDel)
                            {
                                dataSet.Tables[refItem.Key].Rows.Remove(dRow);
                            }
                            dataSet.Tables[refItem.Key].AcceptChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Добавляет строки из одного списка в другой - HashSet, который по определению не содержит дубликатов
        /// </summary>
        /// <param name="addrsIpsRows"></param>
        /// <param name="removedRows"></param>
        private static void AddRowToList(DataRow[] addrsIpsRows, HashSet<DataRow> removedRows)
        {
            // DataRow does not override Equals, so the set compares rows by reference. The
            // Contains check only skips rows that are already present.
            foreach (var addrRow in addrsIpsRows)
            {
                if (!removedRows.Contains(addrRow)) removedRows.Add(addrRow);
            }
        }

        /// <summary>
        /// Сравнение двух строк таблицы DataTable
        /// </summary>
        /// <param name="row1">Первая строка</param>
        /// <param name="row2">Вторая строка</param>
        /// <param name="skipColumns"> Поля таблицы которые не нужно проверять (id, verstamp, outercode, isAutogenerated) </param>
        /// <returns>Совпадают ли строки</returns>
        public static bool CompareDataRows(DataRow row1, DataRow row2, IEnumerable<string> skipColumns)
        {
            // Rows from tables with different column counts are never equal; skipped columns count
            // toward that total too.
            if (row1.Table.Columns.Count != row2.Table.Columns.Count)
                return false;

            // Compares only columns present in both rows and absent from skipColumns (the lookup
            // is case-sensitive), and compares them by ToString. As a result DBNull equals an
            // empty string, and 1L equals '1'. Example: (id 5, name 'A') and (id 9, name 'A') with
            // id skipped are equal.
            return row1.Table.Columns.Cast<DataColumn>().Where(col => !skipColumns.Contains(col.ColumnName) && row2.Table.Columns.Contains(col.ColumnName))
                .All(col => row1[col.ColumnName].ToString() == row2[col.ColumnName].ToString());
        }

        public static bool NotReplFieldsIncludeDel(string tablename, IObmetroDbTransport transport)
        {
            // True only when the transport lists a lowercase 'deleted' among the table's
            // non-replicated fields. A null or empty list gives false.
            List<string> notReplicatedFields = transport.GetNotReplicatedFieldsSync(tablename);

            return notReplicatedFields != null && notReplicatedFields.Count > 0 && notReplicatedFields.Contains("deleted");
        }

        /// <summary>
        /// Заполняет поля dst, значениями полей src.
        /// Поля найденные в source но отсутствующие в dest, игнорируются.
        /// </summary>
        /// <param name="src">DataRow-источник</param>
        /// <param name="dst">DataRow-приемник</param>
        private static void CloneDataRow(DataRow src, DataRow dst)
        {
            // Copies every same-named column except verstamp; that name check is case-sensitive.
            // For columns without an Expression, ToString returns the column name.
            foreach (var col in src.Table.Columns)
            {
                String field = col.ToString();
                if (dst.Table.Columns.Contains(field) && field != "verstamp")
                    dst[field] = src[field];
            }
        }

        /// <summary>
        /// Заполняет пустые числовые поля нулями, а строковые - пустой строкой
        /// </summary>
        /// <param name="row">Заполняемая строка</param>
        private static void FillNulls(DataRow row)
        {
            // Only numeric and string columns are filled: a DBNull in a bool, DateTime or byte[]
            // column stays DBNull. A column created without a type, such as verstamp in
            // CreateRefSets, is a string column and so gets ''.
            foreach (DataColumn col in row.Table.Columns)
            {
                var field = col.ToString();
                if (row[field] == DBNull.Value)
                {
                    if (col.DataType == typeof(short) ||
                        col.DataType == typeof(int) ||
                        col.DataType == typeof(long) ||
                        col.DataType == typeof(byte) ||
                        col.DataType == typeof(float) ||
                        col.DataType == typeof(double) ||
                        col.DataType == typeof(decimal))
                    {
                        row[field] = 0;
                    }
                    else if (col.DataType == typeof(string))
                    {
                        row[field] = "";
                    }
                }
            }
        }

        /// <summary>
        /// Экранирует кавычки в строковом значении для подстановки в запрос
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Doubles single quotes so a value can sit inside a SQL string literal, e.g. O'Neil
            // becomes O''Neil. Null stays null, which string.Format renders as empty.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Добавляет сет по всем дистрибьюторам. 
        /// Ищет внутри набора, если нет - ищет в БД.
        /// </summary>
        /// <param name="dataSet">Набор данных репликации</param>
        /// <param name="idItem">Объект сета</param>
        /// <param name="objType">OID объекта репликации</param>
        /// <param name="dtExistSets">Существующие объекты</param>
        /// <param name="dataBase">Текущая БД</param>
        /// <param name="idDistributor">Дистрибьютор сета</param>
        /// <returns>Сет-заглушку позиции для XRef</returns>
        public static DataRow AddDistrSet(DataSet dataSet, long idItem, long objType, DataTable dtExistSets, ObmetroDataBase dataBase, long idDistributor)
        {
            // Wraps the single distributor in a list and delegates to the list overload.
            return AddDistrSet(dataSet, idItem, objType, dtExistSets, dataBase, new List<long> { idDistributor });
        }

        /// <summary>
        /// Добавляет сет по всем дистрибьюторам.
        /// Ищет внутри набора, если нет - ищет в БД.
        /// </summary>
        /// <param name="dataSet">Набор данных репликации</param>
        /// <param name="idItem">Объект сета</param>
        /// <param name="objType">OID объекта репликации</param>
        /// <param name="dtExistSets">Существующие объекты</param>
        /// <param name="dataBase">Текущая БД</param>
        /// <param name="idDistributors">Список идентификйоторов дистрибьюторов привязки</param>
        /// <returns>Сет-заглушку позиции для XRef</returns>
        public static DataRow AddDistrSet(DataSet dataSet, long idItem, long objType, DataTable dtExistSets, ObmetroDataBase dataBase, List<long> idDistributors)
        {
            // Looks for a stored distributor set of this item among the sets the caller loaded for
            // the batch. Only the first match is used.
            DataRow[] exSet = dtExistSets.Select("TableName = 'refDistributorSets' AND idItem = " + idItem);

            // Both rows start detached. setTbl is always added below; drDistrSets is added only
            // when a stored member row is reused or new members are built.
            DataRow setTbl = dataSet.Tables["refSets"].NewRow();
            DataRow drDistrSets = dataSet.Tables["refDistributorSets"].NewRow();

            bool dest = false;
            if (exSet.Length != 0)
            {
                // Reuses the stored set: its values (except verstamp) are copied, it is revived,
                // and its first stored member row is copied too.
                CloneDataRow(exSet[0], setTbl);
                setTbl["deleted"] = 0;
                // Reads member rows directly from the database by the set's id. Only the first row
                // returned is reused, and in that case the idDistributors list is not applied.
                var reader = dataBase.DbCommands.ExecuteDataReader("SELECT * FROM refDistributorSets WHERE idSet = '" + setTbl["id"] + "'", null, CommandType.Text, CommandBehavior.Default);
                if (reader.Read())
                {
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        var col = reader.GetName(i).ToLowerInvariant();
                        // Reader column names are lowercased here, but Contains and the indexer on
                        // the DataTable side ignore case, so they still reach the mixed-case
                        // columns.
                        if (drDistrSets.Table.Columns.Contains(col) && col != "verstamp" && col != "replicationverstamp")
                            drDistrSets[col] = reader[i];
                    }
                    drDistrSets["deleted"] = 0;
                    FillNulls(drDistrSets);
                    dataSet.Tables["refDistributorSets"].Rows.Add(drDistrSets);
                }
                else
                {
                    // A stored set without any member rows falls back to building its members from
                    // idDistributors.
                    dest = true;
                }
                reader.Close();
            }
            else
            {
                // New set: an id from GetNewIDsFromDB, the refDistributorSets table name, the
                // Distributor field and a name from SetNames. ObjectType, IsAutogenerated and
                // ReplicationVerstamp are set only if those columns exist.
                setTbl["id"] = dataBase.GetNewIDsFromDB(1, -1L).Rows[0]["id"];
                setTbl["TableName"] = "refDistributorSets";
                setTbl["Field"] = "Distributor";
                setTbl["Name"] = SetNames["refdistributorsets"]["Distributor"];
                setTbl["idItem"] = idItem;
                if (setTbl.Table.Columns.Contains("ObjectType"))
                    setTbl["ObjectType"] = objType;
                setTbl["deleted"] = 0;
                if (setTbl.Table.Columns.Contains("IsAutogenerated"))
                    setTbl["IsAutogenerated"] = 1;
                if (setTbl.Table.Columns.Contains("ReplicationVerstamp"))
                    setTbl["ReplicationVerstamp"] = 0;
                dest = true;
            }

            // FillNulls turns any remaining numeric DBNull into 0 and any string DBNull into ''
            // before the row is added.
            FillNulls(setTbl);
            dataSet.Tables["refSets"].Rows.Add(setTbl);

            // Adds one member row per distributor, each with a new id. The NewRow at the end of
            // each pass prepares the next row; the one made after the last pass is never added. An
            // empty list adds no members.
            if (dest)
            {
                foreach (long idDistributor in idDistributors)
                {
                    drDistrSets["id"] = dataBase.GetNewIDsFromDB(1, -1L).Rows[0]["id"];
                    drDistrSets["idDistributor"] = idDistributor;
                    drDistrSets["deleted"] = 0;
                    drDistrSets["idSet"] = setTbl["id"];
                    FillNulls(drDistrSets);
                    dataSet.Tables["refDistributorSets"].Rows.Add(drDistrSets);
                    drDistrSets = dataSet.Tables["refDistributorSets"].NewRow();
                }
            }

            // Returns a detached copy of the set row. Callers keep it in addedSets and re-add it
            // to refSets if the original has been removed by then.
            DataRow result = dataSet.Tables["refSets"].NewRow();
            result.ItemArray = setTbl.ItemArray.Clone() as object[];

            // Commits the whole dataSet, so the rows added here, together with any other pending
            // changes, become Unchanged.
            dataSet.AcceptChanges();
            return result;
        }

        /// <summary>
        /// Добавить данные по дистрибуютору
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="idSet"></param>
        /// <param name="idDistributor"></param>
        /// <param name="dataBase"></param>
        /// <returns></returns>
        internal static long AddDistrSet(DataSet dataSet, long idSet, int idDistributor, ObmetroDataBase dataBase)
        {
            // Adds one member row with a new id to the set given by idSet and returns that id; no
            // FillNulls pass runs on it.
            DataTable drDistrSets = dataSet.Tables["refDistributorSets"];
            DataRow row2 = drDistrSets.NewRow();
            row2["id"] = dataBase.GetNewIDsFromDB(1, -1L).Rows[0]["id"];
            row2["idDistributor"] = idDistributor;
            row2["deleted"] = 0;
            row2["idSet"] = idSet;
            if (row2.Table.Columns.Contains("ReplicationVerstamp"))
                row2["ReplicationVerstamp"] = 0;
            drDistrSets.Rows.Add(row2);
            return Convert.ToInt64(row2["id"]);
        }

        /// <summary>
        /// Обновление ссылки для Sets
        /// </summary>
        public static void ProcessSets(DataTable dtSets, long objType, ObmetroDataBase dataBase)
        {
            // Loads the stored refSets rows whose ids appear in dtSets, keyed by id so Find can be
            // used below.
            dataBase.InsertIDsIntoTempTable(dtSets, "id");
            DataTable dtExistSetsSelect = dataBase.DbCommands.GetTableForQuery("SELECT refSets.* FROM refSets INNER JOIN " + dataBase.tmp_obmetroIDs + " as tmp ON refSets.id = tmp.id", null, null, CommandType.Text);
            dtExistSetsSelect.PrimaryKey = new DataColumn[] { dtExistSetsSelect.Columns["id"] };
            // ObjectType is handled only if the database's refSets schema has the column; dtSets
            // gets the column added when it lacks it.
            bool objTypePresent = dataBase.GetTableSchema("refSets").Columns.Contains("ObjectType");

            if (objTypePresent && !dtSets.Columns.Contains("ObjectType"))
            {
                dtSets.Columns.Add(new DataColumn("ObjectType", typeof(int)));
            }

            foreach (DataRow rw in dtSets.Rows)
            {
                var existsSet = dtExistSetsSelect.Rows.Find(rw["id"]);
                if (objTypePresent)
                {
                    // objType 0 means keep: a stored set keeps its ObjectType, and a new set with
                    // no value gets 0. A non-zero objType always overwrites. Example: stored
                    // ObjectType 12 with objType 0 gives 12; with objType 5 it gives 5.
                    if (existsSet != null && objType == 0)
                    {
                        rw["ObjectType"] = existsSet["ObjectType"];
                    }
                    else if (rw["ObjectType"] == DBNull.Value || objType != 0)
                        rw["ObjectType"] = objType;
                }

                // For a set already stored with a TableName, TableName and Field are taken from
                // storage. Name is taken only if the incoming one is empty or WaitNameRow.
                if (existsSet != null && !string.IsNullOrEmpty(existsSet["TableName"].ToString()))
                {
                    rw["TableName"] = existsSet["TableName"];
                    rw["Field"] = existsSet["Field"];
                    if (string.IsNullOrEmpty(rw["Name"].ToString()) || rw["Name"].ToString() == WaitNameRow)
                    {
                        rw["Name"] = existsSet["Name"];
                    }
                }
            }
        }

        /// <summary>
        /// Обрабатывает дочерние таблицы (refbuypointsets, refskusets,...) и обновляет ссылки на refSets
        /// </summary>
        /// <param name="dataSet">Набор данных репликации</param>
        /// <param name="dataBase">Текущая БД</param>
        /// <param name="transport">Транспорт репликации</param>
        /// <param name="refSetsChildRels">Отношения для refSets из конкретной БО (refBuypointSets, refSkuSets etc.)</param>
        public static void ProcessTypeSets(DataSet dataSet, ObmetroDataBase dataBase, IObmetroDbTransport transport, DataRelationCollection refSetsChildRels)
        {
            // If the transport has no set-based objects configured, there is nothing to do.
            if (transport.BOSets.Count == 0)
                return;

            List<string> additionalSetTypeTables = new List<string>();
            Dictionary<string, string[]> addChildTables = new Dictionary<string, string[]>();

            // The dataset name picks which child set tables to fix up (additionalSetTypeTables)
            // and which key fields ProcessReferencesChildElements matches on for each
            // (addChildTables). Names not listed return early.
            switch (dataSet.DataSetName.ToLower())
            {
                case "buypointsets":
                    additionalSetTypeTables.Add("refBuyPointSets");
                    addChildTables.Add("refBuypointSets", new string[] { "idSet", "idBuypoint" });
                    break;
                case "skusets":
                    additionalSetTypeTables.Add("refSkuSets");
                    addChildTables.Add("refSkuSets", new string[] { "idSet", "idSku" });
                    break;
                case "positionsets":
                    additionalSetTypeTables.Add("refPositionSets");
                    addChildTables.Add("refPositionSets", new string[] { "idSet", "idPosition" });
                    break;
                case "distributorsets":
                    additionalSetTypeTables.Add("refDistributorSets");
                    addChildTables.Add("refDistributorSets", new string[] { "idSet", "idDistributor" });
                    break;
                case "addresssets":
                    // Address sets are handled only when the database keeps them.
                    if (dataBase.AddressSetsInDB)
                    {
                        additionalSetTypeTables.Add("refAddressSets");
                        addChildTables.Add("refAddressSets", new string[] { "idSet", "idAddress" });
                    }
                    break;
                // Messages and tasks match set members only on idSet plus the member id.
                case "messages":
                case "tasks":
                    addChildTables.Add("refBuypointSets", new string[] { "idSet", "idBuypoint" });
                    addChildTables.Add("refPositionSets", new string[] { "idSet", "idPosition" });
                    addChildTables.Add("refDistributorSets", new string[] { "idSet", "idDistributor" });
                    addChildTables.Add("refSkuSets", new string[] { "idSet", "idSku" });
                    additionalSetTypeTables.AddRange(new[] { "refSkuSets", "refBuyPointSets", "refPositionSets", "refDistributorSets" });
                    if (dataBase.AddressSetsInDB && dataSet.Tables.Contains("refAddressSets") && dataSet.Tables["refAddressSets"] != null)
                    {
                        addChildTables.Add("refAddressSets", new string[] { "idSet", "idAddress" });
                        additionalSetTypeTables.Add("refAddressSets");
                    }
                    break;
                // Zones also match buy-point and SKU members on all ten classifier columns, so
                // members that differ only in a classifier count as different rows.
                case "zones":
                    addChildTables.Add("refBuypointSets", new string[] { "idSet", "idBuypoint", "idClassifier1",
                        "idClassifier2", "idClassifier3", "idClassifier4", "idClassifier5", "idClassifier6",
                        "idClassifier7", "idClassifier8", "idClassifier9", "idClassifier10" });
                    addChildTables.Add("refPositionSets", new string[] { "idSet", "idPosition" });
                    addChildTables.Add("refDistributorSets", new string[] { "idSet", "idDistributor" });
                    addChildTables.Add("refSkuSets", new string[] { "idSet", "idSku", "idClassifier1",
                        "idClassifier2", "idClassifier3", "idClassifier4", "idClassifier5", "idClassifier6",
                        "idClassifier7", "idClassifier8", "idClassifier9", "idClassifier10" });
                    additionalSetTypeTables.AddRange(new[] { "refSkuSets", "refBuyPointSets", "refPositionSets", "refDistributorSets" });
                    break;
                case "agentworkflows":
                    addChildTables.Add("refBuypointSets", new string[] { "idSet", "idBuypoint", "idBuypointType", "idClassifier1",
                        "idClassifier2", "idClassifier3", "idClassifier4", "idClassifier5", "idClassifier6",
                        "idClassifier7", "idClassifier8", "idClassifier9", "idClassifier10" });
                    addChildTables.Add("refPositionSets", new string[] { "idSet", "idPosition", "idClassifier1",
                        "idClassifier2", "idClassifier3", "idClassifier4", "idClassifier5", "idClassifier6",
                        "idClassifier7", "idClassifier8", "idClassifier9", "idClassifier10" });
                    addChildTables.Add("refDistributorSets", new string[] { "idSet", "idDistributor" });
                    additionalSetTypeTables.AddRange(new[] { "refBuyPointSets", "refPositionSets", "refDistributorSets" });
                    break;
                // Routes without a refStoreSets table are left untouched.
                case "routes":
                    if (!dataSet.Tables.Contains("refStoreSets"))
                    {
                        return;
                    }
                    
                    additionalSetTypeTables.Add("refStoreSets");
                    addChildTables.Add("refStoreSets", new string[] { "idSet", "idStore" });
                    
                    break;
                case "qsttemplates":
                    addChildTables.Add("refBuypointSets", new string[] { "idSet", "idBuypoint", "idClassifier1",
                        "idClassifier2", "idClassifier3", "idClassifier4", "idClassifier5", "idClassifier6",
                        "idClassifier7", "idClassifier8", "idClassifier9", "idClassifier10" });
                    addChildTables.Add("refPositionSets", new string[] { "idSet", "idPosition" });
                    additionalSetTypeTables.AddRange(new[] { "refBuyPointSets", "refPositionSets" });
                    break;
                default:
                    return;
            }

            List<DataRow> removedRows = new List<DataRow>();
            // For set objects (names ending in 'sets'), rows of the first child set table with
            // idSet 0 could not be linked to a set. They are logged with their outercode and
            // deleted later. Convert.ToInt64 throws on a DBNull idSet.
            if (dataSet.DataSetName.ToLower().EndsWith("sets") && additionalSetTypeTables.Count > 0)
            {
                var errorLoadSetCodeKeys = from set in dataSet.Tables[additionalSetTypeTables[0]].AsEnumerable()
                                           where Convert.ToInt64(set["idSet"]) == 0
                                           select set;

                // Логгирование сетов с некорректным внешним кодом
                foreach (var errorSet in errorLoadSetCodeKeys)
                {
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces",
                        string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "SetCodeMissing", true), dataSet.DataSetName, errorSet["outercode"]));
                }

                // Re-enumerates the deferred query. Nothing has changed the table since the
                // logging loop, so the same rows are queued.
                removedRows.AddRange(errorLoadSetCodeKeys);
            }

            // existSetView is sorted by id and tracks the table live. A stub added for one idSet
            // is therefore found when the same idSet appears again, so only one stub is made per
            // set.
            var setViewRefse = dataSet.Tables["refSets"];
            DataView existSetView = new DataView(setViewRefse, null, "id", DataViewRowState.CurrentRows);
            foreach (string additionalSetTypeTable in additionalSetTypeTables)
            {
                DataTable currentChildSetTable = dataSet.Tables[additionalSetTypeTable];
                if (currentChildSetTable.Columns.Contains("idSet"))
                {
                    foreach (DataRow badSet in currentChildSetTable.Rows)
                    {
                        // A member that points at a set missing from refSets gets a stub row
                        // holding only the id, which ProcessSets then fills from storage.
                        if (existSetView.Find(badSet["idSet"]) < 0)
                        {
                            DataRow dRow = setViewRefse.NewRow();
                            dRow["id"] = badSet["idSet"];
                            setViewRefse.Rows.Add(dRow);
                        }
                    }
                    // Runs once per child table, after its stubs are added, with objType 0 so
                    // stored ObjectType values are kept.
                    ProcessSets(setViewRefse, 0, dataBase);
                }

                // UpdateTableName derives Field, TableName and Name for the sets of this child
                // table. FindSetDoubles then collects duplicate members and maps members that
                // exist in storage to their stored ids.
                UpdateTableName(additionalSetTypeTable, currentChildSetTable, setViewRefse, dataBase);

                removedRows.AddRange(FindSetDoubles(currentChildSetTable, additionalSetTypeTable, dataBase));
            }

            if (dataSet.ExtendedProperties.ContainsKey("MainTable"))
            {
                // When the set table is itself the object's main table, it is dropped from the
                // child list so ProcessReferencesChildElements does not also treat it as a child
                // of refSets.
                var possibleUnwantedTable = addChildTables.Keys.Where(t => t.Equals(dataSet.ExtendedProperties["MainTable"].ToString(), StringComparison.OrdinalIgnoreCase));
                if (possibleUnwantedTable.Count() > 0)
                {
                    addChildTables.Remove(possibleUnwantedTable.First());
                }
            }

            foreach (var row in removedRows)
            {
                // Delete followed by AcceptChanges removes these rows for good; rows in Added
                // state are dropped by Delete at once.
                row.Delete();
            }
            dataSet.AcceptChanges();
            // refSets is the parent here, so stored members of each incoming set are matched on
            // the fields listed above, and stale ones are marked deleted.
            ProcessReferencesChildElements(dataSet, "refSets", addChildTables, null, refSetsChildRels, dataBase, transport);

            dataSet.AcceptChanges();
        }

        /// <summary>
        /// Поиск и удаление из dataSet копий сетов
        /// </summary>
        /// <param name="dt">Таблица в которой ищутся копии</param>
        /// <returns>Список из ссылок на копии</returns>
        public static HashSet<DataRow> FindSetDoubles(DataTable dt, string tablename, ObmetroDataBase dataBase)
        {
            HashSet<DataRow> res = new HashSet<DataRow>();              // Список для возврата

            // A null table yields an empty set.
            if (dt == null)
                return res;

            // Rows.Find below needs a primary key, so id is used when none is set.
            if (dt.PrimaryKey.Count() == 0)
                dt.PrimaryKey = new DataColumn[] { dt.Columns["id"] };

            // First pass, inside the dataset: rows equal in every column except id are duplicates.
            // Each extra copy is logged and returned, and the first row of each group is kept.
            var dictInDataSetWithReferences = GetDoublesRefTypeSets(dt, new List<string> { "id" });
            foreach (var doubleRowsGroup in dictInDataSetWithReferences)
            {
                foreach (var doubleRow in doubleRowsGroup.Value)
                {
                    // outercode is read only when the table has that column, and only for the
                    // warning text.
                    string newOuterCode = doubleRow.Table.Columns.Contains("outercode") ? doubleRow["outercode"].ToString() : "";
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces",
                        string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "DeleteDoubleInRefTypeSets", true),
                            doubleRowsGroup.Key["id"], tablename, doubleRow["id"], newOuterCode),
                        "obmetro_SharedInterfaces.DeleteDoubleInRefTypeSets");

                    if (!res.Contains(doubleRow))
                        res.Add(doubleRow);
                }
            }

            Dictionary<DataRow, DataRow> doubles = new Dictionary<DataRow, DataRow>(); // Словарь для приблизительного нахождения копий.

            // Second pass, against storage: loads every stored member of the sets that dt
            // references.
            dataBase.InsertIDsIntoTempTable(dt, "idSet");
            DataTable temp = dataBase.DbCommands.GetTableForQuery(string.Format("SELECT DISTINCT {0}.* FROM {0} INNER JOIN {1} tmp ON {0}.idSet = tmp.id", tablename, dataBase.tmp_obmetroIDs), null, null, CommandType.Text);

            List<String> ignoredColumns = new List<string> { "id", "verstamp", "outercode", "replicationverstamp" };

            // Columns present on both sides; the match by name is exact and case-sensitive.
            var joinedColumns = (from columnEx in temp.Columns.Cast<DataColumn>()
                                join column in dt.Columns.Cast<DataColumn>() on columnEx.ColumnName equals column.ColumnName
                                select columnEx.ColumnName).ToList();

            // Stored columns missing from dt. They are listed in a warning for every stored row.
            var differentColumnNames = temp.Columns.Cast<DataColumn>().Select(columnsEx => columnsEx.ColumnName).Except(joinedColumns).ToList();

            var columnCollection = differentColumnNames.Count > 0 ? string.Join(",", differentColumnNames) : string.Empty;

            // The compared columns are the shared ones minus id, verstamp, outercode and
            // replicationverstamp. They form the DataView sort, and the filter array below lists
            // the same columns in the same order, as Find requires.
            string filters = joinedColumns.Where(c => !ignoredColumns.Contains(c, StringComparer.OrdinalIgnoreCase)).Aggregate(string.Empty, (current, column) => current + string.Format("{0},", column));
            if (!string.IsNullOrEmpty(filters))
                filters = filters.Substring(0, filters.Length - 1);
            DataView viewExistedSets = new DataView(dt, null, filters, DataViewRowState.CurrentRows);

            foreach (DataRow rowDataBase in temp.Rows)
            {
                if (differentColumnNames.Count > 0)
                    LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces",
                        string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "FieldsNotFound", true), columnCollection, tablename, rowDataBase["idSet"]),
                        "obmetro_SharedInterfaces.FieldsNotFound");

                object[] filter = joinedColumns.Where(column => !ignoredColumns.Contains(column, StringComparer.OrdinalIgnoreCase)).Select(column => rowDataBase[column]).ToArray();
                // Every incoming row equal to this stored row on the compared columns is mapped to
                // it, and an incoming row keeps the first stored row that matched. Because deleted
                // is among the compared columns, a stored row marked deleted does not match an
                // active incoming one.
                foreach (DataRowView rowInDataSet in viewExistedSets.FindRows(filter))
                {
                    DataRow row = rowInDataSet.Row;
                    if (!doubles.ContainsKey(row))
                    {
                        doubles.Add(row, rowDataBase);
                    }
                }
            }

            // Удаление копий
            foreach (var pair in doubles)
            {
                LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces",
                        string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "DeleteDoubleInRefTypeSets", true),
                            pair.Value["id"], tablename, pair.Key["id"], pair.Value["outercode"]),
                        "obmetro_SharedInterfaces.DeleteDoubleInRefTypeSets");

                if (!res.Contains(pair.Key))
                {
                    // A matched incoming row that is not a duplicate takes the stored id, so later
                    // processing treats it as the existing member. Example: incoming (id 900,
                    // idSet 50, idSku 7) against stored (id 300, idSet 50, idSku 7), equal
                    // elsewhere, becomes id 300.
                    dt.Rows.Find(pair.Key["id"])["id"] = pair.Value["id"];
                }
            }

            return res;
        }

        /// <summary>
        /// Возвращает масиво со строками, сгруппированными по общности содержания строк с указанными исключениями определенных столбцов
        /// </summary>
        /// <param name="table">Таблица для хранения данных (Без фильтра по состоянию удалена/не удалена)</param>
        /// <param name="ignoredColumns">Массив с названиями игнорируемых столбцов при генерации значений отсутствующих записей</param>
        /// <returns>Сохраняет и возвращает данные в виде словаря, в котором ключом выступает ссылка на изначальную строку, а значением - список из ссылок на дубликаты найденые по выбранным критериям</returns>
        private static Dictionary<DataRow, List<DataRow>> GetDoublesRefTypeSets(DataTable table, List<string> ignoredColumns)
        {
            Dictionary<DataRow, List<DataRow>> doubles = new Dictionary<DataRow, List<DataRow>>();

            if (table == null || table.Rows == null)
                return doubles;

            // Sorting the view on every non-ignored column lets FindRows return all rows with the
            // same values in a single call.
            string columnFilter = string.Join(",", table.Columns.Cast<DataColumn>().Where(col => !ignoredColumns.Contains(col.ColumnName))
                .Select(col => col.ColumnName).ToArray());

            DataView setView = new DataView(table, null, columnFilter, DataViewRowState.CurrentRows);

            List<string> notFoundRows = new List<string>();

            // Поиск элементов с одинаковым параметрами
            foreach (DataRow row in table.Rows)
            {
                // A text signature of the row's compared values. A signature already seen means
                // its group has been handled, so the row is skipped.
                string findString = string.Empty;

                List<object> valueColumns = new List<object>();
                
                foreach (DataColumn column in row.Table.Columns)
                {
                    if (!ignoredColumns.Contains(column.ColumnName))
                    {
                        if (!string.IsNullOrEmpty(findString))
                        {
                            findString += ", ";
                        }

                        findString += column.ColumnName + " = " + row[column.ColumnName];

                        valueColumns.Add(row[column.ColumnName]);
                    }
                }

                if (notFoundRows.Contains(findString)) continue;
                notFoundRows.Add(findString);

                // Example: three rows equal except for ids 1, 2 and 3 give one entry. Its key is
                // whichever row the view returns first, and its list holds the other two.
                DataRowView[] rows = setView.FindRows(valueColumns.ToArray());

                // A group of one row is not a duplicate.
                if (rows.Length <= 1) continue;

                List<DataRow> l = new List<DataRow>();
                for (int i = 1; i < rows.Length; i++)
                {
                    l.Add(rows[i].Row);
                }

                // The key row is kept; only rows[1] onward are reported as duplicates.
                doubles.Add(rows[0].Row, l);
            }

            return doubles;
        }

        /// <summary>
        /// Метод обновляет имя таблицы в refSets с помощью условий 
        /// если установлены остальные значения - таблица переименовывается (сброс состояния "Ожидание загруки")
        /// </summary>
        /// <param name="tableName">Название таблицы дочернего справочника(refSkuSets, refBuypointSets, refPositionSets)</param>
        /// <param name="setTypeTable">Таблица БО из dataSet</param>
        /// <param name="setTable">Таблица refSets из dataSet</param>
        /// <param name="dataBase">Текущая личная БД</param>
        public static void UpdateTableName(string tableName, DataTable setTypeTable, DataTable setTable, ObmetroDataBase dataBase)
        {
            // Nothing to do without member rows.
            if (setTypeTable == null || setTypeTable.Rows.Count == 0)
                return;

            // Columns never counted as a filled member reference.
            string[] nullField = new string[] { "deleted", "verstamp", "outercode", "id", "idSet", "ReplicationVerstamp" };
            // Название сета для ошибок
            string setName4Log = SetNames[tableName.ToLower()][""];
            // Группируем все сеты по обнаруженному TableName
            Dictionary<string, List<long>> tableNameId = new Dictionary<string, List<long>>();
            // The '' group collects sets whose members point at different kinds of objects; their
            // Field is cleared.
            tableNameId[""] = new List<long>();

            // Address-set member rows queued for removal when their set turns out to be mixed.
            List<DataRow> delRows = new List<DataRow>();
            foreach (DataRow row in setTypeTable.Rows)
            {
                // Проверим количество заполненных колонок refXXXSets
                int CountFilled = 0;
                string firstFillingColumn = "";
                DataRow foundedSet;

                // Counts the columns that hold a non-zero value, stopping at two. Non-numeric text
                // in a counted column makes Convert.ToInt64 throw.
                foreach (DataColumn column in setTypeTable.Columns)
                {
                    if (!nullField.Contains(column.ColumnName) && !string.IsNullOrEmpty(row[column.ColumnName].ToString()) && Convert.ToInt64(row[column.ColumnName]) != 0)
                    {
                        if (CountFilled == 0)
                        {
                            firstFillingColumn = column.ColumnName;
                        }
                        CountFilled++;
                    }
                    if (CountFilled > 1)
                    {
                        break;
                    }
                }

                // Exactly one filled reference names the Field, e.g. idClassifier3 gives
                // 'Classifier' and idSku gives 'Sku'. A column not listed gives ''.
                if (CountFilled == 1)
                {
                    switch (firstFillingColumn.ToLower())
                    {
                        case "idbuypoint":
                            firstFillingColumn = "BuyPoint";
                            break;
                        case "idbuypointtype":
                            firstFillingColumn = "BuyPointType";
                            break;
                        case "idclassifier1":
                        case "idclassifier2":
                        case "idclassifier3":
                        case "idclassifier4":
                        case "idclassifier5":
                        case "idclassifier6":
                        case "idclassifier7":
                        case "idclassifier8":
                        case "idclassifier9":
                        case "idclassifier10":
                            firstFillingColumn = "Classifier";
                            break;
                        case "idnetworkclassifier1":
                        case "idnetworkclassifier2":
                        case "idnetworkclassifier3":
                        case "idnetworkclassifier4":
                        case "idnetworkclassifier5":
                        case "idnetworkclassifier6":
                        case "idnetworkclassifier7":
                        case "idnetworkclassifier8":
                        case "idnetworkclassifier9":
                        case "idnetworkclassifier10":
                            firstFillingColumn = "NetworkClassifier";
                            break;
                        case "iddistributor":
                            firstFillingColumn = "Distributor";
                            break;
                        case "idnetwork":
                            firstFillingColumn = "Network";
                            break;
                        case "idposition":
                            firstFillingColumn = "Position";
                            break;
                        case "idsku":
                            firstFillingColumn = "Sku";
                            break;
                        case "idaddress":
                            firstFillingColumn = "Address";
                            break;
                        case "idstore":
                            firstFillingColumn = "Store";
                            break;
                        default:
                            firstFillingColumn = "";
                            break;
                    }
                }
                else if (CountFilled == 0)
                {
                    // With nothing filled, the Field is guessed from the table's columns in this
                    // order. A table with none of these columns, such as refStoreSets, keeps ''.
                    if (setTypeTable.Columns.Contains("idBuypoint"))
                    {
                        firstFillingColumn = "BuyPoint";
                    }

                    else if (setTypeTable.Columns.Contains("idPosition"))
                    {
                        firstFillingColumn = "Position";
                    }

                    else if (setTypeTable.Columns.Contains("idSku"))
                    {
                        firstFillingColumn = "Sku";
                    }

                    else if (setTypeTable.Columns.Contains("idAddress"))
                    {
                        firstFillingColumn = "Address";
                    }

                    else if (setTypeTable.Columns.Contains("idDistributor"))
                    {
                        firstFillingColumn = "Distributor";
                    }
                }
                else
                {
                    // Two or more filled references give no single Field.
                    firstFillingColumn = "";
                }

                
                // A field with no SetNames entry for this table throws KeyNotFoundException, which
                // is only logged. setName4Log then keeps the value from the previous row, or the
                // table's generic name for the first row.
                try
                {
                    setName4Log = SetNames[tableName.ToLower()][firstFillingColumn];
                }
                catch (Exception)
                {
                    LogAdapter.Log(LogLevel.Info, "obmetro_SharedInterfaces", string.Format("{0}    -     {1}", tableName, firstFillingColumn));
                }
               
                // Rows.Find needs setTable to have a primary key.
                foundedSet = setTable.Rows.Find(row["idSet"]);                    // Сет для обновления

                #region Обновление refSets
                // Updates the in-memory set: Field and TableName always, and Name only when it is
                // empty or WaitNameRow. Address sets always get Field 'Address' and an empty Name.
                if (foundedSet != null)
                {
                    foundedSet["Field"] = firstFillingColumn;
                    foundedSet["TableName"] = tableName;
                    if (!string.IsNullOrEmpty(setName4Log))
                        if (string.IsNullOrEmpty(foundedSet["Name"].ToString()) || foundedSet["Name"].ToString() == WaitNameRow)
                            foundedSet["Name"] = setName4Log;

                    if (tableName == "refAddressSets")
                    {
                        foundedSet["Field"] = "Address";
                        foundedSet["Name"] = string.Empty;
                    }
                }
                #endregion

                #region Разделение сетов по TableName

                // Each detected Field gets its own group of set ids.
                if (!tableNameId.ContainsKey(firstFillingColumn))
                {
                    tableNameId[firstFillingColumn] = new List<long>();
                }

                long idSetExist = Convert.ToInt64(row["idset"]);

                // A set already listed under a group other than the Field its refSets row now
                // shows has members of two kinds. Example: set 50 with rows idSku 7 and then
                // idClassifier2 3. The first row puts 50 under 'Sku'; the second finds it there
                // while the set shows 'Classifier', so 50 moves to ''.
                bool isFoundedSetScatter = false;
                foreach (var pair in tableNameId)
                {
                    // The set's current Field is read from refSets, where it was set for this row
                    // just above if the set was found.
                    var tmp = setTable.Rows.Find(idSetExist);
                    string scatterTableName = string.Empty;      // в какой таблице уже прописан idSet.
                    if (tmp != null)
                    {
                        scatterTableName = tmp["Field"].ToString();
                    }

                    // сет найден в других таблицах
                    if (tableNameId[pair.Key].Contains(idSetExist) && scatterTableName != pair.Key)
                    {
                        // нашли сет РАЗРОНЕННЫЙ ---- нашли сет с тем же idset, что и текущий РАЗРОННЕННЫЙ
                        if (tableName.Equals("refAddressSets"))
                        {
                            // For address sets a mixed set is not regrouped. Instead, every row of
                            // that set except the first row of the whole table is queued for
                            // removal.
                            var first = setTypeTable.Rows[0];
                            LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces",
                                string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "ErrorAddressSets", true), tmp != null ? tmp["outercode"] : (object)"вн. код не найден."), "");

                            // Отметим фантом, что пытается добавиться отдельно для удаления
                            foreach (var addrDelRow in setTypeTable.Select(string.Format("idSet = {0} and id <> {1}", idSetExist, first["id"])).Where(addrDelRow => !delRows.Contains(addrDelRow)))
                            {
                                delRows.Add(addrDelRow);
                            }
                            continue;
                        }
                        else
                        {
                            // Other tables move the set into the '' group and out of the group it
                            // was in.
                            if (!tableNameId[""].Contains(idSetExist))
                                tableNameId[""].Add(idSetExist);

                            // обязательно только при разрыве групп - иначе сеты всегда уйдут в группу ""
                            if (pair.Key != "")
                                tableNameId[pair.Key].Remove(idSetExist);

                            isFoundedSetScatter = true;
                        }
                    }
                }

                // A set that is not mixed joins the group of this row's Field.
                if (!isFoundedSetScatter && !tableNameId[firstFillingColumn].Contains(idSetExist))
                {
                    tableNameId[firstFillingColumn].Add(idSetExist);
                }

                #endregion
            }

            // Queued address rows are removed before the database is updated.
            foreach (var row in delRows)
            {
                setTypeTable.Rows.Remove(row);
            }

            // One UPDATE per non-empty group writes Field and, where the stored Name is empty or
            // WaitNameRow, a Name. The ids are inlined as a comma list.
            foreach (var item in tableNameId)
            {
                if (item.Value.Count == 0)
                    continue;

                string updateQuery = string.Format(@"UPDATE refSets SET Field='{0}', Name = 
                        CASE (name) 
                        WHEN '' THEN '{2}'
                        WHEN '{3}' THEN '{2}'
                        ELSE name
                        END
                        WHERE id IN ({1})",
                        item.Key, string.Join<long>(",", item.Value.ToArray()), setName4Log, WaitNameRow);

                // The group's in-memory sets get the same Field and, where their Name is empty or
                // WaitNameRow, the SetNames entry for the group's key.
                var foundedSets = setTable.Select(string.Format("id in ({0})", string.Join<long>(",", item.Value.ToArray())));
                foreach (var row in foundedSets)
                {
                    row["Field"] = item.Key;
                    if (string.IsNullOrEmpty(row["Name"].ToString()) || row["Name"].ToString() == WaitNameRow)
                        row["Name"] = SetNames[tableName.ToLower()][item.Key];
                }

                dataBase.DbCommands.ExecuteNonQuery(updateQuery, null, CommandType.Text);
            }

            // tmp_obmetroIDs gets the idSet values of all member rows, which the next UPDATE
            // reads.
            dataBase.InsertIDsIntoTempTable(setTypeTable, "idSet");

            try
            {
                // Every referenced set gets this TableName, and address sets also get Field
                // 'Address'. A failure is logged as a warning and not rethrown.
                if (tableName != "refAddressSets")
                    dataBase.DbCommands.ExecuteNonQuery(string.Format(@"UPDATE refSets SET TableName = '{0}'  WHERE id IN (SELECT id FROM {1})", tableName, dataBase.tmp_obmetroIDs), null, CommandType.Text);
                else
                {
                    dataBase.DbCommands.ExecuteNonQuery(string.Format(@"UPDATE refSets SET TableName = '{0}', Field = 'Address'  WHERE id IN (SELECT id FROM {1})", tableName, dataBase.tmp_obmetroIDs), null, CommandType.Text);
                }
            }
            catch(Exception ex)
            {
                LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces", "Ошибка обновления TableName табл. refSets", ex);
            }
        }

        /// <summary>
        /// Добавляет сет, фильтрация по идентификатору. Добавляет информацию о сете где таблица refSets. 
        /// Ищет внутри набора, если нет - ищет в БД.
        /// </summary>
        /// <param name="dataSet">Набор данных репликации</param>
        /// <param name="idItem">Объект сета</param>
        /// <param name="tableName">Таблица, которую надо поискать для сета</param>
        /// <param name="setName">Название сета</param>
        /// <param name="dataBase">Текущаяя БД</param>
        /// <returns>Сет-заглушку позиции для XRef</returns>
        public static DataRow AddSet(DataSet dataSet, object idItem, string tableName, string setName, ObmetroDataBase dataBase, long oid, bool isAutogenerated = false)
        {
            // The row is built detached and added to refSets only at the end, and only if no row
            // with its id is there yet.
            DataRow setRow = dataSet.Tables["refSets"].NewRow();
            bool needInsert = false;
            // An empty idItem text skips the lookup and always creates a new set; a null idItem
            // throws NullReferenceException.
            if (!string.IsNullOrEmpty(idItem.ToString()))
            {
                // Looks for a stored set of this item in the given table. Only the first row read
                // is used.
                string sql = string.Format("SELECT * FROM refSets WHERE idItem = {0} AND TableName = '{1}'", idItem, EscapeSqlText(tableName));
                var reader = dataBase.DbCommands.ExecuteDataReader(sql, null, CommandType.Text, CommandBehavior.Default);
                if (reader.Read())
                {
                    // needInsert becomes true when a stored set was read; no new id is made then,
                    // and the stored deleted flag is kept as read.
                    needInsert = true;
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string column = reader.GetName(i);
                        // Every stored column except verstamp is copied when refSets has it.
                        if (column != "verstamp" && setRow.Table.Columns.Contains(column)) setRow[column] = reader[column];
                    }
                }
                reader.Close();
            }

            if (!needInsert)
            {
                // New set: a new id, not deleted, with item and table set. ObjectType and
                // IsAutogenerated are set only if those columns exist.
                setRow["id"] = dataBase.GetNewIDsFromDB(1, -1L).Rows[0]["id"];
                setRow["deleted"] = 0;
                setRow["idItem"] = idItem;
                setRow["TableName"] = tableName;
                if (setRow.Table.Columns.Contains("ObjectType"))
                    setRow["ObjectType"] = oid;
                if (setRow.Table.Columns.Contains("IsAutogenerated"))
                    setRow["IsAutogenerated"] = isAutogenerated;
            }
            // Name is always overwritten with setName, even for a set read from storage.
            setRow["Name"] = setName;
            if (setRow.Table.Columns.Contains("idPlanning") && setRow["idPlanning"] == DBNull.Value)
                setRow["idPlanning"] = 0;

            FillNulls(setRow);

            // Rows.Find requires refSets to have a primary key; ProcessMessages and
            // ProcessAgentTasks set one before calling.
            if (dataSet.Tables["refSets"].Rows.Find(setRow["id"]) == null)
                dataSet.Tables["refSets"].Rows.Add(setRow);

            // Returns a detached copy, so changes to the result do not touch the row in refSets.
            DataRow result = dataSet.Tables["refSets"].NewRow();
            result.ItemArray = setRow.ItemArray.Clone() as object[];

            return result;
        }

        /// <summary>
        /// Добавляет сет, фильтрация по идентификатору, имени, полю
        /// </summary>
        /// <param name="dataSet">Набор данных репликации</param>
        /// <param name="idItem">Объект сета</param>
        /// <param name="tableName">Таблица, которую надо поискать для сета</param>
        /// <param name="setName">Название сета</param>
        /// <param name="dataBase">Текущаяя БД</param>
        /// <returns>Сет-заглушку позиции для XRef</returns>
        public static DataRow AddSet(DataSet dataSet, object idItem, string tableName, string setName, ObmetroDataBase dataBase, long oid, string field, bool isAutogenerated = false, DataView viewExistedSets = null, DataView setView = null, long setId = 0)
        {
            // Ensures a primary key on id for the Rows.Find below.
            if (dataSet.Tables["refSets"].PrimaryKey.Count() == 0)
                dataSet.Tables["refSets"].PrimaryKey = new DataColumn[] { dataSet.Tables["refSets"].Columns["id"] };

            DataRow setRow = dataSet.Tables["refSets"].NewRow();
            bool needInsert = false;
            // A caller adding many sets can pass one setView to avoid rebuilding the index. It
            // must be sorted on idItem, TableName, Name, Field in that order for Find to work.
            if (setView == null)
                setView = new DataView(dataSet.Tables["refSets"], null, "idItem, TableName, Name, Field", DataViewRowState.CurrentRows);

            // A set with the same item, table, name and field already in the dataset is returned
            // as is: the live row, not a copy.
            var setRowDuplicate = setView.Find(new object[] { idItem, tableName, setName, field });
            if (setRowDuplicate >= 0)
                return setView[setRowDuplicate].Row;

            // viewExistedSets, if given, is searched with the same four values and must use the
            // same sort order. A hit is copied without verstamp and revived.
            if (viewExistedSets != null)
            {
                int index = viewExistedSets.Find(new object[] { idItem, tableName, setName, field });
                if (index >= 0)
                {
                    foreach (var col in viewExistedSets.Table.Columns.Cast<DataColumn>())
                    {
                        if (col.ColumnName != "verstamp" && setRow.Table.Columns.Contains(col.ColumnName))
                            setRow[col.ColumnName] = viewExistedSets[index][col.ColumnName];
                    }
                    setRow["deleted"] = false;
                    needInsert = true;
                }
            }

            // Otherwise the database is queried with the same four values, with all text values
            // escaped.
            if (!string.IsNullOrEmpty(idItem.ToString()) && !needInsert)
            {
                string sql = string.Format("SELECT * FROM refSets WHERE idItem = {0} AND TableName = '{1}' AND Name = '{2}' AND Field = '{3}'", idItem, EscapeSqlText(tableName), EscapeSqlText(setName), EscapeSqlText(field));
                var reader = dataBase.DbCommands.ExecuteDataReader(sql, null, CommandType.Text, CommandBehavior.Default);
                if (reader.Read())
                {
                    needInsert = true;
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string column = reader.GetName(i);
                        if (column != "verstamp" && setRow.Table.Columns.Contains(column)) setRow[column] = reader[column];
                    }
                    setRow["deleted"] = false;
                }
                reader.Close();
            }

            if (!needInsert)
            {
                // With setId 0 a new id is made. Otherwise the existing refSets row with that id
                // and item is taken and edited in place; Select(...)[0] throws if no such row
                // exists.
                if (setId == 0)
                    setRow["id"] = dataBase.GetNewIDsFromDB(1, -1L).Rows[0]["id"];
                else
                {
                    setRow = dataSet.Tables["refSets"].Select(string.Format("id = {0} and idItem = {1}", setId, idItem))[0];
                }
                setRow["deleted"] = 0;
                setRow["idItem"] = idItem;
                setRow["TableName"] = tableName;
                if (setRow.Table.Columns.Contains("ObjectType"))
                    setRow["ObjectType"] = oid;
                if (setRow.Table.Columns.Contains("IsAutogenerated"))
                    setRow["IsAutogenerated"] = isAutogenerated;
                // An empty field leaves Field unchanged.
                if (!string.IsNullOrEmpty(field))
                    setRow["Field"] = field;
            }
            setRow["Name"] = setName;
            if (setRow.Table.Columns.Contains("idPlanning") && setRow["idPlanning"] == DBNull.Value)
                setRow["idPlanning"] = 0;

            // verstamp must exist as a column here; a DBNull verstamp becomes 0.
            if (setRow["verstamp"] == DBNull.Value)
            {
                setRow["verstamp"] = 0;
            }
            if (setRow.Table.Columns.Contains("ReplicationVerstamp") && setRow["ReplicationVerstamp"] == DBNull.Value)
            {
                setRow["ReplicationVerstamp"] = 0;
            }

            // The row is added only when it is new and not reused through setId. The live row is
            // returned, unlike in the other AddSet overload.
            if (dataSet.Tables["refSets"].Rows.Find(setRow["id"]) == null && setId == 0)
                dataSet.Tables["refSets"].Rows.Add(setRow);

            return setRow;
        }

        /// <summary>
        /// Добавить торговую точку в сет
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="idSet"></param>
        /// <param name="idBuypoint"></param>
        /// <param name="dataBase"></param>
        /// <returns></returns>
        public static long AddBuypointSet(DataSet dataSet, object idSet, object idBuypoint, object bpType, ObmetroDataBase dataBase, Dictionary<string, long> classifiers = null)
        {
            // Builds one member row for the set idSet.
            DataRow rowBuypointSets = dataSet.Tables["refBuypointSets"].NewRow();
            rowBuypointSets["idSet"] = idSet;
            rowBuypointSets["idBuypoint"] = idBuypoint;
            rowBuypointSets["deleted"] = 0;
            rowBuypointSets["id"] = dataBase.GetNewIDsFromDB(1, -1L).Rows[0]["id"];
            // A null bpType stores 0. Callers pass idBuypoint 0 with a null type when an object
            // has no buy points, so the set still gets one member.
            rowBuypointSets["idBuypointType"] = bpType == null ? 0 : bpType;
            rowBuypointSets["idNetwork"] = 0;
            rowBuypointSets["verstamp"] = 0;
            if (rowBuypointSets.Table.Columns.Contains("ReplicationVerstamp")) rowBuypointSets["ReplicationVerstamp"] = 0;
            // Each classifier column that exists gets the value stored in classifiers under the
            // exact key 'idClassifierN', or 0. Network classifiers always get 0. Example:
            // {'idClassifier2': 15} gives idClassifier2 = 15 and 0 for the other nine.
            for (int i = 1; i <= 10; i++)
            {
                string classifyID = "idClassifier" + i.ToString();
                if (dataSet.Tables["refBuypointSets"].Columns.Contains(classifyID))
                {
                    rowBuypointSets[classifyID] = classifiers != null && classifiers.ContainsKey(classifyID) ? classifiers[classifyID] : 0L;
                }

                string classifyNetworkID = "idNetworkClassifier" + i.ToString();
                if (dataSet.Tables["refBuypointSets"].Columns.Contains(classifyNetworkID))
                {
                    rowBuypointSets[classifyNetworkID] = 0;
                }
            }
            dataSet.Tables["refBuypointSets"].Rows.Add(rowBuypointSets);

            return Convert.ToInt64(rowBuypointSets["id"]);
        }

        /// <summary>
        /// Добавить товар в сет
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="idSet"></param>
        /// <param name="idGoods"></param>
        /// <param name="dataBase"></param>
        /// <returns></returns>
        public static long AddSkuSet(DataSet dataSet, object idSet, object idGoods, ObmetroDataBase dataBase, Dictionary<string, long> classifiers = null)
        {
            // The id is fetched first and parsed through its text so it can be returned as a long.
            var idSkuSet = long.Parse(dataBase.GetNewIDsFromDB(1, -1L).Rows[0]["id"].ToString());
            DataRow rowSkuSets = dataSet.Tables["refSkuSets"].NewRow();
            // BeginEdit and EndEdit group the assignments into one edit of the detached row.
            rowSkuSets.BeginEdit();
            rowSkuSets["id"] = idSkuSet;
            rowSkuSets["idSku"] = idGoods;
            rowSkuSets["idSet"] = idSet;
            rowSkuSets["deleted"] = false;
            rowSkuSets["verstamp"] = 0;
            if (rowSkuSets.Table.Columns.Contains("ReplicationVerstamp")) rowSkuSets["ReplicationVerstamp"] = 0;
            for (int i = 1; i <= 10; i++)
            {
                string classifyID = "idClassifier" + i.ToString();
                if (dataSet.Tables["refSkuSets"].Columns.Contains(classifyID))
                {
                    rowSkuSets[classifyID] = classifiers != null && classifiers.ContainsKey(classifyID) ? classifiers[classifyID] : 0L;
                }
            }
            rowSkuSets.EndEdit();
            dataSet.Tables["refSkuSets"].Rows.Add(rowSkuSets);

            return idSkuSet;
        }

        /// <summary>
        /// Добавить должность в сет
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="idSet"></param>
        /// <param name="idPosition"></param>
        /// <param name="dataBase"></param>
        /// <returns></returns>
        public static long AddPositionSet(DataSet dataSet, object idSet, object idPosition, ObmetroDataBase dataBase)
        {
            // Builds one member row with a new id; every classifier column that exists is set to
            // 0.
            DataRow rowPositionSets = dataSet.Tables["refPositionSets"].NewRow();
            rowPositionSets["id"] = dataBase.GetNewIDsFromDB(1, -1L).Rows[0]["id"];
            rowPositionSets["idSet"] = idSet;
            rowPositionSets["idPosition"] = idPosition;
            rowPositionSets["deleted"] = 0;
            rowPositionSets["verstamp"] = 0;
            if (rowPositionSets.Table.Columns.Contains("ReplicationVerstamp")) rowPositionSets["ReplicationVerstamp"] = 0;
            for (int i = 1; i <= 10; i++)
            {
                string classifyID = "idClassifier" + i.ToString();
                if (dataSet.Tables["refPositionSets"].Columns.Contains(classifyID))
                {
                    rowPositionSets[classifyID] = 0;
                }
            }
            dataSet.Tables["refPositionSets"].Rows.Add(rowPositionSets);

            return Convert.ToInt64(rowPositionSets["id"]);
        }

        /// <summary>
        /// Builds an empty refSets table without a primary key; callers set one. When mt is true,
        /// ObjectType is left out; ProcessAgentTasks passes true for SQLite.
        /// </summary>
        public static DataTable CreateRefSets(bool mt)
        {
            DataTable ref_Sets = new DataTable("refSets");
            ref_Sets.Columns.Add(new DataColumn("id", typeof(long)));
            ref_Sets.Columns.Add(new DataColumn("Name", typeof(string)));
            ref_Sets.Columns.Add(new DataColumn("deleted", typeof(bool)));
            // Created without a type, so verstamp is a string column.
            ref_Sets.Columns.Add(new DataColumn("verstamp"));
            ref_Sets.Columns.Add(new DataColumn("idItem", typeof(long)));
            ref_Sets.Columns.Add(new DataColumn("Field", typeof(string)));
            ref_Sets.Columns.Add(new DataColumn("TableName", typeof(string)));

            if(!mt)
                ref_Sets.Columns.Add(new DataColumn("ObjectType", typeof(int)));
            ref_Sets.Columns.Add(new DataColumn("IsAutogenerated", typeof(bool)));

            return ref_Sets;
        }

        /// <summary>
        /// 27 columns: seven fixed ones, plus idClassifier1..10 and idNetworkClassifier1..10
        /// interleaved. There is no ReplicationVerstamp column, so AddBuypointSet skips it.
        /// </summary>
        public static DataTable CreateRefBuypointSets()
        {
            DataTable ref_BuyPointSets = new DataTable("refBuypointSets");
            ref_BuyPointSets.Columns.Add(new DataColumn("id", typeof(long)));
            ref_BuyPointSets.Columns.Add(new DataColumn("idBuypoint", typeof(long)));
            ref_BuyPointSets.Columns.Add(new DataColumn("idBuypointType", typeof(long)));
            ref_BuyPointSets.Columns.Add(new DataColumn("idSet", typeof(long)));
            ref_BuyPointSets.Columns.Add(new DataColumn("deleted", typeof(bool)));
            ref_BuyPointSets.Columns.Add(new DataColumn("idNetwork", typeof(long)));
            ref_BuyPointSets.Columns.Add(new DataColumn("verstamp"));
            for (int i = 1; i <= 10; i++)
            {
                string classifyID = string.Format("idClassifier{0}", i);
                string classifyNetworkID = string.Format("idNetworkClassifier{0}", i);
                ref_BuyPointSets.Columns.Add(new DataColumn(classifyID, typeof(long)));
                ref_BuyPointSets.Columns.Add(new DataColumn(classifyNetworkID, typeof(long)));
            }

            return ref_BuyPointSets;
        }

        /// <summary>
        /// 15 columns: five fixed ones plus idClassifier1..10.
        /// </summary>
        public static DataTable CreateRefPositionSets()
        {
            DataTable ref_PositionSets = new DataTable("refPositionSets");

            ref_PositionSets.Columns.Add(new DataColumn("id", typeof(long)));
            ref_PositionSets.Columns.Add(new DataColumn("idPosition", typeof(long)));
            ref_PositionSets.Columns.Add(new DataColumn("idSet", typeof(long)));
            ref_PositionSets.Columns.Add(new DataColumn("deleted", typeof(bool)));
            ref_PositionSets.Columns.Add(new DataColumn("verstamp"));

            for (int i = 1; i <= 10; i++)
            {
                string idClassifier = string.Format("idClassifier{0}", i);
                ref_PositionSets.Columns.Add(new DataColumn(idClassifier, typeof(long)));
            }

            return ref_PositionSets;
        }


        /// <summary>
        /// Unlike the other factories, verstamp is typed byte[] and outercode is added, so
        /// FillNulls leaves a DBNull verstamp as it is.
        /// </summary>
        public static DataTable CreateRefSkuSets()
        {
            DataTable ref_SkuSets = new DataTable("refSkuSets");
            ref_SkuSets.Columns.Add(new DataColumn("id", typeof(long)));
            ref_SkuSets.Columns.Add(new DataColumn("idSku", typeof(long)));
            ref_SkuSets.Columns.Add(new DataColumn("idSet", typeof(long)));
            ref_SkuSets.Columns.Add(new DataColumn("deleted", typeof(bool)));
            ref_SkuSets.Columns.Add(new DataColumn("verstamp", typeof(byte[])));
            ref_SkuSets.Columns.Add(new DataColumn("outercode", typeof(string)));

            for (int i = 1; i <= 10; i++)
            {
                string classifyID = string.Format("idClassifier{0}", i);
                ref_SkuSets.Columns.Add(new DataColumn(classifyID, typeof(long)));
            }

            return ref_SkuSets;
        }

        /// <summary>
        /// Обработка сообщений
        /// </summary>
        /// <param name="dataSet">Набор данных</param>
        /// <param name="IdDistributor">Текущий дистрибьютор</param>
        /// <param name="fromMT">Данные передаются с РВэб/РВМТ</param>
        /// <param name="srcHasSets">Признак того, что источник передает сеты</param>
        /// <param name="dataBase">Текущая БД</param>
        /// <param name="transport">Транспорт репликации</param>
        /// <param name="dbSchema">Схема данных репликации</param>
        /// <param name="MessageSetOID">OID таблицы сообщений</param>
        /// <returns>Признак успешного завершения</returns>
        public static bool ProcessMessages(DataSet dataSet, long IdDistributor, bool fromMT, bool srcHasSets,
            ObmetroDataBase dataBase, IObmetroDbTransport transport, DataSet dbSchema, long MessageSetOID)
        {
            // An empty or missing refMessages table counts as success.
            DataTable Tbl = dataSet.Tables["refMessages"];
            if (Tbl == null || Tbl.Rows.Count == 0)
                return true; // пусто, выходим без ошибки

            // SQLite is detected from the runtime type name of the database object.
            var isSQLite = dataBase.GetType().ToString() == "OBMETRO.SQLiteTransport.Realization.DataBase";

            // With fromMT set, isUrgent is renamed to HighImportance when the stored table uses
            // that name.
            if (fromMT
                && dataSet.Tables.Contains("refMessages")
                && dataSet.Tables["refMessages"].Columns.Contains("isUrgent")
                && dataBase.GetTableSchema("refMessages").Columns.Contains("HighImportance"))
                dataSet.Tables["refMessages"].Columns["isUrgent"].ColumnName = "HighImportance";

            // allSets means the transport handles messages as sets. Buy points and agents then
            // become refSets members instead of rows in refMessageBuyPoints and refMessageAgents.
            bool allSets = transport.BOSets.Contains("messages");
            // When 'deleted' is not replicated for a child table, its stored rows are never marked
            // deleted below.
            bool fieldIncludesDel4BPs = NotReplFieldsIncludeDel("refMessageBuyPoints", transport);
            bool fieldIncludesDel4Agents = NotReplFieldsIncludeDel("refMessageAgents", transport);
            bool fieldIncludesDel4Days = NotReplFieldsIncludeDel("refMessageDays", transport);

            DataTable existSetsSelect = null;
            if (allSets)
            {
                // When the source sends no sets, sets already built for these messages are removed
                // first so they are rebuilt from the child tables. id must be a long column for
                // the cast.
                if (!srcHasSets)
                {
                    CleanSets((from DataRow row in dataSet.Tables["refMessages"].AsEnumerable()
                              select (long)row["id"]).ToArray(), dataSet);
                }

                // Stored sets of the batch's messages, which AddDistrSet needs to reuse an
                // existing distributor set.
                dataBase.InsertIDsIntoTempTable(Tbl, "id");
                existSetsSelect = dataBase.DbCommands.GetTableForQuery(
                    @"SELECT * FROM refSets WHERE idItem IN (SELECT id FROM " + dataBase.tmp_obmetroIDs + ")", null, null, CommandType.Text);
                if (dataSet.Tables["refSets"].PrimaryKey.Count() == 0)
                    dataSet.Tables["refSets"].PrimaryKey = new DataColumn[] { dataSet.Tables["refSets"].Columns["id"] };
            }
            var invalidDatesRecs = new List<DataRow>();
            var removredSets = new List<DataRow>();
            var addedSets = new List<DataRow>();

            DataTable messageDaysTable = dataSet.Tables["refMessageDays"];
            // Days: rows with the same idMessage and Day are duplicates. The first one met is
            // kept, and the rest are deleted after the loop. Example: two rows (5, 2) leave one.
            if (!fromMT)
            {
                foreach (DataRow messageDayRow in messageDaysTable.Rows)
                {
                    if(invalidDatesRecs.Contains(messageDayRow)) continue;
                    // invalidDatesRecs skips rows already queued, so each duplicate group is
                    // queued only once.
                    DataRow[] duplicates = messageDaysTable.Select("idMessage = " + messageDayRow["idMessage"] + " and Day = " + messageDayRow["Day"]);
                    if (duplicates.Length > 1)
                    {
                        LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces",
                            string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "DuplicatesInrefMessageAgents", true), 
                                              messageDayRow["idMessage"]), "obmetro_SharedInterfaces.DuplicatesInrefMessageAgents");
                        foreach (DataRow dup in duplicates)
                        {
                            if(dup!=messageDayRow) invalidDatesRecs.Add(dup);
                        }
                    }
                }

                foreach (var dr in invalidDatesRecs)
                {
                    dr.Delete();
                }
            }

            // The per-message loop runs for every source except fromMT without sets.
            if (!fromMT || (fromMT & allSets))
            {
                var objIds = new List<long>();
                bool dtsContainsDateTimeStamp = Tbl.Columns.Contains("datetimestamp");

                foreach (DataRow row in Tbl.Rows)
                {
                    // On SQLite, date and, if present, datetimestamp are set to the current local
                    // time.
                    if (isSQLite)
                        row["date"] = DateTime.Now;

                    if (dtsContainsDateTimeStamp && isSQLite)
                        row["datetimestamp"] = DateTime.Now;

                    string messageId = row["id"].ToString();
                    if (!fromMT)
                    {
                        // Messages not from MT are assigned to the current distributor.
                        row["idDistributor"] = IdDistributor;
                    }

                    #region Обработка refMessageBuyPoints
                    // Without sets, buy-point rows stay in refMessageBuyPoints. Each one reuses
                    // the id of a stored row for the same message and buy point, if one exists,
                    // and is revived.
                    if (!allSets)
                    {
                        if (!fromMT)
                        {

                            string sqlFindId4BP = string.Format("SELECT id FROM refMessageBuyPoints WHERE idMessage = {0} AND idBuyPoint = ", messageId);

                            var bps = dataSet.Tables["refMessageBuyPoints"].Select("idMessage = " + messageId);

                            foreach (DataRow row2 in bps)
                            {
                                // A row without a buy point is queued for deletion and logged with
                                // the message's outercode. IsNull requires idBuyPoint to be a
                                // long-typed column.
                                if (IsNull(row2["idBuyPoint"]))
                                {
                                    removredSets.Add(row2);
                                    LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces", "Для БО Messages с внешним кодом '" + row["outercode"] + "' дочерний объект refMessageBuyPoints не будет импортирован, так как не указан код ТТ(idBuyPoint)", "");
                                    continue;
                                }
                                object localId = dataBase.DbCommands.ExecuteScalarQuery(sqlFindId4BP + row2["idBuyPoint"], true, null, CommandType.Text);
                                if (localId != null)
                                {
                                    row2["id"] = localId;
                                    row2["deleted"] = 0;
                                }
                            }

                            // The message's stored buy points are then marked deleted: on SQLite
                            // only those not among the incoming ids, with ReplicationVerstamp
                            // taken from the SendedVerstamp setting; elsewhere all of the
                            // message's rows.
                            if (!fieldIncludesDel4BPs)
                            {
                                if (isSQLite)
                                {
                                    DataView mBpDv = new DataView(dataSet.Tables["refMessageBuyPoints"], null, "idMessage",
                                                                     DataViewRowState.CurrentRows);
                                    // InsertIDsIntoTempTable receives a clone holding only this
                                    // message's rows, so Temp_obmetroIDs holds just their ids.
                                    DataTable localTable = dataSet.Tables["refMessageBuyPoints"].Clone();
                                    foreach (DataRowView drv in mBpDv.FindRows(messageId))
                                    {
                                        localTable.Rows.Add(drv.Row.ItemArray);
                                    }
                                    dataBase.InsertIDsIntoTempTable(localTable);

                                    dataBase.DbCommands.ExecuteNonQuery(
                                        string.Format(@"UPDATE refMessageBuyPoints SET deleted = 1, ReplicationVerstamp = (SELECT Value FROM Settings WHERE CodeKey = 'SendedVerstamp') 
                                                                        WHERE idMessage = {0} AND  deleted = 0 AND id NOT IN (SELECT id FROM Temp_obmetroIDs) ",
                                                                        messageId), null, CommandType.Text);
                                }
                                else
                                {
                                    dataBase.DbCommands.ExecuteNonQuery("UPDATE refMessageBuyPoints SET deleted = 1 WHERE idMessage = " + messageId, null, CommandType.Text);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With sets, one buy-point set is made per message through AddSet, with
                        // one member per buy point and its type read from refbuypoints. A message
                        // with no buy points gets one member with buy point 0. Nothing is built
                        // when the whole refMessageBuyPoints table is empty.
                        if (dataSet.Tables["refMessageBuyPoints"].Rows.Count > 0 && !srcHasSets)
                        {
                            DataRow[] mBps = dataSet.Tables["refMessageBuyPoints"].Select("idMessage = " + row["id"]);
                            DataRow addedSetRow = AddSet(dataSet, Convert.ToInt64(row["id"]), "refBuyPointSets", SetNames["refbuypointsets"]["BuyPoint"], dataBase, MessageSetOID, false);
                            addedSets.Add(addedSetRow);

                            object bpSetId = addedSetRow["id"];

                            foreach (DataRow bpRow in mBps)
                            {
                                AddBuypointSet(dataSet, bpSetId, bpRow["idBuypoint"], dataBase.DbCommands.ExecuteScalarQuery("SELECT idBuypointType FROM refbuypoints WHERE id = " + bpRow["idBuypoint"], true, null, CommandType.Text),
                                               dataBase);
                            }

                            if (mBps.Length == 0)
                            {
                                AddBuypointSet(dataSet, bpSetId, 0, null, dataBase);
                            }
                        }
                    }
                    #endregion

                    #region Обработка refMessageAgents

                    // Agents follow the same pattern as buy points, keyed on idRoute.
                    if (!allSets)
                    {
                        if (!fromMT)
                        {
                            // Нужно обрабатывать идентификаторы
                            string sqlFindId4ED = string.Format("SELECT id FROM refMessageAgents WHERE idMessage = {0} AND idRoute = ", messageId);

                            var agnts = dataSet.Tables["refMessageAgents"].Select("idMessage = " + row["id"]);
                            foreach (DataRow row2 in agnts)
                            {
                                if (IsNull(row2["idRoute"]))
                                {
                                    removredSets.Add(row2);
                                    LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces", "Для БО Messages с внешним кодом '" + row["outercode"] + "' дочерний объект refMessageAgents не будет импортирован, так как не указан код маршрута(idRoute)", "");
                                    continue;
                                }
                                object localId = dataBase.DbCommands.ExecuteScalarQuery(sqlFindId4ED + row2["idRoute"], true, null, CommandType.Text);
                                if (localId != null)
                                {
                                    row2["id"] = localId;
                                    row2["deleted"] = 0;
                                }
                            }

                            if (!fieldIncludesDel4Agents)
                            {
                                if (isSQLite)
                                {
                                    DataView mAgDv = new DataView(dataSet.Tables["refMessageAgents"], null, "idMessage",
                                                                     DataViewRowState.CurrentRows);

                                    DataTable localTable = dataSet.Tables["refMessageAgents"].Clone();

                                    foreach (DataRowView drv in mAgDv.FindRows(messageId))
                                    {
                                        localTable.Rows.Add(drv.Row.ItemArray);
                                    }
                                    dataBase.InsertIDsIntoTempTable(localTable);

                                    dataBase.DbCommands.ExecuteNonQuery(
                                        string.Format(@"UPDATE refMessageAgents SET deleted = 1, ReplicationVerstamp = (SELECT Value FROM Settings WHERE CodeKey = 'SendedVerstamp') 
                                                                        WHERE idMessage = {0} AND  deleted = 0 AND id NOT IN (SELECT id FROM Temp_obmetroIDs) ",
                                                                        messageId), null, CommandType.Text);
                                }
                                else
                                {
                                    dataBase.DbCommands.ExecuteNonQuery("UPDATE refMessageAgents SET deleted = 1 WHERE idMessage = " + messageId, null, CommandType.Text);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With sets, agents become a position set: each route's position is added
                        // once, and routes without a position are logged.
                        if (dataSet.Tables["refMessageAgents"].Rows.Count > 0 && !srcHasSets)
                        {
                            DataRow positionSetRow = AddSet(dataSet, row["id"], "refPositionSets", SetNames["refpositionsets"]["Position"], dataBase, MessageSetOID, false);
                            object positionSetId = positionSetRow["id"];

                            DataRow[] refMessageAgentsRows = dataSet.Tables["refMessageAgents"].Select("idMessage = " + row["id"]);
                            DataTable refMessageAgentsTable = dataSet.Tables["refMessageAgents"].Clone();
                            bool idPositionColPresent = dataSet.Tables["refMessageAgents"].Columns.Contains("idPosition");

                            foreach (DataRow rEdRow in refMessageAgentsRows)
                            {
                                refMessageAgentsTable.ImportRow(rEdRow);
                                // When idPosition exists, each agent row also yields a distributor
                                // id: from its route if set, else from its position, else the
                                // current distributor. These ids feed AddDistrSet later.
                                if (idPositionColPresent)
                                {
                                    long distributorId = IdDistributor;
                                    if (Convert.ToInt64(rEdRow["idRoute"]) != 0)
                                    {
                                        distributorId = Convert.ToInt64(dataBase.DbCommands.ExecuteScalarQuery("SELECT idDistributor FROM refRoutes WHERE id = " + rEdRow["idRoute"].ToString(), true, null, CommandType.Text));
                                    }
                                    else if (Convert.ToInt64(rEdRow["idPosition"]) != 0)
                                    {
                                        distributorId = Convert.ToInt64(dataBase.DbCommands.ExecuteScalarQuery("SELECT idDistributor FROM refPositions WHERE id = " + rEdRow["idPosition"].ToString(), true, null, CommandType.Text));
                                    }
                                    if (!objIds.Contains(distributorId))
                                    {
                                        objIds.Add(distributorId);
                                    }
                                }
                            }

                            if (!idPositionColPresent)
                            {
                                objIds.Add(IdDistributor);
                            }
                            // tmp_obmetroIDs gets the idRoute values of this message's agents,
                            // which the query just below reads.
                            dataBase.InsertIDsIntoTempTable(refMessageAgentsTable, "idRoute");

                            {
                                List<long> addedPositions = new List<long>();

                                foreach (DataRow routeRow in dataBase.DbCommands.GetTableForQuery("SELECT id,idPosition,outercode FROM refRoutes WHERE id IN (SELECT id FROM " + dataBase.tmp_obmetroIDs + ")", null, null, CommandType.Text).Rows)
                                {
                                    long idPos = Convert.ToInt64(routeRow["idPosition"]);

                                    if (!string.IsNullOrEmpty(idPos.ToString()) && idPos != 0)
                                    {
                                        if (!addedPositions.Contains(idPos))
                                        {
                                            addedPositions.Add(idPos);
                                            AddPositionSet(dataSet, positionSetId, idPos, dataBase);
                                        }
                                    }
                                    else
                                    {
                                        // Any exception while looking up the route's outercode or
                                        // logging is swallowed, and processing continues.
                                        try
                                        {
                                            DataRow[] selRouteRows = dataSet.Tables["refRoutes"].Select("id = " + routeRow["id"]);
                                            string routeOuterCode = string.Empty;
                                            routeOuterCode = selRouteRows.Length == 0 ? routeRow["outercode"].ToString() : selRouteRows[0]["outercode"].ToString();
                                            LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces",
                                                string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "SetPosNotCreatedMsg", true), row["outercode"], routeOuterCode));
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                // A message without any position gets one member with position 0.
                                if (addedPositions.Count == 0)
                                {
                                    AddPositionSet(dataSet, positionSetId, 0, dataBase);
                                }
                                addedSets.Add(positionSetRow);
                            }
                        }
                    }
                    #endregion

                    #region Обработка Days
                    // Days apply only to messages not from MT.
                    if (!fromMT)
                    {
                        DataRow[] Rows = dataSet.Tables["refMessageDays"].Select("idMessage = " + row["id"]);
                        // For schedule type 602 with no refWeekSchedule row yet, the message's day
                        // rows are folded into one weekly row: day N in 1..7 sets dayN, and other
                        // values are logged. Example: days 1, 3 and 9 set day1 and day3 and log 9,
                        // and all three day rows are removed.
                        if (Convert.ToInt16(row["idScheduleType"]) == 602
                            && dataSet.Tables["refWeekSchedule"].Select("id = " + row["id"].ToString()).Length == 0)
                        {
                            DataRow weekDaysRow = dataSet.Tables["refWeekSchedule"].NewRow();
                            weekDaysRow["id"] = row["id"];
                            foreach (DataRow dayRow in Rows)
                            {
                                int day = Convert.ToInt16(dayRow["day"]);
                                if (day >= 1 && day <= 7)
                                    weekDaysRow["day" + day] = true;
                                else LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces", string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "InvalidWeekday", true), day, row["outercode"]));
                                dataSet.Tables["refMessageDays"].Rows.Remove(dayRow);
                            }
                            dataSet.Tables["refWeekSchedule"].Rows.Add(weekDaysRow);
                            // Emptying Rows makes the id matching below skip the removed day rows.
                            Rows = new DataRow[0];
                        }

                        if (!fieldIncludesDel4Days)
                        {
                            if (isSQLite)
                            {
                                DataView mDays = new DataView(dataSet.Tables["refMessageDays"], null, "idMessage",
                                                                 DataViewRowState.CurrentRows);

                                DataTable mDaysNew = dataSet.Tables["refMessageDays"].Clone();
                                foreach (DataRowView drv in mDays.FindRows(messageId))
                                {
                                    mDaysNew.Rows.Add(drv.Row.ItemArray);
                                }
                                dataBase.InsertIDsIntoTempTable(mDaysNew);

                                dataBase.DbCommands.ExecuteNonQuery(
                                    string.Format(@"UPDATE refMessageDays SET deleted = 1, ReplicationVerstamp = (SELECT Value FROM Settings WHERE CodeKey = 'SendedVerstamp') 
                                                                    WHERE idMessage = {0} AND  deleted = 0 AND id NOT IN (SELECT id FROM Temp_obmetroIDs) ",
                                                                    messageId), null, CommandType.Text);
                            }
                            else
                            {
                                dataBase.DbCommands.ExecuteNonQuery("UPDATE refMessageDays SET deleted = 1 WHERE idMessage = " + messageId, null, CommandType.Text);
                            }
                        }

                        // The remaining day rows reuse the id of a stored day with the same
                        // message and Day, and are revived.
                        string sqlFindId4Days = string.Format(@"SELECT id FROM refMessageDays WHERE idMessage = {0} AND Day = ", messageId);

                        foreach (DataRow row2 in Rows)
                        {
                            object localId = dataBase.DbCommands.ExecuteScalarQuery(sqlFindId4Days + row2["Day"], true, null, CommandType.Text);
                            if (localId != null)
                            {
                                row2["id"] = localId;
                                row2["deleted"] = 0;
                            }
                        }
                    }
                    #endregion

                    // A distributor set is built unless the source sends sets or the dataset
                    // carries hasDistrSets.
                    if (allSets && !srcHasSets && !dataSet.ExtendedProperties.ContainsKey("hasDistrSets"))
                    {
                        DataRow addedSet = AddDistrSet(dataSet, (long)row["id"], MessageSetOID, existSetsSelect, dataBase, objIds);
                        if (addedSet != null)
                            addedSets.Add(addedSet);
                    }
                }
            }

            // Delete marks queued rows with missing references as Deleted, or drops them at once
            // if they are still in Added state; AcceptChanges later removes the rest.
            foreach (DataRow err2Row in removredSets)
            {
                foreach (DataRow err3Row in dataSet.Tables["refMessageDays"].Select("idMessage = " + err2Row["id"]))
                {
                    dataSet.Tables["refMessageDays"].Rows.Remove(err3Row);
                }
                err2Row.Delete();
            }

            // With sets built here, the source child tables are emptied and refSets is reconciled
            // with storage, with each message as the parent of its sets.
            if (allSets)
            {
                if (!srcHasSets)
                {
                    dataSet.Tables["refMessageBuyPoints"].Clear();
                    dataSet.Tables["refMessageAgents"].Clear();

                    dataSet.AcceptChanges();

                    if (dataSet.Tables.Contains("refSets") && dataSet.Tables["refSets"] != null)
                    {
                        Dictionary<string, string[]> addChildTable = new Dictionary<string, string[]>();
                        addChildTable.Add("refSets", new[] { "id", "idItem" });

                        // The relation from refMessages.ID to refSets.idItem is added only if
                        // dbSchema lacks one, so repeated calls do not add it twice.
                        bool needPlaceRelation = true;
                        foreach (DataRelation rel in dbSchema.Tables["refMessages"].ChildRelations)
                        {
                            if (rel.ParentColumns.Contains(dbSchema.Tables["refMessages"].Columns["ID"]) &&
                                rel.ChildColumns.Contains(dbSchema.Tables["refSets"].Columns["idItem"]))
                                needPlaceRelation = false;
                        }
                        if (needPlaceRelation)
                            dbSchema.Tables["refMessages"].ChildRelations.Add(new DataRelation("refMessages_ID_refSets_idItem", dbSchema.Tables["refMessages"].Columns["ID"],
                                 dbSchema.Tables["refSets"].Columns["idItem"]));

                        dbSchema.AcceptChanges();
                        // Sets are matched on id and idItem: unchanged ones are removed from
                        // refSets, and stale stored ones are marked deleted.
                        ProcessReferencesChildElements(dataSet, "refMessages", addChildTable, null,
                            dbSchema.Tables["refMessages"].ChildRelations, dataBase, transport);
                        // Detached copies from AddSet and AddDistrSet are re-added when their set
                        // is no longer in refSets, for instance after it was removed as unchanged.
                        foreach (DataRow additionalSet in addedSets)
                        {
                            if (dataSet.Tables["refSets"].Rows.Find(additionalSet["id"]) == null)
                                dataSet.Tables["refSets"].Rows.Add(additionalSet);
                        }
                    }
                }
                // ProcessSets then sets ObjectType, TableName, Field and Name for all sets in the
                // dataset.
                ProcessSets(dataSet.Tables["refSets"], MessageSetOID, dataBase);
            }

            // Always returns true once the table has rows.
            return true;
        }

        /// <summary>
        /// Обработка заданий агентов
        /// </summary>
        /// <param name="dataSet">Набор данных</param>
        /// <param name="idDistributor">Текущий дистрибьютор</param>
        /// <param name="srcHasSets">Признак того, что источник передает сеты</param>
        /// <param name="dataBase">Текущая БД</param>
        /// <param name="transport">Транспорт репликации</param>
        /// <param name="dbSchema">Схема данных репликации</param>
        /// <param name="TaskSetOID">OID таблицы заданий</param>
        /// <param name="boName">Название БО</param>
        /// <returns>Признак успешного завершения</returns>
        public static bool ProcessAgentTasks(DataSet dataSet, long idDistributor, bool srcHasSets,
            ObmetroDataBase dataBase, IObmetroDbTransport transport, DataSet dbSchema, long TaskSetOID, string boName = "agenttasks")
        {
            // Unlike ProcessMessages, an empty or missing task table returns false.
            DataTable Tbl = dataSet.Tables["refAgentTasks"];
            if (Tbl == null || Tbl.Rows.Count == 0)
                return false;

            // Sets are built only when the transport lists boName among its set objects; otherwise
            // the branch at the end runs.
            if (transport.BOSets.Contains(boName))
            {
                bool sqlite = dataBase.GetType().ToString() == "OBMETRO.SQLiteTransport.Realization.DataBase";
                // On databases other than SQLite, every refScheduleObjects row gets ObjectType 38,
                // and the column is added if missing.
                if (!sqlite)
                {
                    DataTable targetTable = dataSet.Tables["refScheduleObjects"];
                    if (!targetTable.Columns.Contains("ObjectType"))
                    {
                        targetTable.Columns.Add(new DataColumn("ObjectType", typeof(int)));
                    }
                    foreach (DataRow row in targetTable.Rows)
                    {
                        row["ObjectType"] = 38;
                    }
                }
                // When the source sends no sets, refSets, refBuypointSets and refPositionSets are
                // created if absent, existing sets of these tasks are removed, and new sets are
                // built from zones and routes.
                if (!srcHasSets)
                {
                    DataTable tblRefsets;
                    if (dataSet.Tables.Contains("refSets"))
                    {
                        tblRefsets = dataSet.Tables["refSets"];
                        if (!tblRefsets.Columns.Contains("ObjectType") && !sqlite)
                        {
                            tblRefsets.Columns.Add(new DataColumn("ObjectType", typeof(int)));
                        }
                    }
                    else
                    {
                        // CreateRefSets(sqlite) leaves out ObjectType on SQLite.
                        tblRefsets = CreateRefSets(sqlite);
                        dataSet.Tables.Add(tblRefsets);
                        tblRefsets.Rows.Clear();
                    }

                    if (dataSet.Tables["refSets"].PrimaryKey.Count() == 0)
                        dataSet.Tables["refSets"].PrimaryKey = new DataColumn[] { dataSet.Tables["refSets"].Columns["id"] };

                    DataTable tblRefbuypointsets;
                    if (dataSet.Tables.Contains("refBuypointSets"))
                    {
                        tblRefbuypointsets = dataSet.Tables["refBuypointSets"];
                    }
                    else
                    {
                        tblRefbuypointsets = CreateRefBuypointSets();
                        dataSet.Tables.Add(tblRefbuypointsets);
                    }

                    DataTable tblRefpositionsets;
                    if (dataSet.Tables.Contains("refPositionSets"))
                    {
                        tblRefpositionsets = dataSet.Tables["refPositionSets"];
                    }
                    else
                    {
                        tblRefpositionsets = CreateRefPositionSets();
                        dataSet.Tables.Add(tblRefpositionsets);
                    }

                    CleanSets((from DataRow row in Tbl.AsEnumerable()
                             select (long)row["id"]).ToArray(), dataSet);

                    dataBase.InsertIDsIntoTempTable(Tbl, "id");
                    // Stored sets of the batch's tasks, which AddDistrSet uses to reuse an
                    // existing distributor set.
                    DataTable existSetsSelect = dataBase.DbCommands.GetTableForQuery(@"Select * from refSets where idItem in (select id from " + dataBase.tmp_obmetroIDs + ")", null, null, CommandType.Text);

                    List<DataRow> addedSets = new List<DataRow>();
                    foreach (DataRow rw in Tbl.Rows)
                    {
                        if (dataSet.Tables["refScheduleObjectZones"].Rows.Count > 0 && !srcHasSets)
                        {
                            // Counts this task's task type within two categories. Only when the
                            // count is 0 are zones turned into a buy-point set; otherwise the
                            // task's zone rows are deleted, with a warning if there were any.
                            object retval = dataBase.DbCommands.ExecuteScalarQuery(string.Format("SELECT COUNT(tt.id) FROM refTaskTypes AS tt WHERE tt.id = {0} AND (tt.idTaskTypeCategory = 620 OR tt.idTaskTypeCategory = 623)", rw["idTaskType"]),
                                true, null, CommandType.Text);
                            var scheduleObjectZones = dataSet.Tables["refScheduleObjectZones"].Select("idScheduleObject = " + rw["id"]);
                            if (Convert.ToInt32(retval) == 0)
                            {
                                DataRow addedSet = AddSet(dataSet, Convert.ToInt64(rw["id"]), "refBuyPointSets", SetNames["refbuypointsets"]["BuyPoint"], dataBase, TaskSetOID, false);
                                addedSets.Add(addedSet);

                                object bpSetId = addedSet["id"];

                                foreach (DataRow refrw in scheduleObjectZones)
                                {
                                    AddBuypointSet(dataSet, bpSetId, refrw["idBuypoint"], dataBase.DbCommands.ExecuteScalarQuery("SELECT idBuypointType FROM refbuypoints WHERE id = " + refrw["idBuypoint"], true, null, CommandType.Text),
                                                   dataBase);
                                }
                                // A task without zones still gets one member with buy point 0.
                                if (scheduleObjectZones.Length == 0)
                                {
                                    AddBuypointSet(dataSet, bpSetId, 0, null, dataBase);
                                }
                            }
                            else
                            {
                                if (scheduleObjectZones.Count() > 0)
                                    LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces", String.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "AgentTasksRemoveBpsMessage", true), rw["outercode"]), "");

                                foreach (var dRow in scheduleObjectZones)
                                {
                                    dRow.Delete();
                                }
                            }
                        }
                        // The task's routes become a position set: each non-zero position is added
                        // once, routes without one are logged, and a task with none gets one
                        // member with position 0.
                        if (dataSet.Tables["refScheduleObjectRoutes"].Rows.Count > 0 && !srcHasSets)
                        {
                            DataRow addedSet = AddSet(dataSet, rw["id"], "refPositionSets", SetNames["refpositionsets"]["Position"], dataBase, TaskSetOID, false);
                            object positionSetId = addedSet["id"];

                            DataRow[] refsrows = dataSet.Tables["refScheduleObjectRoutes"].Select("idScheduleObject = " + rw["id"]);
                            DataTable dtInsert = dataSet.Tables["refScheduleObjectRoutes"].Clone();
                            foreach (DataRow rowForInsert in refsrows)
                            {
                                dtInsert.ImportRow(rowForInsert);
                            }
                            // tmp_obmetroIDs gets this task's idRoute values, which the reader
                            // just below reads.
                            dataBase.InsertIDsIntoTempTable(dtInsert, "idRoute");

                            {
                                List<long> addedPositions = new List<long>();
                                using (DbDataReader reader = dataBase.DbCommands.ExecuteDataReader("SELECT id, idPosition, outercode FROM refRoutes WHERE id IN (SELECT id FROM " + dataBase.tmp_obmetroIDs + ")", null, CommandType.Text, CommandBehavior.Default))
                                {
                                    while (reader.Read())
                                    {
                                        long idPos = Convert.ToInt64(reader["idPosition"]);

                                        if (idPos != 0)
                                        {
                                            if (!addedPositions.Contains(idPos))
                                            {
                                                addedPositions.Add(idPos);
                                                AddPositionSet(dataSet, positionSetId, idPos, dataBase);
                                            }
                                        }
                                        else
                                        {
                                            DataRow[] selRouteRows = dataSet.Tables["refRoutes"].Select("id = " + reader["id"]);
                                            string routeOuterCode = string.Empty;
                                            routeOuterCode = selRouteRows.Length == 0 ? reader["outercode"].ToString() : selRouteRows[0]["outercode"].ToString();
                                            LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces",
                                                string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "SetPosNotCreatedTask", true), rw["outercode"], routeOuterCode));
                                        }
                                    }
                                    reader.Close();
                                    if (addedPositions.Count == 0)
                                    {
                                        AddPositionSet(dataSet, positionSetId, 0, dataBase);
                                    }
                                    addedSets.Add(addedSet);
                                }
                            }
                        }
                        // Each task also gets a distributor set for idDistributor unless the
                        // dataset carries hasDistrSets.
                        if (!dataSet.ExtendedProperties.ContainsKey("hasDistrSets"))
                        {
                            DataRow addedSet = AddDistrSet(dataSet, (long)rw["id"], TaskSetOID, existSetsSelect, dataBase, idDistributor);
                            if (addedSet != null)
                                addedSets.Add(addedSet);
                        }
                    }

                    // The source tables are emptied, since their content now lives in sets.
                    dataSet.Tables["refScheduleObjectZones"].Clear();
                    dataSet.Tables["refScheduleObjectRoutes"].Clear();

                    dataSet.AcceptChanges();

                    Dictionary<string, string[]> addChildTable = new Dictionary<string, string[]>();
                    addChildTable.Add("refSets", new[] { "id", "idItem" });

                    // The relation is added without a check, so dbSchema must not already hold a
                    // relation with this name; DataRelationCollection.Add throws on a duplicate
                    // name.
                    dbSchema.Tables["refAgentTasks"].ChildRelations.Add(new DataRelation("blabla", dbSchema.Tables["refAgentTasks"].Columns["ID"],
                               dbSchema.Tables["refSets"].Columns["idItem"]));
                    dbSchema.AcceptChanges();
                    ProcessReferencesChildElements(dataSet, "refAgentTasks", addChildTable, null,
                                dbSchema.Tables["refAgentTasks"].ChildRelations, dataBase, transport);

                    // Detached set copies are re-added when their set is no longer in refSets.
                    if (addedSets.Count > 0)
                        foreach (var additionalSet in addedSets)
                        {
                            if (dataSet.Tables["refSets"].Rows.Find(additionalSet["id"]) == null)
                                dataSet.Tables["refSets"].Rows.Add(additionalSet);
                        }
                }
                // Runs whether or not the source sent sets.
                ProcessSets(dataSet.Tables["refSets"], TaskSetOID, dataBase);
            }
            else
            {
                // Without set support, sets already built for these tasks are removed, a warning
                // is logged and false is returned.
                CleanSets((from DataRow row in dataSet.Tables["refAgentTasks"].AsEnumerable()
                         select (long)row["id"]).ToArray(), dataSet);
                LogAdapter.Log(LogLevel.Warn, "obmetro_SharedInterfaces", string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "SRTWillBeProcessedIfDbAbove", true), "2.8.2.16"), "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Удалить уже созданные сеты в случае ошибок интерфейсов и прочих проблем
        /// </summary>
        /// <param name="ids">Идентификаторы объектов</param>
        /// <param name="dataSet">Набор данных репликации</param>
        private static void CleanSets(long[] ids, DataSet dataSet)
        {
            // Without a refSets table there is nothing to remove.
            if (dataSet.Tables.Contains("refSets"))
            {
                DataTable tblRefsets = dataSet.Tables["refSets"];
                Dictionary<string, List<DataRow>> allTables = new Dictionary<string, List<DataRow>>();
                // Selects the sets whose idItem is one of the given ids; Convert.ToInt64 throws on
                // a DBNull idItem.
                var sets = from DataRow set in tblRefsets.AsEnumerable()
                           where ids.Contains(Convert.ToInt64(set["idItem"]))
                           select set;

                // The deferred query is enumerated here and again below, both times before any row
                // is removed, so both passes see the same sets.
                long[] idSets = (from DataRow row in sets.AsEnumerable()
                                 select (long)row["id"]).ToArray();
                // Collects, by idSet, the members of those sets in each of the five set tables
                // that exist.
                foreach (string name in new[] { "refBuypointSets", "refPositionSets", "refAddressSets", "refDistributorSets", "refSkuSets" })
                {
                    if(dataSet.Tables.Contains(name))
                    {
                        var child = from child2 in dataSet.Tables[name].AsEnumerable()
                                    where idSets.Contains(Convert.ToInt64(child2["idSet"]))
                                    select child2;
                        allTables.Add(name, new List<DataRow>());
                        foreach (DataRow childDs in child)
                        {
                            allTables[name].Add(childDs);
                        }
                    }
                }

                allTables.Add("refSets", new List<DataRow>());
                foreach (DataRow setDi in sets)
                {
                    allTables["refSets"].Add(setDi);
                }


                // Rows are gathered into lists first and removed only here, because removing rows
                // while the LINQ query walks the Rows collection would throw.
                foreach (var item in allTables)
                {
                    foreach (DataRow iRow in item.Value)
                    {
                        dataSet.Tables[item.Key].Rows.Remove(iRow);
                    }
                }

                // Commits the whole dataSet, not only the tables rows were removed from.
                dataSet.AcceptChanges();
            }
        }
    }
}
