// Stands in for DevExpress.XtraGrid.Views.Grid.GridView (DevExpress, commercial): the table view of
// a GridControl; rows are addressed by their index in the grid (the row handle).
using System.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : BaseView
    {
        private readonly GridOptionsBehavior _optionsBehavior = new GridOptionsBehavior();
        private readonly GridOptionsView _optionsView = new GridOptionsView();
        private readonly BaseAppearanceCollection _appearance = new BaseAppearanceCollection();

        public GridOptionsBehavior OptionsBehavior
        {
            get { return _optionsBehavior; }
        }

        public GridOptionsView OptionsView
        {
            get { return _optionsView; }
        }

        public BaseAppearanceCollection Appearance
        {
            get { return _appearance; }
        }

        public int FocusedRowHandle
        {
            get { return GridControl != null && GridControl.CurrentCell != null ? GridControl.CurrentCell.RowIndex : int.MinValue; }
        }

        public DataRow GetDataRow(int rowHandle)
        {
            if (GridControl == null || rowHandle < 0 || rowHandle >= GridControl.Rows.Count)
            {
                return null;
            }
            DataRowView rowView = GridControl.Rows[rowHandle].DataBoundItem as DataRowView;
            return rowView != null ? rowView.Row : null;
        }

        internal override void ApplyTo(GridControl grid)
        {
            grid.ReadOnly = !_optionsBehavior.Editable;
            grid.ColumnHeadersVisible = _optionsView.ShowColumnHeaders;
            grid.RowHeadersVisible = _optionsView.ShowIndicator;
            // Of the view's appearances, only the focused cell's back color reaches the grid,
            // unlike DevExpress, which paints with all of them.
            if (!_appearance.FocusedCell.BackColor.IsEmpty)
            {
                grid.DefaultCellStyle.SelectionBackColor = _appearance.FocusedCell.BackColor;
            }
        }
    }
}
