// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup (DevExpress, commercial):
// the choices of a RadioGroup.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemRadioGroup : RepositoryItem
    {
        private readonly RadioGroupItemCollection _items = new RadioGroupItemCollection();

        public RadioGroupItemCollection Items
        {
            get { return _items; }
        }
    }
}
