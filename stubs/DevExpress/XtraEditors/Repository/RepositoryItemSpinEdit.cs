// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit (DevExpress, commercial): the
// range of a SpinEdit, kept by the WinForms NumericUpDown beneath.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        private readonly SpinEdit _owner;

        public RepositoryItemSpinEdit(SpinEdit owner)
        {
            _owner = owner;
        }

        public decimal MinValue
        {
            get { return _owner.Minimum; }
            set { _owner.Minimum = value; }
        }

        public decimal MaxValue
        {
            get { return _owner.Maximum; }
            set { _owner.Maximum = value; }
        }
    }
}
