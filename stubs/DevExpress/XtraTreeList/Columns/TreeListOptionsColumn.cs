// Stands in for DevExpress.XtraTreeList.Columns.TreeListOptionsColumn (DevExpress, commercial): the
// WinForms tree is never edited in place, so AllowEdit changes nothing there.
namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; }
    }
}
