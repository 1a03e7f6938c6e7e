// Stands in for DevExpress.XtraEditors.ControlNavigator (DevExpress, commercial): the grid's
// embedded record navigator, which the parts only name and never show.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class ControlNavigator : Control
    {
    }
}
