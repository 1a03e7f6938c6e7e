// Stands in for DevExpress.XtraEditors.Controls.LookUpColumnInfo (DevExpress, commercial): a column of
// a LookUpEdit's data source, named by the field it shows.
namespace DevExpress.XtraEditors.Controls
{
    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName)
        {
            FieldName = fieldName;
            Caption = fieldName;
            Visible = true;
        }

        public LookUpColumnInfo(string fieldName, string caption)
            : this(fieldName)
        {
            Caption = caption;
        }

        /// <summary>
        /// Drops formatType, formatString, alignment and sortOrder, which DevExpress keeps as
        /// column settings.
        /// </summary>
        public LookUpColumnInfo(string fieldName, string caption, int width, DevExpress.Utils.FormatType formatType,
            string formatString, bool visible, DevExpress.Utils.HorzAlignment alignment, DevExpress.Data.ColumnSortOrder sortOrder)
            : this(fieldName, caption)
        {
            Width = width;
            Visible = visible;
        }

        public int Width { get; set; }

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public bool Visible { get; set; }
    }
}
