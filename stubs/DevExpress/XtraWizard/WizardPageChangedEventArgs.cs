// Stands in for DevExpress.XtraWizard.WizardPageChangedEventArgs (DevExpress, commercial): the page a
// WizardControl now shows.
using System;

namespace DevExpress.XtraWizard
{
    public class WizardPageChangedEventArgs : EventArgs
    {
        public WizardPageChangedEventArgs(BaseWizardPage page)
        {
            Page = page;
        }

        public BaseWizardPage Page { get; private set; }
    }
}
