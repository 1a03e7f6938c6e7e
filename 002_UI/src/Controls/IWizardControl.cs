/*
 * Defines the contract a wizard host exposes to its pages: navigation buttons, the description
 * label, current step and setup action, bootstrapper data, user selections, Next/Back events, and
 * Finish and InitSettings.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Windows.Forms;

namespace UI.Controls
{
    /// <summary>
    /// Members take implicit values 0 through 3 in declared order.
    /// </summary>
    public enum ShedulerServiceCommand
    {
        Start,
        Stop,
        Install,
        Uninstall
    }

    public interface IWizardControl
    {
        Label Description
        { get; }

        ButtonWrapper Cancel
        { get; }

        ButtonWrapper Next
        { get; }

        ButtonWrapper Back
        { get; }

        /// <summary>
        /// Step and action are both settable, so pages can redirect the wizard.
        /// </summary>
        StepType CurrentStepType
        { get; set; }

        SetupActions CurrentAction
        { get; set; }

        BootstrapperApplication Bootstrapper
        { get; }

        BootstrapperData AppData
        { get; }

        ProductFinder FoundProduct
        { get; }

        string BasePath { get; set; }

        bool InstallComponentsResult { get; set; }

        object SelectedRepl { get; set; }

        BackupStructure SelectedBackup { get; set; }

        string BuildType { get; }

        bool IsBaseGoNext { get; set; }

        event EventHandler NextClick;

        event EventHandler BackClick;

        void Finish();


        void InitSettings();
    }
}
