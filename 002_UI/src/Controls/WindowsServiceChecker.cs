/*
 * A user control that checks the proposed service name on every edit against the names of the
 * installed Windows services. It shows the result through an ErrorProvider and reports it through
 * IsValid and ValidationChanged. Init loads the saved name from SheduleSettings, and
 * CollectSettings writes the trimmed text back.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using OBMETRO.SharedInterfaces.Realization;

namespace UI.Controls
{
    /// <summary>
    /// Asks the name under which the copy's scheduler service is registered; the name is valid when
    /// it is not empty and no other Windows service already has it.
    /// </summary>
    public class WindowsServiceChecker : UserControl
    {
        private IWizardControl _wizard;
        private readonly Label lblServiceName = new Label();
        private readonly TextBox txtServiceName = new TextBox { Name = "txtServiceName" };
        private readonly ErrorProvider epServiceName = new ErrorProvider();

        public bool IsValid { get; set; }

        public event EventHandler ValidationChanged;

        public WindowsServiceChecker()
        {
            lblServiceName.Text = "Имя службы «ST - Репликации»:";
            lblServiceName.AutoSize = true;
            lblServiceName.Location = new System.Drawing.Point(0, 6);
            txtServiceName.Location = new System.Drawing.Point(0, 26);
            txtServiceName.Width = 300;
            // Each edit runs Check, so ValidationChanged fires on every keystroke, whether or not
            // IsValid changed.
            txtServiceName.TextChanged += (s, e) => Check();
            epServiceName.ContainerControl = this;
            Controls.Add(lblServiceName);
            Controls.Add(txtServiceName);
        }

        public void Init(IWizardControl wizard)
        {
            _wizard = wizard;
            txtServiceName.Text = SheduleSettings.Instance.ServiceName;
            // Setting Text to the value it already holds raises no TextChanged, so Check is called
            // here to compute IsValid in that case too.
            Check();
        }

        public void CollectSettings()
        {
            SheduleSettings.Instance.ServiceName = txtServiceName.Text.Trim();
        }

        private void Check()
        {
            // The text is trimmed, so a name made only of spaces counts as empty.
            string name = txtServiceName.Text.Trim();
            string[] services;
            try
            {
                services = ServiceController.GetServices().Select(s => s.ServiceName).ToArray();
            }
            catch (NotImplementedException)
            {
                // No service manager to ask: no name can be taken.
                services = new string[0];
            }

            if (string.IsNullOrEmpty(name))
                epServiceName.SetError(txtServiceName, "Укажите имя службы.");
            else if (services.Any(s => s.Equals(name, StringComparison.OrdinalIgnoreCase)))
                epServiceName.SetError(txtServiceName, "Служба с таким именем уже есть.");
            else
                epServiceName.Clear();

            // IsValid is read from the error the provider shows, so the two cannot disagree.
            IsValid = string.IsNullOrEmpty(epServiceName.GetError(txtServiceName));
            if (ValidationChanged != null)
                ValidationChanged(this, EventArgs.Empty);
        }
    }
}
