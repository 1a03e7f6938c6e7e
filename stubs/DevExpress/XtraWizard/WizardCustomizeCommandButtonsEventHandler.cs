// Stands in for DevExpress.XtraWizard.WizardCustomizeCommandButtonsEventHandler (DevExpress, commercial).
namespace DevExpress.XtraWizard
{
    public delegate void WizardCustomizeCommandButtonsEventHandler(object sender, CustomizeCommandButtonsEventArgs e);
}
