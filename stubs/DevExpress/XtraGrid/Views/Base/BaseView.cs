// Stands in for DevExpress.XtraGrid.Views.Base.BaseView (DevExpress, commercial): a view of a
// GridControl's rows; it raises the clicks and keys the grid receives.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        public event EventHandler Click;

        public event KeyEventHandler KeyDown;

        public GridControl GridControl { get; set; }

        public string Name { get; set; }

        /// <summary>Applies the view's settings to the grid that shows it.</summary>
        internal virtual void ApplyTo(GridControl grid)
        {
        }

        internal void RaiseClick(EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }

        internal void RaiseKeyDown(KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
