// Stands in for DevExpress.XtraTreeList.TreeListOptionsBehavior (DevExpress, commercial): settings
// the parts set; the WinForms tree has no in-place editor, so they change nothing there.
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsBehavior
    {
        public bool ImmediateEditor { get; set; }

        public bool PopulateServiceColumns { get; set; }
    }
}
