// Stands in for DevExpress.XtraGrid.GridControl (DevExpress, commercial): a WinForms data grid
// bound to DataSource; its MainView's settings are applied to it and its clicks and keys are
// passed on to that view.
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        private readonly ControlNavigator _embeddedNavigator = new ControlNavigator();
        private readonly List<BaseView> _viewCollection = new List<BaseView>();
        private BaseView _mainView;

        public GridControl()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        public ControlNavigator EmbeddedNavigator
        {
            get { return _embeddedNavigator; }
        }

        public List<BaseView> ViewCollection
        {
            get { return _viewCollection; }
        }

        public BaseView MainView
        {
            get { return _mainView; }
            set
            {
                _mainView = value;
                if (IsHandleCreated && value != null)
                {
                    value.ApplyTo(this);
                }
            }
        }

        /// <summary>
        /// View options reach the grid only here and when MainView is set; changing a view's
        /// options later has no effect, unlike DevExpress, which applies them at once.
        /// </summary>
        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            if (_mainView != null)
            {
                _mainView.ApplyTo(this);
            }
        }

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            if (_mainView != null)
            {
                _mainView.RaiseClick(e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (_mainView != null)
            {
                _mainView.RaiseKeyDown(e);
            }
        }
    }
}
