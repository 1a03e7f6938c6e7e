/*
 * Filters incoming expense cash orders by document type before the shared document processing
 * runs: rows whose doctype is neither "4" nor "29" are logged and removed.
 */
using System.Collections.Generic;
using System.Data;

using SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
	internal class ExpenseCashOrderStrategy : DocumentStrategy
	{
		public ExpenseCashOrderStrategy(SyncTransport transport)
			: base(transport)
		{
			_dhTable = "dhExpenseCashOrder";
            _mainClientTableToXml = "expensecashorder";
		}


        internal override object ProcessingFromXml(object obj)
        {
            if (((System.Data.DataSet)obj).Tables["expensecashorders_expensecashorder"] != null)
            {
                // Rows are collected first and removed after the loop, because changing Rows while
                // enumerating it would throw.
                List<DataRow> l1 = new List<DataRow>();

                foreach (DataRow row in (((System.Data.DataSet)obj).Tables["expensecashorders_expensecashorder"].Rows))
                {
                    // Each rejected row logs the same warning, which does not identify the row.
                    if (row["doctype"].ToString() != "4" && row["doctype"].ToString() != "29")
                    {
                        _transport.Log(LogLevel.Warn,
                            ResourcesManager.Instance().GetMember("solriTor", "ExpenseCashOrderDocTypeError", true));

                        l1.Add(row);
                    }
                }

                foreach (DataRow row in l1)
                {
                    ((System.Data.DataSet)obj).Tables["expensecashorders_expensecashorder"].Rows.Remove(row);
                }
            }
            // The base processing runs whether or not the table is present.
            return base.ProcessingFromXml(obj);
        }
	}
}
