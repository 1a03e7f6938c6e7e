// Stands in for DevExpress.XtraEditors.RadioGroup (DevExpress, commercial): a WinForms panel with one
// radio button per item of Properties.Items; EditValue is the chosen item's value.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class RadioGroup : Panel
    {
        private readonly RepositoryItemRadioGroup _properties = new RepositoryItemRadioGroup();
        private int _selectedIndex = -1;

        public RadioGroup()
        {
            _properties.Items.Changed += (sender, e) => CreateButtons();
        }

        public RepositoryItemRadioGroup Properties
        {
            get { return _properties; }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value >= 0 && value < _properties.Items.Count ? value : -1;
                for (int i = 0; i < Controls.Count; i++)
                {
                    ((RadioButton)Controls[i]).Checked = i == _selectedIndex;
                }
            }
        }

        public object EditValue
        {
            get { return _selectedIndex >= 0 ? _properties.Items[_selectedIndex].Value : null; }
            set { SelectedIndex = _properties.Items.GetItemIndexByValue(value); }
        }

        private void CreateButtons()
        {
            Controls.Clear();
            for (int i = 0; i < _properties.Items.Count; i++)
            {
                int index = i;
                RadioButton button = new RadioButton { Text = _properties.Items[i].Description, AutoSize = true, Left = 6, Top = 4 + i * 24, Checked = i == _selectedIndex };
                button.CheckedChanged += (sender, e) =>
                {
                    if (((RadioButton)sender).Checked)
                    {
                        // A click only records the index here, while DevExpress also raises
                        // SelectedIndexChanged and EditValueChanged.
                        _selectedIndex = index;
                    }
                };
                Controls.Add(button);
            }
        }
    }
}
