// Stands in for DevExpress.XtraWizard.CustomizeCommandButtonsEventArgs (DevExpress, commercial): the
// page shown and its command buttons, raised each time the buttons are set up for a page.
using System;

namespace DevExpress.XtraWizard
{
    public class CustomizeCommandButtonsEventArgs : EventArgs
    {
        public CustomizeCommandButtonsEventArgs(BaseWizardPage page, WizardButton prevButton)
        {
            Page = page;
            PrevButton = prevButton;
        }

        public BaseWizardPage Page { get; private set; }

        public WizardButton PrevButton { get; private set; }
    }
}
