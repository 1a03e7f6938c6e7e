// Stands in for DevExpress.XtraEditors.SpinEdit (DevExpress, commercial): a WinForms NumericUpDown
// whose Value and EditValue are brought into the range Properties.MinValue..MaxValue.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class SpinEdit : NumericUpDown
    {
        private readonly RepositoryItemSpinEdit _properties;

        public SpinEdit()
        {
            _properties = new RepositoryItemSpinEdit(this);
        }

        public RepositoryItemSpinEdit Properties
        {
            get { return _properties; }
        }

        public new decimal Value
        {
            get { return base.Value; }
            set { base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        public object EditValue
        {
            get { return Value; }
            set { Value = Convert.ToDecimal(value); }
        }
    }
}
