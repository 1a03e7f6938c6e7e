// Stands in for DevExpress.XtraEditors.TextEdit (DevExpress, commercial): a WinForms text box whose
// EditValue is its text (null stays null until text is typed), which shows ErrorText beside itself
// through an ErrorProvider and ToolTip through a WinForms tool tip.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TextEdit : TextBox
    {
        private RepositoryItemTextEdit _properties;
        private ErrorProvider _errorProvider;
        private ToolTip _toolTip;
        private object _editValue;
        private bool _settingEditValue;
        private string _errorText = string.Empty;
        private string _toolTipText = string.Empty;

        public event EventHandler EditValueChanged;

        public RepositoryItemTextEdit Properties
        {
            get { return _properties ?? (_properties = CreateRepositoryItem()); }
        }

        protected virtual RepositoryItemTextEdit CreateRepositoryItem()
        {
            return new RepositoryItemTextEdit();
        }

        public object EditValue
        {
            get { return _editValue; }
            set
            {
                _settingEditValue = true;
                try
                {
                    _editValue = value;
                    Text = value == null ? string.Empty : value.ToString();
                }
                finally
                {
                    _settingEditValue = false;
                }
            }
        }

        /// <summary>
        /// EditValueChanged comes only from a text change, so setting EditValue to a value with the
        /// same text (null after an empty text, or 5 after "5") raises nothing, unlike DevExpress,
        /// which raises it when EditValue itself changes.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (!_settingEditValue)
            {
                _editValue = Text;
            }
            base.OnTextChanged(e);
            Properties.RaiseEditValueChanged(this, e);
            if (EditValueChanged != null)
            {
                EditValueChanged(this, e);
            }
        }

        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                _errorText = value ?? string.Empty;
                ErrorProvider.SetError(this, _errorText);
            }
        }

        public ErrorIconAlignment ErrorIconAlignment
        {
            get { return ErrorProvider.GetIconAlignment(this); }
            set { ErrorProvider.SetIconAlignment(this, value); }
        }

        /// <summary>The icon shown beside ErrorText; null: the error provider's own.</summary>
        public Image ErrorIcon { get; set; }

        /// <summary>
        /// The provider keeps its own icon, because ErrorIcon is stored but never given to it,
        /// whereas DevExpress shows that image.
        /// </summary>
        private ErrorProvider ErrorProvider
        {
            get { return _errorProvider ?? (_errorProvider = new ErrorProvider()); }
        }

        public string ToolTip
        {
            get { return _toolTipText; }
            set
            {
                _toolTipText = value ?? string.Empty;
                if (_toolTip == null)
                {
                    _toolTip = new ToolTip();
                }
                _toolTip.SetToolTip(this, _toolTipText);
            }
        }

        /// <summary>Validates the value as leaving the editor does: raises Validating, then Validated unless cancelled.</summary>
        public bool DoValidate(PopupCloseMode closeMode)
        {
            CancelEventArgs e = new CancelEventArgs();
            OnValidating(e);
            if (!e.Cancel)
            {
                OnValidated(EventArgs.Empty);
            }
            return !e.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_errorProvider != null)
                {
                    _errorProvider.Dispose();
                }
                if (_toolTip != null)
                {
                    _toolTip.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
