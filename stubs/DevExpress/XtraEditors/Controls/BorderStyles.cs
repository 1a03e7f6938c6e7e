// Stands in for DevExpress.XtraEditors.Controls.BorderStyles (DevExpress, commercial).
namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        NoBorder,
        Simple
    }
}
