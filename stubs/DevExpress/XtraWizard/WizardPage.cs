// Stands in for DevExpress.XtraWizard.WizardPage (DevExpress, commercial): a wizard page whose
// DescriptionText the header shows under its title.
namespace DevExpress.XtraWizard
{
    public class WizardPage : BaseWizardPage
    {
        private string _descriptionText = string.Empty;

        public string DescriptionText
        {
            get { return _descriptionText; }
            set
            {
                _descriptionText = value ?? string.Empty;
                OnHeaderChanged();
            }
        }
    }
}
