/*
 * A dialog that edits one FtpSettings object in a PropertyGrid, starting from Port 21, Timeout 30
 * and CountAttempts 3. SaveNodeSettings copies those values into the FTPTransportSettings of each
 * distributor it is called for. The dialog has to be closed with OK before those calls, or they
 * change nothing.
 */
using System.Windows.Forms;
using OBMETRO.SharedInterfaces.Realization;
using UI.Controls;

namespace UI.Forms
{
    /// <summary>
    /// Dialog for the FTP exchange parameters of the chosen distributors; the values are written
    /// to each distributor's FTP transport settings only after OK.
    /// </summary>
    public class FTPSettingsForm : Form
    {
        private readonly PropertyGrid _grid = new PropertyGrid { Dock = DockStyle.Fill };
        private FtpSettings _settings = new FtpSettings { Port = 21, Timeout = 30, CountAttempts = 3 };
        private bool _accepted;

        public FTPSettingsForm(IWizardControl wizard)
        {
            Text = "Настройки FTP";
            Button ok = new Button { Text = "Принять", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(_grid);
            Controls.Add(ok);
            AcceptButton = ok;
            // The object is given to the grid on Load, just before the form is shown.
            Load += (s, e) => _grid.SelectedObject = _settings;
            FormClosed += (s, e) =>
            {
                // Any other way of closing, such as the window's close box, leaves _accepted false
                // and keeps the earlier values.
                _accepted = DialogResult == DialogResult.OK;
                if (_accepted)
                    _settings = (FtpSettings)_grid.SelectedObject;
            };
        }

        public void SaveNodeSettings(long distrId)
        {
            if (!_accepted)
                return;
            // Only the fields are assigned here; no Save is called.
            FTPTransportSettings settings = Settings.Instance<FTPTransportSettings>(distrId, DEMode.None);
            settings.Host = _settings.Server;
            settings.ControlPort = _settings.Port;
            settings.User = _settings.User;
            settings.Password = _settings.Password;
            settings.UpDir = _settings.UpDir;
            settings.DownDir = _settings.DownDir;
            settings.Timeout = _settings.Timeout;
            settings.CountAttempts = _settings.CountAttempts;
        }
    }
}
