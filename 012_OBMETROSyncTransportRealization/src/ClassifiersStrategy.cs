/*
 * Cleans incoming classifier rows in Services mode only and swaps each classifier type for an id.
 * Rows lacking a type or number are dropped, and so is each later row whose code, type and number
 * repeat an earlier one. Each surviving row gets a composed name made of a mapped type prefix plus
 * the number. The names are sent to GetFieldValue, and the returned table, searched by CodeKey,
 * supplies the id that replaces the name. ToXml passes data through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace OBMETRO.SyncTransport.Realization
{
    class ClassifiersStrategy: DataProcessingStrategy
    {
        public ClassifiersStrategy(SyncTransport transport) : base(transport)
        {
        }

        internal override object ProcessingFromXml(object obj)
        {
            if (_transport.CurrentDeMode != OBMETRO.SharedInterfaces.Realization.DEMode.Services)
                return obj;
            List<DataRow> rowsToRemove = new List<DataRow>();

            DataTable dataTableClassifier = ((System.Data.DataSet)obj).Tables["classifiers_classifier"];
            // One-column table that collects every composed classifier name, in row order, as the
            // lookup input for GetFieldValue.
            DataTable dataTableRefClassifierNames = new DataTable();
            dataTableRefClassifierNames.Columns.Add("CodeKey", typeof(String));
            Dictionary<string, DataRow> rows = new Dictionary<string, DataRow>();
            foreach (DataRow dataRow in dataTableClassifier.Rows)
            {
                //Удаляем стороковые классификаторы
                if (dataRow["classifiertype"] == null || dataRow["classifiernum"] == null ||
                    String.IsNullOrEmpty(dataRow["classifiertype"].ToString()) ||
                    String.IsNullOrEmpty(dataRow["classifiernum"].ToString()))
                    rowsToRemove.Add(dataRow);
                else
                {
                    // Duplicate check uses the code, the type as received and the number.
                    string key = String.Format("{0}_{1}{2}", dataRow["code"], dataRow["classifiertype"], dataRow["classifiernum"]);
                    //Удаляем дубли классификаторов
                    if (rows.ContainsKey(key))
                        rowsToRemove.Add(dataRow);
                    else
                    {
                        // Matching is case-insensitive, and a type not listed keeps its text, so
                        // Custom with number 3 becomes Custom3. Example: sku with number 2 becomes
                        // GoodsClassifier, then GoodsClassifier2 at the next step.
                        switch (dataRow["classifiertype"].ToString().ToLower())
                        {
                            case "sku":
                                {
                                            dataRow["classifiertype"] = "GoodsClassifier";
                                            break;
                                }
                            case "route":
                                {
                                            dataRow["classifiertype"] = "ClassifierPosition";
                                            break;
                                }
                            case "buyer":
                                {
                                            dataRow["classifiertype"] = "ClassifierBuyer";
                                            break;
                                }
                            case "buypoint":
                                {
                                            dataRow["classifiertype"] = "ClassifierTT";
                                            break;
                                }
                        }
                        dataRow["classifiertype"] = dataRow["classifiertype"].ToString() + dataRow["classifiernum"];
                        dataTableRefClassifierNames.Rows.Add(dataRow["classifiertype"]);
                        rows.Add(key, dataRow);
                    }
                }
            }
            
            // Removal waits until the loop ends, since removing from Rows while enumerating it
            // would throw.
            foreach (var row in rowsToRemove)
                dataTableClassifier.Rows.Remove(row);
            dataTableClassifier.AcceptChanges();
            // The view is sorted by CodeKey so FindRows can search it; the table GetFieldValue
            // returns must hold CodeKey and id columns.
            var dataViewClassifierNames = new DataView((DataTable)GetFieldValue("refClassifierNames", "CodeKey", "id", dataTableRefClassifierNames), "", "CodeKey", DataViewRowState.CurrentRows);
            foreach (DataRow dataRow in dataTableClassifier.Rows)
            {
                DataRowView[] dataRowViews = dataViewClassifierNames.FindRows(dataRow["classifiertype"]);
                // Only the first match is used, and a row with no match keeps its composed name.
                if (dataRowViews.Length > 0)
                    dataRow["classifiertype"] = dataRowViews[0]["id"];
            }
            return obj;
        }

        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }
    }
}
