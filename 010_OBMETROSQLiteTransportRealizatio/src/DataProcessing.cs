/*
 * Normalizes a DataSet received through the SQLite transport so its rows can be merged into the
 * local database: batch ids are mapped to stored rows, duplicates are collapsed, missing values
 * get defaults and derived document fields are computed. ProcessData runs a fixed sequence.
 * Distributors and routes come first, then the document kind named by DataSetName, then reference,
 * register and attribute tables, and outer codes last. Most steps call
 * ProcessTableWithoutOutercodes, which matches each row to a stored row by key columns, reuses
 * that row's id and repoints child rows. PreProcessData and ProcessDataFromDb are separate entry
 * points: one deduplicates attributes, the other adjusts data read back from the local database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

using OBMETRO.SharedInterfaces.Realization;
using Wintellect.PowerCollections;

using SharedInterfaces.Realization;
using SharedInterfaces.Realization.DataProcessing;
using System.Globalization;

namespace OBMETRO.SQLiteTransport.Realization
{
    /// <summary>
    /// Содержит методы, используемые для обработки данных, полученных от БД-Чикаго
    /// </summary>
    public class DataProcessing
    {
        // имя папки хранения статических отчетов
        public const string StaticReportsFolder = "StaticReports";

        #region Properties

        /// <summary>
        /// Фирма розничной реализации
        /// </summary>
        public long FirmRetailSale
        {
            get
            {
                // The value -1 means the constant has not been loaded yet. The first read fetches
                // the FirmRetailSale constant and later reads return the cached value. A missing
                // constant throws. Invoice, preorder and goods return handlers read this property
                // when a header has no firm, so such a batch fails with that exception.
                if (_firmRetailSale == -1)
                {
                    object firm = _db.GetConstant("FirmRetailSale", typeof(long));
                    if (firm == null)
                    {
                        throw new Exception(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "FirmNotFound", true));
                    }
                    // The cast requires GetConstant to return a boxed long for the requested type;
                    // any other boxed type makes it throw.
                    _firmRetailSale = (long)firm;
                }
                return _firmRetailSale;
            }
        }
        /// <summary>
        /// Sentinel -1 stands for "not read yet", so a stored constant equal to -1 would be fetched
        /// again on every read.
        /// </summary>
        private long _firmRetailSale = -1;
        #endregion

        #region Fields
        /// <summary>
        /// Holds the lookup tables built by GetFieldValue. Each is keyed by the source DataTable
        /// plus the concatenation of its key column name and the requested result column name, for
        /// example dhSales with idCurrencyRate. ProcessData clears it first, so a lookup never
        /// outlives one batch.
        /// </summary>
        private readonly Dictionary<Pair<DataTable, string>, DataTable> _cache = new Dictionary<Pair<DataTable, string>, DataTable>();
        /// <summary>
        /// Supplies logging, the output folder and the lists of enabled object sets (ChicagoBOSets,
        /// BOSets) that ProcessData consults.
        /// </summary>
        private readonly SQLiteTransport _transport;
        /// <summary>
        /// Local database wrapper. It provides the connection, distributor and route ids,
        /// replication stamps, schema and the temporary-table helpers that nearly every step uses.
        /// </summary>
        private readonly DataBase _db;
        /// <summary>
        /// Package mode has three effects. Goods images are written only when SendImagesToMT is
        /// set, ProcessPricetypes skips resetting dangling base price types, and the flag is passed
        /// on to AgentWorkflowProcessing.RemoveOldRowsASToMt.
        /// </summary>
        private readonly bool _isPackegeMode;
        
        /// <summary>
        /// Local database schema. It is read from _db.DbSchema on the first stored-row match in
        /// ProcessTableWithoutOutercodes and then reused to find child relations.
        /// </summary>
        private DataSet _schema;
        #endregion

        #region Constructor
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="transport">Транспорт</param>
        /// <param name="db">БД</param>
        /// <param name="isPackegeMode">Режим работы метода - пакетный</param>
        public DataProcessing(SQLiteTransport transport, DataBase db, bool isPackegeMode)
        {
            // Only stores its arguments. Nothing is read from the database until a processing
            // method runs.
            _db = db;
            _transport = transport;
            _isPackegeMode = isPackegeMode;
        }
        #endregion

        #region Methods

        #region DataProcessing Methods

        /// <summary>
        /// Обработка данных, полученных из транспорта
        /// </summary>
        /// <param name="buffer"></param>
        public bool ProcessData(DataSet buffer)
        {
            // Cached lookup tables belong to the DataTables of a previous batch, so they are
            // dropped before anything else runs.
            _cache.Clear();

            // Distributor ids in every table are rewritten to the local distributor before any
            // other step, so later lookups and inserts use _db.DistrId. Routes follow, so route
            // visits, territory and goods already carry the local route id when documents and
            // other references are processed.
            if (!ProcessDistributors(buffer))
            {
                return false;
            }

            // In the shown code both steps either return true or throw.
            if (!ProcessRoutes(buffer))
            {
                return false;
            }

            // An unnamed DataSet gets a warning and true is returned at once. None of the
            // document, reference, register or attribute steps below run for it.
            string dataSetName = buffer.DataSetName;
            if (dataSetName==string.Empty)
            {
                _transport.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "NameOfBOEmpty", true));
                return true;
            }

            // The name is matched in lower case. Each known document kind gets ProcessDocuments
            // with its DocumentType and row handler (null when only status and operation need
            // setting), then ProcessDoublesInDrDocs for its row tables with the columns that
            // identify one line. An unknown name skips this switch but still goes through every
            // step below.
            switch (dataSetName.ToLower())
            {
                case "invoices": //Out
                    //НАКЛАДНЫЕ
                    ProcessDocuments(buffer, DocumentType.Invoice, ProcessInvoicesRow);
                    // Invoice lines count as the same line when goods, unit, document and price
                    // type all match. Such duplicates collapse to one row, which reuses a stored
                    // line id if one exists.
                    ProcessDoublesInDrDocs(buffer, "drSales", "idGoods", "idUnit", "idDoc", "idPriceType");
                    break;
                case "skusreturns": //Out
                    //ВОЗВРАТЫ ТОВАРОВ ПОСТАВЩИКАМ
                    ProcessDocuments(buffer, DocumentType.GoodsReturn, ProcessSKUsReturnsRow);
                    // Goods return lines have no price type key, so goods, unit and document alone
                    // identify a line.
                    ProcessDoublesInDrDocs(buffer, "drGoodsReturn", "idGoods", "idUnit", "idDoc");
                    break;
                case "preorders": //Out
                    //ПРЕДЗАКАЗ
                    ProcessDocuments(buffer, DocumentType.PreOrder, ProcessPreordersRow);
                    // Preorder lines use the same four-column key as invoice lines.
                    ProcessDoublesInDrDocs(buffer, "drPreOrder", "idGoods", "idUnit", "idDoc", "idPriceType");
                    break;
                case "advertequipments": //Out
                    //ВЫДАЧА РЕКЛАМНОГО ОБОРУДОВАНИЯ
                    ProcessDocuments(buffer, DocumentType.AdvertEquipment, ProcessAdvertEquipmentsRow);
                    ProcessDoublesInDrDocs(buffer, "drAdvertEquipment", "idGoods", "idUnit", "idDoc");
                    break;
                case "merchandises": //Out
                    //АКТ О ВЫКЛАДКЕ ТОВАРОВ
                    ProcessDocuments(buffer, DocumentType.Merchandise, ProcessMerchandisesRow);
                    ProcessDoublesInDrDocs(buffer, "drMerchandise", "idGoods", "idUnit", "idDoc");
                    break;
                case "movements": //Out
                    //ПЕРЕМЕЩЕНИЯ ТОВАРОВ
                    ProcessDocuments(buffer, DocumentType.Movement, null);
                    ProcessDoublesInDrDocs(buffer, "drMovement", "idGoods", "idUnit", "idDoc");
                    break;
                case "receiptcashorders": //Out
                    //ПРИХОДНЫЕ ДЕНЕЖНЫЕ ОРДЕРА
                    ProcessDocuments(buffer, DocumentType.ReceiptCashOrder, ProcessReceiptCashOrderRow);
                    // Receipt cash order lines are keyed by document, base document, buy point,
                    // counteragent, firm and agreement rather than by goods.
                    ProcessDoublesInDrDocs(buffer, "drReceiptCashOrder", "idDoc", "idBaseDoc", "idBuypoint", "idCounteragent", "idFirm", "idAgreement");
                    break;
                case "expensecashorders": //Out
                    //РАСХОДНЫЕ ДЕНЕЖНЫЕ ОРДЕРА
                    ProcessDocuments(buffer, DocumentType.ExpenseCashOrder, ProcessExpenseCashOrderRow);
                    // Expense cash orders have no row table, so there is no duplicate pass.
                    // ProcessDocuments still calls the handler with an empty row array.
                    break;
                case "skusrequests": //Out
                    //ЗАЯВКИ НА ТОВАРЫ
                    ProcessDocuments(buffer, DocumentType.SKUsRequest, null);
                    ProcessDoublesInDrDocs(buffer, "drGoodsRequest", "idGoods", "idUnit", "idDoc");
                    break;
                case "questionnaires": //Out
                    //АНКЕТЫ
                    ProcessDocuments(buffer, DocumentType.Survey, null);
                    // Survey lines are keyed by document, template row, question and topic. The
                    // photos and values of a line are then deduplicated separately.
                    ProcessDoublesInDrDocs(buffer, "drSurvey", "idDoc", "idTemplateRow", "idQuestion", "idTopic");
                    ProcessDoublesInDrDocs(buffer, "drSurveyPhotos", "idDocRow", "photoFileName");
                    // drSurveyValues is deduplicated twice with different keys: first by document
                    // row and AnswerID, then by document row and AnswerStr. The second pass works
                    // on the rows the first one left.
                    ProcessDoublesInDrDocs(buffer, "drSurveyValues", "idDocRow", "AnswerID");
                    ProcessDoublesInDrDocs(buffer, "drSurveyValues", "idDocRow", "AnswerStr");
                    break;
                case "skusreceipts": //Out
                    //ПРИХОДНАЯ НАКЛАДНАЯ
                    ProcessDocuments(buffer, DocumentType.GoodsReceipt, ProcessGoodsReceiptRow);
                    break;
                case "posms":
                    // POSM and photo report documents get only status, operation and attribute
                    // handling; there is no row handler and no duplicate pass.
                    ProcessDocuments(buffer, DocumentType.POSMs, null);
                    break;
                case "photoreports": //Out
                    // ФОТООТЧЕТ
                    ProcessDocuments(buffer, DocumentType.PhotoReport, null);
                    break;
                case "workingdayofagents": //Out
                    //Рабочий день торгового представителя
                    ProcessDocuments(buffer, DocumentType.WorkingDayOfAgent, ProcessWorkingDayOfAgentRow);
                    // Working day lines are keyed by document, agent task, buy point and actual
                    // start time; their photos by document row and file name.
                    ProcessDoublesInDrDocs(buffer, "drWorkingDayOfAgent", "idDoc", "idAgentTask", "idBuyPoint", "DateTimeFromFact");
                    ProcessDoublesInDrDocs(buffer, "drWorkingDayOfAgentPhotos", "idDocRow", "photoFileName");
                    break;
            }

            // These reference and register steps run for every named batch, whatever the document
            // kind. Most return at once when their table has no rows, so order matters only where
            // one step's output feeds another.
            ProcessSkus(buffer);
            ProcessDebs(buffer);
            ProcessSettings(buffer);
            ProcessPriceList(buffer);
            ProcessBuypoints(buffer);
            ProcessBuyers(buffer);
            ProcessCounteragents(buffer);
            ProcessAgreements(buffer);

            // Messages and agent tasks are handled by ObmetroDataHelper. Whether each set appears
            // in ChicagoBOSets is passed as a flag, and the batch is given both as source and as
            // target DataSet.
            ObmetroDataHelper.ProcessMessages(buffer, _db.DistrId, false, _transport.ChicagoBOSets.Contains("messages"), _db, _transport, buffer, 0L);
            ObmetroDataHelper.ProcessAgentTasks(buffer, _db.DistrId, _transport.ChicagoBOSets.Contains("tasks"), _db, _transport, buffer, 0L, "tasks");

            // Zones are deduplicated, and their stored child rows soft-deleted, before
            // ZoneProcessing works on the result.
            ProcessZones(buffer);

            // The stamp follows the rule used in ProcessRoutes and ProcessZones. When SentVerstamp
            // equals CurrentVerstamp the next stamp is used, otherwise SentVerstamp itself. For
            // example, sent 5 and current 5 give 6, while sent 5 and current 7 give 5.
            ZoneProcessing.ProcessASToMt(buffer, _db, _transport, 0L,
                _transport.BOSets.Contains("zones"),
                _db.SentVerstamp == _db.CurrentVerstamp ? _db.SentVerstamp + 1 : _db.SentVerstamp);

            // Registers come after references. ProcessRests throws when a rest row has goods or
            // store 0, which stops the whole run.
            ProcessRests(buffer);
            ProcessPosmRests(buffer);
            ProcessQstTemplates(buffer);
            ProcessDiscountLists(buffer);
            ProcessPriceTypesBases(buffer);
            ProcessPricetypes(buffer);
            ProcessPropertiesHistory(buffer);
            // Static reports have their files moved into the StaticReports folder while being
            // deduplicated; read messages follow.
            ProcessStaticReports(buffer);
            ProcessReadMessages(buffer);
            // Agent workflow data is converted here. Its old rows are removed a few steps later by
            // RemoveOldRowsASToMt, after type sets are processed.
            AgentWorkflowProcessing.ProcessASToMt(buffer, _db, _transport);

            // Type sets are processed against the child relations of refSets in the local schema.
            ObmetroDataHelper.ProcessTypeSets(buffer, _db, _transport, _db.DbSchema.Tables["refSets"].ChildRelations);

            AgentWorkflowProcessing.RemoveOldRowsASToMt(buffer, _db, _isPackegeMode);

            // Работа с параметрами
            ProcessAttributesDefAndListValues(buffer);
            // Обработка графиков работ
            ProcessWorkSchedule(buffer);
            // Schedule alterations and periods are handled after weekdays.
            // ProcessWorkSchedulePeriods returns without touching periods when no alterations
            // arrived.
            ProcessWorkSchedulePeriods(buffer);

            // Visits run after agent tasks and workflow. They may add new end-of-visit rows to
            // jrnAgentEvents before both tables are deduplicated.
            ProcessVisits(buffer);

            // внешние коды должны обрабатываться последними
            ProcessOutercodes(buffer);


            // Every path that gets here returns true. ProcessOutercodes, called just before, reads
            // the final id of each table's rows, which is why it follows every step that replaces
            // batch ids with stored ones.
            return true;
        }
        #endregion

        #region DataPreProcessing Methods

        /// <summary>
        /// Only refAttributes is touched, and that table must exist in the DataSet. Rows are
        /// compared by the text of their id. The first row seen for an id is kept and later ones
        /// are removed outright.
        /// </summary>
        public void PreProcessData(DataSet buffer)
        {
            #region Attributes
            // Определяет, являются ли какие-то строки одинаковыми по Id. Если да, то строку с данным Id
            //оставляет только одну (первую встреченную)
            List<DataRow> drAttributesToRemove = new List<DataRow>();
            Dictionary<string, DataRow> attrDictionary = new Dictionary<string, DataRow>();
            // Rows already marked Deleted are skipped, so they neither count as a first occurrence
            // nor get removed again.
            foreach (DataRow drAttribute in buffer.Tables["refAttributes"].Rows.Cast<DataRow>().Where(
                currentRow => currentRow.RowState != DataRowState.Deleted))
            {
                if (attrDictionary.ContainsKey(drAttribute["id"].ToString()))
                {
                    drAttributesToRemove.Add(drAttribute);
                    continue;
                }
                // The dictionary value is not read later; the keys alone decide what counts as a
                // repeat.
                attrDictionary.Add(drAttribute["id"].ToString(), drAttribute);
            }

            // Removal waits until the scan ends, because changing Rows while enumerating it would
            // throw. AcceptChanges then commits every pending row state in the table.
            foreach (DataRow drAttributeToRemove in drAttributesToRemove)
            {
                buffer.Tables["refAttributes"].Rows.Remove(drAttributeToRemove);
            }
            buffer.Tables["refAttributes"].AcceptChanges();
            #endregion
        }
        #endregion

        #region DataPostProcessing Methods

        /// <summary>
        /// Used on data read back from the local database. Goods images are written to files under
        /// path, photo and report values are cut to bare file names, the network name column is
        /// renamed, and file names get their packet id as prefix.
        /// </summary>
        public void ProcessDataFromDb(DataSet buffer, string path)
        {
            // обрабатывает картинки, полученные из БД
            RetrieveImagesFromDb(buffer, path);

            // обрабатывает статические элементы, полученные из БД
            ProcessStaticReportsFromDb(buffer);

            // обрабатывает сети, полученные из БД
            ProcessNetworksFromDb(buffer);

            // обрабатывает файлы и паковки файлов, полученные из БД
            ProccesFilesFromDb(buffer);
        }

        private void ProccesFilesFromDb(DataSet buffer)
        {
            // Both the files table and the packet-to-file links must be present and non-empty;
            // otherwise nothing changes.
            if (buffer.Tables["refFiles"] == null || buffer.Tables["refFiles"].Rows.Count == 0)
                return;
            if (buffer.Tables["refFilePacketsFiles"] == null || buffer.Tables["refFilePacketsFiles"].Rows.Count == 0)
                return;

            // The view is sorted on idFile so FindRows returns the packet links of each file.
            DataView dvFilePacketsFiles = new DataView(buffer.Tables["refFilePacketsFiles"], null,
                "idFile", DataViewRowState.CurrentRows);
            DataRowView[] rows;
            foreach (DataRow dr in buffer.Tables["refFiles"].Rows)
            {
                rows = dvFilePacketsFiles.FindRows(dr["id"]);
                if (rows.Length > 0)
                {
                    // Only the first packet found is used; for example, packet 15 and file name
                    // a.pdf give 15/a.pdf. A file with no packet link keeps its name, and a second
                    // call would add the prefix again.
                    dr["FileName"] = rows[0]["idPacket"].ToString() + @"/" + dr["FileName"].ToString();
                }
            }
        }
        /// <summary>
        /// обрабатывает сети, полученные из БД
        /// </summary>
        /// <param name="buffer"></param>
        private void ProcessNetworksFromDb(DataSet buffer)
        {
            // если нет данных не обрабатываем
            if(buffer.Tables["refNetworks"] == null || buffer.Tables["refNetworks"].Rows.Count == 0){
                return;
            }

            // columns
            if (buffer.Tables["refNetworks"].Columns.Contains("name") && !buffer.Tables["refNetworks"].Columns.Contains("NetworkName"))
            {
                // The rename is skipped when NetworkName already exists, so calling this twice
                // leaves the table as the first call did.
                buffer.Tables["refNetworks"].Columns["name"].ColumnName = "NetworkName";
            }
        }

        /// <summary>
        /// обрабатывает картинки, полученные из БД
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="path"></param>
        private void RetrieveImagesFromDb(DataSet buffer, string path)
        {
            #region refGoods - обработка ImageBody
            DataTable dtGoods = buffer.Tables["refGoods"];
            // Goods images are written only when refGoods exists and has rows.
            if (dtGoods != null && dtGoods.Rows.Count > 0)
            {
                // In package mode images are written only when SendImagesToMT is set; outside
                // package mode they are always written.
                if ((_isPackegeMode && SQLiteTransportSettings.Instance.SendImagesToMT) || !_isPackegeMode)
                {
                    foreach (DataRow currRow in dtGoods.Rows)
                    {
                        // Only a byte array longer than one byte counts as an image body. DBNull
                        // or a one-byte body is skipped.
                        if (currRow["ImageBody"] is byte[] && ((
                            (byte[])currRow["ImageBody"]).LongLength >
                            1))
                        {
                            // A body without a file name is skipped, since there would be no name
                            // to write it under.
                            if (!string.IsNullOrEmpty(currRow["ImageFileName"].ToString()))
                            {
                                string additionalFilesFolderPath = System.IO.Path.Combine(path,
                                                                 SQLiteTransportSettings.Instance.
                                                                     OutputAdditionalFilesFolder);
                                if (!Directory.Exists(additionalFilesFolderPath))
                                {
                                    // The additional files folder is created on demand below path,
                                    // the first time an image needs it.
                                    Directory.CreateDirectory(additionalFilesFolderPath);
                                }
                                string imageFilePath = Path.Combine(additionalFilesFolderPath,
                                                                currRow["ImageFileName"].ToString());
                                // A name that resolves outside the folder, for example one
                                // starting with .., is skipped. An existing file is never
                                // overwritten.
                                if (IsPathInsideFolder(additionalFilesFolderPath, imageFilePath) && !File.Exists(imageFilePath))
                                {
                                    File.WriteAllBytes(imageFilePath, (byte[])currRow["ImageBody"]);
                                }
                            }
                        }

                    }
                }
            }
            #endregion

            #region drPhotoReport - обработка photoFileName

            DataTable dtPhotoReport = buffer.Tables["drPhotoReport"];
            if (dtPhotoReport != null && dtPhotoReport.Rows.Count > 0)
            {
                foreach (DataRow row in dtPhotoReport.Rows.Cast<DataRow>().Where(
                        row => !string.IsNullOrEmpty(row["photoFileName"].ToString())))
                {
                    // Only the last path segment is kept; for example, photos/1.jpg becomes 1.jpg.
                    row["photoFileName"] = Path.GetFileName(row["photoFileName"].ToString());
                }
            }
            #endregion
        }

        private void ProcessStaticReportsFromDb(DataSet buffer)
        {
            DataTable dtStaticReports = buffer.Tables["refStaticReports"];
            if (dtStaticReports == null || dtStaticReports.Rows.Count == 0)
                return;

            foreach (DataRow dataRow in dtStaticReports.Rows.Cast<DataRow>().Where(
                    row => !string.IsNullOrEmpty(row["Value"].ToString())))
            {
                // Report values are cut to the bare file name, matching what ProcessStaticReports
                // stores when it moves a report file.
                dataRow["Value"] = Path.GetFileName(dataRow["Value"].ToString());
            }
        }
        #endregion
        #region ProcessData Methods
        /// <summary>
        /// Обработка внешних кодов
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessOutercodes(DataSet dataSet)
        {
            DataTable dtRefOutercodes = dataSet.Tables["refOutercodes"];
            foreach (DataTable dt in dataSet.Tables)
            {
                // Every table with id and outercode columns and at least one row takes part;
                // refOutercodes itself is skipped.
                if (dt.TableName.ToLower() == "refoutercodes" || !dt.Columns.Contains("id") || !dt.Columns.Contains("outercode") || dt.Rows.Count == 0)
                    continue;

                // ObjectType comes from GetOutercodesObjectType and is 0 for tables that method
                // does not list.
                int type = GetOutercodesObjectType(dt.TableName);

                if (dtRefOutercodes == null)
                {
                    // Without a refOutercodes table in the batch, an empty copy of the schema
                    // table is used. All its columns are made nullable so rows filled with only
                    // some columns can be added.
                    dtRefOutercodes = _db.DbSchema.Tables["refoutercodes"].Clone();
                    foreach (DataColumn col in ((DataTable)dtRefOutercodes).Columns.Cast<DataColumn>().Where(col => !col.AllowDBNull))
                        col.AllowDBNull = true;
                }

                // получим id и idItem для внешних кодов которые уже были переданы ранее 
                DataTable dtRefOutercodesTempl = dtRefOutercodes.Clone();
                // Constraints are cleared first, because a column that takes part in a constraint
                // cannot be removed. i-- keeps the loop on the column that slides into the removed
                // slot.
                dtRefOutercodesTempl.Constraints.Clear();
                for (int i = 0; i < dtRefOutercodesTempl.Columns.Count; i++)
                {
                    DataColumn col = dtRefOutercodesTempl.Columns[i];
                    //для таблицы refOutercodes надо оставить только колонки idDistr и idItem, остальные удалить
                    if (!col.ColumnName.Equals("idDistr", StringComparison.OrdinalIgnoreCase)
                        && !col.ColumnName.Equals("idItem", StringComparison.OrdinalIgnoreCase))
                    {
                        dtRefOutercodesTempl.Columns.Remove(col);
                        i--;
                    }
                }
                foreach (DataRow row in dt.Rows)
                {
                    DataRow rowRefOutercodes = dtRefOutercodesTempl.NewRow();
                    // idDistr берем из свойств класса текущей транзакции
                    rowRefOutercodes["idDistr"] = _db.DistrId;
                    // Each template row pairs the local distributor with one batch id.
                    // GetSqlMultiValues can then return id and idItem of the stored outer code
                    // rows for those items.
                    rowRefOutercodes["idItem"] = row["id"];
                    dtRefOutercodesTempl.Rows.Add(rowRefOutercodes);
                }
                DataTable dtRefOutercodesExists =
                    (DataTable) _db.GetSqlMultiValues("refOutercodes", "id", "idItem", dtRefOutercodesTempl, false);

                // начинаем обработку
                // плучаем новые id для всех id, которых нет в БД ведомого
                int rowsCount = dt.Rows.Count;
                // New ids are requested only for items without a stored outer code row; for
                // example, 10 rows with 4 already stored request 6 ids.
                rowsCount -= dtRefOutercodesExists.Rows.Count;
                DataTable newIds = NewIdGenerator.Instance.GetNewId(_db.DistrId, rowsCount, _db.DbCommands.ConnectionToLocal);
                int npp = 0;

                foreach (DataRow row in dt.Rows)
                {
                    // Rows with null or empty outercode get no refOutercodes row.
                    if (row["outercode"] != null && row["outercode"] != DBNull.Value &&
                        row["outercode"].ToString() != string.Empty)
                    {
                        object id = 0L;
                        // The item id is written into the filter text. A match supplies the stored
                        // outer code id; otherwise id stays 0L and the next generated id is used.
                        DataRow[] findedRows = dtRefOutercodesExists.Select("idItem = " + row["id"]);
                        if (findedRows.Length > 0)
                            id = findedRows[0]["id"];
                        
                        DataRow rowRefOutercodes = dtRefOutercodes.NewRow();
                        if ((long) id == 0)
                        {
                            // npp walks the generated ids in order, one per item that has no
                            // stored row.
                            rowRefOutercodes["id"] = newIds.Rows[npp][0];
                            npp++;
                        }
                        else
                        {
                            rowRefOutercodes["id"] = id;
                        }

                        rowRefOutercodes["idDistr"] = _db.DistrId;
                        rowRefOutercodes["idItem"] = row["id"];
                        rowRefOutercodes["TableName"] = dt.TableName;
                        rowRefOutercodes["outercode"] = row["outercode"];
                        rowRefOutercodes["ObjectType"] = type;
                        dtRefOutercodes.Rows.Add(rowRefOutercodes);
                    }
                }
            }
        }

        /// <summary>
        /// Возвращает код типа комбинации колонок для найденной таблицы refOutecodesObjects
        /// </summary>
        /// <param name="tableName">Название таблицы</param>
        /// <returns>Код типа комбинации колонок</returns>
        private int GetOutercodesObjectType(string tableName)
        {
            // Names are matched exactly, case included, so a name that differs only in case falls
            // to default and yields 0.
            switch (tableName)
            {
                case "refQstTemplates":return (int)OutercodesCustomTableType.refQstTemplates;
                case "refQstTemplatesRoutes":return (int)OutercodesCustomTableType.refQstTemplatesRoutes;
                case "refQstTemplatesBuypoints":return (int)OutercodesCustomTableType.refQstTemplatesBuypoints;
                case "refQstTopics":return (int)OutercodesCustomTableType.refQstTopics;
                case "refGoodsMix":return (int)OutercodesCustomTableType.refGoodsMix;
                case "refQstTemplatesRows":return (int)OutercodesCustomTableType.refQstTemplatesRows;
                case "refQstTemplatesRowsDefValues":return (int)OutercodesCustomTableType.refQstTemplatesRowsDefValues;
                case "refAddressClassifier":return (int)OutercodesCustomTableType.refAddressClassifier;
                case "refAttributes":return (int)OutercodesCustomTableType.refAttributes;
                case "refBuyPoints":return (int)OutercodesCustomTableType.refBuyPoints;
                case "refQstAnswers":return (int)OutercodesCustomTableType.refQstAnswers;
                case "refBuyerCAgents":return (int)OutercodesCustomTableType.refBuyerCAgents;
                case "refBuyerTypes":return (int)OutercodesCustomTableType.refBuyerTypes;
                case "refBuyers":return (int)OutercodesCustomTableType.refBuyers;
                case "refQuestionsAnswers":return (int)OutercodesCustomTableType.refQuestionsAnswers;
                case "refCashRegisters":return (int)OutercodesCustomTableType.refCashRegisters;
                case "refClassifiers":return (int)OutercodesCustomTableType.refClassifiers;
                case "refCounteragentsEx":return (int)OutercodesCustomTableType.refCounteragentsEx;
                case "refCountries":return (int)OutercodesCustomTableType.refCountries;
                case "refCurrencies":return (int)OutercodesCustomTableType.refCurrencies;
                case "refDiscounts":return (int)OutercodesCustomTableType.refDiscounts;
                case "refSegments":return (int)OutercodesCustomTableType.refSegments;
                case "refDistribChannels":return (int)OutercodesCustomTableType.refDistribChannels;
                case "refDistributors":return (int)OutercodesCustomTableType.refDistributors;
                case "refEmployeesPositions":return (int)OutercodesCustomTableType.refEmployeesPositions;
                case "refEmployeesRoles":return (int)OutercodesCustomTableType.refEmployeesRoles;
                case "refFirms":return (int)OutercodesCustomTableType.refFirms;
                case "refPropertiesHistory":return (int)OutercodesCustomTableType.refPropertiesHistory;
                case "refGoods":return (int)OutercodesCustomTableType.refGoods;
                case "refGoodsGroups":return (int)OutercodesCustomTableType.refGoodsGroups;
                case "refGoodsUnits":return (int)OutercodesCustomTableType.refGoodsUnits;
                case "refOwnJuridicalPersons":return (int)OutercodesCustomTableType.refOwnJuridicalPersons;
                case "refPhotoObjects":return (int)OutercodesCustomTableType.refPhotoObjects;
                case "refPhysicalPersons":return (int)OutercodesCustomTableType.refPhysicalPersons;
                case "refPositions":return (int)OutercodesCustomTableType.refPositions;
                case "refPriceList":return (int)OutercodesCustomTableType.refPriceList;
                case "refPriceTypes":return (int)OutercodesCustomTableType.refPriceTypes;
                case "refRoles":return (int)OutercodesCustomTableType.refRoles;
                case "refRoutes":return (int)OutercodesCustomTableType.refRoutes;
                case "refStores":return (int)OutercodesCustomTableType.refStores;
                case "refUnits":return (int)OutercodesCustomTableType.refUnits;
                case "refVATRates":return (int)OutercodesCustomTableType.refVATRates;
                case "refBuypointTypes": return (int)OutercodesCustomTableType.refBuypointTypes;
                case "DocJournal": return (int)OutercodesCustomTableType.DocJournal;
                case "jrnVisits": return (int)OutercodesCustomTableType.jrnVisits;
                case "refDC": return (int)OutercodesCustomTableType.refDC;
                case "refFilters":return (int)OutercodesCustomTableType.refFilters;
                case "refPayTypes":return (int)OutercodesCustomTableType.refPayTypes;
                default:return 0;
            }
        }

        /// <summary>
        /// Обработка дистрибьюторов
        /// </summary>
        /// <param name="buffer">Данные</param>
        private bool ProcessDistributors(DataSet buffer)
        {
            // idDistr записываем правильный
            foreach (DataTable dt in buffer.Tables.Cast<DataTable>().Where(dt => dt.TableName != "refRoutes"))
            {
                // refRoutes is left out of this loop because ProcessRoutes compares the context
                // route's idDistributor with _db.DistrId to move a stored distributor to the local
                // id. A table with idDistributor has only that column rewritten, even if it also
                // has idDistr. Only rows holding DBNull or another distributor are touched.
                if (dt.Columns.Contains("idDistributor"))
                {
                    foreach (DataRow currRow in dt.Rows.Cast<DataRow>().Select(
                        row => new {row, idDist = row["idDistributor"]}).Where(@t => @t.idDist == DBNull.Value || (long) @t.idDist != _db.DistrId).Select(@t => @t.row))
                    {
                        currRow["idDistributor"] = _db.DistrId;
                    }
                }
                else if (dt.Columns.Contains("idDistr"))
                {
                    foreach (DataRow currRow in dt.Rows.Cast<DataRow>().Select(
                        row => new {row, idDist = row["idDistr"]}).Where(@t => @t.idDist == DBNull.Value || (long) @t.idDist != _db.DistrId).Select(@t => @t.row))
                    {
                        currRow["idDistr"] = _db.DistrId;
                    }
                }
            }

            // Для дистрибьюторов, outercode которых ещё нет в БД, назначаем следующий NodeId
            long nodeId = 0;
            // refDistributors must exist. Distributors whose outer code is already stored keep
            // their NodeId. Each new one gets the stored MAX(NodeId) plus a running counter; for
            // example, stored maximum 7 and two new distributors give 8 and 9. The counter is
            // needed because the maximum is read from the database, which these rows have not
            // reached yet.
            foreach (DataRow row in buffer.Tables["refDistributors"].Rows)
            {
                string outercode = row["outercode"].ToString();
                if (string.IsNullOrEmpty(outercode))
                    continue;

                SQLiteCommand cmd = new SQLiteCommand(_db.DbCommands.ConnectionToLocal)
                {
                    CommandText = "SELECT COUNT(*) FROM refDistributors WHERE outercode = @outercode"
                };
                cmd.Parameters.AddWithValue("@outercode", outercode);
                // COUNT(*) comes back from SQLite as a long, hence the direct cast.
                long count = (long) cmd.ExecuteScalar();

                if (count > 0)
                    continue;

                // Находим следующий nodeID
                cmd.Parameters.Clear();
                cmd.CommandText = "SELECT MAX(NodeId) FROM refDistributors";
                nodeId++;
                row["NodeId"] = (long) cmd.ExecuteScalar() + nodeId;
            }

            // Every path that finishes the loop returns true.
            return true;
        }

        /// <summary>
        /// Обработка посещений
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessVisits(DataSet dataSet)
        {
            // jrnVisits must exist. With no visits nothing else happens here, including no
            // deduplication of jrnAgentEvents.
            DataTable dtVisits = dataSet.Tables["jrnVisits"];
            if (dtVisits.Rows.Count == 0)
                return;

            DataTable dtEvents = dataSet.Tables["jrnAgentEvents"];

            // The visits are copied into a temporary table, queried below as Temp_jrnVisits, so
            // SQL can match stored events against them.
            _db.InsertDataFromDataTableToTempTable(dtVisits);

            // Selects stored events with code 11 on the current route whose buy point, route and
            // reason match some incoming visit. These supply idEventEnd below.
            SQLiteCommand cmdSel = new SQLiteCommand(_db.DbCommands.ConnectionToLocal)
            {
                CommandText =
                    @"SELECT jae.* FROM [jrnAgentEvents] AS jae WHERE jae.[idEvent] = 11 AND jae.[idRoute] = @idRoute
                                        AND EXISTS(
                                                SELECT * FROM Temp_jrnVisits AS tmp
                                                WHERE tmp.[idBuyPoint] = jae.[idBuyPoint] AND tmp.[idRoute] = jae.[idRoute] AND tmp.[idReason] = jae.[idBPReason]
                                            )"
            };
            cmdSel.Parameters.Add("@idRoute", DbType.Int64);
            cmdSel.Parameters["@idRoute"].Value = _db.RouteId;

            DataTable dtVisits0x11 = new DataTable();
            dtVisits0x11.Load(cmdSel.ExecuteReader());
            // Sort columns follow the order of the key array passed to Find below: buy point,
            // route, reason.
            DataView dvVisits0x11 = new DataView(dtVisits0x11, null, "idBuyPoint, idRoute, idBPReason", DataViewRowState.CurrentRows);
            
            // The same command and @idRoute value are reused to fetch one position and its
            // employee for the current route. When no row comes back, both fall back to 0.
            cmdSel.CommandText = @"SELECT r.[idPosition], ep.[idEmployee] FROM [refRoutes] AS r
                                INNER JOIN [refEmployeesPositions] AS ep ON r.[idPosition] = ep.[idPosition]
                                WHERE r.[id] = @idRoute
                                LIMIT 1";
            DataTable dtPositionEmployee = new DataTable();
            dtPositionEmployee.Load(cmdSel.ExecuteReader());
            long idPosition = dtPositionEmployee.Rows.Count.Equals(1) ? (long)dtPositionEmployee.Rows[0]["idPosition"] : 0;
            long idEmployee = dtPositionEmployee.Rows.Count.Equals(1) ? (long)dtPositionEmployee.Rows[0]["idEmployee"] : 0;
            foreach (DataRow drVisit in dtVisits.Rows)
            {
                #region Фиксим отдельные поля стандартными значениями

                // A visit with a missing or zero person or position takes the route's employee and
                // position.
                if (drVisit["idPhysicalPerson"] == DBNull.Value || drVisit["idPhysicalPerson"] == null || (long)drVisit["idPhysicalPerson"] == 0)
                    drVisit["idPhysicalPerson"] = idEmployee;

                if (drVisit["idPosition"] == DBNull.Value || drVisit["idPosition"] == null || (long)drVisit["idPosition"] == 0)
                    drVisit["idPosition"] = idPosition;
                
                #endregion

                #region Если код кончания визита найден, записываем его; если не найден - создаем новое событие кода кончания + записываем
                // Find returns the index of a matching stored event, or -1.
                int idxVisit = dvVisits0x11.Find(new object[] {drVisit["idBuyPoint"], drVisit["idRoute"], drVisit["idReason"]});
                if (idxVisit >= 0)
                {
                    drVisit["idEventEnd"] = dvVisits0x11[idxVisit]["id"];
                }
                else
                {
                    //Create new row
                    DataTable newIds = NewIdGenerator.Instance.GetNewId(_db.DistrId, 1, _db.DbCommands.ConnectionToLocal);

                    DataRow drNewVisitEnd = dtEvents.NewRow();
                    drNewVisitEnd["id"] = newIds.Rows[0][0];
                    drNewVisitEnd["idRoute"] = drVisit["idRoute"];
                    drNewVisitEnd["idEvent"] = 11;
                    drNewVisitEnd["idBuyPoint"] = drVisit["idBuyPoint"];
                    drNewVisitEnd["idBPReason"] = drVisit["idReason"];
                    drNewVisitEnd["EventTime"] = new DateTime(1900,1,1, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                    drNewVisitEnd["EventDate"] = DateTime.Today;
                    drNewVisitEnd["idPhysicalPerson"] = idEmployee;
                    dtEvents.Rows.Add(drNewVisitEnd);
                    // idEventEnd is taken from the new event only when the visit's route differs
                    // from the current route. Visits on the current route keep their own value.
                    if (!drVisit["idRoute"].ToString().Equals(_db.RouteId.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase))
                    {
                        drVisit["idEventEnd"] = drNewVisitEnd["id"];
                    }
                }
                #endregion
            }
            #region Generic Obj Processing
            // Visits are then keyed by start date, buy point and route. Events are keyed by route,
            // event, buy point, reason and person, so an added event that matches a stored one
            // takes the stored id.
            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtVisits.Columns["StartDate"], true},
                { dtVisits.Columns["idBuyPoint"], true},
                { dtVisits.Columns["idRoute"], true}
            };

            ProcessTableWithoutOutercodes(dataSet, dtVisits.TableName, uniqueCols, null, null, null);

            uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtEvents.Columns["idRoute"], true},
                { dtEvents.Columns["idEvent"], true},
                { dtEvents.Columns["idBuyPoint"], true},
                { dtEvents.Columns["idBPReason"], true},
                { dtEvents.Columns["idPhysicalPerson"], true}
            };

            ProcessTableWithoutOutercodes(dataSet, dtEvents.TableName, uniqueCols, null, null, null);
            #endregion
        }

        /// <summary>
        /// Обработка товаров и их единиц измерения
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessSkus(DataSet dataSet)
        {
            // refGoods must exist. Without goods rows, units are not processed either.
            DataTable dtGoods = dataSet.Tables["refGoods"];
            if (dtGoods.Rows.Count == 0)
            {
                return;
            }

            DataTable dtGoodsUnits = dataSet.Tables["refGoodsUnits"];
            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>();
            uniqueCols.Add(dtGoodsUnits.Columns["idGoods"], true);
            uniqueCols.Add(dtGoodsUnits.Columns["idUnit"], true);
            // Units are deduplicated first, so their ids are already the stored ones when they go
            // into the temporary id table used below.
            ProcessTableWithoutOutercodes(dataSet, dtGoodsUnits.TableName, uniqueCols, null, null, null);

            // Ids go into TrefGoodsUnits and TrefGoods so the query below can find stored units of
            // these goods that the batch did not send.
            _db.InsertIDsIntoTempTable(dtGoodsUnits, new string[] { "id" }, "TrefGoodsUnits");
            _db.InsertIDsIntoTempTable(dtGoods, new string[] { "id" }, "TrefGoods");

            SQLiteCommand cmd = new SQLiteCommand(_db.DbCommands.ConnectionToLocal);
            cmd.CommandType = CommandType.Text;
            DataTable dtOtherUnits = dtGoodsUnits.Clone();
            cmd.CommandText = "SELECT gu.* FROM refGoodsUnits AS gu WHERE gu.idGoods in (SELECT id FROM TrefGoods) AND gu.id NOT IN (SELECT id FROM TrefGoodsUnits)";
            dtOtherUnits.Load(cmd.ExecuteReader());

            foreach (DataRow drGoods in dtGoods.Rows)
            {
                // Every incoming goods row gets koeff 1. A missing or zero idActiveUnit falls back
                // to idBaseUnitMT.
                drGoods["koeff"] = 1;
                if (drGoods["idActiveUnit"] == DBNull.Value || (long)drGoods["idActiveUnit"] == 0)
                {
                    drGoods["idActiveUnit"] = drGoods["idBaseUnitMT"];
                }

                string htmlBody = drGoods["HtmlBody"].ToString();
                string imageFileName = drGoods["ImageFileName"].ToString();
                if (!string.IsNullOrEmpty(imageFileName) && string.IsNullOrEmpty(htmlBody))
                {
                    // A goods row with an image but no HTML body gets one built from the template
                    // file, with the image file name as {0}. The template file is read once per
                    // such row.
                    drGoods["HtmlBody"] = string.Format(File.ReadAllText(SQLiteTransportSettings.GoodsBodyTemplate), imageFileName);
                }
            }

            // единицы измерения, не пришедшие с товарами, помечаем удаленными
            for (int j = 0; j < dtOtherUnits.Rows.Count; j++)
            {
                // Stored units that the batch no longer sends for these goods are marked deleted
                // and merged into refGoodsUnits. For example, goods sent with units A and B while
                // C is stored gives C with deleted set.
                dtOtherUnits.Rows[j]["deleted"] = true;
            }
            dtGoodsUnits.Merge(dtOtherUnits, true);
            dtGoodsUnits.AcceptChanges();

            if (dataSet.ExtendedProperties.ContainsKey("SKUDescriptionFiles"))
            {
                // The files listed under SKUDescriptionFiles are deleted from the output folder
                // and the entry is removed, so a later call does not try to delete them again.
                List<string> descriptionFiles = (List<string>)dataSet.ExtendedProperties["SKUDescriptionFiles"];
                foreach (string descriptionFile in descriptionFiles)
                {
                    File.Delete(Path.Combine(_transport.OutputPath, descriptionFile));
                }
                dataSet.ExtendedProperties.Remove("SKUDescriptionFiles");
            }

            ProcessAttributesInReferences(dataSet, "refGoods");
        }

        /// <summary>
        /// Обработка маршрутов
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private bool ProcessRoutes(DataSet dataSet)
        {
            // refRoutes must exist. An empty table returns true without touching visits, territory
            // or goods.
            DataTable dtRoutes = dataSet.Tables["refRoutes"];
            if (dtRoutes.Rows.Count == 0)
            {
                return true;
            }

            DataTable dtRouteTerritory = dataSet.Tables["refRouteTerritory"];
            DataTable dtRouteVisits = dataSet.Tables["refRouteVisits"];
            DataTable dtRouteGoods = dataSet.Tables["refRouteGoods"];

            SQLiteCommand cmd = new SQLiteCommand(_db.DbCommands.ConnectionToLocal);
            cmd.CommandType = CommandType.Text;

            foreach (DataRow drRoute in dtRoutes.Rows)
            {
                // A route whose Code equals ObmetroHelper.ContextString but whose id differs from
                // _db.RouteId has its child rows moved to _db.RouteId. Every other route keeps its
                // own id.
                long routeId = (long)drRoute["id"];
                if (drRoute["Code"].ToString() == ObmetroHelper.ContextString && (long)drRoute["id"] != _db.RouteId)
                {
                    routeId = _db.RouteId;
                }

                #region Посещения и территория маршрута
                // Visits are selected by the route id as sent. Blanks in buy point, visit and
                // order become 0 so the casts and the later duplicate key work.
                DataRow[] drsVisits = dataSet.Tables["refRouteVisits"].Select("idRoute = " + drRoute["id"]);
                Set<long> buyPoints = new Set<long>();
                foreach (DataRow drVisit in drsVisits)
                {
                    if (string.IsNullOrEmpty(drVisit["idBuyPoint"].ToString()))
                    {
                        drVisit["idBuyPoint"] = 0;
                    }
                    if (string.IsNullOrEmpty(drVisit["Visit"].ToString()))
                    {
                        drVisit["Visit"] = 0;
                    }
                    if (string.IsNullOrEmpty(drVisit["VisitOrder"].ToString()))
                    {
                        drVisit["VisitOrder"] = 0;
                    }
                    // The set holds each buy point once, so a buy point visited several times gets
                    // one territory row.
                    if (!buyPoints.Contains((long)drVisit["idBuyPoint"]))
                    {
                        buyPoints.Add((long)drVisit["idBuyPoint"]);
                    }
                    if (routeId != long.MinValue)
                    {
                        drVisit["idRoute"] = routeId;
                    }
                }

                foreach (long idBuyPoint in buyPoints)
                {
                    DataRow drTerritory = dtRouteTerritory.NewRow();
                    // Territory rows start with id 0 as a marker. After deduplication, those still
                    // at 0 (no stored match) receive new ids.
                    drTerritory["idRoute"] = routeId != long.MinValue ? (object)routeId : drRoute["id"];
                    drTerritory["idBuyPoint"] = idBuyPoint;
                    drTerritory["idSegment"] = 0;
                    drTerritory["RangeFrom"] = DBNull.Value;
                    drTerritory["RangeTo"] = DBNull.Value;
                    drTerritory["deleted"] = false;
                    drTerritory["id"] = 0;
                    dtRouteTerritory.Rows.Add(drTerritory);
                }
                #endregion

                DataRow[] drsGoods = dataSet.Tables["refRouteGoods"].Select("idRoute = " + drRoute["id"]);
                foreach (DataRow drGoods in drsGoods)
                {
                    // Route goods are moved to the chosen route id, which differs from their own
                    // only for the context route.
                    drGoods["idRoute"] = routeId;
                }

                // For the context route, the stored row is moved to the local route id. One
                // command updates both the refRoutes row and the refOutercodes entries pointing to
                // it, and the batch row then takes the new id.
                if (drRoute["Code"].ToString() == ObmetroHelper.ContextString)
                {
                    if ((long)drRoute["id"] != _db.RouteId)
                    {
                        drRoute.AcceptChanges();
                        cmd.Parameters.Clear();
                        cmd.CommandText = "UPDATE [refRoutes] Set id = @newId, Code = @code where id = @oldId; UPDATE [refOutercodes] Set idItem = @newId where idItem = @oldId;";
                        cmd.Parameters.AddWithValue("@newId", _db.RouteId);
                        cmd.Parameters.AddWithValue("@code", ObmetroHelper.ContextString);
                        cmd.Parameters.AddWithValue("@oldId", drRoute["id"]);
                        cmd.ExecuteNonQuery();
                        drRoute["id"] = routeId;

                        // When the context route belongs to another distributor, every route in
                        // the batch is given the local distributor, and the stored distributor row
                        // is moved to the local id.
                        long oldDistrId = (long)drRoute["idDistributor"];
                        if (oldDistrId != _db.DistrId)
                        {
                            foreach (DataRow drOtherRoute in dtRoutes.Rows)
                            {
                                drOtherRoute["idDistributor"] = _db.DistrId;
                            }

                            cmd.Parameters.Clear();
                            cmd.CommandText = "SELECT * FROM refDistributors WHERE id = " + oldDistrId;
                            DataTable dtDistributor = new DataTable("refDistributors");
                            dtDistributor.Load(cmd.ExecuteReader());
                            if (dtDistributor.Rows.Count > 0)
                            {
                                DataRow drDistributor = dtDistributor.Rows[0];
                                // idvDistrView is written into the SQL text as a literal, so
                                // DBNull is replaced by 0 first.
                                if (drDistributor["idvDistrView"] == DBNull.Value)
                                {
                                    drDistributor["idvDistrView"] = 0;
                                }

                                cmd.Parameters.Clear();
                                // The move runs as one script. The stored row is copied to
                                // _tmpDistr and deleted, and its outer codes are repointed. The
                                // copy is then updated to the new id, with booleans written as 0
                                // or 1 through Convert.ToInt32, and reinserted with INSERT OR
                                // REPLACE before the temporary table is dropped.
                                string sqlCreateTemp = string.Format("DROP TABLE IF EXISTS _tmpDistr; CREATE TEMPORARY TABLE _tmpDistr AS SELECT * FROM refDistributors WHERE id = {0};", oldDistrId);
                                string sqlDelete = string.Format("DELETE FROM [refDistributors] WHERE id = {0};", oldDistrId);
                                string sqlOutercodes = string.Format("UPDATE [refOutercodes] SET idItem = {0} WHERE idItem = {1};", _db.DistrId, oldDistrId);
                                string sqlUpdate = string.Format(@"UPDATE [_tmpDistr] SET id = {0}, Code = @Code, Name = @Name, Address = @Address, TelNumber = @TelNumber, deleted = {1}, outercode = @outercode,
                                                                                    NodeID = {2}, IsRoot = {3}, idParent = {4}, IsReplicatable = {5}, isActive = {6}, idvDistrView = {7} WHERE id = {8};",
                                    _db.DistrId, Convert.ToInt32(drDistributor["deleted"]), drDistributor["NodeID"],
                                    Convert.ToInt32(drDistributor["IsRoot"]), drDistributor["idParent"], Convert.ToInt32(drDistributor["IsReplicatable"]),
                                    Convert.ToInt32(drDistributor["isActive"]), drDistributor["idvDistrView"], oldDistrId);
                                cmd.Parameters.AddWithValue("@Code", drDistributor["Code"]);
                                cmd.Parameters.AddWithValue("@Name", drDistributor["Name"]);
                                cmd.Parameters.AddWithValue("@Address", drDistributor["Address"]);
                                cmd.Parameters.AddWithValue("@TelNumber", drDistributor["TelNumber"]);
                                cmd.Parameters.AddWithValue("@outercode", drDistributor["outercode"]);
                                string sqlInsert = "INSERT OR REPLACE INTO refDistributors SELECT * FROM _tmpDistr; DROP TABLE IF EXISTS _tmpDistr;";
                                cmd.CommandText = sqlCreateTemp + Environment.NewLine + sqlDelete + Environment.NewLine + sqlOutercodes + Environment.NewLine + sqlUpdate + Environment.NewLine + sqlInsert;
                                cmd.ExecuteNonQuery();
                            }

                            // The batch's own row for the old distributor id, if present, is
                            // removed from refDistributors.
                            DataRow[] drsOldDistributor = dataSet.Tables["refDistributors"].Select("id =" + oldDistrId);
                            if (drsOldDistributor.Length > 0)
                            {
                                dataSet.Tables["refDistributors"].Rows.Remove(drsOldDistributor[0]);
                            }
                        }
                    }

                    cmd.Parameters.Clear();
                    // RouteID is read from the stored route. Without one the RouteIndex setting is
                    // used, and without that the method throws.
                    cmd.CommandText = "SELECT RouteID FROM refRoutes WHERE id = " + drRoute["id"];
                    object routeIndex = cmd.ExecuteScalar();
                    if (routeIndex == null)
                    {
                        if (SQLiteTransportSettings.RouteIndex.HasValue)
                        {
                            routeIndex = SQLiteTransportSettings.RouteIndex.Value;
                        }
                        else
                        {
                            throw new Exception(string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "InvalidDataInLocalStorage", true), ObmetroHelper.ContextString));
                        }
                    }
                    drRoute["RouteID"] = routeIndex;
                }
            }

            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtRouteVisits.Columns["idRoute"], true},
                { dtRouteVisits.Columns["idBuyPoint"], true},
                { dtRouteVisits.Columns["Visit"], true},
                { dtRouteVisits.Columns["VisitOrder"], true}
            };
            // Visits are deduplicated by route, buy point, visit and order after every route has
            // been remapped.
            ProcessTableWithoutOutercodes(dataSet, dtRouteVisits.TableName, uniqueCols, null, null, null);

            // This view is built after deduplication, so it groups visits by their final route and
            // carries stored ids.
            DataView dvVisitsByRoute = new DataView(dtRouteVisits, null, "idRoute", DataViewRowState.CurrentRows);
            // The territory rows added above are committed before the generic pass.
            dtRouteTerritory.AcceptChanges();

            uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtRouteTerritory.Columns["idRoute"], true},
                { dtRouteTerritory.Columns["idBuyPoint"], true}
            };
            ProcessTableWithoutOutercodes(dataSet, dtRouteTerritory.TableName, uniqueCols, null, null, null);

            // The by-id view finds rows still at 0; the by-route view collects territory per route
            // below.
            DataView dvTerritoryById = new DataView(dtRouteTerritory, null, "id", DataViewRowState.CurrentRows);
            DataView dvTerritoryByRoute = new DataView(dtRouteTerritory, null, "idRoute", DataViewRowState.CurrentRows);

            // новым строкам территории выдаем новые id
            DataRowView[] newTerritoryRows = dvTerritoryById.FindRows(0);
            if (newTerritoryRows != null && newTerritoryRows.Length > 0)
            {
                DataTable newIds = NewIdGenerator.Instance.GetNewId(_db.DistrId, newTerritoryRows.Length, _db.DbCommands.ConnectionToLocal);
                for (int i = 0; i < newTerritoryRows.Length; i++)
                {
                    newTerritoryRows[i].Row["id"] = newIds.Rows[i][0];
                }
            }

            // строки посещений и территории, не пришедшие для маршрута, помечаем удаленными
            DataTable dtRouteVisitsTmp = dtRouteVisits.Clone();
            DataTable dtRouteTerritoryTmp = dtRouteTerritory.Clone();
            foreach (DataRow drRoute in dtRoutes.Rows)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@idRoute", DbType.Int64);
                cmd.Parameters["@idRoute"].Value = drRoute["id"];

                // The per-route tables are emptied on each pass, so only that route's visits and
                // territory end up in Temp_obmetroIDs.
                dtRouteVisitsTmp.Clear();
                dtRouteTerritoryTmp.Clear();
                foreach (DataRowView rvVisit in dvVisitsByRoute.FindRows(drRoute["id"]))
                {
                    dtRouteVisitsTmp.Rows.Add(rvVisit.Row.ItemArray);
                }
                foreach (DataRowView rvTerritory in dvTerritoryByRoute.FindRows(drRoute["id"]))
                {
                    dtRouteTerritoryTmp.Rows.Add(rvTerritory.Row.ItemArray);
                }

                // Same stamp rule as in ProcessData: the next stamp when everything sent so far is
                // current, otherwise the sent one.
                long verstamp = _db.SentVerstamp == _db.CurrentVerstamp ? _db.SentVerstamp + 1 : _db.SentVerstamp;
                if (dtRouteVisitsTmp.Rows.Count > 0)
                {
                    // Temp_obmetroIDs is filled per route with the ids in this batch; stored rows not
                    // in it are marked deleted, and the table is queued for sending if anything
                    // changed.
                    _db.InsertIDsIntoTempTable(dtRouteVisitsTmp);
                    cmd.CommandText = string.Format("UPDATE refRouteVisits SET deleted = 1, ReplicationVerstamp = {0} WHERE idRoute = @idRoute AND deleted == 0 AND id NOT IN (SELECT id FROM Temp_obmetroIDs)", verstamp);
                    if (cmd.ExecuteNonQuery() > 0)
                    {
                        _db.DbCommands.AddTableToObmetroTablesToSend("refRouteVisits");
                    }
                }
                if (dtRouteTerritoryTmp.Rows.Count > 0)
                {
                    _db.InsertIDsIntoTempTable(dtRouteTerritoryTmp);
                    cmd.CommandText = string.Format("UPDATE refRouteTerritory SET deleted = 1, ReplicationVerstamp = {0} WHERE idRoute = @idRoute AND deleted == 0 AND id NOT IN (SELECT id FROM Temp_obmetroIDs)", verstamp);
                    if (cmd.ExecuteNonQuery() > 0)
                    {
                        _db.DbCommands.AddTableToObmetroTablesToSend("refRouteTerritory");
                    }
                }
            }

            uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtRouteGoods.Columns["idRoute"], true},
                { dtRouteGoods.Columns["idGoods"], true},
                { dtRouteGoods.Columns["idClassifier"], true}
            };
            // The check callback runs for rows where DoublesHelper.EndRow returns true. It keeps a
            // row only when idGoods or idClassifier is 0; a row with both set returns false and is
            // deleted.
            ProcessTableWithoutOutercodes(dataSet, dtRouteGoods.TableName, uniqueCols, null, null,
                curRow => (long)curRow["idGoods"] == 0 || (long)curRow["idClassifier"] == 0);

            DataTable dtEmployeesPositions = dataSet.Tables["refEmployeesPositions"];
            uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtEmployeesPositions.Columns["idPosition"], true},
                { dtEmployeesPositions.Columns["idEmployee"], true}
            };
            // Employee positions are deduplicated by position and employee before positions take
            // their ids.
            ProcessTableWithoutOutercodes(dataSet, dtEmployeesPositions.TableName, uniqueCols, null, null, null);

            DataTable dtPositions = dataSet.Tables["refPositions"];
            foreach (DataRow drPosition in dtPositions.Rows)
            {
                // Each position's idChief becomes the id of the first employee-position row for it
                // in the batch. Positions without one keep their value.
                DataRow[] drsEmployeesPositions = dtEmployeesPositions.Select("idPosition = " + drPosition["id"]);
                if (drsEmployeesPositions != null && drsEmployeesPositions.Length > 0)
                {
                    drPosition["idChief"] = drsEmployeesPositions[0]["id"];
                }
            }

            return true;
        }

        /// <summary>
        /// Обработка контрагентов
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessCounteragents(DataSet dataSet)
        {
            DataTable dtCounteragents = dataSet.Tables["refCounteragentsEx"];
            if (dtCounteragents.Rows.Count == 0)
            {
                return;
            }

            foreach (DataRow drCounteragent in dtCounteragents.Rows)
            {
                // Every incoming counteragent is its own main record.
                drCounteragent["idMain"] = drCounteragent["id"];
            }
            ProcessAttributesInReferences(dataSet, "refCounteragentsEx");
        }

        /// <summary>
        /// Обработка владельцев торговых точек
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessBuyers(DataSet dataSet)
        {
            DataTable dtBuyers = dataSet.Tables["refBuyers"];
            if (dtBuyers.Rows.Count == 0)
            {
                return;
            }

            SQLiteCommand cmd = new SQLiteCommand(_db.DbCommands.ConnectionToLocal);
            foreach (DataRow drBuyer in dtBuyers.Rows)
            {
                // Each buyer is its own main record. Its counteragent links are then matched to
                // stored links.
                drBuyer["idMain"] = drBuyer["id"];

                cmd.Parameters.Clear();
                cmd.CommandText = "SELECT id FROM refBuyerCAgents WHERE idBuyer = @idBuyer AND idContrAgent=@idContrAgent";
                cmd.Parameters.Add("@idBuyer", DbType.Int64);
                cmd.Parameters["@idBuyer"].Value = drBuyer["id"];
                cmd.Parameters.Add("@idContrAgent", DbType.Int64);

                DataRow[] drsBuyerCAgents = dataSet.Tables["refBuyerCAgents"].Select("idBuyer = " + drBuyer["id"]);
                List<object> processedCAgents = new List<object>();
                // Only the first link per counteragent is matched. If a stored link for that buyer
                // and counteragent exists, its id is reused and deleted is reset to 0. Later links
                // with the same counteragent stay as they are. List.Contains compares the boxed
                // ids with Equals, so equal longs match.
                foreach (DataRow drBuyerCAgent in drsBuyerCAgents)
                {
                    if (processedCAgents.Contains(drBuyerCAgent["idContrAgent"]))
                    {
                        continue;
                    }

                    cmd.Parameters["@idContrAgent"].Value = drBuyerCAgent["idContrAgent"];
                    object existedId = cmd.ExecuteScalar();
                    if (existedId != null)
                    {
                        drBuyerCAgent["id"] = existedId;
                        drBuyerCAgent["deleted"] = 0;
                    }
                    processedCAgents.Add(drBuyerCAgent["idContrAgent"]);
                }
            }

            // Client price types are deduplicated here, and again from ProcessBuypoints and
            // ProcessAgreements; each pass works on what the previous one left.
            ProcessPriceTypesClients(dataSet);
            ProcessAttributesInReferences(dataSet, "refBuyers");
        }

        /// <summary>
        /// Обработка типов цен клиентов
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessPriceTypesClients(DataSet dataSet)
        {
            DataTable dtPriceTypesClients = dataSet.Tables["refPriceTypesClients"];
            // refPriceTypesClients must exist; rows are keyed by item, goods, classifier and price
            // type.
            if (dtPriceTypesClients.Rows.Count > 0)
            {
                Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
                {
                    { dtPriceTypesClients.Columns["idItem"], true},
                    { dtPriceTypesClients.Columns["idGoods"], true},
                    { dtPriceTypesClients.Columns["idClassifier"], true},
                    { dtPriceTypesClients.Columns["idPriceType"], true}
                };
                ProcessTableWithoutOutercodes(dataSet, dtPriceTypesClients.TableName, uniqueCols, null, null, null);
            }
        }

        /// <summary>
        /// Обработка зон
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessZones(DataSet dataSet)
        {
            DataTable dtZones = dataSet.Tables["refZones"];
            DataTable dtZonesBuypoints = dataSet.Tables["refZonesBuypoints"];
            DataTable dtZonesGoods = dataSet.Tables["refZonesGoods"];
            // All three zone tables must exist. Without zone rows nothing is done.
            if (dtZones.Rows.Count == 0)
            {
                return;
            }

            if (dtZonesBuypoints.Rows.Count > 0)
            {
                Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
                {
                    { dtZonesBuypoints.Columns["idZone"], true},
                    { dtZonesBuypoints.Columns["idBuypoint"], true},
                    { dtZonesBuypoints.Columns["idClassifier"], true},
                    { dtZonesBuypoints.Columns["idBuypointType"], true}
                };
                ProcessTableWithoutOutercodes(dataSet, dtZonesBuypoints.TableName, uniqueCols, null, null, null);
            }

            if (dtZonesGoods.Rows.Count > 0)
            {
                Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
                {
                    { dtZonesGoods.Columns["idZone"], true},
                    { dtZonesGoods.Columns["idGoods"], true},
                    { dtZonesGoods.Columns["idClassifier"], true}
                };
                ProcessTableWithoutOutercodes(dataSet, dtZonesGoods.TableName, uniqueCols, null, null, null);
            }

            // строки зон, не пришедшие в данных, помечаем удаленными
            _db.InsertIDsIntoTempTable(dtZonesBuypoints);
            // Same stamp rule as in ProcessData.
            long verstamp = _db.SentVerstamp == _db.CurrentVerstamp ? _db.SentVerstamp + 1 : _db.SentVerstamp;
            foreach (DataRow drZone in dtZones.Rows)
            {
                // For each incoming zone, stored buy point rows not among the batch ids in
                // Temp_obmetroIDs are soft-deleted and stamped. The table is queued for sending
                // when any row changed. The zone id is written into the SQL text.
                string sql = string.Format("UPDATE refZonesBuypoints SET deleted = 1, ReplicationVerstamp = {0} WHERE idZone = {1} AND deleted == 0 AND id NOT IN (SELECT id FROM Temp_obmetroIDs)", verstamp, drZone["id"]);
                if (_db.DbCommands.ExecuteNonQuery(sql, (DbParameter[])null, CommandType.Text) > 0)
                {
                    _db.DbCommands.AddTableToObmetroTablesToSend("refZonesBuypoints");
                }
            }

            // Temp_obmetroIDs is refilled with the zone goods ids before the second pass, which
            // works the same way for refZonesGoods.
            _db.InsertIDsIntoTempTable(dtZonesGoods);
            foreach (DataRow drZone in dtZones.Rows)
            {
                string sql = string.Format("UPDATE refZonesGoods SET deleted = 1, ReplicationVerstamp = {0} WHERE idZone = {1} AND deleted == 0 AND id NOT IN (SELECT id FROM Temp_obmetroIDs)", verstamp, drZone["id"]);
                if (_db.DbCommands.ExecuteNonQuery(sql, (DbParameter[])null, CommandType.Text) > 0)
                {
                    _db.DbCommands.AddTableToObmetroTablesToSend("refZonesGoods");
                }
            }
        }

        /// <summary>
        /// Обработка торговых точек
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessBuypoints(DataSet dataSet)
        {
            DataTable dtBuyPoints = dataSet.Tables["refBuyPoints"];
            if (dtBuyPoints.Rows.Count == 0)
            {
                return;
            }

            foreach (DataRow drBuyPoint in dtBuyPoints.Rows)
            {
                // Buy points are their own main record. Client price types and attributes follow.
                drBuyPoint["idMain"] = drBuyPoint["id"];
            }
            ProcessPriceTypesClients(dataSet);
            ProcessAttributesInReferences(dataSet, "refBuyPoints");
        }

        /// <summary>
        /// Обработка прайс-листа
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessPriceList(DataSet dataSet)
        {
            DataTable dtPriceList = dataSet.Tables["refPriceList"];
            if (dtPriceList.Rows.Count == 0)
            {
                return;
            }

            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtPriceList.Columns["idGoods"], true},
                { dtPriceList.Columns["idPriceType"], true},
                { dtPriceList.Columns["idUnit"], true},
                { dtPriceList.Columns["idPayType"], true}
            };
            // Price list rows are keyed by goods, price type, unit and pay type.
            ProcessTableWithoutOutercodes(dataSet, dtPriceList.TableName, uniqueCols, null, null, null);
        }

        /// <summary>
        /// Обработка договоров
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessAgreements(DataSet dataSet)
        {
            DataTable dtAgreements = dataSet.Tables["refCATreaties"];
            if (dtAgreements.Rows.Count == 0)
            {
                return;
            }

            foreach (DataRow drAgreement in dtAgreements.Rows)
            {
                // Handles the buy point links of each agreement. The first link per buy point
                // reuses a stored id and resets deleted; later links with the same buy point are
                // removed from the batch after the scan.
                DataRow[] drsBuypointAgreements = dataSet.Tables["refBuypointAgreements"].Select("idAgreement = " + drAgreement["id"]);
                if (drsBuypointAgreements.Length == 0)
                {
                    continue;
                }

                SQLiteCommand cmd = new SQLiteCommand(_db.DbCommands.ConnectionToLocal);
                cmd.CommandText = "SELECT id FROM refBuypointAgreements WHERE idBuypoint = @idBuyPoint AND idAgreement = @idAgreement";
                cmd.Parameters.Add("@idBuyPoint", DbType.Int64);
                cmd.Parameters.Add("@idAgreement", DbType.Int64);
                cmd.Parameters["@idAgreement"].Value = drAgreement["id"];

                List<DataRow> doubles = new List<DataRow>();
                List<object> processedBuyPoints = new List<object>();
                foreach (DataRow drBuypointAgreement in drsBuypointAgreements)
                {
                    if (processedBuyPoints.Contains(drBuypointAgreement["idBuyPoint"]))
                    {
                        doubles.Add(drBuypointAgreement);
                        continue;
                    }

                    cmd.Parameters["@idBuyPoint"].Value = drBuypointAgreement["idBuyPoint"];
                    object existedId = cmd.ExecuteScalar();
                    if (existedId != null)
                    {
                        drBuypointAgreement["id"] = existedId;
                        drBuypointAgreement["deleted"] = 0;
                    }
                    processedBuyPoints.Add(drBuypointAgreement["idBuyPoint"]);
                }

                foreach (DataRow drDouble in doubles)
                {
                    dataSet.Tables["refBuypointAgreements"].Rows.Remove(drDouble);
                }
            }

            // Runs even when no agreement had buy point links.
            ProcessPriceTypesClients(dataSet);
        }

        /// <summary>
        /// Обработка шаблонов анкет
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessQstTemplates(DataSet dataSet)
        {
            DataTable dtQstTemplates = dataSet.Tables["refQstTemplates"];
            DataTable dtQstTemplatesBuypoints = dataSet.Tables["refQstTemplatesBuypoints"];
            DataTable dtQstTemplatesTopics = dataSet.Tables["refQstTemplatesTopics"];
            DataTable dtQstTemplatesRows = dataSet.Tables["refQstTemplatesRows"];
            DataTable dtQuestionsAnswers = dataSet.Tables["refQuestionsAnswers"];
            DataTable dtQstTemplatesRowsDefValues = dataSet.Tables["refQstTemplatesRowsDefValues"];
            if (dtQstTemplates.Rows.Count == 0)
            {
                return;
            }

            SQLiteCommand cmd = _db.DbCommands.ConnectionToLocal.CreateCommand();
            foreach (DataRow drTemplate in dtQstTemplates.Rows)
            {
                // A template counts as stored when its outer code is registered for this
                // distributor against a template with id above 0.
                string sql = @"SELECT refQstTemplates.id FROM refQstTemplates
                                JOIN refOutercodes ON refOutercodes.idItem = refQstTemplates.id AND refOutercodes.idDistr = " + _db.DistrId + @" 
                                WHERE refQstTemplates.id > 0 AND refOutercodes.outercode = @outercode";
                DbParameter[] parameters = new DbParameter[] { new SQLiteParameter("@outercode", drTemplate["outercode"]) };
                DataTable dtExisted = _db.DbCommands.GetTableForQuery(sql, null, parameters, CommandType.Text);
                // existedId falls back to 0L so the cast below works. A new template becomes its
                // own first version (id 500 gives idFirstVersion 500); a matched one copies the
                // stored idFirstVersion.
                object existedId = dtExisted != null && dtExisted.Rows.Count != 0 ? dtExisted.Rows[0]["id"] : 0L;

                if ((long)existedId == 0)
                {
                    drTemplate["idFirstVersion"] = drTemplate["id"];
                }
                else
                {
                    cmd.Parameters.Clear();
                    cmd.CommandText = "SELECT idFirstVersion FROM refQstTemplates WHERE id = @id";
                    cmd.Parameters.Add("@id", DbType.Int64);
                    cmd.Parameters["@id"].Value = existedId;
                    // The cast requires the stored template's idFirstVersion to be non-null.
                    long idFirstVersion = (long)cmd.ExecuteScalar();
                    drTemplate["idFirstVersion"] = idFirstVersion;
                }
            }

            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtQstTemplatesBuypoints.Columns["idTemplate"], true},
                { dtQstTemplatesBuypoints.Columns["idBuypoint"], true},
                { dtQstTemplatesBuypoints.Columns["idBuypointType"], true},
                { dtQstTemplatesBuypoints.Columns["idBuypointClassifier"], true}
            };
            // Template buy point rows are keyed by template, buy point, buy point type and
            // classifier.
            ProcessTableWithoutOutercodes(dataSet, dtQstTemplatesBuypoints.TableName, uniqueCols, null, null, null);

            uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtQstTemplatesTopics.Columns["idTemplate"], true},
                { dtQstTemplatesTopics.Columns["idTopic"], true}
            };
            // When a template topic matches a stored one, template rows in the batch that point at
            // the batch topic id are repointed to the stored id. This happens before those rows
            // are deduplicated with idTemplateTopic as part of their key.
            ProcessTableWithoutOutercodes(dataSet, dtQstTemplatesTopics.TableName, uniqueCols,
                (data, existedId, findedId) =>
                {
                    DataRow[] drsRows = dataSet.Tables["refQstTemplatesRows"].Select("idTemplateTopic = " + existedId);
                    foreach (DataRow drRow in drsRows)
                    {
                        drRow["idTemplateTopic"] = findedId;
                    }
                }, null, null);

            uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtQstTemplatesRows.Columns["idQuestion"], true},
                { dtQstTemplatesRows.Columns["idQuestionClassifier"], true},
                { dtQstTemplatesRows.Columns["idTemplateTopic"], true}
            };
            // A matched template row likewise moves its answers and default values to the stored
            // row id. The order topics, rows, answers, defaults keeps each key built on an already
            // remapped parent.
            ProcessTableWithoutOutercodes(dataSet, dtQstTemplatesRows.TableName, uniqueCols,
                (data, existedId, findedId) =>
                {
                    DataRow[] drsAnswers = dtQuestionsAnswers.Select(string.Format("idTemplateRow = {0}", existedId));
                    foreach (DataRow drAnswer in drsAnswers)
                    {
                        drAnswer["idTemplateRow"] = findedId;
                    }
                    DataRow[] drsDefValues = dtQstTemplatesRowsDefValues.Select(string.Format("idTemplateRow = {0}", existedId));
                    foreach (DataRow drDefValue in drsDefValues)
                    {
                        drDefValue["idTemplateRow"] = findedId;
                    }
                }, null, null);

            uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtQuestionsAnswers.Columns["idTemplateRow"], true},
                { dtQuestionsAnswers.Columns["idValue"], true}
            };
            ProcessTableWithoutOutercodes(dataSet, dtQuestionsAnswers.TableName, uniqueCols, null, null, null);

            uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtQstTemplatesRowsDefValues.Columns["idTemplateRow"], true}
            };
            // Default values allow one row per template row.
            ProcessTableWithoutOutercodes(dataSet, dtQstTemplatesRowsDefValues.TableName, uniqueCols, null, null, null);
        }

        /// <summary>
        /// Обработка типов цен
        /// </summary>
        /// <param name="dataSet">Данные</param>
        protected void ProcessPricetypes(DataSet dataSet)
        {
            DataTable dtPriceTypes = dataSet.Tables["refPriceTypes"];
            if (dtPriceTypes.Rows.Count == 0)
            {
                return;
            }

            // Outside package mode, a base price type that is not in this batch is reset to 0; for
            // example, a row with base 42 and no row with id 42 in the batch. Blank and 0 are left
            // alone, and the view sorted on id serves the lookup.
            if (!_isPackegeMode)
            {
                // базовый тип цены, отсутствующий в данных, сбрасываем
                DataView view = new DataView(dtPriceTypes) { Sort = "id" };
                foreach (DataRow drPriceType in dtPriceTypes.Rows.Cast<DataRow>().Where(
                    row => row["idBasePriceType"] != DBNull.Value
                           && !string.IsNullOrEmpty(row["idBasePriceType"].ToString())
                           && !row["idBasePriceType"].ToString().Equals("0", StringComparison.OrdinalIgnoreCase)
                           && !view.FindRows(row["idBasePriceType"]).Any()))
                {
                    drPriceType["idBasePriceType"] = 0;
                }
            }
        }

        /// <summary>
        /// Обработка базовых типов цен
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessPriceTypesBases(DataSet dataSet)
        {
            DataTable dtPriceTypesBases = dataSet.Tables["refPriceTypesBases"];
            if (dtPriceTypesBases.Rows.Count == 0)
            {
                return;
            }

            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtPriceTypesBases.Columns["idPriceType"], true},
                { dtPriceTypesBases.Columns["idGoods"], true},
                { dtPriceTypesBases.Columns["idClassifier"], true},
                { dtPriceTypesBases.Columns["idBasePriceType"], true}
            };
            // Base price type links are keyed by price type, goods, classifier and base price
            // type.
            ProcessTableWithoutOutercodes(dataSet, dtPriceTypesBases.TableName, uniqueCols, null, null, null);
        }

        /// <summary>
        /// Обработка истории свойств
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessPropertiesHistory(DataSet dataSet)
        {
            DataTable dtPropertiesHistory = dataSet.Tables["refPropertiesHistory"];
            if (dtPropertiesHistory.Rows.Count == 0)
            {
                return;
            }

            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtPropertiesHistory.Columns["idItem"], true},
                { dtPropertiesHistory.Columns["idEvent"], true}
            };
            // History rows are keyed by item and event.
            ProcessTableWithoutOutercodes(dataSet, dtPropertiesHistory.TableName, uniqueCols, null, null, null);
        }

        /// <summary>
        /// Обработка статических отчетов
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessStaticReports(DataSet dataSet)
        {
            DataTable dtStaticReports = dataSet.Tables["refStaticReports"];
            if (dtStaticReports.Rows.Count == 0)
            {
                return;
            }

            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtStaticReports.Columns["idRoute"], true},
                { dtStaticReports.Columns["idBuyPoint"], true},
                { dtStaticReports.Columns["CodeKey"], true}
            };
            // The callback runs for rows where DoublesHelper.EndRow returns true, before the
            // stored-row lookup. The file named in Value is moved from the output folder into
            // StaticReports, replacing an existing file, and Value keeps only the file name. The
            // callback always returns true, so no report row is dropped here.
            ProcessTableWithoutOutercodes(dataSet, dtStaticReports.TableName, uniqueCols, null, null,
                curRow =>
                {
                    if (!string.IsNullOrEmpty(curRow["Value"].ToString()))
                    {
                        // файл отчета переносим в папку статических отчетов
                        string reportFileName = curRow["Value"].ToString();
                        curRow["Value"] = Path.GetFileName(curRow["Value"].ToString());

                        string reportsFolder = Path.Combine(_transport.OutputPath, StaticReportsFolder);
                        if (!Directory.Exists(reportsFolder))
                        {
                            Directory.CreateDirectory(reportsFolder);
                        }

                        string sourcePath = Path.Combine(_transport.OutputPath, reportFileName);
                        string targetPath = Path.Combine(_transport.OutputPath, StaticReportsFolder, Path.GetFileName(reportFileName));
                        // The move happens only when both paths resolve inside their folders and
                        // the source exists. Value is shortened either way.
                        if (IsPathInsideFolder(_transport.OutputPath, sourcePath)
                            && IsPathInsideFolder(reportsFolder, targetPath)
                            && File.Exists(sourcePath))
                        {
                            if (File.Exists(targetPath))
                            {
                                File.Delete(targetPath);
                            }
                            File.Move(sourcePath, targetPath);
                        }
                    }
                    return true;
                });
        }

        /// <summary>
        /// Обработка прочтения сообщений
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessReadMessages(DataSet dataSet)
        {
            DataTable dtDelivering = dataSet.Tables["refDelivering"];
            if (dtDelivering.Rows.Count == 0)
            {
                return;
            }

            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtDelivering.Columns["idRoute"], true},
                { dtDelivering.Columns["idBuyPoint"], true},
                { dtDelivering.Columns["idMessage"], true}
            };
            // Delivery rows are keyed by route, buy point and message.
            ProcessTableWithoutOutercodes(dataSet, dtDelivering.TableName, uniqueCols, null, null, null);
        }

        /// <summary>
        /// Обработка рабочего графика
        /// </summary>
        /// <param name="buffer"></param>
        private void ProcessWorkSchedule(DataSet buffer)
        {
            DataTable dtWeekdays = buffer.Tables["refWorkScheduleWeekdays"];
            if (dtWeekdays == null || dtWeekdays.Rows.Count == 0)
            {
                return;
            }

            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtWeekdays.Columns["idWorkSchedule"], true},
                { dtWeekdays.Columns["DayNumber"], true}
            };

            // Weekdays are keyed by schedule and day number.
            ProcessTableWithoutOutercodes(buffer, dtWeekdays.TableName, uniqueCols, null, null, null);
        }

        /// <summary>
        /// Обрабатывает строки документа
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="idDocType">Тип документа</param>
        /// <param name="additionalDocProcessingRow">Метод обработки строки документа</param>
        private void ProcessDocuments(DataSet dataSet, DocumentType idDocType, AdditionalDocProcessingRow additionalDocProcessingRow)
        {
            // DocJournal must be present and non-empty. Its rows are copied into a temporary table
            // first.
            DataTable dtDocJournal = dataSet.Tables["DocJournal"];
            if (dtDocJournal == null || dtDocJournal.Rows.Count == 0)
            {
                return;
            }

            _db.InsertDataFromDataTableToTempTable(dtDocJournal);

            // Table names come from the document type. An unmapped type throws, and
            // ExpenseCashOrder has no row table.
            DataTable dtHeader = dataSet.Tables[GetHeaderTableNameByDocType(idDocType)];
            DataTable dtRows = dataSet.Tables[GetRowTableNameByDocType(idDocType)];
            foreach (DataRow drDocJournal in dtDocJournal.Rows)
            {
                #region Статус и операция документа
                {
                    bool isDel = false;
                    // deleted is parsed from its text, so DBNull or anything other than True/False
                    // counts as not deleted. A deleted flag wins over any status; otherwise a
                    // missing or 0 status becomes Draft.
                    bool.TryParse(drDocJournal["deleted"].ToString(), out isDel);
                    if (isDel)
                    {
                        drDocJournal["idStatus"] = (int)DocumentStates.Deleted;
                    }
                    else if (drDocJournal["idStatus"] == DBNull.Value || (long) drDocJournal["idStatus"] == 0)
                    {
                        drDocJournal["idStatus"] = (int)DocumentStates.Draft;
                    }
                }

                // idOperation takes the numeric document type, except for ExpenseCashOrder and a
                // zero type.
                if (!idDocType.Equals(DocumentType.ExpenseCashOrder) && (int)idDocType != 0)
                {
                    drDocJournal["idOperation"] = idDocType;
                }
                #endregion

                // вызов специфичной обработки таблицы
                if (dtHeader != null && (dtRows != null || idDocType == DocumentType.ExpenseCashOrder))
                {
                    // Each journal row must have a header row with the same id. The handler gets
                    // that header and the document's rows, or an empty array when there is no row
                    // table.
                    DataRow drDh = dtHeader.Select("id = " + drDocJournal["id"])[0];
                    DataRow[] drRows = dtRows != null ? dtRows.Select("idDoc = " + drDocJournal["id"]) : new DataRow[0];

                    if (additionalDocProcessingRow != null)
                    {
                        additionalDocProcessingRow(drDocJournal, drDh, drRows);
                    }
                }
            }

            // Attribute values of the header and row tables are processed after all journal rows.
            if (dtHeader != null)
                ProcessAttributesInReferences(dataSet, dtHeader.TableName);
            if (dtRows != null)
                ProcessAttributesInReferences(dataSet, dtRows.TableName);
        }

        /// <summary>
        /// Обрабатывает дубликаты в таблицах документов (Тегов и строк)
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="tableName">Название таблицы</param>
        /// <param name="uniqueCols">Название колонок для которых производится проверка уникальности</param>
        private void ProcessDoublesInDrDocs(DataSet dataSet, string tableName, params string[] uniqueCols)
        {
            DataTable drDoc = dataSet.Tables[tableName];
            if (drDoc.Rows.Count == 0)
            {
                return;
            }

            // Every listed column is mandatory (true), so nulls get defaults and always take part
            // in the stored-row lookup. The table must exist.
            var cols = uniqueCols.ToDictionary(col => drDoc.Columns[col], col => true);

            ProcessTableWithoutOutercodes(dataSet, tableName, cols, null, null, null);
        }

        #region ProcessDocuments
        /// <summary>
        /// Обработка строки документа "Invoices"
        /// </summary>
        /// <param name="drDocJournal">Строка журнала документов</param>
        /// <param name="drDhSales">Строка хедера документа</param>
        /// <param name="drRows">Строки с позициями</param>
        protected bool ProcessInvoicesRow(DataRow drDocJournal, DataRow drDhSales, DataRow[] drRows)
        {
            // Creator, buy point and client are copied from the header to the journal before
            // amounts and route data are computed.
            drDocJournal["idCreator"] = drDhSales["idCreator"];
            drDocJournal["idBuyPoint"] = drDhSales["idBuyPoint"];
            drDocJournal["idClient"] = drDhSales["idCounteragent"];

            // Invoices read the header discount from the Discount column; preorders use
            // DiscountRate.
            CalculateAmountForDrDoc(drDhSales, drRows, "Discount", drDocJournal["outercode"].ToString());

            ProcessingIdPositionIdRoute(drDocJournal, drDhSales, "idRoute");

            object idFirm = drDhSales["idFirm"];
            // A missing or zero firm falls back to FirmRetailSale.
            if (idFirm == null || idFirm == DBNull.Value || idFirm is long && (long)idFirm == 0)
            {
                drDhSales["idFirm"] = FirmRetailSale;
            }

            // The currency rate is looked up through GetFieldValue's cache for the header table.
            // An unknown currency gives 0L.
            drDhSales["CurrencyRate"] = GetFieldValue("refCurrencies", "id", "Rate", drDhSales["idCurrency"], drDhSales.Table, "idCurrency");
            return true;
        }

        /// <summary>
        /// Обработка строки документа "ExpenseCashOrders"
        /// </summary>
        /// <param name="drDocJournal">Строка журнала документов</param>
        /// <param name="drDhExpenseCashOrder">Строка хедера документа</param>
        /// <param name="drRows">Строки с позициями</param>
        protected bool ProcessExpenseCashOrderRow(DataRow drDocJournal, DataRow drDhExpenseCashOrder, DataRow[] drRows)
        {
            drDocJournal["idBuyPoint"] = drDhExpenseCashOrder["idBuyPoint"];
            drDocJournal["idClient"] = drDhExpenseCashOrder["idCounteragent"];

            // Expense orders get buy point, client, route or position and currency rate, but no
            // amount calculation.
            ProcessingIdPositionIdRoute(drDocJournal, drDhExpenseCashOrder, "idRoute");

            drDhExpenseCashOrder["CurrencyRate"] = GetFieldValue("refCurrencies", "id", "Rate", drDhExpenseCashOrder["idCurrency"], drDhExpenseCashOrder.Table, "idCurrency");
            return true;
        }

        /// <summary>
        /// Обработка строки документа "ReceiptCashOrders"
        /// </summary>
        /// <param name="drDocJournal">Строка журнала документов</param>
        /// <param name="drDhReceiptCashOrder">Строка хедера документа</param>
        /// <param name="drRows">Строки с позициями</param>
        protected bool ProcessReceiptCashOrderRow(DataRow drDocJournal, DataRow drDhReceiptCashOrder, DataRow[] drRows)
        {
            //Amount
            bool isAmountNull = drDocJournal["Amount"] == DBNull.Value;
            // A missing journal amount becomes the sum of the row amounts; for example, 10.5 and
            // 4.5 give 15. A row with DBNull Amount makes the whole total 0, and row amounts must
            // be decimals for the cast.
            if (isAmountNull)
            {
                decimal amount = 0;
                foreach (DataRow drDrRow in drRows)
                {
                    if (drDrRow["Amount"] == DBNull.Value)
                    {
                        amount = 0;
                        break;
                    }
                    amount += (decimal)drDrRow["Amount"];
                }
                drDocJournal["Amount"] = amount;
            }

            drDocJournal["idBuyPoint"] = drDhReceiptCashOrder["idBuyPoint"];
            drDocJournal["idClient"] = drDhReceiptCashOrder["idCounteragent"];

            ProcessingIdPositionIdRoute(drDocJournal, drDhReceiptCashOrder, "idRoute");

            drDhReceiptCashOrder["CurrencyRate"] = GetFieldValue("refCurrencies", "id", "Rate", drDhReceiptCashOrder["idCurrency"], drDhReceiptCashOrder.Table, "idCurrency");
            return true;
        }

        /// <summary>
        /// Обработка строки документа "PreOrders"
        /// </summary>
        /// <param name="drDocJournal">Строка журнала документов</param>
        /// <param name="drDhPreOrder">Строка хедера документа</param>
        /// <param name="drRows">Строки с позициями</param>
        private bool ProcessPreordersRow(DataRow drDocJournal, DataRow drDhPreOrder, DataRow[] drRows)
        {
            drDocJournal["idBuyPoint"] = drDhPreOrder["idBuyPoint"];
            drDocJournal["idClient"] = drDhPreOrder["idCounteragent"];


            CalculateAmountForDrDoc(drDhPreOrder, drRows, "DiscountRate", drDocJournal["outercode"].ToString());

            // Preorders keep their route in idOrderRoute.
            ProcessingIdPositionIdRoute(drDocJournal, drDhPreOrder, "idOrderRoute");

            object idFirm = drDhPreOrder["idFirm"];
            if (idFirm == null || idFirm == DBNull.Value || idFirm is long && (long)idFirm == 0)
            {
                drDhPreOrder["idFirm"] = FirmRetailSale;
            }
            drDhPreOrder["CurrencyRate"] = GetFieldValue("refCurrencies", "id", "Rate", drDhPreOrder["idCurrency"],
                                                       drDhPreOrder.Table, "idCurrency");

            return true;
        }

        /// <summary>
        /// Обработка строки документа "SKUsReturns"
        /// </summary>
        /// <param name="drDocJournal">Строка журнала документов</param>
        /// <param name="drDhGoodsReturn">Строка хедера документа</param>
        /// <param name="drRows">Строки с позициями</param>
        private bool ProcessSKUsReturnsRow(DataRow drDocJournal, DataRow drDhGoodsReturn, DataRow[] drRows)
        {
            drDocJournal["idBuyPoint"] = drDhGoodsReturn["idBuyPoint"];
            drDocJournal["idClient"] = drDhGoodsReturn["idCounteragent"];

            #region Per Pos Amount Calculation
            // Rounding digits come from the Consts entries CountFiguresRoundPDAPrice and
            // CountFiguresRoundPDASums, with 2 when an entry is missing. int.Parse throws on a
            // non-integer value.
            int countFiguresRoundPDAPrice = 2; // 2-значное округление в PPDA по умолчанию
            int countFiguresRoundPDASums = 2; // 2-значное округление в PPDA по умолчанию

            SQLiteCommand cmd = _db.DbCommands.ConnectionToLocal.CreateCommand();
            cmd.CommandText = "SELECT Value FROM Consts WHERE CodeKey = 'CountFiguresRoundPDAPrice'";
            object value = cmd.ExecuteScalar();
            countFiguresRoundPDAPrice = value != null ? int.Parse(value.ToString()) : countFiguresRoundPDAPrice;

            cmd.CommandText = "SELECT Value FROM Consts WHERE CodeKey = 'CountFiguresRoundPDASums'";
            value = cmd.ExecuteScalar();
            countFiguresRoundPDASums = value != null ? int.Parse(value.ToString()) : countFiguresRoundPDASums;

            decimal sumAmount = 0;
            foreach (DataRow currRow in drRows)
            {
                // A row without price or quantity resets the running total to 0 and the loop goes
                // on, so only later rows count. A row with a missing or zero unit factor is logged
                // and left out.
                if (currRow["Price"] == DBNull.Value || currRow["Quantity"] == DBNull.Value)
                {
                    sumAmount = 0;
                }
                else if (currRow["UnitFactor"] == DBNull.Value || Convert.ToDecimal(currRow["UnitFactor"]) == 0)
                {
                    _transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "WarnUnitFactorIsWrong", true), drDocJournal["outercode"]));
                }
                else
                {
                    decimal unitFactor = Convert.ToDecimal(currRow["UnitFactor"]);

                    // Quantity
                    decimal quantity = currRow["Quantity"] == DBNull.Value ? 0 : Convert.ToDecimal(currRow["Quantity"]);
                    // Price
                    decimal price = currRow["Price"] == DBNull.Value ? 0 : Convert.ToDecimal(currRow["Price"]);

                    // Price becomes a price per base unit and the amount is computed from it; for
                    // example, price 12, unit factor 6 and quantity 5 give price 2 and amount 10.
                    // The total adds the already rounded row amounts.
                    price = price / unitFactor;
                    decimal amountRow = quantity * price;

                    currRow["Price"] = Math.Round(price, countFiguresRoundPDAPrice);
                    currRow["Amount"] = Math.Round(amountRow, countFiguresRoundPDASums);
                    
                    sumAmount += Math.Round(amountRow, countFiguresRoundPDASums);
                }
            }
            // The journal amount is always overwritten here, unlike receipts, which fill it only
            // when empty.
            drDocJournal["Amount"] = sumAmount;
            #endregion

            ProcessingIdPositionIdRoute(drDocJournal, drDhGoodsReturn, "idRoute");

            object idFirm = drDhGoodsReturn["idFirm"];
            if (idFirm == null || idFirm == DBNull.Value || idFirm is long && (long)idFirm == 0)
            {
                drDhGoodsReturn["idFirm"] = FirmRetailSale;
            }

            drDhGoodsReturn["CurrencyRate"] = GetFieldValue("refCurrencies", "id", "Rate", drDhGoodsReturn["idCurrency"], drDhGoodsReturn.Table, "idCurrency");

            return true;
        }
        
        /// <summary>
        /// Обработка строки документа "AdvertEquipments"
        /// </summary>
        /// <param name="drDocJournal">Строка журнала документов</param>
        /// <param name="drDhAdvertEquipment">Строка хедера документа</param>
        /// <param name="drRows">Строки с позициями</param>
        private bool ProcessAdvertEquipmentsRow(DataRow drDocJournal, DataRow drDhAdvertEquipment, DataRow[] drRows)
        {
            // Advert equipment and merchandise documents only get the buy point, then route or
            // position.
            drDocJournal["idBuyPoint"] = drDhAdvertEquipment["idBuyPoint"];

            ProcessingIdPositionIdRoute(drDocJournal, drDhAdvertEquipment, "idRoute");
            
            return true;
        }

        /// <summary>
        /// Обработка строки документа "Merchandises"
        /// </summary>
        /// <param name="drDocJournal">Строка журнала документов</param>
        /// <param name="drDhMerchandise">Строка хедера документа</param>
        /// <param name="drRows">Строки с позициями</param>
        private bool ProcessMerchandisesRow(DataRow drDocJournal, DataRow drDhMerchandise, DataRow[] drRows)
        {
            drDocJournal["idBuyPoint"] = drDhMerchandise["idBuyPoint"];

            ProcessingIdPositionIdRoute(drDocJournal, drDhMerchandise, "idRoute");

            return true;
        }

        /// <summary>
        /// Обработка строки документа "GoodsReceipt"
        /// </summary>
        /// <param name="drDocJournal">Строка журнала документов</param>
        /// <param name="drDh">Строка хедера документа</param>
        /// <param name="drRows">Строки с позициями</param>
        private bool ProcessGoodsReceiptRow(DataRow drDocJournal, DataRow drDh, DataRow[] drRows)
        {
            //Amount
            bool isAmountNull = drDocJournal["Amount"] == DBNull.Value;
            // A missing journal amount becomes the sum of price times quantity; for example, 2×3
            // and 4×1.5 give 12. Any row lacking either value makes it 0, and both must be
            // decimals for the casts.
            if (isAmountNull)
            {
                decimal amount = 0;
                foreach (DataRow drDrRow in drRows)
                {
                    if (drDrRow["Price"] == DBNull.Value || drDrRow["Quantity"] == DBNull.Value)
                    {
                        amount = 0;
                        break;
                    }
                    amount += (decimal)drDrRow["Price"] * (decimal)drDrRow["Quantity"];
                }
                drDocJournal["Amount"] = amount;
            }

            // The goods receipt header always gets the local distributor.
            drDh["idDistributor"] = _db.DistrId;

            return true;
        }

        /// <summary>
        /// Обработка строки документа "WorkingDayOfAgent"
        /// </summary>
        /// <param name="drDocJournal">Строка журнала документов</param>
        /// <param name="drDh">Строка хедера документа</param>
        /// <param name="drRows">Строки с позициями</param>
        private bool ProcessWorkingDayOfAgentRow(DataRow drDocJournal, DataRow drDh, DataRow[] drRows)
        {
            // если указан сотрудник, idPosition определяем по его должности
            if (drDocJournal["idPhysicalPerson"] != DBNull.Value && (long)drDocJournal["idPhysicalPerson"] != 0)
            {
                // With a non-zero person set, the position is the first non-deleted, non-zero
                // position whose idChief points to a non-deleted employee-position row of that
                // person. Without a match, idPosition stays as it was.
                SQLiteParameter[] parameters =
                    new[]
                        {
                            new SQLiteParameter("@idEmployee", drDocJournal["idPhysicalPerson"])
                        };
                DataTable dt = _db.DbCommands.GetTableForQuery(
                    @"SELECT [refPositions].[id] FROM [refPositions]
                        INNER JOIN [refEmployeesPositions] ON [refPositions].[idChief] = [refEmployeesPositions].[id]
                        INNER JOIN [refPhysicalPersons] ON [refEmployeesPositions].[idEmployee] = [refPhysicalPersons].[id]
                        WHERE [refPhysicalPersons].[id] = @idEmployee AND [refPositions].[deleted] = 0 AND [refPositions].[id] <> 0 AND [refEmployeesPositions].[deleted] = 0",
                    "refPositions", parameters, CommandType.Text);
                if (dt.Rows.Count > 0)
                {
                    drDocJournal["idPosition"] = dt.Rows[0]["id"];
                }
            }
            return true;
        }
        #endregion
        #endregion

        #region Supported Methods
        private void ProcessingIdPositionIdRoute(DataRow drDocJournal, DataRow drDh, string colRouteName)
        {
            // The route column name depends on the document: idRoute, or idOrderRoute for
            // preorders.
            object idRoute = drDh[colRouteName];
            object idPosition = drDocJournal["idPosition"];

            // Определение idRoute
            if (idRoute == DBNull.Value || idRoute == null || idRoute is long && (long)idRoute == 0)
            {
                // A missing or zero route becomes the current route, and the method stops there,
                // leaving position and person untouched.
                drDh[colRouteName] = _db.RouteId;
                return;
            }

            // Определения idPosition
            if (idPosition != null && idPosition != DBNull.Value && idPosition is long && (long)idPosition != 0)
            {
                // A journal that already has a non-zero position keeps it, and its person is not
                // derived.
                return;
            }

            SQLiteCommand cmd = new SQLiteCommand(_db.DbCommands.ConnectionToLocal);
            cmd.CommandType=CommandType.Text;
            cmd.CommandText = "SELECT idPosition FROM refRoutes WHERE id = @id";
            cmd.Parameters.Add("@id", DbType.Int64);
            cmd.Parameters["@id"].Value=idRoute;
            
            // Otherwise the position comes from the stored route. When one is found, a missing or
            // zero person is taken from the employee-position row that the position's idChief
            // refers to, among non-deleted rows of that position.
            idPosition = cmd.ExecuteScalar();
            if (idPosition != null)
            {
                drDocJournal["idPosition"] = idPosition;
                    //Определение idPhysicalPerson
                if (drDocJournal["idPhysicalPerson"] == DBNull.Value ||
                    drDocJournal["idPhysicalPerson"] is long && (long) drDocJournal["idPhysicalPerson"] == 0)
                {
                    cmd.CommandText = @"SELECT refEmployeesPositions.idEmployee
                        FROM refPositions INNER JOIN refEmployeesPositions ON refPositions.idChief = refEmployeesPositions.id
                        where refEmployeesPositions.idPosition = @id AND refEmployeesPositions.deleted <> 1";
                    cmd.Parameters["@id"].Value = idPosition;

                    object idPhysicalPerson = cmd.ExecuteScalar();
                    if (idPhysicalPerson != null)
                    {
                        drDocJournal["idPhysicalPerson"] = idPhysicalPerson;
                    }
                }
            }
        }
        
        /// <summary>
        /// Получить значение требуемой колонки в переданной таблице по ключу
        /// </summary>
        /// <param name="tableName">Полное (!) имя таблицы</param>
        /// <param name="colName">Полное (!) имя колонки для поиска по ней</param>
        /// <param name="resColName">Полное (!) имя колонки в результирующей таблице</param>
        /// <param name="value">Значение ключа колонки</param>
        /// <param name="currTable">Текущая таблица, ключ из которой является значением искомого столбца</param>
        /// <param name="currColumnName">Имя ключевой колонки текущей таблицы</param>
        /// <returns>Значение столбца</returns>
        public object GetFieldValue(string tableName, string colName, string resColName, object value, DataTable currTable, string currColumnName)
        {
            #region Cache
            // для ускорения работы используется кэш
            // если уже работали с данной таблицей и с данной комбинацией обрабатываемых колонок - используем её
            Pair<DataTable, string> key = new Pair<DataTable, string>(currTable, currColumnName + resColName);
            DataTable dtResult = null;
            if (currColumnName != string.Empty)
            {
                foreach (KeyValuePair<Pair<DataTable, string>, DataTable> pair in _cache)
                {
                    if (pair.Key.First == currTable && pair.Key.Second == currColumnName + resColName)
                    {
                        dtResult = pair.Value;
                        break;
                    }
                }
            }
            #endregion

            // On a miss, a one-column table named after tableName receives each distinct value of
            // currColumnName, and GetSqlMultiValues fills in the matching resColName values. The
            // cached table covers only the values present in currTable at that first call.
            if (dtResult == null)
            {
                #region Result table initialization
                //Делаем таблицу обрабатываемых значений
                dtResult = new DataTable(tableName);

                //Столбцы
                DataColumn colId = new DataColumn(colName);
                dtResult.Columns.Add(colId);
                #endregion

                #region Заполнение таблицы уникальными строками
                // ArrayList.Contains compares with Equals, so equal boxed values appear once;
                // DBNull also appears once.
                ArrayList arrUniqueValues = new ArrayList();
                foreach (DataRow currentRow in currTable.Rows)
                {
                    if (!arrUniqueValues.Contains(currentRow[currColumnName]))
                    {
                        arrUniqueValues.Add(currentRow[currColumnName]);
                    }
                }

                foreach (object uniqueValue in arrUniqueValues)
                {
                    DataRow drF = dtResult.NewRow();
                    drF[colName] = uniqueValue;
                    dtResult.Rows.Add(drF);
                }
                // The source table's name is attached as the TableName extended property before
                // the lookup.
                dtResult.ExtendedProperties.Add("TableName", currTable.TableName);
                #endregion

                dtResult = (DataTable) _db.GetSqlMultiValues(tableName, resColName, colName, dtResult, false);

                #region Кэширование
                if (currColumnName != string.Empty)
                {
                    _cache.Add(key, dtResult);
                }
                #endregion
            }

            // The value is quoted into the filter, for example id = '7'. No match returns 0L;
            // otherwise the first match's result column is returned.
            DataRow[] result = dtResult.Select(string.Format("{0} = '{1}'", colName, value));

            return result.Length > 0 ? result[0][resColName] : 0L;
        }
        
        #region Вспомогательные методы для обработки документов
        /// <summary>
        /// Возвращает название таблицы заголовка документа по типу документа
        /// </summary>
        /// <param name="docType">Тип документа</param>
        /// <returns>Название таблицы документа</returns>
        private string GetHeaderTableNameByDocType(DocumentType docType)
        {
            // Maps each document kind to its header table. PreOrderForShipping and any value not
            // listed reach default and throw.
            switch (docType)
            {
                case DocumentType.Merchandise:
                    return "dhMerchandise";
                case DocumentType.Movement:
                    return "dhMovement";
                case DocumentType.ReceiptCashOrder:
                    return "dhReceiptCashOrder";
                case DocumentType.ExpenseCashOrder:
                    return "dhExpenseCashOrder";
                case DocumentType.SKUsRequest:
                    return "dhGoodsRequest";
                case DocumentType.Survey:
                    return "dhSurvey";
                case DocumentType.AdvertEquipment:
                    return "dhAdvertEquipment";
                case DocumentType.PreOrder:
                    return "dhPreOrder";
                case DocumentType.GoodsReturn:
                    return "dhGoodsReturn";
                case DocumentType.Invoice:
                    return "dhSales";
                case DocumentType.GoodsReceipt:
                    return "dhGoodsReceipt";
                case DocumentType.POSMs:
                    return "dhPOSM";
                case DocumentType.PhotoReport:
                    return "dhPhotoReport";
                case DocumentType.WorkingDayOfAgent:
                    return "dhWorkingDayOfAgent";
                default:
                    throw new Exception(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "InvalidDocumentType", true));
            }
        }

        /// <summary>
        /// Возвращает название таблицы строк документа по типу документа
        /// </summary>
        /// <param name="docType">Тип документа</param>
        /// <returns>Название таблицы документа</returns>
        private string GetRowTableNameByDocType(DocumentType docType)
        {
            // Row table names mirror the header mapping. ExpenseCashOrder gives an empty name
            // because it has no rows.
            switch (docType)
            {
                case DocumentType.Merchandise:
                    return "drMerchandise";
                case DocumentType.Movement:
                    return "drMovement";
                case DocumentType.ReceiptCashOrder:
                    return "drReceiptCashOrder";
                case DocumentType.ExpenseCashOrder:
                    return string.Empty;
                case DocumentType.SKUsRequest:
                    return "drGoodsRequest";
                case DocumentType.Survey:
                    return "drSurvey";
                case DocumentType.AdvertEquipment:
                    return "drAdvertEquipment";
                case DocumentType.PreOrder:
                    return "drPreOrder";
                case DocumentType.GoodsReturn:
                    return "drGoodsReturn";
                case DocumentType.Invoice:
                    return "drSales";
                case DocumentType.GoodsReceipt:
                    return "drGoodsReceipt";
                case DocumentType.POSMs:
                    return "drPOSM";
                case DocumentType.PhotoReport:
                    return "drPhotoReport";
                case DocumentType.WorkingDayOfAgent:
                    return "drWorkingDayOfAgent";
                default:
                    throw new Exception(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "InvalidDocumentType", true));
            }
        }
        #endregion
        /// <summary>
        /// Выполняет перерасчет сумм для строк документа и записывает их в DataRow
        /// </summary>
        /// <param name="drDhSales">Строка хедера документа</param>
        /// <param name="drRows">Строки с позициями</param>
        /// <param name="discountRateName">Название поля в которое записывается информация о скидке</param>
        /// <param name="docOutercode">Внешний код документа</param>
        private void CalculateAmountForDrDoc(DataRow drDhSales, DataRow[] drRows, string discountRateName, string docOutercode)
        {
            // Same rounding-digit lookup and defaults as in ProcessSKUsReturnsRow.
            int countFiguresRoundPDAPrice = 2; // 2-значное округление в PPDA по умолчанию
            int countFiguresRoundPDASums = 2; // 2-значное округление в PPDA по умолчанию

            SQLiteCommand cmd = _db.DbCommands.ConnectionToLocal.CreateCommand();
            cmd.CommandText = "SELECT Value FROM Consts WHERE CodeKey = 'CountFiguresRoundPDAPrice'";
            object value = cmd.ExecuteScalar();
            countFiguresRoundPDAPrice = value != null ? int.Parse(value.ToString()) : countFiguresRoundPDAPrice;

            cmd.CommandText = "SELECT Value FROM Consts WHERE CodeKey = 'CountFiguresRoundPDASums'";
            value = cmd.ExecuteScalar();
            countFiguresRoundPDASums = value != null ? int.Parse(value.ToString()) : countFiguresRoundPDASums;

            // The header discount is read from the column named by discountRateName and added to
            // each row's own DiscountRate. includeVAT is parsed with bool.Parse, so a non-boolean
            // string throws.
            decimal docDiscount = drDhSales[discountRateName] == DBNull.Value ? 0 : Convert.ToDecimal(drDhSales[discountRateName]);
            bool includeVAT = drDhSales["includeVAT"] != DBNull.Value && bool.Parse(drDhSales["includeVAT"].ToString());

            foreach (DataRow currRow in drRows)
            {
                decimal unitFactor = 0; // фактор единицы измерении на единицу базовой
                // A row with a missing or zero unit factor is logged and left unchanged.
                if (currRow["UnitFactor"] == DBNull.Value || Convert.ToDecimal(currRow["UnitFactor"]) == 0)
                {
                    _transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "WarnUnitFactorIsWrong", true), docOutercode));
                }
                else
                {
                    unitFactor = Convert.ToDecimal(currRow["UnitFactor"]);

                    decimal quantity = currRow["Quantity"] == DBNull.Value ? 0 : Convert.ToDecimal(currRow["Quantity"]);
                    decimal price = currRow["Price"] == DBNull.Value ? 0 : Convert.ToDecimal(currRow["Price"]);
                    decimal discount = currRow["DiscountRate"] == DBNull.Value ? 0 : Convert.ToDecimal(currRow["DiscountRate"]);
                    decimal vatRate = currRow["VATRate"] == DBNull.Value ? 0 : Convert.ToDecimal(currRow["VATRate"]);
                    // A rate of -100 is logged and the row skipped; with VAT included it would
                    // make vatRate + 100 zero.
                    if (vatRate == -100)
                    {
                        _transport.Log(LogLevel.Warn, String.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "WarnVatRateIsWrong", true), docOutercode));
                        continue;
                    }
                    
                    // Worked example without VAT included: quantity 2, price 60, unit factor 1,
                    // row discount 5, header discount 0 and VAT 20 give discountAmount 6, amount
                    // 114, discountRateFact 5, priceFact 57 and vatAmount 22.8.
                    price = price / unitFactor;

                    decimal discountAmount = quantity * price * discount / 100;
                    decimal amount = quantity * price - discountAmount;
                    decimal discountRateFact = discount + docDiscount;
                    decimal priceFact = price * (100 - discountRateFact) / 100;
                    // With VAT included, the rate becomes the extracted share of a gross amount
                    // (20 -> 20/120 = 0.1667). Without it, the rate becomes a plain fraction
                    // (20 -> 0.2). Keep both formulas paired with this flag.
                    vatRate = includeVAT ? vatRate / (vatRate + 100) : vatRate / 100;
                    // Example with VAT included, amount 114, rate 20: vatAmount = 19.
                    decimal vatAmount = amount * vatRate;

                    // Prices and the fact discount rate use the price digits; amounts use the sum
                    // digits. PriceDiscount applies only the row discount and PriceFact both
                    // discounts, so in the example both are 57, and VATAmountFact is 2 × 57 × 0.2
                    // = 22.8.
                    currRow["Price"] = Math.Round(price, countFiguresRoundPDAPrice);
                    currRow["PriceDiscount"] = Math.Round(price * (100 - discount) / 100, countFiguresRoundPDAPrice);
                    currRow["DiscountAmount"] = Math.Round(discountAmount, countFiguresRoundPDASums);
                    currRow["Amount"] = Math.Round(amount, countFiguresRoundPDASums);
                    currRow["DiscountRateFact"] = Math.Round(discountRateFact, countFiguresRoundPDAPrice);
                    currRow["PriceFact"] = Math.Round(priceFact, countFiguresRoundPDAPrice);
                    currRow["VATAmount"] = Math.Round(vatAmount, countFiguresRoundPDASums);
                    currRow["VATAmountFact"] = Math.Round(quantity * priceFact * vatRate, countFiguresRoundPDASums);
                    
                    // если цены включают ндс - не надо добавлять НДС к итоговой сумме документа
                    if (!includeVAT)
                    {
                        // Without VAT included, the stored amount is amount plus VAT: 114 + 22.8 =
                        // 136.8 in the example. With VAT included it stays at 114.
                        currRow["Amount"] = Math.Round(amount + vatAmount, countFiguresRoundPDASums);
                    }
                }
            }
        }

        /// <summary>
        /// Обработка таблицы констант
        /// </summary>
        /// <param name="dataSet"></param>
        private void ProcessSettings(DataSet dataSet)
        {
            // The Consts table must be present and non-empty.
            DataTable dtConsts = dataSet.Tables["Consts"];
            if (dtConsts == null || dtConsts.Rows.Count == 0)
            {
                return;
            }

            List<DataRow> drForDelete = new List<DataRow>();
            foreach (DataRow currConst in dtConsts.Rows)
            {
                // CompanyId constants are dropped from the batch.
                if (currConst["CodeKey"].ToString().Equals("CompanyId", StringComparison.OrdinalIgnoreCase))
                {
                    drForDelete.Add(currConst);
                    continue;
                }
                else
                {
                    string sql = "SELECT * FROM Consts WHERE CodeKey = @CodeKey";
                    string type = string.Empty;
                    DataTable dtMTConst =
                        _db.DbCommands.GetTableForQuery(sql, null, new DbParameter[] { new SQLiteParameter("@CodeKey", currConst["CodeKey"]) }, CommandType.Text);
                    // For a constant also stored locally, every column except Value is copied from
                    // the stored row, so the local id, type and description win. A constant not
                    // stored locally keeps its columns and leaves type empty.
                    if (dtMTConst.Rows.Count > 0)
                    {
                        foreach (
                            DataColumn currCol in
                                dtConsts.Columns.Cast<DataColumn>().Where(col => !col.ColumnName.Equals("Value", StringComparison.OrdinalIgnoreCase) && dtMTConst.Columns.Contains(col.ColumnName)))
                        {
                            if (currCol.ColumnName.Equals("Type", StringComparison.OrdinalIgnoreCase))
                            {
                                type = dtMTConst.Rows[0][currCol.ColumnName].ToString();
                            }
                            currConst[currCol] = dtMTConst.Rows[0][currCol.ColumnName];
                        }
                    }

                    // A type starting with ref names a table. Value is read as an outer code of
                    // that table for this distributor and replaced by the stored item id, or by 0
                    // with a warning when none is registered.
                    if (type.StartsWith("ref"))
                    {
                        sql = "SELECT idItem FROM refOutercodes WHERE outercode = @outercode AND idDistr = @idDistr AND TableName = @TableName";
                        DbParameter[] parameters = new DbParameter[]
                            {
                                new SQLiteParameter("@outercode", currConst["Value"]),
                                new SQLiteParameter("@idDistr", _db.DistrId),
                                new SQLiteParameter("@TableName", type)
                            };
                        DataTable dtOutercode =
                            _db.DbCommands.GetTableForQuery(sql, null, parameters,
                                                                    CommandType.Text);
                        object idItem;
                        if (dtOutercode != null && dtOutercode.Rows.Count > 0)
                        {
                            idItem = dtOutercode.Rows[0]["idItem"];
                        }
                        else
                        {
                            _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "errorGetingObjectForConstant", true),
                                                                           currConst["CodeKey"], type,
                                                                           currConst["Value"]));
                            idItem = 0;
                        }
                        currConst["Value"] = idItem;
                    }
                }
            }

            foreach (DataRow drDelete in drForDelete)
            {
                // Dropped rows are deleted and committed before the replacement below.
                drDelete.Delete();
            }
            dtConsts.AcceptChanges();

            #region Замена ForbidInputIntoPDANewData на ModifyOutletBrContr
            // For databases at or above the version checked here, ForbidInputIntoPDANewData gives
            // way to ModifyOutletBrContr. If both are present the old one is removed. If only the
            // old one is present, a new constant is added whose Value depends on whether the old
            // value is exactly 1, and the old row is removed.
            if (_db.DBVersion >= new Version(4, 1, 2, 0))
            {
                DataView forbidInputIntoPdaNewData = new DataView(dtConsts, null, "CodeKey", DataViewRowState.CurrentRows);
                int idxOfForbidInputIntoPdaNewData = forbidInputIntoPdaNewData.Find("ForbidInputIntoPDANewData");
                int idxOfModifyOutletBrContr = forbidInputIntoPdaNewData.Find("ModifyOutletBrContr");

                if (idxOfModifyOutletBrContr >= 0 && idxOfForbidInputIntoPdaNewData >= 0)
                {
                    dtConsts.Rows.Remove(forbidInputIntoPdaNewData[idxOfForbidInputIntoPdaNewData].Row);
                    dtConsts.AcceptChanges();
                    return;
                }

                if (idxOfModifyOutletBrContr < 0 && idxOfForbidInputIntoPdaNewData >= 0)
                {
                    string value = forbidInputIntoPdaNewData[idxOfForbidInputIntoPdaNewData]["Value"].ToString().Equals("1") ? "549536" : "549537";
                    //add new const
                    DataRow drNew = dtConsts.NewRow();
                    drNew["id"] = 549535;
                    drNew["CodeKey"] = "ModifyOutletBrContr";
                    drNew["Value"] = value;
                    drNew["Description"] = "Ввод торговых точек, владельцев и контрагентов";
                    drNew["Type"] = "Enums";
                    dtConsts.Rows.Add(drNew);
                    //delete old const
                    dtConsts.Rows.Remove(forbidInputIntoPdaNewData[idxOfForbidInputIntoPdaNewData].Row);
                    dtConsts.AcceptChanges();
                }
            } 
            #endregion
        }

        /// <summary>
        /// Обработка параметров для справочников
        /// </summary>
        /// <param name="dataSet">Данные</param>
        /// <param name="parentTableName">Название таблицы к которой обрабатываются параметры</param>
        private void ProcessAttributesInReferences(DataSet dataSet, string parentTableName)
        {
            // refAttributes, refAttributesValues and refAttributesListValues must exist. With no
            // attribute values in the batch, nothing changes.
            DataTable dtParent = dataSet.Tables[parentTableName];
            DataTable dtAttributes = dataSet.Tables["refAttributes"];
            DataTable dtRefAttributesValues = dataSet.Tables["refAttributesValues"];
            DataView dvRefAttributesValues = new DataView(dtRefAttributesValues, null, "idElement", DataViewRowState.CurrentRows);
            DataTable dtAddDefValues = dataSet.Tables["refAttributesListValues"];
            if (dtRefAttributesValues.Rows.Count == 0)
                return;

            // refAttributes is emptied in the batch before any values are matched.
            dtAttributes.Clear();
            List<DataRowView> drsRefAttributesValues = new List<DataRowView>();
            foreach (DataRow dtParentRow in dtParent.Rows)
            {
                // Only values whose idElement equals the id of a row in the parent table are
                // handled.
                drsRefAttributesValues.AddRange(dvRefAttributesValues.FindRows(dtParentRow["id"]));
            }

            // Values with no attribute, or attribute 0, are deleted. They then leave the working
            // list together with any row that was already deleted or detached.
            var valuesWithEmptyIds = drsRefAttributesValues.Where(r => r["idAttribute"] == DBNull.Value || (long)r["idAttribute"] == 0);
            foreach (var vwei in valuesWithEmptyIds)
            {
                vwei.Delete(); 
            }
          

            drsRefAttributesValues.RemoveAll(
                r => r.Row.RowState == DataRowState.Deleted || r.Row.RowState == DataRowState.Detached);
            dtRefAttributesValues.AcceptChanges();

            
            #region ObmetroID Generation 
            DataTable dtExistedAttrs = new DataTable();                
            dtExistedAttrs.Columns.Add("id", typeof(long));
            dtExistedAttrs.Columns.Add("IdValueType", typeof(long));

            // The view filters on Added rows because rows added below stay Added until accepted.
            // It keeps each attribute id once.
            DataView vwExistedAttrsById = new DataView(dtExistedAttrs,
                                                        "",
                                                        "id", DataViewRowState.Added);

            foreach (var r in drsRefAttributesValues)
            {
                if (vwExistedAttrsById.Find((long)r["idAttribute"]) < 0)
                {
                    dtExistedAttrs.Rows.Add(new object[] { (long)r["idAttribute"]});
                }
            }

            // The distinct attribute ids are replaced by the stored attributes with their value
            // type. Attributes not stored locally drop out, so their values are left as they are.
            _db.InsertIDsIntoTempTable(dtExistedAttrs);

            dtExistedAttrs.Clear();

            dtExistedAttrs.Load(_db.DbCommands.ExecuteDataReader(string.Format("SELECT id, IdValueType FROM refAttributes WHERE id IN (SELECT id FROM {0})", _db.tmp_obmetroIDs), null, CommandType.Text, CommandBehavior.Default));
            #endregion

            using (SQLiteCommand cmdSearchAttrValues = new SQLiteCommand(_db.DbCommands.ConnectionToLocal))
            {
            cmdSearchAttrValues.CommandType = CommandType.Text;
            
            foreach (DataRow attrRow in dtExistedAttrs.Rows)
            {
                List<DataRow> valuesByAttr = new List<DataRow>(drsRefAttributesValues.Where(v => (long)v["idAttribute"] == (long)attrRow["id"]).Select(r => r.Row));
                var dataType = (long) attrRow["idValueType"];
                // Удалить повторы
                var normalValues = new List<DataRow>();
                // Duplicates are found per attribute. Values with the same element form one group,
                // and for the two list types only those with the same Value ignoring case. Every
                // group member after the first is deleted: element 10 with A, B, a keeps A and B
                // for a list type, and only A otherwise.
                for (int i = 0; i < valuesByAttr.Count; i++)
                {
                    if (normalValues.Contains(valuesByAttr[i])) continue;

                    var foundRows = new List<DataRow>(valuesByAttr.Where(v => (long) v["IdElement"] == (long) valuesByAttr[i]["IdElement"]));
                    if (dataType == 3076L || dataType == 3075L)
                    {
                        // Значения сравниваются без учета регистра
                        foundRows = new List<DataRow>(foundRows.Where(v => v["Value"].ToString().Equals(valuesByAttr[i]["Value"].ToString(),StringComparison.OrdinalIgnoreCase)));
                    }
                    for (int j = 1; j < foundRows.Count; j++)
                    {
                        var row = (DataRow)foundRows[j];
                        normalValues.Add(row);
                    }
                }

                foreach (var normRow in normalValues)
                {
                    normRow.Delete();
                    if (valuesByAttr.Contains(normRow))
                        valuesByAttr.Remove(normRow);
                }



                // Обработка значений параметров с типом - Выбор из справочника ref...(Одно или несколько значений)
                if (dataType == 3076L || dataType == 3075L)
                {
                    // List-type values go to ProcessAttrListValues and skip the id lookup below.
                    ProcessAttrListValues(dtAddDefValues, cmdSearchAttrValues, valuesByAttr);
                    continue;
                }

                // Поиск по idElement, idAttribute, выставление id
                cmdSearchAttrValues.CommandText = @"SELECT id  
                                FROM refAttributesValues
                                WHERE  idElement = @idElement and idAttribute = @idAttribute";

                // Other values reuse the id of a stored value with the same element and attribute.
                cmdSearchAttrValues.Parameters.Clear();
                cmdSearchAttrValues.Parameters.Add("@idElement", DbType.Int64);
                cmdSearchAttrValues.Parameters.Add("@idAttribute", DbType.Int64);

                foreach (DataRow row in valuesByAttr)
                {
                    cmdSearchAttrValues.Parameters["@idElement"].Value = row["idElement"];
                    cmdSearchAttrValues.Parameters["@idAttribute"].Value = row["idAttribute"];

                    var existedValueId = cmdSearchAttrValues.ExecuteScalar();
                    if (existedValueId != null)
                        row["id"] = existedValueId;
                }
            }
            }

            // All three tables are committed at the end, including the list values added by
            // ProcessAttrListValues.
            dtAttributes.AcceptChanges();
            dtRefAttributesValues.AcceptChanges();
            dtAddDefValues.AcceptChanges();
        }

        private void ProcessAttrListValues(DataTable refAttributesListValues, SQLiteCommand cmd, List<DataRow> valuesByAttrib)
        {
            // For each value, a list value with the same text and attribute is looked up; a match
            // reuses its id, otherwise a new id is generated. A list value row is added either
            // way, and the value's Value becomes that list id; for example, text Red with stored
            // list id 70 becomes 70.
            for (int j = 0; j < valuesByAttrib.Count; j++)
            {
                cmd.Parameters.Clear();
                cmd.CommandText = @"SELECT id  FROM refAttributesListValues
                                            WHERE  Value = @Value and idAttribute = @idAttribute";
                cmd.Parameters.AddWithValue("Value", valuesByAttrib[j]["Value"]);
                cmd.Parameters.AddWithValue("idAttribute", valuesByAttrib[j]["idAttribute"]);

                var existedListValueId = cmd.ExecuteScalar(); // Вытаскиваем id прошлого значения по Value и idAttribute из refAttributesListValues
                var row = refAttributesListValues.NewRow();
                row["Value"] = valuesByAttrib[j]["Value"];
                row["idAttribute"] = valuesByAttrib[j]["idAttribute"];
                if (existedListValueId != null)
                {
                    row["id"] = existedListValueId;
                    cmd.Parameters.Clear();
                    cmd.CommandText = @"SELECT id  FROM refAttributesValues
                                            WHERE  Value = @Value and idAttribute = @idAttribute and idElement = @idElement";
                    // Stored attribute values hold the list value id in Value, hence the
                    // comparison with existedListValueId.
                    cmd.Parameters.AddWithValue("Value", existedListValueId);
                    cmd.Parameters.AddWithValue("idAttribute", valuesByAttrib[j]["idAttribute"]);
                    cmd.Parameters.AddWithValue("idElement", valuesByAttrib[j]["idElement"]);

                    var existedValueId = cmd.ExecuteScalar(); // Вытаскиваем id значения из refAttributesValues (По Value)
                    if (existedValueId != null)
                    {
                        valuesByAttrib[j]["id"] = existedValueId;
                    }
                }
                else
                {
                    row["id"] = NewIdGenerator.Instance.GetNewId(_db.DistrId, 1, _db.DbCommands.ConnectionToLocal).Rows[0][0];//Формируем id нового значения
                }
                valuesByAttrib[j]["Value"] = row["id"]; // Формируем id значения
                refAttributesListValues.Rows.Add(row);
            }
        }

        private void ProcessAttributesDefAndListValues(DataSet dataSet)
        {
            // Both tables must exist. Default values are keyed by attribute, distributor, buy
            // point and goods. List values are keyed by attribute and Value, which collapses the
            // list rows ProcessAttrListValues adds once per element.
            DataTable refAttributesDefValues = dataSet.Tables["refattributesdefvalues"];

            if (refAttributesDefValues.Rows.Count > 0)
            {
                Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>();
                uniqueCols.Add(refAttributesDefValues.Columns["idAttribute"], true);
                uniqueCols.Add(refAttributesDefValues.Columns["idDistributor"], true);
                uniqueCols.Add(refAttributesDefValues.Columns["idBuypoint"], true);
                uniqueCols.Add(refAttributesDefValues.Columns["idGoods"], true);

                ProcessTableWithoutOutercodes(dataSet, refAttributesDefValues.TableName, uniqueCols, null, null, null);
            }
            DataTable refAttributesListValues = dataSet.Tables["refAttributesListValues"];
            if (refAttributesListValues.Rows.Count > 0)
            {
                Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>();
                uniqueCols.Add(refAttributesListValues.Columns["idAttribute"], true);
                uniqueCols.Add(refAttributesListValues.Columns["Value"], true);

                ProcessTableWithoutOutercodes(dataSet, refAttributesListValues.TableName, uniqueCols, null, null, null);
            }
        }


        /// <summary>
        /// Обработка таблицы с дебиторкой
        /// </summary>
        /// <param name="dataSet">Данные</param>
        private void ProcessDebs(DataSet dataSet)
        {
            // rgBuyers is optional.
            DataTable dtDebs = dataSet.Tables["rgBuyers"];
            if (dtDebs == null || dtDebs.Rows.Count == 0)
            {
                return;
            }

            // Для того чтобы среди строк для разных докуметов могли оказаться строки с одинаковым IdBuyer мы добавили условие по uniqueCols
            var uniqueCols = new Dictionary<DataColumn, bool>();
            uniqueCols.Add(dtDebs.Columns["idBuyer"], true);
            uniqueCols.Add(dtDebs.Columns["idCounteragent"], true);
            uniqueCols.Add(dtDebs.Columns["idBuypoint"], true);
            uniqueCols.Add(dtDebs.Columns["idRefDoc"], true);
            uniqueCols.Add(dtDebs.Columns["idCurrency"], true);
            uniqueCols.Add(dtDebs.Columns["RefDocInfo"], true);
            uniqueCols.Add(dtDebs.Columns["idFirm"], true);
            // When duplicates are found, the kept row's Amount becomes the sum of the Amount
            // values in the array passed in, with DBNull skipped; for example, 100, 50.5 and
            // DBNull give 150.5.
            ProcessTableWithoutOutercodes(dataSet, dtDebs.TableName, uniqueCols,
                null,
                delegate(DataRow row, DataRow[] doubles)
                {
                    double summ = 0;
                    foreach (DataRow d in doubles)
                    {
                        if (d["Amount"] != DBNull.Value)
                        {
                            summ += double.Parse(d["Amount"].ToString());
                        }
                    }
                    row["Amount"] = summ;
                }, null);

            // Stored rgBuyers rows not in the batch are marked deleted and merged in, so the
            // register ends up holding only this batch as live rows.
            _db.InsertIDsIntoTempTable(dtDebs);
            SQLiteCommand cmd = _db.DbCommands.ConnectionToLocal.CreateCommand();
            cmd.CommandText = "SELECT brs.* FROM rgBuyers AS brs WHERE brs.id NOT IN (SELECT id FROM Temp_obmetroIDs)";
            DataTable dtAnothers = dtDebs.Clone();
            dtAnothers.Load(cmd.ExecuteReader());
            for (int j = 0; j < dtAnothers.Rows.Count; j++)
            {
                dtAnothers.Rows[j]["deleted"] = true;
            }
            dtDebs.Merge(dtAnothers, true);
            dtDebs.AcceptChanges();
        }

        /// <summary>
        /// Обработка таблицы с остатками
        /// </summary>
        /// <param name="dataSet">Данные</param>
        protected void ProcessRests(DataSet dataSet)
        {
            // rgRests must exist. Rests are deduplicated here without the generic helper and
            // without the stored-row lookup by schema keys.
            DataTable dtRests = dataSet.Tables["rgRests"];
            if (dtRests.Rows.Count == 0)
            {
                return;
            }

            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtRests.Columns["idGoods"], true},
                { dtRests.Columns["idStore"], true},
                { dtRests.Columns["idFirm"], true}
            };
            DoublesHelper doublesHelper = new DoublesHelper(uniqueCols);

            foreach (DataRow currRow in dtRests.Rows)
            {
                //Обработка строки (колонки)
                if (currRow["deleted"] == DBNull.Value)
                {
                    currRow["deleted"] = 0;
                }
                // A rest with goods or store 0 throws and stops the whole ProcessData run. A
                // missing firm becomes 0, and a missing deleted flag 0.
                if ((long)currRow["idGoods"] == 0)
                {
                    throw new Exception(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorProcessingRgRestsGoodsNotFoud", true));
                }
                if ((long)currRow["idStore"] == 0)
                {
                    throw new Exception(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorProcessingRgRestsStoreNotFoud", true));
                }
                if (currRow["idFirm"] == DBNull.Value)
                {
                    currRow["idFirm"] = 0;
                }
                doublesHelper.StartRow(currRow);

                //Обработка и проверка на дубликаты строки (колонки)
                foreach (DataColumn dc in uniqueCols.Keys)
                    doublesHelper.ProcessColumn(dc);

                doublesHelper.EndRow();
            }

            // Each duplicate group is logged with the key row's id, and all but the first row of
            // its list are removed.
            foreach (KeyValuePair<DataRow, List<DataRow>> pair in doublesHelper.Doubles)
            {
                _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "DuplicatesInRests", true), pair.Key["id"]));
                foreach (DataRow drCurrentDouble in pair.Value.Skip(1))
                {
                    dtRests.Rows.Remove(drCurrentDouble);
                }
            }

            foreach (DataRow dr in dtRests.Rows)
            {
                // A rest reuses the id of a stored rest with the same goods, store and firm and
                // with PSReserved 0. Every rest gets the local distributor.
                SQLiteCommand cmd = new SQLiteCommand("select id from rgRests where idGoods = @idGoods and idStore = @idStore and idFirm = @idFirm and PSReserved = 0", _db.DbCommands.ConnectionToLocal);
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@idGoods", DbType.UInt64);
                cmd.Parameters["@idGoods"].Value = dr["idGoods"];
                cmd.Parameters.Add("@idStore", DbType.UInt64);
                cmd.Parameters["@idStore"].Value = dr["idStore"];
                cmd.Parameters.Add("@idFirm", DbType.UInt64);
                cmd.Parameters["@idFirm"].Value = dr["idFirm"];
                object val = cmd.ExecuteScalar();
                if (val != null)
                {
                    dr["id"] = val;
                }
                dr["idDistributor"] = _db.DistrId;
            }

            // проверяем нужно ли сохранить состояние остатков на ТСД после отправки
            // в случае ненужности обновления остатков все записи складываем в Temp_obmetroIDs и далее
            // удаляем лишнее из итоговой таблички rgRests
            if (dataSet.ExtendedProperties.ContainsKey(@"SyncObjectAttributes")
                && dataSet.ExtendedProperties[@"SyncObjectAttributes"] is Dictionary<string, string>
                && ((Dictionary<string, string>)dataSet.ExtendedProperties[@"SyncObjectAttributes"]).Count > 0
                && ((Dictionary<string, string>)dataSet.ExtendedProperties[@"SyncObjectAttributes"]).ContainsKey(@"IsRestUpdate"))
            {
                // When IsRestUpdate is 0 or false, stored rests not in the batch are marked
                // deleted and merged in. Any other value, or no setting, leaves stored rests
                // alone.
                string restUpdateValue = ((Dictionary<string, string>)dataSet.ExtendedProperties[@"SyncObjectAttributes"])[@"IsRestUpdate"];
                // Целое число или boolean = false
                if (restUpdateValue.Trim().Equals(@"0", StringComparison.OrdinalIgnoreCase) || restUpdateValue.Trim().Equals(@"false", StringComparison.OrdinalIgnoreCase))
                {
                    _db.InsertIDsIntoTempTable(dtRests);
                    SQLiteCommand cmd = _db.DbCommands.ConnectionToLocal.CreateCommand();
                    cmd.CommandText = "SELECT rst.* FROM rgRests AS rst WHERE rst.id NOT IN (SELECT id FROM Temp_obmetroIDs)";
                    DataTable dtAnothers = dtRests.Clone();
                    dtAnothers.Load(cmd.ExecuteReader());
                    for (int j = 0; j < dtAnothers.Rows.Count; j++)
                    {
                        dtAnothers.Rows[j]["deleted"] = true;
                    }
                    dtRests.Merge(dtAnothers, true);
                    dtRests.AcceptChanges();
                }
            }
        }

        private void ProcessPosmRests(DataSet dataSet)
        {
            DataTable dtPoiints = dataSet.Tables["rgActualityPoints"];
            if (dtPoiints.Rows.Count == 0)
            {
                return;
            }
            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>();
            uniqueCols.Add(dtPoiints.Columns["idGoods"], true);
            uniqueCols.Add(dtPoiints.Columns["idBuypoint"], true);
            uniqueCols.Add(dtPoiints.Columns["SerialNumber"], true);
            // POSM rest rows are keyed by goods, buy point and serial number.
            ProcessTableWithoutOutercodes(dataSet, dtPoiints.TableName, uniqueCols, null, null, null);
        }

        /// <summary>
        /// Обработка графика выхода на работу
        /// </summary>
        /// <param name="buffer"></param>
        private void ProcessWorkSchedulePeriods(DataSet buffer)
        {
            DataTable dtAlt = buffer.Tables["refWorkScheduleAlterations"];
            DataTable dtPeriods = buffer.Tables["refWorkSchedulePeriods"];
            // Without alterations the method returns before periods are looked at.
            if (dtAlt == null || dtAlt.Rows.Count == 0)
            {
                return;
            }
           
            // Удаление строк входа на работу, в которых не заполнены тип дня или график
            List<DataRow> rowsForRemoving = new List<DataRow>();
            // В dtAlt может прийти мусор. Удаляем все строки с неполностью заполненными данными
            foreach (DataRow currRowAlt in dtAlt.Rows)
            {
                // Alterations with no day type and periods with no schedule are deleted and
                // committed before deduplication.
                if (currRowAlt["idDayType"] == DBNull.Value)
                {
                    rowsForRemoving.Add(currRowAlt);
                }
            }
            foreach (DataRow currRowPeriod in dtPeriods.Rows)
            {
                if (currRowPeriod["idWorkSchedule"] == DBNull.Value)
                {
                    rowsForRemoving.Add(currRowPeriod);
                }
            }

            foreach (DataRow currMistakenRow in rowsForRemoving)
            {
                currMistakenRow.Delete();
            }

            dtAlt.AcceptChanges();
            dtPeriods.AcceptChanges();

            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtAlt.Columns["idEmployee"], true},
                { dtAlt.Columns["Date"], true}
            };
            // Alterations are keyed by employee and date; periods by employee, schedule and start
            // date.
            ProcessTableWithoutOutercodes(buffer, dtAlt.TableName, uniqueCols, null, null, null);

            uniqueCols = new Dictionary<DataColumn, bool>()
            {
                { dtPeriods.Columns["idEmployee"], true},
                { dtPeriods.Columns["idWorkSchedule"], true},
                { dtPeriods.Columns["StartDate"], true}
            };

            ProcessTableWithoutOutercodes(buffer, dtPeriods.TableName, uniqueCols, null, null, null);
        }

        private void ProcessDiscountLists(DataSet dataSet)
        {
            // The discount list table is optional.
            if (!dataSet.Tables.Contains("refDiscountList"))
                return;

            DataTable dtDicountList = dataSet.Tables["refDiscountList"];

            if (dtDicountList.Rows.Count == 0)
            {
                return;
            }
            // Columns marked false are optional keys. They get no default and join the stored-row
            // lookup only when the row holds a value. DeleteTempColumns removes them after the
            // lookup.
            Dictionary<DataColumn, bool> uniqueCols = new Dictionary<DataColumn, bool>()
                {
                    {dtDicountList.Columns["idGoods"], true},
                    {dtDicountList.Columns["idClassifier"], true},
                    {dtDicountList.Columns["idItem"], true},
                    {dtDicountList.Columns["idItemType"], true},
                    {dtDicountList.Columns["idCondition"], true},

                    // временные столбцы (будут удалены перед отправкой)
                    {dtDicountList.Columns["ConditionValue"], false},
                    {dtDicountList.Columns["StartDate"], false},
                    {dtDicountList.Columns["EndDate"], false}

                };
            ProcessTableWithoutOutercodes(dataSet, dtDicountList.TableName, uniqueCols, null, null, null);
            ObmetroDataHelper.DeleteTempColumns(dataSet, "refDiscountList");
        }
        #endregion
        
        #region Generic With Out
        private void ProcessTableWithoutOutercodes(DataSet dataSet, string tableName, Dictionary<DataColumn, bool> uniqueCols, FoundIdProccessing foundId, FoundDoublesProccessing foundDoubles, CheckAndProcessData checkAndProcess)
        {
            // The table must exist in the batch. Mandatory key columns (true) get their schema
            // default in place of null, and DoublesHelper tracks rows with equal keys. Rows for
            // which EndRow returns true are checked by checkAndProcess and looked up in the stored
            // table by their keys; a match replaces the batch id in the row and in its child rows.
            DataTable dataTable = dataSet.Tables[tableName];
            DataTable dtSchemaGoods = _db.GetTableSchema(tableName);

            Dictionary<DataColumn, object> defaultValues = new Dictionary<DataColumn, object>();
            foreach (DataColumn currCol in uniqueCols.Keys.Where(currCol => uniqueCols[currCol]))
            {
                // Defaults are read once per call, for mandatory columns only.
                object value = _db.DbCommands.GetDefaultValue(currCol, dtSchemaGoods);
                defaultValues.Add(currCol, value);
            }

            List<DataRow> forDeleting = new List<DataRow>();
            using (SQLiteCommand cmd = new SQLiteCommand(_db.DbCommands.ConnectionToLocal))
            {
                DoublesHelper doublesHelper = new DoublesHelper(uniqueCols);

                // BeginLoadData suspends notifications, index maintenance and constraints until
                // EndLoadData.
                dataTable.BeginLoadData();
                Dictionary<string, DataView> childViewDictionary = new Dictionary<string, DataView>();
                foreach (DataRow currRow in dataTable.Rows)
                {
                    currRow.BeginEdit();

                    //Обработка строки (колонки)
                    doublesHelper.StartRow(currRow);
                    foreach (DataColumn dc in uniqueCols.Keys)
                    {
                        // A null mandatory key is replaced by its default before it reaches
                        // DoublesHelper, so the duplicate check sees the default rather than null.
                        if (uniqueCols[dc] && currRow.IsNull(dc))
                            currRow[dc] = defaultValues[dc];

                        doublesHelper.ProcessColumn(dc);
                    }

                    //Обработка и проверка на дубликаты строки (колонки)
                    if (doublesHelper.EndRow())
                    {
                        // checkAndProcess returning false marks the row for deletion and skips the
                        // lookup.
                        if (checkAndProcess != null && !checkAndProcess(currRow))
                        {
                            forDeleting.Add(currRow);
                        }
                        else
                        {
                            MakeSelectCommandToFindRow(cmd, uniqueCols, currRow);

                            //Поиск совпадения
                            object searchRowKey = cmd.ExecuteScalar();

                            if (searchRowKey != null)
                            {
                                if (foundId != null)
                                {
                                    // foundId receives the batch id and the stored id before child
                                    // rows are repointed.
                                    foundId(dataTable.DataSet, long.Parse(currRow["id"].ToString()), long.Parse(searchRowKey.ToString()));
                                }
                                
                                //Если найден Id в таблице

                                if (_schema == null)
                                {
                                    _schema =
                                        _db.DbSchema;
                                }

                                // For each child relation of this table in the local schema, batch
                                // rows of the child table whose first child column equals the
                                // batch id are set to the stored id. For example, a stored match
                                // 900 for batch id 12 moves every child row holding 12 to 900.
                                // Views are built once per child table per call.
                                foreach (
                                    DataRelation childRelation in
                                        _schema.Tables[dataTable.TableName].ChildRelations)
                                {
                                    if(!childViewDictionary.ContainsKey(childRelation.ChildTable.TableName))
                                    {
                                        childViewDictionary.Add(
                                        childRelation.ChildTable.TableName,
                                        new DataView(dataSet.Tables[childRelation.ChildTable.TableName],
                                                     null, childRelation.ChildColumns[0].ColumnName,
                                                     DataViewRowState.CurrentRows));
                                    }
                                    DataView childView = childViewDictionary[childRelation.ChildTable.TableName];
                                    long parentId = (long) currRow["id"];
                                                
                                    // выбраны строки в которых ссылка на найденный id
                                    DataRowView[] rowViews = childView.FindRows(parentId);

                                    // теперь в выбранных строках записываем взамен id найденный id
                                    foreach (DataRowView currRowView in rowViews)
                                    {
                                        currRowView.Row[childRelation.ChildColumns[0].ColumnName] = searchRowKey;
                                    }
                                }
                                // The row takes the stored id, and a null deleted flag becomes 0.
                                currRow["id"] = searchRowKey;

                                if (dataTable.Columns.Contains("deleted") && currRow["deleted"] == DBNull.Value)
                                {
                                    currRow["deleted"] = 0;
                                }
                            }
                        }
                    }
                }

                // foundDoubles sees each group before every row after the first in its list is
                // deleted.
                foreach (KeyValuePair<DataRow, List<DataRow>> pair in doublesHelper.Doubles)
                {
                    if (foundDoubles != null)
                    {
                        foundDoubles(pair.Key, pair.Value.ToArray());
                    }

                    foreach (DataRow drCurrentDouble in pair.Value.Skip(1))
                    {
                        drCurrentDouble.Delete();
                    }
                }

                foreach (DataRow drDelete in forDeleting)
                {
                    drDelete.Delete();
                }

                // AcceptChanges removes the deleted rows from the table.
                dataTable.AcceptChanges();
                dataTable.EndLoadData();
            }
        }
        #endregion
        #region Generic Methods
        private static bool IsPathInsideFolder(string folder, string filePath)
        {
            // Both paths are made absolute. An empty folder means the current directory, and
            // exactly one separator is appended. For example, folder C:\out accepts C:\out\a.png
            // but not C:\out\..\a.png (that is, C:\a.png) or C:\outx\a.png. The comparison ignores
            // case.
            string fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        private void MakeSelectCommandToFindRow(SQLiteCommand cmd, Dictionary<DataColumn, bool> uniqueCols, DataRow row)
        {
            cmd.Parameters.Clear();
            bool first = true;
            // Builds SELECT id FROM table WHERE col = @col AND ... over the key columns. A
            // mandatory column is always included; an optional one only when the row holds a
            // value, so a null optional key matches any stored value. For price list keys this
            // gives idGoods, idPriceType, idUnit and idPayType conditions.
            string where = string.Format("SELECT id FROM {0} WHERE ", row.Table.TableName);
            foreach (KeyValuePair<DataColumn, bool> pair in uniqueCols)
            {
                if (row[pair.Key.ColumnName] != DBNull.Value || pair.Value)
                {
                    if (!first)
                    {
                        where += " AND ";
                    }
                    where += string.Format(" {0} = @{0}  ", pair.Key);
                    first = false;
                    cmd.Parameters.AddWithValue("@" + pair.Key, row[pair.Key.ColumnName]);
  
                }
            }
            cmd.CommandText = where;
        }
        #endregion

        /// <summary>
        /// Возвращает тип документа по названию документа в БД-Чикаго
        /// </summary>
        /// <param name="boName">Название документа в БД-Чикаго</param>
        /// <returns>Тип документа в БД-МП</returns>
        public static DocumentType GetDocTypeByBO(string boName)
        {
            // Names match ignoring case. Both surveys and questionnaires give Survey, and an
            // unknown name throws NotImplementedException.
            switch (boName.ToLower())
            {
                case "invoices":
                    return DocumentType.Invoice;
                case "skusreturns":
                    return DocumentType.GoodsReturn;
                case "preorders":
                    return DocumentType.PreOrder;
                case "advertequipments":
                    return DocumentType.AdvertEquipment;
                case "merchandises":
                    return DocumentType.Merchandise;
                case "movements":
                    return DocumentType.Movement;
                case "receiptcashorders":
                    return DocumentType.ReceiptCashOrder;
                case "expensecashorders":
                    return DocumentType.ExpenseCashOrder;
                case "skusrequests":
                    return DocumentType.SKUsRequest;
                case "surveys":
                case "questionnaires": 
                    return DocumentType.Survey;
                case "skusreceipts":
                    return DocumentType.GoodsReceipt;
                case "posms":
                    return DocumentType.POSMs;
                case "photoreports":
                    return DocumentType.PhotoReport;
                case "workingdayofagents":
                    return DocumentType.WorkingDayOfAgent;
                default:
                    throw new NotImplementedException(string.Format("Незарегистрированый обьект '{0}'", boName));
            }
        }
        #endregion

        #region Nested types
        /// <summary>
        /// Дополнительная обработка строки документа
        /// </summary>
        private delegate bool AdditionalDocProcessingRow(DataRow drDocJournal, DataRow drDh, DataRow[] drRows);

        /// <summary>
        /// Проверка и обработка строки; false - строка удаляется
        /// </summary>
        public delegate bool CheckAndProcessData(DataRow curRow);

        /// <summary>
        /// Типы документов
        /// </summary>
        public enum DocumentType : int
        {
            /// <summary>
            /// ProcessDocuments writes these numbers into DocJournal.idOperation, except for
            /// ExpenseCashOrder. PreOrderForShipping has no header or row table mapping.
            /// </summary>
            Invoice = 2,
            ReceiptCashOrder = 3,
            ExpenseCashOrder = 4,
            SKUsRequest = 5,
            Merchandise = 7,
            Movement = 9,
            PreOrder = 18,
            GoodsReturn = 23,
            AdvertEquipment = 26,
            WorkingDayOfAgent = 32,
            Survey = 33,
            GoodsReceipt = 34,
            PreOrderForShipping = 40,
            POSMs = 39,
            PhotoReport = 30,
        }

        /// <summary>
        /// Обработка найденных дубликатов строки
        /// </summary>
        public delegate void FoundDoublesProccessing(DataRow curRow, DataRow[] doubles);

        /// <summary>
        /// Обработка найденного в БД id строки
        /// </summary>
        public delegate void FoundIdProccessing(DataSet data, long existedId, long findedId);
        #endregion
    }
}
