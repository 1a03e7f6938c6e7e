// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemTextEdit (DevExpress, commercial): the
// settings of a TextEdit.
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit : RepositoryItem
    {
        private readonly MaskProperties _mask = new MaskProperties();

        public MaskProperties Mask
        {
            get { return _mask; }
        }
    }
}
