// Stands in for DevExpress.XtraWizard.WizardPageChangedEventHandler (DevExpress, commercial).
namespace DevExpress.XtraWizard
{
    public delegate void WizardPageChangedEventHandler(object sender, WizardPageChangedEventArgs e);
}
