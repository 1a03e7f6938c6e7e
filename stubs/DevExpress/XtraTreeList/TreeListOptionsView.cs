// Stands in for DevExpress.XtraTreeList.TreeListOptionsView (DevExpress, commercial): the WinForms
// tree shows neither column headers nor an indicator, so these settings change nothing there.
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsView
    {
        public bool ShowColumns { get; set; }

        public bool ShowIndicator { get; set; }
    }
}
