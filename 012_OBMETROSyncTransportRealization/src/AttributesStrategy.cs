/*
 * Removes duplicate list values from incoming attribute data, but only when the transport is not
 * in Services mode. A row in attributes_listvalue is a duplicate when an earlier non-deleted row
 * has the same listvalues_id and value. The first row is kept, and each later one is logged as a
 * warning and dropped. Two sorted views over the parent tables let the warning name the attribute
 * code. ToXml passes the data through unchanged.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    internal class AttributesStrategy : DataProcessingStrategy
    {
        public AttributesStrategy(SyncTransport transport)
            : base(transport)
        { }

        internal override object ProcessingFromXml(object obj)
        {
            if (_transport.CurrentDeMode == DEMode.Services)
                return obj;
            DataTable dataTable = ((DataSet)obj).Tables["attributes_listvalue"];
            DataTable dataTableGlossaries = ((DataSet)obj).Tables["attributes_listvalues"];
            DataTable dataTableGlossary = ((DataSet)obj).Tables["attributes_attribute"];

            // Sorting by listvalues_id and attribute_id lets Find reach the parent list and then
            // its attribute. Find returns -1 when no row matches, which leaves the code in the
            // warning empty.
            DataView dataViewGlossaries = new DataView(dataTableGlossaries, null, "listvalues_id", DataViewRowState.CurrentRows);
            DataView dataViewGlossaruManager = new DataView(dataTableGlossary, null, "attribute_id", DataViewRowState.CurrentRows);

            List<DataRow> rowsToRemove = new List<DataRow>();

            Dictionary<string, DataRow> rows = new Dictionary<string, DataRow>();
            foreach (DataRow dataRow in dataTable.Rows.Cast<DataRow>().Where(row => row.RowState != DataRowState.Deleted))
            {
                // Example: listvalues_id 7 and value Red give the key 7_Red, so a second Red in
                // list 7 is a duplicate but Red in list 8 is not.
                string key = string.Format("{0}_{1}", dataRow["listvalues_id"], dataRow["value"]);
                if (rows.ContainsKey(key))
                {
                    int indexRow = dataViewGlossaries.Find(dataRow["listvalues_id"]);
                    int indexR = indexRow >= 0 ? dataViewGlossaruManager.Find(dataViewGlossaries[indexRow]["attribute_id"]) : -1;
                    LogAdapter.Log(LogLevel.Warn, _transport.Name,
                                 String.Format(ResourcesManager.Instance().GetMember("solriTor",
                                                 "DoublesInAttributeList", true), indexR >= 0 ? dataViewGlossaruManager[indexR]["code"]:"", dataRow["value"]));
                    rowsToRemove.Add(dataRow);
                }
                else
                {
                    rows.Add(key, dataRow);
                }
            }

            // Rows are removed only after the loop, because removing from Rows while enumerating
            // it would throw.
            foreach (var row in rowsToRemove)
                dataTable.Rows.Remove(row);
            dataTable.AcceptChanges();
            return obj;
        }

        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }

    }
}
