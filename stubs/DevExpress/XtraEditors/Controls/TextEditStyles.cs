// Stands in for DevExpress.XtraEditors.Controls.TextEditStyles (DevExpress, commercial): whether the
// text of a drop-down editor can be typed in (DisableTextEditor: only picked from the list).
namespace DevExpress.XtraEditors.Controls
{
    public enum TextEditStyles
    {
        Standard,
        DisableTextEditor
    }
}
