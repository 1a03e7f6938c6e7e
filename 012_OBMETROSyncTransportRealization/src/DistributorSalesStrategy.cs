/*
 * Validates incoming distributor sales before they are accepted. Each distinct distributor code is
 * looked up by outercode in refDistributors, and the first code with no match aborts processing
 * with an exception. The data set is returned unchanged and without the base document processing,
 * while outgoing data uses the base behaviour.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
	internal class DistributorSalesStrategy : DocumentStrategy
	{
		public DistributorSalesStrategy(SyncTransport transport)
			: base(transport)
		{
            _dhTable = "dhDistributorSales";
		}

        internal override object ProcessingFromXml(object obj)
        {
            if (((System.Data.DataSet)obj).Tables["DistributorSales_DistributorSale"] != null)
            {
                List<string> processedOutercodes = new List<string>();

                // The Where filter is evaluated lazily as the loop runs, so codes added in earlier
                // iterations make repeated rows skip, and each code is queried once.
                foreach (System.Data.DataRow row in ((System.Data.DataSet)obj).Tables["DistributorSales_DistributorSale"].Rows
                    .Cast<DataRow>()
                    .Where(row => !processedOutercodes.Cast<object>().Contains(row["distributorcode"])))
                {
                    processedOutercodes.Add((string)row["distributorcode"]);

                    DataTable outercodeTable = new DataTable();
                    DataColumn column = new DataColumn("outercode");
                    outercodeTable.Columns.Add(column);

                    DataRow outercodeRow = outercodeTable.NewRow();
                    outercodeRow["outercode"] = row["distributorcode"];
                    outercodeTable.Rows.Add(outercodeRow);

                    // Each code is sent as a one-row key table, and an empty result means no
                    // distributor has that outercode.
                    System.Data.DataTable distributorTable = (System.Data.DataTable)_transport.GetFieldValue("refDistributors", "outercode", "id", outercodeTable, false);
                    if (distributorTable.Rows.Count == 0)
                    {
                        throw new Exception(ResourcesManager.Instance().GetMember("solriTor", "DistributorNotFoundByOutercode", true));
                    }
                }
            }
            return obj;
        }
	}
}
