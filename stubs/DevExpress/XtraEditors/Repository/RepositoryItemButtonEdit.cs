// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit (DevExpress, commercial):
// the settings of an editor with buttons.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private readonly EditorButtonCollection _buttons = new EditorButtonCollection();

        public EditorButtonCollection Buttons
        {
            get { return _buttons; }
        }
    }
}
