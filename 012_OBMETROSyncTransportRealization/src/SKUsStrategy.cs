/*
 * Cleans up incoming SKU data and makes sure each SKU lists its base unit. The removal pass that
 * runs outside DirectSytavio mode logs each dropped unit or price against its SKU by mapping the
 * group back through SKU_id. In every mode, a SKU with a base unit code gets that unit at rate 1
 * when its units group lacks it, and the group is created if needed. In DirectSytavio mode, each
 * description file name is replaced by the file's text when the file lies inside the current
 * package folder, and the names read are stored on the data set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    internal class SKUsStrategy : DataProcessingStrategy
    {
        internal SKUsStrategy(SyncTransport transport) : base(transport) { }

        /// <summary>
        /// Обработка входящего документа.
        /// </summary>
        /// <param name="obj">Обрабатываемый документ.</param>
        /// <returns>Результат обработки документа.</returns>
        internal override object ProcessingFromXml(object obj)
        {
            DataTable skusTable = ((DataSet)obj).Tables["SKUs_SKU"];
            DataTable unitsTable = ((DataSet)obj).Tables["SKUs_units"];
            DataTable unitTable = ((DataSet)obj).Tables["SKUs_unit"];

            #region Мобильный приложения, отличные от DirectSytavio, должны работать только с разрешенными упаковками

            // In non-DirectSytavio modes, units with no code and prices with no price type or pay
            // type are dropped, and each is logged against its SKU.
            if (_transport.CurrentDeMode != DEMode.DirectSytavioDeMode && skusTable != null)
            {
                DataTable pricesTable = ((DataSet)obj).Tables["SKUs_prices"];
                DataTable priceTable = ((DataSet)obj).Tables["SKUs_price"];

                // Выполняем поиск по ссылочному ключу без нэйма "SKU_id"
                if (skusTable.PrimaryKey.Length <= 0)
                {
                    // The key on SKU_id lets Rows.Find map a units or prices group back to its SKU
                    // for logging; a key that is already set is kept.
                    skusTable.PrimaryKey = new DataColumn[] { skusTable.Columns["SKU_id"] };
                }

                if (unitsTable != null && unitTable != null)
                {
                    // Units groups are indexed by units_id to get the SKU_id of the group a unit
                    // row belongs to.
                    DataView unitsView = new DataView(unitsTable, null, "units_id", DataViewRowState.CurrentRows);
                    List<DataRow> delUnitsRows = new List<DataRow>();
                    foreach (DataRow unitsRow in unitTable.Rows)
                    {
                        if (string.IsNullOrEmpty(unitsRow["code"].ToString()))
                        {
                            // Rows are collected and removed after the loop, since Rows cannot
                            // change during enumeration.
                            delUnitsRows.Add(unitsRow);

                            // Find returns -1 when no group matches, and the row is then removed
                            // without a log entry.
                            int rowPosition = unitsView.Find(unitsRow["units_id"]);
                            if (rowPosition >= 0)
                            {
                                DataRow skuRow = skusTable.Rows.Find(unitsView[rowPosition]["SKU_id"]);
                                if (skuRow != null)
                                {
                                    LogAdapter.Log(
                                            LogLevel.Warn,
                                            _transport.Name,
                                            string.Format(ResourcesManager.Instance().GetMember("solriTor", "NotFoundMatchForGoodsUnits", true),
                                                skuRow["code"]),
                                            "solriTor.NotFoundMatchForGoodsUnits");
                                }
                            }
                        }
                    }

                    foreach (DataRow row in delUnitsRows)
                    {
                        unitTable.Rows.Remove(row);
                    }

                    // AcceptChanges commits every pending row state in the unit table, not only
                    // the removals.
                    unitTable.AcceptChanges();
                }

                if (pricesTable != null && priceTable != null)
                {
                    DataView pricesView = new DataView(pricesTable, null, "prices_id", DataViewRowState.CurrentRows);
                    List<DataRow> delPricesRows = new List<DataRow>();
                    foreach (DataRow priceRow in priceTable.Rows)
                    {
                        // A price row needs both a price type code and a pay type code; DBNull
                        // converts to an empty string here, so it counts as missing.
                        if (string.IsNullOrEmpty(priceRow["pricetypecode"].ToString()) || string.IsNullOrEmpty(priceRow["paytypecode"].ToString()))
                        {
                            delPricesRows.Add(priceRow);

                            int rowPosition = pricesView.Find(priceRow["prices_id"]);
                            if (rowPosition >= 0)
                            {
                                DataRow skuRow = skusTable.Rows.Find(pricesView[rowPosition]["SKU_id"]);
                                if (skuRow != null)
                                {
                                    LogAdapter.Log(
                                            LogLevel.Warn,
                                            _transport.Name,
                                            string.Format(ResourcesManager.Instance().GetMember("solriTor", "NotFoundMatchForPriseList", true), skuRow["code"]),
                                            "solriTor.NotFoundMatchForPriseList");
                                }
                            }
                        }
                    }

                    // As with units, removal waits until the scan is finished.
                    foreach (DataRow row in delPricesRows)
                    {
                        priceTable.Rows.Remove(row);
                    }

                    priceTable.AcceptChanges();
                }
            }

            #endregion

            // As in the block above, a missing SKU, units or unit table is skipped.
            if (skusTable != null)
            {
                // Holds the distinct description file names read in DirectSytavio mode.
                List<string> descriptionFiles = new List<string>();

                foreach (DataRow skuRow in skusTable.Rows)
                {
                    // The base unit step needs both unit tables; without them, only the
                    // description handling below runs for the SKU.
                    if (unitsTable != null && unitTable != null)
                    {
                        Func<DataRow, bool> predicate = null;

                        object baseUnitCode = skuRow["baseunitcode"];
                        if (baseUnitCode != DBNull.Value)
                        {
                            // The SKU_units relation gives the SKU's units groups.
                            DataRow[] childUnitsRows = skuRow.GetChildRows("SKU_units");
                            if (childUnitsRows.Length == 0)
                            {
                                // With no group yet, a new group is attached to the SKU and a unit
                                // row with the base code and rate 1 is attached to that group;
                                // each row is added to its table before its parent is set.
                                DataRow newChildUnitsRow = unitsTable.NewRow();
                                unitsTable.Rows.Add(newChildUnitsRow);
                                newChildUnitsRow.SetParentRow(skuRow);

                                DataRow childUnitRow = unitTable.NewRow();
                                childUnitRow["code"] = baseUnitCode;
                                childUnitRow["rate"] = 1;
                                unitTable.Rows.Add(childUnitRow);
                                childUnitRow.SetParentRow(newChildUnitsRow);
                            }
                            else
                            {
                                // Only the first group is checked and extended; other groups of
                                // the same SKU are left as they are.
                                DataRow[] unitRows = childUnitsRows[0].GetChildRows("units_unit");

                                if (predicate == null)
                                {
                                    // predicate is declared inside the loop, so it is null for
                                    // each SKU and always captures this SKU's baseUnitCode.
                                    predicate = t => t["code"].ToString() == baseUnitCode.ToString();
                                }

                                // Codes compare as exact strings: base code "A" matches a unit "A"
                                // but not "a", and no match adds a unit at rate 1.
                                bool any = unitRows.Any(predicate);

                                if (!any)
                                {
                                    DataRow childUnitRow = unitTable.NewRow();
                                    childUnitRow["code"] = baseUnitCode;
                                    childUnitRow["rate"] = 1;
                                    unitTable.Rows.Add(childUnitRow);
                                    childUnitRow.SetParentRow(childUnitsRows[0]);
                                }
                            }
                        }
                    }
                    // Description handling applies only in DirectSytavio mode and only to SKUs
                    // that name a file.
                    if (_transport.CurrentDeMode == DEMode.DirectSytavioDeMode &&
                        !string.IsNullOrEmpty(skuRow["descriptionfilename"].ToString()))
                    {
                        string packagePath = _transport.GetCurrentPackegePath;
                        string path = Path.Combine(packagePath, skuRow["descriptionfilename"].ToString());
                        // The resolved path must stay under the package folder and the file must
                        // exist; otherwise the field is emptied.
                        if (IsInsideFolder(packagePath, path) && File.Exists(path))
                        {
                            if (!descriptionFiles.Contains(skuRow["descriptionfilename"].ToString()))
                            {
                                descriptionFiles.Add(skuRow["descriptionfilename"].ToString());
                            }
                            // The field now holds the file's text instead of its name, and the
                            // name is kept in descriptionFiles.
                            skuRow["descriptionfilename"] = File.ReadAllText(path);
                        }
                        else
                        {
                            skuRow["descriptionfilename"] = string.Empty;
                        }
                    }
                }
                // The list is stored as SKUDescriptionFiles only when at least one file was read;
                // Add throws if the key is already present on the data set.
                if (_transport.CurrentDeMode == DEMode.DirectSytavioDeMode && descriptionFiles.Count > 0)
                {
                    ((DataSet)obj).ExtendedProperties.Add("SKUDescriptionFiles", descriptionFiles);
                }
            }

            return obj;
        }

        /// <summary>
        /// Обработка исходящих документов.
        /// </summary>
        /// <param name="obj">Обрабатываемый документ.</param>
        /// <returns>Результат обработки документа.</returns>
        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }

        /// <summary>
        /// Compares full paths. The folder, or the current directory when the folder is empty, gets
        /// a trailing separator, so a sibling folder sharing its prefix does not count. Example:
        /// root C:\pkg\ accepts C:\pkg\a.txt but rejects C:\pkg2\a.txt and C:\pkg\..\x.txt, which
        /// resolves outside. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
