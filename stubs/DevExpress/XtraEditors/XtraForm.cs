// Stands in for DevExpress.XtraEditors.XtraForm (DevExpress, commercial): a plain WinForms form.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }
}
