/*
 * Adjusts incoming route data before it is stored. SKU quantities and unit factors are divided by
 * the goods coefficient taken from refGoods. Store rows are cleared or numbered, depending on
 * whether the transport has a refStoreSets table. Outgoing data passes through unchanged.
 */
using System;
using System.Data;
using OBMETRO.SharedInterfaces.Realization;
namespace OBMETRO.SyncTransport.Realization
{
    class RoutesStrategy : DataProcessingStrategy
    {
        public RoutesStrategy(SyncTransport transport)
            : base(transport) { }

        /// <summary>
        /// Обработка входящих xml документов.
        /// </summary>
        /// <param name="obj">Входящий xml документ.</param>
        /// <returns>Результат обработки входящего документа.</returns>
        internal override object ProcessingFromXml(object obj)
        {
            #region SKU

            if (((DataSet)obj).Tables["routes_sku"] != null)
            {
                foreach (DataRow row in ((DataSet)obj).Tables["routes_sku"].Rows)
                {
                    // The coefficient is looked up by the SKU's outercode; rows whose result is
                    // not a decimal are left untouched.
                    object koeff = this.GetFieldValue("refGoods", "outercode", "koeff", row["SKUcode"], ((DataSet)obj).Tables["routes_sku"], "SKUcode");

                    if (koeff is decimal)
                    {
                        // A zero coefficient is treated as 1, so the divisions below never divide
                        // by zero.
                        if ((decimal)koeff == 0)
                        {
                            koeff = 1m;
                        }
                        if (row["quantity"] == DBNull.Value)
                        {
                            row["quantity"] = 0;
                        }
                        else
                        {
                            // Example: quantity 12 with koeff 6 becomes 2, and a missing quantity
                            // becomes 0.
                            row["quantity"] = decimal.Parse(row["quantity"].ToString()) / (decimal)koeff;
                        }

                        decimal parsed;
                        // A missing, unparsable or zero unit factor counts as 1, so with koeff 4
                        // it becomes 0.25; the cast expects the column to hold text.
                        if (row["unitfactor"] == DBNull.Value || !decimal.TryParse((string)row["unitfactor"], out parsed) || parsed == 0)
                        {
                            parsed = 1;
                        }
                        row["unitfactor"] = parsed / (decimal)koeff;
                    }
                }
            }

            #endregion

            #region store            
            if (((DataSet)obj).Tables["routes_store"] != null)
            {
                // Without that table, all store rows are dropped.
                if (!_transport.TableExists("refStoreSets"))///Бизнес объект StoreSets будет в мобильном только в том случае, если используется функциональность торгового оборудования
                {
                    ((DataSet)obj).Tables["routes_store"].Rows.Clear();
                }
                else
                {
                    ((DataSet)obj).Tables["routes_store"].Columns.Add("store_id");
                    // store_id numbers the store rows from 0, in table order.
                    int i = 0;
                    foreach (DataRow row in ((DataSet)obj).Tables["routes_store"].Rows)
                    {
                        row["store_id"] = i++;
                    }
                }
            }
            #endregion

            return obj;
        }

        /// <summary>
        /// Обработка исходящих xml документов.
        /// </summary>
        /// <param name="obj">Исходящий xml документ.</param>
        /// <returns>Результат обработки исходящего документа.</returns>
        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }
    }
}
