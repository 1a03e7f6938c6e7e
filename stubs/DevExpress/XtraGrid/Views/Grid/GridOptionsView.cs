// Stands in for DevExpress.XtraGrid.Views.Grid.GridOptionsView (DevExpress, commercial); the
// WinForms grid has no group panel, so ShowGroupPanel changes nothing there.
namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsView
    {
        public GridOptionsView()
        {
            ShowColumnHeaders = true;
            ShowIndicator = true;
            ShowGroupPanel = true;
        }

        public bool ShowColumnHeaders { get; set; }

        public bool ShowGroupPanel { get; set; }

        public bool ShowIndicator { get; set; }
    }
}
