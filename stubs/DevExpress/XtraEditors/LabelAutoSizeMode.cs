// Stands in for DevExpress.XtraEditors.LabelAutoSizeMode (DevExpress, commercial): the direction in
// which a LabelControl grows to fit its text.
namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode
    {
        Default,
        None,
        Horizontal,
        Vertical
    }
}
