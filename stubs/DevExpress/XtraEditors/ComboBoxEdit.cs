// Stands in for DevExpress.XtraEditors.ComboBoxEdit (DevExpress, commercial): a WinForms combo box
// whose items and text style are set through Properties.
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ComboBoxEdit : ComboBox
    {
        private readonly RepositoryItemComboBox _properties;

        public ComboBoxEdit()
        {
            _properties = new RepositoryItemComboBox(this);
            AllowHtmlTextInToolTip = DefaultBoolean.Default;
        }

        public RepositoryItemComboBox Properties
        {
            get { return _properties; }
        }

        /// <summary>The tool tip shows plain text only, so this setting changes nothing there.</summary>
        public DefaultBoolean AllowHtmlTextInToolTip { get; set; }
    }
}
