/*
 * Concrete wizard page whose NavigationName is empty, so the base Init sets the wizard description
 * text to empty.
 */
namespace UI.Controls
{
    public class WizardPage : WizardPageAbstract
    {
        public WizardPage()
        {
        }

        public WizardPage(IWizardControl control)
            : base(control)
        {
        }

        public override string NavigationName
        {
            get { return string.Empty; }
        }
    }
}
