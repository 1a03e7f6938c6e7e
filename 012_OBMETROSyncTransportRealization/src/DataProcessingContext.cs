/*
 * Picks a per-object processing strategy and runs it on DataSets moving between XML and the
 * internal form, adding field value mapping and a temporary thread culture. Init must be called
 * first: it selects the strategy from the business object name, and a PathFile set before Init is
 * passed to the photo report strategy. Coming from XML, value mapping runs before the strategy;
 * going to XML it runs after, so the strategy works on internal values. While the strategy runs,
 * the thread culture uses the configured decimal separator, and the caller's culture is restored
 * in a finally block.
 */
using System;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    public class DataProcessingException : Exception
    {
        public DataProcessingException(string s)
            : base(s)
        { }
    }

    /// <summary>
    /// Holds the strategy chosen by Init and the transport it hands to each strategy it builds.
    /// </summary>
    class DataProcessingContext
    {
        /// <summary>
        /// Null when Init got an unknown name or has not run; the processing methods then only map
        /// values.
        /// </summary>
        DataProcessingStrategy _strategy;

        private SyncTransport _transport;

        /// <summary>
        /// Read only when Init builds the photo report strategy, so it must be set before Init to
        /// reach that strategy.
        /// </summary>
        private string _pathFile;

        public string PathFile
        {
            get { return _pathFile; }
            set { _pathFile = value; }
        }

        internal DataProcessingContext(SyncTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Names match case-insensitively, so Invoices and INVOICES both pick the invoice strategy,
        /// and any other name clears the strategy. Each call replaces the previous strategy, and a
        /// null name throws on ToLower.
        /// </summary>
        internal void Init(String businessObject)
        {
            switch (businessObject.ToLower())
            {
                case "invoices":
                    _strategy = new InvoicesStrategy(_transport);
                    break;
                case "preorders":
                    _strategy = new PreordersStrategy(_transport);
                    break;
                case "currencies":
                    _strategy = new CurrencyStrategy(_transport);
                    break;
                case "movements":
                    _strategy = new MovementsStrategy(_transport);
                    break;
                case "receiptcashorders":
                    _strategy = new ReceiptCashOrdersStrategy(_transport);
                    break;
                case "expensecashorders":
                    _strategy = new ExpenseCashOrderStrategy(_transport);
                    break;
                case "skusrequests":
                    _strategy = new SKUsRequestsStrategy(_transport);
                    break;
                case "skusreturns":
                    _strategy = new SKUsReturnStrategy(_transport);
                    break;
                case "skus":
                    _strategy = new SKUsStrategy(_transport);
                    break;
                case "merchandises":
                    _strategy = new MerchandisesStrategy(_transport);
                    break;
                case "confirmations":
                    _strategy = new ConfirmationsStrategy(_transport);
                    break;
                case "advertequipments":
                    _strategy = new AdvertEquipmentsStrategy(_transport);
                    break;
                case "surveys":
                    _strategy = new SurveysStrategy(_transport);
                    break;
                case "routes":
                    _strategy = new RoutesStrategy(_transport);
                    break;
                case "buypoints":
                    _strategy = new BuypointsStrategy(_transport);
                    break;
                case "skusreceipts":
                    _strategy = new SKUsReceiptStrategy(_transport);
                    break;
                case "debts":
                    _strategy = new DebtsStrategy(_transport);
                    break;
                case "rests":
                    _strategy = new RestsStrategy(_transport);
                    break;
                case "photoreports":
                    _strategy = new PhotoReportStrategy(_transport, _pathFile);
                    break;
                case "discountlists":
                    _strategy = new DiscountListStrategy(_transport);
                    break;
                case "qsttemplates":
                    _strategy = new QstTemplatesStrategy(_transport);
                    break;
                case "questtemplates":
                    _strategy = new QuestTemplatesStrategy(_transport);
                    break;
                case "assortments":
                    _strategy = new AssortmentStrategy(_transport);
                    break;
                case "messages":
                    _strategy = new MessagesStrategy(_transport);
                    break;
                case "agentworkflows":
                    _strategy = new AgentWorkflowStrategy(_transport);
                    break;
                case "distributorsales":
                    _strategy = new DistributorSalesStrategy(_transport);
                    break;
                case "positions":
                    _strategy = new PositionsStrategy(_transport);
                    break;
                case "classifiers":
                    _strategy = new ClassifiersStrategy(_transport);
                    break;
                case "bonuses":
                    _strategy = new BonusesStrategy(_transport);
                    break;
                case "returntosuppliers":
                    _strategy = new ReturnToSupplierStrategy(_transport);
                    break;
                case "otherturnovers":
                    _strategy = new OtherTurnoverStrategy(_transport);
                    break;
                case "workingdayofagents":
                    _strategy = new WorkingDayOfAgentStrategy(_transport);
                    break;
                case "attributes":
                    _strategy = new AttributesStrategy(_transport);
                    break;
                case "tasks":
                    _strategy = new TasksStrategy(_transport);
                    break;
                case "settings":
                    _strategy = new SettingsStrategy(_transport);
                    break;
                default:
                    _strategy = null;
                    break;
            }
        }

        /// <summary>
        /// Mapping runs first and even without a strategy, so the strategy sees values already
        /// converted by GetChicagoValue.
        /// </summary>
        internal object ProcessingFromXml(object obj)
        {
            MapValues(obj, true);
            if (_strategy == null)
                return obj;

            // The caller's culture is saved so it can be put back in finally.
            CultureInfo cCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // A fresh ru-RU culture without user overrides is built with only its decimal
                // separators and date format changed. Number parsing in the strategy then follows
                // the configured separator, while dates keep the caller's format.
                CultureInfo cInvariantCulture = new CultureInfo("ru-RU", false);
                String decimalSeparator = _transport.SettingsGetUniqueInstance().GetDecimalSeparator();
                cInvariantCulture.NumberFormat.NumberDecimalSeparator = decimalSeparator;
                cInvariantCulture.NumberFormat.CurrencyDecimalSeparator = decimalSeparator;
                cInvariantCulture.DateTimeFormat = cCulture.DateTimeFormat;
                System.Threading.Thread.CurrentThread.CurrentCulture = cInvariantCulture;

                Object result = _strategy.ProcessingFromXml(obj);
                return result;
            }
            finally
            {
                // Restores the caller's culture even if the strategy throws, so the change stays
                // inside this call.
                System.Threading.Thread.CurrentThread.CurrentCulture = cCulture;
            }
        }

        /// <summary>
        /// Does nothing unless the DataSet carries a SyncObject under the SyncObject extended
        /// property; fromClient picks the direction of every value mapping.
        /// </summary>
        private void MapValues(object obj, bool fromClient)
        {
            DataSet dataSet = (DataSet)obj;
            SyncObject syncObj = (SyncObject)dataSet.ExtendedProperties["SyncObject"];
            if (syncObj != null)
            {
                foreach (DataTable dataTable in dataSet.Tables)
                {
                    MapValuesTable(syncObj, dataTable, fromClient);
                }
            }
        }

        private void MapValuesTable(SyncObject syncObj, DataTable dataTable, bool fromClient)
        {
            // The XML table name is found by removing the sync object name and an underscore, so
            // tasks_task for object tasks looks up task. Tables without a definition or without
            // mapped values are left alone.
            SyncTable syncTable = syncObj.GetTableByXMLName(dataTable.TableName.Replace(syncObj.Name + "_", ""));

            if (syncTable == null)
                return;

            if (!syncTable.ContainsMapValues)
                return;

            List<string> attributesFields = new List<string>();
            attributesFields.Add("attribute");
            attributesFields.Add("hattribute");
            attributesFields.Add("rattribute");
            // Tables whose XML name is attribute, hattribute or rattribute, in any case, first get
            // their empty attribute codes filled.
            bool attributesObject = attributesFields.Any(c => c.Equals(syncTable.XMLName.ToLower()));

            if (attributesObject)
                MapAttributes(dataTable);

            List<DataRow> rowsToRemove = new List<DataRow>();
            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                string columnName = dataColumn.ColumnName;
                SyncTableField syncTableField = syncTable.GetFieldByXMLName(columnName);
                // Only columns whose field definition lists mapped values are rewritten, one row's
                // cell at a time.
                if (syncTableField != null && syncTableField.MapValues.Count > 0)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        string newValue;
                        if (fromClient)
                            if (dataRow[columnName] != DBNull.Value)
                                newValue = syncTableField.GetChicagoValue((string)dataRow[columnName]);
                            else
                                newValue = syncTableField.GetChicagoValue("");
                        else
                            if (dataRow[columnName] != DBNull.Value)
                                newValue = syncTableField.GetClientValue((string)dataRow[columnName]);
                            else
                                newValue = syncTableField.GetClientValue("");

                        // A null result leaves the original value in place, so unmapped values
                        // pass through unchanged.
                        if (newValue != null)
                            dataRow[columnName] = newValue;
                    }
                }
            }

            foreach (DataRow row in rowsToRemove)
                dataTable.Rows.Remove(row);
        }

        /// <summary>
        /// Rows whose attributecode is empty or DBNull take their name as the code; a table without
        /// that column is not touched.
        /// </summary>
        private void MapAttributes(DataTable dataTable)
        {
            if (dataTable.Columns.Contains("attributecode"))
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    if (string.IsNullOrEmpty(row["attributecode"].ToString()))
                    {
                        row["attributecode"] = row["name"];
                    }
                }
            }
        }

        /// <summary>
        /// Without a strategy only the mapping to client values runs. With one, the strategy runs
        /// first under the adjusted culture and its result is then mapped, so the result must be a
        /// DataSet too.
        /// </summary>
        internal object ProcessingToXml(object obj)
        {
            if (_strategy == null)
            {
                MapValues(obj, false);
                return obj;
            }

            CultureInfo cCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                CultureInfo cInvariantCulture = new CultureInfo("ru-RU", false);
                String decimalSeparator = _transport.SettingsGetUniqueInstance().GetDecimalSeparator();
                cInvariantCulture.NumberFormat.NumberDecimalSeparator = decimalSeparator;
                cInvariantCulture.NumberFormat.CurrencyDecimalSeparator = decimalSeparator;
                cInvariantCulture.DateTimeFormat = cCulture.DateTimeFormat;
                System.Threading.Thread.CurrentThread.CurrentCulture = cInvariantCulture;

                Object result = _strategy.ProcessingToXml(obj);
                // Mapping happens inside the try, so it also runs under the adjusted culture.
                MapValues(result, false);

                return result;
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = cCulture;
            }
        }
    }
}
