// Stands in for DevExpress.XtraEditors.Controls.RadioGroupItem (DevExpress, commercial): one choice of
// a RadioGroup, a value and the text shown for it.
namespace DevExpress.XtraEditors.Controls
{
    public class RadioGroupItem
    {
        private string _description;

        public RadioGroupItem(object value, string description)
        {
            Value = value;
            _description = description;
        }

        internal RadioGroupItemCollection Owner { get; set; }

        public object Value { get; set; }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                if (Owner != null)
                {
                    Owner.OnChanged();
                }
            }
        }
    }
}
