/*
 * Prepares document DataSets for exchange in both directions. On import, ProcessingFromXml checks
 * each header row of the first table, collects the rows that fail into a list, removes them all
 * after the loop and commits. It then rescales item quantity, price and unitfactor by each SKU's
 * koeff. On export, ProcessingToXml fills derived columns of the header table. The subclasses only
 * set table names and flags in their constructors, and InvoicesStrategy also filters unmatched
 * SKUs before calling the base import. The outercode column name is resolved on the first call and
 * then kept on the instance for later calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    abstract class DocumentStrategy : DataProcessingStrategy
    {
        /// <summary>
        /// Table queried by id for idFirm during export, which decides the bw column.
        /// </summary>
        protected string _dhTable;
        /// <summary>
        /// Name of the header table on export. On import, the quantity error path uses it to build
        /// the header table name and its "&lt;name&gt;_Id" key column.
        /// </summary>
        protected string _mainClientTableToXml;
        /// <summary>
        /// Name of the item table on import. Its prefix before the first underscore also forms the
        /// "_body" and header table names, so "invoices_item" gives "invoices_body".
        /// </summary>
        protected string _itemClientTableFromXml;

        /// <summary>
        /// Export flag. ProcessingToXml ANDs it with the presence of a "bw" column, so once one
        /// DataSet lacks that column it stays false for this instance.
        /// </summary>
        protected bool _processingBWToXml;
        protected bool _processingUseVatRateToXml;
        protected bool _processingIncludeVATToXml;
        /// <summary>
        /// Turns on VAT zeroing and koeff rescaling of item rows on import.
        /// </summary>
        protected bool _processingItemsFromXml;

        /// <summary>
        /// Stays empty until a header table with "outercode" (checked first) or "code" is seen. If
        /// neither column exists, the lookup simply runs again on the next call.
        /// </summary>
        protected string _columnOutercodeName = string.Empty;

        internal DocumentStrategy(SyncTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// Returns false only for the exact, case-sensitive names of the two cash order sets. Every
        /// other DataSet name is expected to carry detail rows.
        /// </summary>
        private bool DocIncludesDRows(string name)
        {
            if (name.Equals("receiptcashorders")
                || name.Equals("expensecashorders"))
                return false;

            return true;
        }

        /// <summary>
        /// obj must be a DataSet whose first table holds the document headers. Rows are changed in
        /// place and the same object is returned.
        /// </summary>
        internal override object ProcessingFromXml(object obj)
        {
            // Удаление документов с устаревшей датой из текущего словаря накладных
            if (string.IsNullOrEmpty(_columnOutercodeName))
            {
                if (((DataSet)obj).Tables[0].Columns.Contains("outercode"))
                    _columnOutercodeName = "outercode";

                else if (((DataSet)obj).Tables[0].Columns.Contains("code"))
                    _columnOutercodeName = "code";
            }

            // Rejected rows are only gathered here and removed after the loop, because removing
            // rows from Rows during the foreach would break the enumeration.
            var rowToDelete = new List<DataRow>();
            // A document dated on or before this day is rejected, since every comparison below
            // uses <=.
            DateTime closedDocumentsDate = _transport.GetConstant<DateTime>("ClosedDocumentsDate"); // дата последнего закрытия

            // Получение списка накладных для проверки дат
            var tmpDocOutercodesTable = new DataTable();
            var newOutcodeColumn = new DataColumn("outercode");
            tmpDocOutercodesTable.Columns.Add(newOutcodeColumn);
            // Selects only the rows flagged as deleted ("1", or "true" in any case). Their
            // outercodes go into one temp table so DocJournal can be queried once for all of them.
            List<DataRow> mainRows = ((DataSet)obj).Tables[0].Rows.Cast<DataRow>().Where(row => row["deleted"] != null && (row["deleted"].ToString().Equals("1") || row["deleted"].ToString().ToLower().Equals("true"))).ToList();
            tmpDocOutercodesTable.BeginLoadData();
            foreach (DataRow docRow in mainRows)
            {
                DataRow tmpRow = tmpDocOutercodesTable.NewRow();
                tmpRow["outercode"] = docRow[_columnOutercodeName];
                tmpDocOutercodesTable.Rows.Add(tmpRow);
            }
            tmpDocOutercodesTable.EndLoadData();

            // Gives OpDate per outercode for the deleted documents. Only the deleted-row branch
            // further down reads it.
            var docsInf = (DataTable)_transport.GetFieldValue("DocJournal", "outercode", "OpDate", tmpDocOutercodesTable, false);

            // The foreign key is taken from the first child relation's first child column. It
            // stays empty when the header table has no relations.
            var mainTableFKeyName = string.Empty;
            if (((DataSet)obj).Tables[0].ChildRelations.Count > 0)
                mainTableFKeyName = ((DataSet)obj).Tables[0].ChildRelations[0].ChildColumns[0].ColumnName;

            var relations = ((DataSet)obj).Tables[0].ChildRelations;
            var childTableName = string.Empty;
            bool docIncludesDRows = DocIncludesDRows(((DataSet)obj).DataSetName);
            // If several relations qualify, the last child table whose columns contain the key
            // name wins. If none qualify, the name stays empty.
            foreach (DataRelation dataRelation in relations.Cast<DataRelation>().Where(dataRelation => dataRelation.ChildTable.Columns.Contains(mainTableFKeyName)))
            {
                childTableName = dataRelation.ChildTable.TableName;
            }

            // Counts rows rejected for duplicate trade points. Because the total row count does
            // not change inside the loop, the audit goes out only when every header row so far was
            // rejected this way. For example, with three rows that are all duplicates, it is sent
            // on the third, with that row's code.
            int cntErrToSend = 0;

            foreach (DataRow row in ((DataSet)obj).Tables[0].Rows)
            {
                // In ProductionConfigurationAndRefData mode all of these checks are skipped. Only
                // the innercode check and the VAT step below still run.
                if (_transport.CurrentDeMode != DEMode.ProductionConfigurationAndRefData)
                {
                    // Серверная проверка на принадлежность ТТ текущему пользователю
                    if (row.Table.Columns.Contains("buypointcode")
                        && row["buypointcode"].ToString() != string.Empty)
                    {
                        // A one-row table holding the trade point code, used as the filter for the
                        // refBuyPoints lookup.
                        var tableTmp = new DataTable();
                        var newColumn = new DataColumn("outercode");
                        tableTmp.Columns.Add(newColumn);
                        DataRow newRow = tableTmp.NewRow();
                        newRow["outercode"] = row["buypointcode"];
                        tableTmp.Rows.Add(newRow);

                        DataTable buypointSelect = (DataTable)GetFieldValue("refBuyPoints", "outercode", "id", tableTmp); // Field(s): id; Filter(s): outercode

                        // More than one refBuyPoints id for the same outercode counts as a
                        // duplicate. One match or none lets the row go on.
                        if (buypointSelect.Rows.Count > 1)
                        {
                            string outerCode = row["buypointcode"].ToString();
                            rowToDelete.Add(row);
                            _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("solriTor", "CheckBpOutercodesDoubles"), outerCode));
                            cntErrToSend++;
                            if (((DataSet)obj).Tables[0].Rows.Count == cntErrToSend)
                            {
                                _transport.SendLogDataExchangeAuditBpOutercodeDoubles(outerCode);
                            }
                            // Skips every later check for this row, including the innercode and
                            // VAT steps.
                            continue;
                        }
                    }

                    // Stays 0 for documents that have no detail rows, so only the docIncludesDRows
                    // flag matters for them.
                    long drowsCount = 0;

                    if (docIncludesDRows)
                    {
                        // The key value goes into the filter unquoted, for example "invoice_Id =
                        // 5", so it expects a numeric key.
                        DataRow[] drows = ((DataSet)obj).Tables[childTableName].Select(
                            string.Format("{0} = {1}", mainTableFKeyName, row[mainTableFKeyName]));
                        drowsCount = drows.Length;
                    }

                    if (row["deleted"].ToString().Equals("0") || row["deleted"].ToString().ToLower().Equals("false"))
                    {
                        // True when the document type carries no detail rows, or when it does and
                        // at least one exists.
                        if (((docIncludesDRows && drowsCount > 0) || !docIncludesDRows))
                        {
                            DateTime dtVal;
                            // Parsing uses the current culture. An unparseable date sends the row
                            // to the else branch, which rejects it.
                            bool isDate = DateTime.TryParse(row["date"].ToString(), out dtVal);
                            if (isDate)
                            {
                                // A document dated exactly on the closing day is also rejected,
                                // because the check is <=.
                                if (dtVal <= closedDocumentsDate)
                                {
                                    _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "DocumentWillNotBeImportedDateIsClosed"), row[_columnOutercodeName], row["date"]), null, "solriTor.DocumentWillNotBeImportedDateIsClosed");
                                    rowToDelete.Add(row);
                                    continue;
                                }
                                try
                                {
                                    // Compares the date already stored for this outercode with the
                                    // closing date. Any exception from the lookup or the cast is
                                    // swallowed, and the row is kept. This reads the "outercode"
                                    // column directly, not _columnOutercodeName.
                                    var dt = _transport.GetOldOpDateForDoc((string)row["outercode"], ((DataSet)obj).DataSetName.ToLower());
                                    if ((DateTime)dt <= closedDocumentsDate)
                                    {
                                        _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_MSSQLTransport", "DocumentInDBHasDateInClosedPeriod"), row["outercode"], row["prndocnum"], row["date"], dt), null, "solriTor.DocumentInDBHasDateInClosedPeriod");
                                        rowToDelete.Add(row);
                                        continue;
                                    }
                                }
                                catch
                                {
                                    // ignored
                                }
                            }
                            else
                            {
                                // A date that cannot be parsed makes the row fail just like a
                                // closed date.
                                _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "DateNotFound"), row[_columnOutercodeName], row["date"]));

                                rowToDelete.Add(row);
                                continue;
                            }
                        }
                        else if ((docIncludesDRows && drowsCount == 0) && (row["businessstatuscode"] == null || row["businessstatuscode"] == DBNull.Value))
                        {
                            // Reached when detail rows were expected but none exist and
                            // businessstatuscode is empty. There is no continue here, so this row
                            // still goes through the innercode and VAT steps.
                            rowToDelete.Add(row);
                            _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "NoDRowsInDoc"), row[_columnOutercodeName]));
                        }
                    }
                    else
                    {
                        // A deleted document is rejected when any DocJournal entry with its
                        // outercode has an OpDate on or before the closing date. Here the
                        // outercode value is quoted in the filter.
                        DataRow[] reso = docsInf.Select(string.Concat("outercode = '", row[_columnOutercodeName], "'"));
                        var isSkipRow = false;
                        foreach (DataRow re in reso) 
                        {
                            if ((DateTime)re["OpDate"] <= closedDocumentsDate)
                            {
                                _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "DocumentWillNotBeImportedDateIsClosed"), row[_columnOutercodeName], row["date"]), null, "solriTor.DocumentWillNotBeImportedDateIsClosed");
                                // The row is added once and the skip is marked only on that
                                // addition.
                                if (!rowToDelete.Contains(row))
                                {
                                    rowToDelete.Add(row);
                                    isSkipRow = true;
                                }
                            }
                        }
                        if (isSkipRow)
                            continue;
                    }
                }

                // Serves only as the out target of TryParse; its value is not used afterwards.
                long innercode = -1;

                // Runs in every mode. A deleted row with a non-empty innercode is rejected if that
                // innercode is not a valid long. Because of short-circuiting, CheckIfDocNotExists
                // is called only for numeric codes.
                if (row["deleted"].ToString().Equals("1") || row["deleted"].ToString().ToLower().Equals("true"))
                    if (row.Table.Columns.Contains("innercode") && !string.IsNullOrEmpty(row["innercode"].ToString()))
                        if (!Int64.TryParse(row["innercode"].ToString(), out innercode) || _transport.CheckIfDocNotExists(row["innercode"].ToString()))
                        {
                            _transport.Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("solriTor", "InnercodeIsWrongOrNotExistsInDeletedDoc"), row["outercode"]));
                            rowToDelete.Add(row);
                        }


                // Only invoices and preorders take part, compared case-insensitively. When
                // usevatrate is "0" or false, vatrate is set to 0 on the items linked to the first
                // detail row's body_Id.
                if (((DataSet)obj).DataSetName.ToLower() == "invoices" || ((DataSet)obj).DataSetName.ToLower() == "preorders")
                {
                    try
                    {
                        if(row["usevatrate"].ToString() == "0" || row["usevatrate"].ToString().ToLower() == "false")
                            if (_processingItemsFromXml && ((DataSet)obj).Tables[_itemClientTableFromXml] != null)
                            {
                                // Looks up the detail rows of this header the same way as the
                                // detail-row count above.
                                var drowss =
                                    ((DataSet)obj).Tables[childTableName].Select(string.Format("{0} = {1}", mainTableFKeyName, row[mainTableFKeyName]));
                                if (drowss.Length > 0)
                                {
                                    var rows =
                                        ((DataSet)obj).Tables[_itemClientTableFromXml].Select($"body_Id = '{drowss[0]["body_Id"]}'");
                                    foreach (var drowItem in rows)
                                    {
                                        drowItem["vatrate"] = 0;
                                    }
                                } 
                            }
                    }
                    catch (Exception ex)
                    {
                        // A failure here is logged as a warning and the row is kept.
                        _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("solriTor", "ErrorPreProcessingVAT"), ex.Message, row[_columnOutercodeName]));
                    }
                }

             }

            // Removes the rejected rows, then AcceptChanges commits the removals and all edits.
            foreach (DataRow row in rowToDelete)
                ((DataSet) obj).Tables[0].Rows.Remove(row);

            ((DataSet) obj).AcceptChanges();

            // _processingItemsFromXml -> заполнение поля QUANTITY

            if (_processingItemsFromXml && ((DataSet)obj).Tables[_itemClientTableFromXml] != null)
                foreach (DataRow rowI in ((DataSet)obj).Tables[_itemClientTableFromXml].Rows)
                {
                    // koeff is a unit multiplier for the SKU. Quantity is divided by it and price
                    // multiplied by it, so the line total stays the same.
                    decimal koeff;
                    object koeffObj;
                        // The koeff is read from refGoods for this row's SKUcode.
                        koeffObj = GetFieldValue("refGoods", "outercode", "koeff", rowI["SKUcode"],
                                                ((DataSet)obj).Tables[_itemClientTableFromXml],
                                                "SKUcode");

                   

                    // Rows whose lookup does not return a decimal are left unchanged.
                    if (koeffObj is decimal)
                    {
                        koeff = (decimal) koeffObj;
                      
                        // A zero koeff is replaced by 1, so the division below cannot divide by
                        // zero.
                        if (koeff == 0)
                            koeffObj = 1m;
                        try
                        {
                            // quantity must be a string column. For example, "12" with koeff 6
                            // becomes 2.
                            rowI["quantity"] = decimal.Parse((string)rowI["quantity"]) /
                                               (decimal)koeffObj;
                        }
                        catch (Exception e)
                        {
                            // Error path: builds the body and header table names and the header
                            // key from the table names, for example "invoices_body",
                            // "invoices_invoice" and "invoice_Id".
                            string[] tableName = _itemClientTableFromXml.Split('_');
                            string tableB = tableName[0] + "_" + "body";
                            string tableH = tableName[0] + "_" + _mainClientTableToXml;
                            string headerId = _mainClientTableToXml + "_Id";

                            // Joins items to body rows on body_Id.
                            var joined =
                                (from rowB in ((DataSet) obj).Tables[_itemClientTableFromXml].AsEnumerable()
                                 join rowD in ((DataSet) obj).Tables[tableB].AsEnumerable() on
                                     (long) rowB["body_Id"] equals (long) rowD["body_Id"]
                                 select new {rowB, rowD});


                            // Joins the body rows to headers on the header key and keeps only this
                            // item_Id, so the exception can name the document's outercode.
                            var filtered =
                                from a in joined
                                join c in ((DataSet)obj).Tables[tableH].AsEnumerable() on (long)a.rowD[headerId] equals (long)c[headerId]
                                where ((long)a.rowB["item_Id"] == (long)rowI["item_Id"])
                                select c;

                            // Throwing here aborts the whole import. The parse error is kept as
                            // the inner exception.
                            throw new Exception(string.Format(ResourcesManager.Instance().GetMember("solriTor", "quantityInvalidValue"),
                                rowI["quantity"],
                                filtered.FirstOrDefault()["outercode"]), e);
                        }
                        try
                        {
                            // An empty or missing price is treated as "0" before scaling.
                            if (rowI["price"] == null || rowI["price"] == DBNull.Value ||
                                string.IsNullOrEmpty((string) rowI["price"]))
                                rowI["price"] = "0";

                            // With the example above, price "10" becomes 60, so 2 × 60 equals the
                            // original 12 × 10.
                            rowI["price"] =
                                (decimal.Parse((string)rowI["price"]) * (decimal)koeffObj);
                        }
                        catch (Exception e)
                        {
                            // Logs every column of the failing row at Info, each read guarded on
                            // its own, then rethrows so the import stops.
                            _transport.Log(LogLevel.Error,
                                           ResourcesManager.Instance().GetMember("solriTor",
                                                                                 "priceInvalidValue"));
                            foreach (
                                DataColumn column in rowI.Table.Columns)
                            {
                                try
                                {
                                    _transport.Log(LogLevel.Info,
                                                   string.Format("[{0}] = {1}", column.ColumnName,
                                                                 rowI[column.ColumnName]));
                                }
                                catch
                                {
                                    //ignored
                                }
                            }

                            throw;
                        }

                        // unitfactor is divided by koeff. A missing, unparseable or zero value
                        // first becomes 1, so with koeff 6 it ends as 1/6. This step is skipped in
                        // ProductionConfigurationAndRefData mode.
                        if (_transport.CurrentDeMode != DEMode.ProductionConfigurationAndRefData)
                        {
                            decimal unitfactor;
                            if (rowI["unitfactor"] == DBNull.Value || !decimal.TryParse((string)rowI["unitfactor"], out unitfactor) || unitfactor == 0)
                                unitfactor = 1;
                            rowI["unitfactor"] = unitfactor / (decimal)koeffObj;
                        }
                    }
                }

            return obj;
        }

        /// <summary>
        /// Export side: fills derived columns of the header table in place and returns the same
        /// DataSet.
        /// </summary>
        internal override object ProcessingToXml(object obj)
        {
            if (string.IsNullOrEmpty(_columnOutercodeName))
            {
                if (((DataSet)obj).Tables[0].Columns.Contains("outercode"))
                    _columnOutercodeName = "outercode";

                else if (((DataSet)obj).Tables[0].Columns.Contains("code"))
                    _columnOutercodeName = "code";
            }

            // DataSet returns null for an unknown table name. A set without this table is returned
            // unchanged.
            var mainTable = ((DataSet)obj).Tables[_mainClientTableToXml];

            if (mainTable != null)
            {
                long firmRetailSale = -1;
                long firmWholeSale = -1;

                bool processingDocNo = mainTable.Columns.Contains("docno");
                bool processingPDARouteOutercodes = mainTable.Columns.Contains("pdaroutecode");

                // Once cleared here, the flag stays false for later calls on the same instance.
                _processingBWToXml &= mainTable.Columns.Contains("bw");
                if (_processingBWToXml)
                {
                    // The firm constants are read only when bw is actually written.
                    firmRetailSale = GetConstant<long>("FirmRetailSale");
                    firmWholeSale = GetConstant<long>("FirmWholeSale");
                }

                // Stays "0" unless this strategy writes usevatrate.
                var vatInPrice = "0";
                if (_processingUseVatRateToXml)
                {
                    vatInPrice = GetConstant<string>("VATinPrice");
                }

                // Route codes are keyed by document id. Without them the export stops with an
                // exception.
                var refTransportDoc = _transport.GetPDARouteCode(mainTable, "innercode");
                if (refTransportDoc == null)
                {
                    throw new Exception(ResourcesManager.Instance().GetMember("solriTor", "ErrorGettingPDARouteCodeExpDocs"));
                }

                // Добавляем поле ДРП
                var distrTableTemp = new DataTable();
                // The empty default table still has a NodeID column, so the DataView sort below
                // works when AllDistr is null.
                distrTableTemp.Columns.Add("NodeID");

                if (_transport.AllDistr != null)
                    distrTableTemp = _transport.AllDistr;

                // The header table must not already have this column, since
                // DataColumnCollection.Add rejects a duplicate name.
                mainTable.Columns.Add("distributoroutercode", typeof(string));
                // The view is sorted on NodeID so that Find can look up the distributor node key.
                var viewDistr = new DataView(distrTableTemp, null, "NodeID", DataViewRowState.CurrentRows);

                foreach (DataRow row in mainTable.Rows)
                {
                    if (processingDocNo)
                        row["docno"] = row["printdocnum"];

                    // Rows whose innercode is the empty string get none of the derived fields.
                    if (!Equals(row["innercode"], ""))
                    {
                        // The parent document id comes from DocJournal.idBaseDoc for this
                        // innercode.
                        if (mainTable.Columns.Contains("innerparentcode"))
                            row["innerparentcode"] = GetFieldValue("DocJournal", "id",
                                "idBaseDoc", row["innercode"], mainTable, "innercode");

                        // The distributor node is derived from innercode. Find returns -1 when
                        // there is no match, and the column is then left empty.
                        var index = viewDistr.Find(
                            ObmetroHelper.GetDistrNode(long.Parse(row["innercode"].ToString())));
                        if (index >= 0)
                        {
                            row["distributoroutercode"] = viewDistr[index].Row["outercode"];
                        }


                        if (processingPDARouteOutercodes)
                        {
                            object idTemp;
                            // A DBNull innercode is put into the filter as an empty quoted string,
                            // while other values go in as they are.
                            if (row["innercode"].Equals(DBNull.Value))
                                idTemp = string.Format("'{0}'", row["innercode"]);
                            else
                                idTemp = row["innercode"];

                            // The first matching route row supplies the code. When nothing
                            // matches, pdaroutecode is left as it was.
                            var rows = refTransportDoc.Select(string.Concat("id", " = ", idTemp));
                            if (rows.Length > 0)
                                row["pdaroutecode"] = rows[0]["Code"];
                        }

                        //Поле bw нужно только док-в РМ (Торговля)
                        if (_processingBWToXml)
                        {
                            // bw is "1" only when the document's firm equals FirmRetailSale and
                            // the two firm constants differ. Any other firm, or a result that is
                            // not a long, gives "0".
                            var idFirm = GetFieldValue(_dhTable, "id", "idFirm", row["innercode"],
                                mainTable, "innercode");
                            if (idFirm is long)
                            {
                                if ((((long)idFirm == firmRetailSale) && (firmWholeSale != firmRetailSale)))
                                    row["bw"] = "1";
                                else
                                    row["bw"] = "0";
                            }
                            else
                                row["bw"] = "0";
                        }

                        if (_processingUseVatRateToXml)
                        {
                            // Every exported row gets the same VATinPrice constant.
                            row["usevatrate"] = vatInPrice;
                        }

                        if (_processingIncludeVATToXml)
                        {
                            row["includevat"] = "1";
                        }
                    }
                }
            }

            return obj;
        }
    }

    /// <summary>
    /// Turns on all four flags, and on import also drops items whose SKU does not match before the
    /// base checks run.
    /// </summary>
    class InvoicesStrategy : DocumentStrategy
    {
        internal InvoicesStrategy(SyncTransport transport)
            : base(transport)
        {
            _dhTable = "dhSales";
            _mainClientTableToXml = "invoice";
            _itemClientTableFromXml = "invoices_item";
            _processingBWToXml = true;
            _processingUseVatRateToXml = true;
            _processingIncludeVATToXml = true;
            _processingItemsFromXml = true;
        }

        internal override object ProcessingFromXml(object obj)
        {
            // Runs only when the item table exists and the IgnoreUnmatchedSKUs setting is on.
            if (((DataSet)obj).Tables[_itemClientTableFromXml] != null && Settings.Instance<SyncTransportSettings>().IgnoreUnmatchedSKUs)
            {
                // Entries of the outercode hash dictionary are removed for documents that lose
                // items. The dictionary is stored back afterwards.
                var doubleHashCodesCopy = (Dictionary<string, byte[]>)((DataSet)obj).Tables[0].ExtendedProperties["outercodesHash"];
                var bodyTable = ((DataSet)obj).Tables[_itemClientTableFromXml];
                var tableTmp = new DataTable();
                var newColumn = new DataColumn("outercode");
                tableTmp.Columns.Add(newColumn);
                foreach (DataRow row in bodyTable.Rows)
                {
                    var newRow = tableTmp.NewRow();
                    newRow["outercode"] = row["SKUcode"];
                    tableTmp.Rows.Add(newRow);
                }

                // Maps SKUcode to refGoods id, then reads idGoodsCO for those ids.
                var skuSelect = (DataTable)GetFieldValue("refGoods",
                    "outercode", "id", tableTmp);
                var tableSearchSKUs = _transport.GetSearchTable("refGoods",
                    "id" + ", " +
                    "idGoodsCO", skuSelect);
                // Sets a primary key so that Rows.Find can look rows up by id.
                tableSearchSKUs.PrimaryKey = new[]
                {
                    tableSearchSKUs.Columns["id"]
                };

                var rowToDelete = new List<DataRow>();
                // фильтрация SKU
                foreach (DataRow row in bodyTable.Rows)
                {
                    // An item is dropped when its SKUcode has no refGoods match, or when the
                    // match's idGoodsCO is 0.
                    var docResult =
                        skuSelect.Select(
                            "outercode" + " = '" + row["SKUcode"] + "'");
                    if (docResult.Length > 0)
                    {
                        var row1 =
                            tableSearchSKUs.Rows.Find(docResult[0]["id"]);

                        if ((long)row1["idGoodsCO"] == 0)
                        {
                            rowToDelete.Add(row);
                        }
                        continue;
                    }

                    rowToDelete.Add(row);
                }
                foreach (DataRow row in rowToDelete)
                {

                    // The header row is looked up by using the item's body_Id as invoice_Id.
                    var mainRow = ((DataSet)obj).Tables["invoices_invoice"].Select(
                        "invoice" + "_Id = " +
                        row["body_Id"])[0];

                    if (doubleHashCodesCopy.ContainsKey((string)mainRow["outercode"]))
                    {
                        doubleHashCodesCopy.Remove((string)mainRow["outercode"]);
                    }

                    _transport.Log(LogLevel.Warn,
                        string.Format(
                            ResourcesManager.Instance().GetMember("solriTor", "SKUdeleteByIgnoreUnmatchedSKUs"),
                            row["SKUcode"], mainRow["outercode"]));

                    // Checked before the item itself is removed, so a count of 1 means this is the
                    // last item. For a document with two unmatched items, the first removal sees 2
                    // and keeps the header, and the second sees 1 and removes it.
                    if (((DataSet)obj).Tables[_itemClientTableFromXml].Select("body_Id = " +
                                                                              row["body_Id"]).Length == 1)
                    {
                        _transport.Log(LogLevel.Warn,
                            string.Format(
                                ResourcesManager.Instance().GetMember("solriTor", "DocDeleteByIgnoreUnmatchedSKUs"),
                                mainRow["outercode"]));
                        ((DataSet)obj).Tables["invoices_invoice"].Rows.Remove(mainRow);
                    }
                    ((DataSet)obj).Tables[_itemClientTableFromXml].Rows.Remove(row);
                }
                ((DataSet)obj).Tables[0].ExtendedProperties["outercodesHash"] = doubleHashCodesCopy;
            }
            // The base checks and koeff rescaling then run on the filtered set.
            return base.ProcessingFromXml(obj);
        }
    }

    /// <summary>
    /// Writes bw and rescales items, but sets no VAT fields.
    /// </summary>
    class SKUsReturnStrategy : DocumentStrategy
    {
        internal SKUsReturnStrategy(SyncTransport transport)
            : base(transport)
        {
            _dhTable = "dhGoodsReturn";
            _mainClientTableToXml = "skusReturn";
            _itemClientTableFromXml = "skusReturns_item";
            _processingBWToXml = true;
            _processingItemsFromXml = true;
        }
    }

    /// <summary>
    /// Same flags as invoices, but without the SKU filtering step.
    /// </summary>
    class PreordersStrategy : DocumentStrategy
    {
        public PreordersStrategy(SyncTransport transport)
            : base(transport)
        {
            _dhTable = "dhPreOrder";
            _mainClientTableToXml = "preorder";
            _itemClientTableFromXml = "preorders_item";
            _processingBWToXml = true;
            _processingUseVatRateToXml = true;
            _processingIncludeVATToXml = true;
            _processingItemsFromXml = true;
        }
    }

    /// <summary>
    /// Sets only the table names, with no item rescaling and no bw, VAT or includevat fields.
    /// </summary>
    class MerchandisesStrategy : DocumentStrategy
    {
        public MerchandisesStrategy(SyncTransport transport)
            : base(transport)
        {
            _dhTable = "dhMerchandise";
            _mainClientTableToXml = "merchandise";
        }
    }

    class MovementsStrategy : DocumentStrategy
    {
        public MovementsStrategy(SyncTransport transport)
            : base(transport)
        {
            _dhTable = "dhMovement";
            _mainClientTableToXml = "movement";
        }
    }

    class SKUsRequestsStrategy : DocumentStrategy
    {
        public SKUsRequestsStrategy(SyncTransport transport)
            : base(transport)
        {
            _dhTable = "dhGoodsRequest";
            _mainClientTableToXml = "skusrequest";
        }
    }

    /// <summary>
    /// DocIncludesDRows treats a DataSet named "receiptcashorders" as having no detail rows.
    /// </summary>
    class ReceiptCashOrdersStrategy : DocumentStrategy
    {
        public ReceiptCashOrdersStrategy(SyncTransport transport)
            : base(transport)
        {
            _dhTable = "dhReceiptCashOrder";
            _mainClientTableToXml = "receiptcashorder";
        }
    }
}
