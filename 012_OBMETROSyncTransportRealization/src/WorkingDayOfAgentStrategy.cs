/*
 * Cleans incoming working-day items before the shared document processing runs. Task codes are
 * checked against refOutercodes entries for refAgentTasks. An inner code of "1" switches the item
 * to the system agent task code. Items whose non-empty task code has no match are deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;


namespace OBMETRO.SyncTransport.Realization
{
    internal class WorkingDayOfAgentStrategy : DocumentStrategy
    {
        public WorkingDayOfAgentStrategy(SyncTransport transport)
            : base(transport)
		{
			_dhTable = "dhWorkingDayOfAgent";
            _mainClientTableToXml = "workingdayofagent";
        }

        internal override object ProcessingFromXml(object obj)
        {
            // The set must contain workingdayofagents_item, since the table is used below without
            // a null check.
            DataTable data = ((DataSet)obj).Tables["workingdayofagents_item"];

            // Key table of outercode and TableName pairs, one per non-empty task code.
            DataTable outercodes = new DataTable();
            outercodes.Columns.Add("outercode");
            outercodes.Columns.Add("TableName");
            foreach (DataRow row in data.Rows
                .Cast<DataRow>()
                .Where(row => row["taskcode"] != DBNull.Value && !string.IsNullOrEmpty(row["taskcode"].ToString())))
            {
                outercodes.Rows.Add(new object[] { row["taskcode"], "refAgentTasks" });
            }
            // The system agent task code is always added, because rows may be switched to it only
            // after the lookup has run.
            outercodes.Rows.Add(new object[] { ObmetroDataHelper.SystemAgentTaskCode, "refAgentTasks" });
            DataTable result = (DataTable)_transport.GetFieldValue("refOutercodes", "outercode", "idItem", outercodes, false);
            // Results are indexed by outercode, and Find returns -1 for a code with no match.
            DataView resultView = new DataView(result, null, "outercode", DataViewRowState.CurrentRows);

            List<DataRow> notReplasedRows = new List<DataRow>();
            foreach (DataRow row in data.Rows)
            {
                // taskinnercode is consumed here: "1", after trimming, selects the system task,
                // and any non-null value is then cleared.
                if (row["taskinnercode"] != DBNull.Value)
                {
                    if (row["taskinnercode"].ToString().Trim().Equals("1"))
                    {
                        row["taskcode"] = ObmetroDataHelper.SystemAgentTaskCode;
                    }
                    row["taskinnercode"] = DBNull.Value;
                }

                // Rows with an empty or missing task code are kept.
                if (row["taskcode"] != DBNull.Value && !string.IsNullOrEmpty(row["taskcode"].ToString())
                    && resultView.Find(row["taskcode"]) == -1)
                {
                    notReplasedRows.Add(row);
                }
            }

            foreach (DataRow row in notReplasedRows)
            {
                // Delete only marks the rows, and AcceptChanges below removes them from the table.
                row.Delete();
            }

            data.AcceptChanges();
            return base.ProcessingFromXml(obj);
        }
    }
}
