// Stands in for DevExpress.Utils.DefaultBoolean (DevExpress, commercial): a setting that is on, off
// or left to the control's default.
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
