/*
 * Drops repeated settings from incoming data in Services mode only. Rows in settings_setting are
 * keyed by their code: the first row with a code is kept, and each later one is logged as a
 * warning and removed. ToXml passes the data through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    class SettingsStrategy: DataProcessingStrategy
    {

        public SettingsStrategy(SyncTransport transport)
            : base(transport)
        {
        }
        internal override object ProcessingFromXml(object obj)
        {
            if (!_transport.CurrentDeMode.Equals(DEMode.Services))
                return obj;

            DataTable dataTableSettings = ((DataSet)obj).Tables["settings_setting"];

            HashSet<string> rows = new HashSet<string>();
            List<DataRow> rowsToRemove = new List<DataRow>();

            foreach(DataRow row in dataTableSettings.Rows)
            {
                // Codes compare exactly as text, so ABC and abc are different, and DBNull codes
                // all share the empty key.
                if (rows.Contains(row["code"].ToString()))
                {
                    LogAdapter.Log(LogLevel.Warn, _transport.Name,
                                 String.Format(ResourcesManager.Instance().GetMember(_transport.Name,
                                                "ValidationSettingsForDoubles", true), row["code"]),
                                                _transport.Name + "ValidationErrorGoodActivity");
                    rowsToRemove.Add(row);
                }
                else
                {
                    rows.Add(row["code"].ToString());
                }
            }

            // Removal follows the loop, since removing from Rows during its enumeration would
            // throw; AcceptChanges then commits the table.
            foreach (var row in rowsToRemove)
                dataTableSettings.Rows.Remove(row);
            dataTableSettings.AcceptChanges();
            return obj;
        }

        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }
    }
}
