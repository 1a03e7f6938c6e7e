// Stands in for DevExpress.XtraEditors.Controls.ButtonPredefines (DevExpress, commercial): the kind
// of an editor button.
namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines
    {
        Ellipsis,
        Combo
    }
}
