/*
 * Prepares outgoing bonus data by replacing promo and promo-mechanics ids with readable values
 * from two reference tables, then hands the set to the shared document processing. Ids are first
 * collected from every bonus row and looked up with one search per reference table. The results
 * are keyed by id, so each bonus row is resolved with a single Find. Incoming data is returned as
 * it arrives.
 */
using System.Data;

using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    class BonusesStrategy : DocumentStrategy
    {
        internal BonusesStrategy(SyncTransport transport)
            : base(transport)
        {
            _mainClientTableToXml = "bonus";
			_itemClientTableFromXml = "bonuses_item";
        }

        internal override object ProcessingFromXml(object obj)
        {
            // Incoming bonus data is returned as is, without the base document processing.
            return obj;
        }

        internal override object ProcessingToXml(object obj)
        {
            DataTable bonuses = ((DataSet)obj).Tables["bonus"];

            DataTable ids = new DataTable();
            DataColumn column = new DataColumn("id");
            ids.Columns.Add(column);

            DataTable idsMechanicsType = new DataTable();
            DataColumn columnMechanics = new DataColumn("id");
            idsMechanicsType.Columns.Add(columnMechanics);

            // One request row is added per bonus, so the same promo id can appear several times in
            // the id tables.
            foreach (DataRow temp in bonuses.Rows)
            {
                DataRow row = ids.NewRow();
                row["id"] = temp["promocode"];
                ids.Rows.Add(row);

                DataRow mechanicstypeRow = idsMechanicsType.NewRow();
                mechanicstypeRow["id"] = temp["promomechanicsname"];
                idsMechanicsType.Rows.Add(mechanicstypeRow);
            }

            DataTable searchTable = _transport.GetSearchTable("refPromo", "id, name, description, code", ids);
            // The primary key enables Rows.Find below; setting it throws if the search returns the
            // same id twice.
            searchTable.PrimaryKey = new DataColumn[] { searchTable.Columns["id"] };

            DataTable searchTableMechanicsType = _transport.GetSearchTable("refPromoMechanics", "id, name", idsMechanicsType);
            searchTableMechanicsType.PrimaryKey = new DataColumn[] { searchTableMechanicsType.Columns["id"] };

            foreach (DataRow temp in bonuses.Rows)
            {
                // Mechanics are resolved only inside this branch, so a bonus whose promo id has no
                // reference row keeps both its promo and mechanics ids.
                DataRow foundRow = searchTable.Rows.Find(temp["promocode"]);
                if (foundRow != null)
                {
                    temp["promocode"] = foundRow["code"];
                    temp["promoname"] = foundRow["name"];
                    temp["promodescription"] = foundRow["description"];

                    // A mechanics id without a reference row keeps its value, as a promo id
                    // without one does.
                    DataRow foundRowMechanicstype = searchTableMechanicsType.Rows.Find(temp["promomechanicsname"]);
                    if (foundRowMechanicstype != null)
                    {
                        temp["promomechanicsname"] = foundRowMechanicstype["name"];
                    }
                }
            }
            
			// The base document processing then runs on the rewritten set.
			return base.ProcessingToXml(obj);
        }
    }
}
