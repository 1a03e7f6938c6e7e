// Stands in for DevExpress.XtraWizard.BaseWizardPage (DevExpress, commercial): one page of a
// WizardControl, a WinForms container whose Text is the title the wizard's header shows.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraWizard
{
    public class BaseWizardPage : ContainerControl
    {
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            OnHeaderChanged();
        }

        protected void OnHeaderChanged()
        {
            WizardControl wizard = Parent as WizardControl;
            if (wizard != null)
            {
                wizard.UpdateHeader();
            }
        }
    }
}
