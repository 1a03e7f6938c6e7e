// Stands in for DevExpress.XtraEditors.PanelControl (DevExpress, commercial): a WinForms panel;
// BeginInit/EndInit hold its layout back while it is set up.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }
    }
}
