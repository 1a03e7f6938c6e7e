// Stands in for DevExpress.XtraGrid.Views.Grid.GridOptionsBehavior (DevExpress, commercial).
namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsBehavior
    {
        public GridOptionsBehavior()
        {
            Editable = true;
        }

        public bool Editable { get; set; }
    }
}
