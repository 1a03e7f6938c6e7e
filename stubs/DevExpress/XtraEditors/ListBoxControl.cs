// Stands in for DevExpress.XtraEditors.ListBoxControl (DevExpress, commercial): a WinForms list box;
// BeginInit/EndInit hold its layout back while it is set up.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class ListBoxControl : ListBox, ISupportInitialize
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
