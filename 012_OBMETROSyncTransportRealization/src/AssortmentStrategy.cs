/*
 * Removes three inner-code columns from the assortments_value table of an inbound DataSet;
 * outbound data is returned unchanged.
 */
using System.Data;
using System.Collections.Generic;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    class AssortmentStrategy : DataProcessingStrategy
    {
        public AssortmentStrategy(SyncTransport transport) : base(transport) { }

        internal override object ProcessingFromXml(object obj)
        {
            DataTable assortment = ((DataSet)obj).Tables["assortments_value"];
            // Columns.Remove throws when a column is absent, so all three columns and the table
            // must exist.
            assortment.Columns.Remove("skusetinnercode");
            assortment.Columns.Remove("buypointsetinnercode");
            assortment.Columns.Remove("addresssetinnercode");
            return obj;
        }

        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }
    }
}
