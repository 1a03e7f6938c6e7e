// Stands in for DevExpress.XtraWizard.WizardButton (DevExpress, commercial): a button in the command
// bar at the bottom of a WizardControl; Location is within that bar.
using DevExpress.XtraEditors;

namespace DevExpress.XtraWizard
{
    public class WizardButton : SimpleButton
    {
        public WizardButton(WizardControl owner)
        {
            owner.CommandBar.Controls.Add(this);
        }
    }
}
