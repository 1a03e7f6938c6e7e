// Stands in for DevExpress.XtraEditors.SimpleButton (DevExpress, commercial): a WinForms button that
// shows ToolTip through a WinForms tool tip.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class SimpleButton : Button
    {
        private ToolTip _toolTip;
        private string _toolTipText = string.Empty;

        public string ToolTip
        {
            get { return _toolTipText; }
            set
            {
                _toolTipText = value ?? string.Empty;
                if (_toolTip == null)
                {
                    _toolTip = new ToolTip();
                }
                _toolTip.SetToolTip(this, _toolTipText);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _toolTip != null)
            {
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
