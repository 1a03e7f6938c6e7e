// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemComboBox (DevExpress, commercial): the
// items and text style of a ComboBoxEdit, kept by the WinForms combo box beneath.
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        private readonly ComboBoxEdit _owner;
        private TextEditStyles _textEditStyle = TextEditStyles.Standard;

        public RepositoryItemComboBox(ComboBoxEdit owner)
        {
            _owner = owner;
        }

        public ComboBox.ObjectCollection Items
        {
            get { return _owner.Items; }
        }

        public TextEditStyles TextEditStyle
        {
            get { return _textEditStyle; }
            set
            {
                _textEditStyle = value;
                _owner.DropDownStyle = value == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            }
        }
    }
}
