// Stands in for DevExpress.XtraEditors.Mask.MaskProperties (DevExpress, commercial): the input mask
// of an editor ("d": whole numbers).
namespace DevExpress.XtraEditors.Mask
{
    public class MaskProperties
    {
        public string EditMask { get; set; }
    }
}
