// Stands in for DevExpress.XtraTreeList.Columns.TreeListColumn (DevExpress, commercial): names the
// field whose value a tree list node holds at this column's position.
namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        private readonly TreeListOptionsColumn _optionsColumn = new TreeListOptionsColumn();

        public string FieldName { get; set; }

        public string Name { get; set; }

        public int MinWidth { get; set; }

        public int VisibleIndex { get; set; }

        public TreeListOptionsColumn OptionsColumn
        {
            get { return _optionsColumn; }
        }
    }
}
