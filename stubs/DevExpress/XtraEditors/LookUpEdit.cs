// Stands in for DevExpress.XtraEditors.LookUpEdit (DevExpress, commercial): a WinForms drop-down list
// of the rows of Properties.DataSource. EditValue is the ValueMember field of the chosen row; setting
// it chooses the row holding that value (none where no row does) and raises EditValueChanged, after
// EditValueChanging, which may cancel the change.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class LookUpEdit : ComboBox
    {
        private readonly RepositoryItemLookUpEdit _properties;
        private object _editValue;
        private bool _refreshing;

        public LookUpEdit()
        {
            _properties = new RepositoryItemLookUpEdit(this);
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public event EventHandler EditValueChanged;

        public event ChangingEventHandler EditValueChanging;

        internal string NullText { get; set; }

        public RepositoryItemLookUpEdit Properties
        {
            get { return _properties; }
        }

        public object EditValue
        {
            get { return _editValue; }
            set
            {
                if (Equals(_editValue, value))
                {
                    return;
                }
                if (EditValueChanging != null)
                {
                    ChangingEventArgs changing = new ChangingEventArgs(_editValue, value);
                    EditValueChanging(this, changing);
                    if (changing.Cancel)
                    {
                        SelectRowOfEditValue();
                        return;
                    }
                    value = changing.NewValue;
                }
                _editValue = value;
                SelectRowOfEditValue();
                _properties.RaiseEditValueChanged(this, EventArgs.Empty);
                if (EditValueChanged != null)
                {
                    EditValueChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The fieldName field of the chosen row.</summary>
        public object GetColumnValue(string fieldName)
        {
            return _properties.GetDataSourceValue(fieldName, SelectedIndex);
        }

        /// <summary>Fills the list from the data source again and chooses the row of EditValue.</summary>
        internal void RefreshItems()
        {
            if (_properties == null)
            {
                return;
            }
            _refreshing = true;
            try
            {
                Items.Clear();
                foreach (object row in _properties.Rows)
                {
                    Items.Add(_properties.GetDisplayText(row));
                }
            }
            finally
            {
                _refreshing = false;
            }
            SelectRowOfEditValue();
        }

        private void SelectRowOfEditValue()
        {
            _refreshing = true;
            try
            {
                SelectedIndex = _editValue == null ? -1 : _properties.GetDataSourceRowIndex(_properties.ValueMember, _editValue);
            }
            finally
            {
                _refreshing = false;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!_refreshing && _properties != null)
            {
                EditValue = _properties.GetDataSourceValue(_properties.ValueMember, SelectedIndex);
            }
        }
    }
}
