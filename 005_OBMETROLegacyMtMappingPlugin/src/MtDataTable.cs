namespace OBMETRO.LegacyMtMappingPlugin {
    using System;
    using System.Data;
    using System.Reflection;

    /// <summary>
    /// Common base of the typed tables of Mt2 and Mt3: the table is made with its name and the
    /// columns the conversions use, given as name and type pairs; its rows are of type TRow.
    /// </summary>
    public abstract class MtDataTable<TRow> : TypedTableBase<TRow> where TRow : DataRow {
        protected MtDataTable(string tableName, params object[] columns) {
            this.TableName = tableName;
            for (int i = 0; i + 1 < columns.Length; i += 2) {
                this.Columns.Add((string)columns[i], (Type)columns[i + 1]);
            }
        }

        protected MtDataTable(DataTable table) {
            this.TableName = table.TableName;
            this.Prefix = table.Prefix;
            this.MinimumCapacity = table.MinimumCapacity;
        }

        internal void InitVars() {
        }

        public int Count {
            get {
                return this.Rows.Count;
            }
        }

        public TRow this[int index] {
            get {
                return (TRow)this.Rows[index];
            }
        }

        protected TRow NewTypedRow() {
            return (TRow)this.NewRow();
        }

        protected TRow AddTypedRow(params object[] values) {
            TRow row = this.NewTypedRow();
            row.ItemArray = values;
            this.Rows.Add(row);
            return row;
        }

        protected override Type GetRowType() {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
            return (DataRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { builder }, null);
        }
    }
}
