// Stands in for DevExpress.XtraEditors.GroupControl (DevExpress, commercial): a WinForms group box
// whose caption is its Text; BeginInit/EndInit hold its layout back while it is set up.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class GroupControl : GroupBox, ISupportInitialize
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
