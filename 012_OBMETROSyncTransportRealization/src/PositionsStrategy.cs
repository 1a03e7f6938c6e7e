/*
 * On import, copies each position's code (as outercode) and employeecode into a separate table
 * kept in the DataSet's ExtendedProperties under PositionsOuterCodeChief, leaving
 * positions_position itself unchanged. On export, empties the accessemployee and accessemployees
 * tables and commits.
 */
using System.Data;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    class PositionsStrategy : DataProcessingStrategy
    {
        public PositionsStrategy(SyncTransport transport) : base(transport) { }

        internal override object ProcessingFromXml(object obj)
        {
            // Without a positions table, nothing is stored in ExtendedProperties.
            if (((DataSet)obj).Tables["positions_position"] == null)
            {
                return obj;
            }
            // The copy is never added to the DataSet's Tables and is reached only through
            // ExtendedProperties. ExtendedProperties.Add rejects an existing key, so this can run
            // once per DataSet.
            DataTable temp = new DataTable("positions_position");
            temp.Columns.Add(new DataColumn("outercode", typeof(string)));
            temp.Columns.Add(new DataColumn("employeecode", typeof(string)));

            DataTable dt = ((DataSet)obj).Tables["positions_position"];
            foreach (DataRow dr in dt.Rows)
            {
                DataRow newdr = temp.NewRow();
                newdr.BeginEdit();
                newdr["outercode"] = dr["code"];
                newdr["employeecode"] = dr["employeecode"];
                newdr.EndEdit();
                temp.Rows.Add(newdr);
            }
            ((DataSet)obj).ExtendedProperties.Add("PositionsOuterCodeChief", temp);

            return obj;
        }

        internal override object ProcessingToXml(object obj)
        {
            // Each table is cleared only if present, and AcceptChanges then commits the removals.
            if (((DataSet)obj).Tables["accessemployee"] != null)
            {
                ((DataSet)obj).Tables["accessemployee"].Clear();
            }
            if (((DataSet)obj).Tables["accessemployees"] != null)
            {
                ((DataSet)obj).Tables["accessemployees"].Clear();
            }
            ((DataSet)obj).AcceptChanges();
            return obj;

        }
    }
}
