// Stands in for DevExpress.XtraEditors.PopupCloseMode (DevExpress, commercial): how an editor's
// popup was closed.
namespace DevExpress.XtraEditors
{
    public enum PopupCloseMode
    {
        Normal,
        Cancel,
        Immediate
    }
}
