using System.Windows.Forms;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(Bootstrapper.SetupApplication))]

namespace Bootstrapper
{
    /// <summary>
    /// The bootstrapper application Burn loads (through BootstrapperCore's factory, which finds it
    /// by the assembly attribute) and runs on its own UI thread.
    /// </summary>
    public class SetupApplication : BootstrapperApplication
    {
        /// <summary>
        /// Shows the wizard until it closes, then tells the engine to quit: 0 when the chosen
        /// action was done, 1602 (cancelled by the user) otherwise.
        /// </summary>
        protected override void Run()
        {
            Application.EnableVisualStyles();
            UI.SetupWizard wizard = new UI.SetupWizard(this);
            Application.Run(wizard);
            Engine.Quit(wizard.InstallComponentsResult ? 0 : 1602);
        }
    }
}
