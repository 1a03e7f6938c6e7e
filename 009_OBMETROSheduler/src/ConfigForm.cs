/*
 * Shows the scheduler settings for editing and saves them only when OK is pressed. The property
 * grid is given a SheduleSettingsWrapper over the same SheduleSettings object that ok_Click later
 * saves. Cancel closes the dialog with DialogResult.Cancel and makes no call to Save.
 */
using System;
using System.Windows.Forms;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// The settings of the scheduler (/c) in a property grid; OK saves them to the service's
    /// .config.
    /// </summary>
    public class ConfigForm : Form
    {
        private readonly SheduleSettings _settings;
        private readonly PropertyGrid _propertyGrid = new PropertyGrid();
        private readonly Button _ok = new Button();
        private readonly Button _cancel = new Button();

        public ConfigForm(SheduleSettings settings)
        {
            _settings = settings;
            Text = "Настройки планировщика";
            Width = 500;
            Height = 600;
            StartPosition = FormStartPosition.CenterScreen;
            _propertyGrid.Dock = DockStyle.Fill;
            _propertyGrid.SelectedObject = new SheduleSettingsWrapper(settings, "obmetro_Sheduler");
            _ok.Text = "OK";
            _ok.Dock = DockStyle.Right;
            _ok.Click += ok_Click;
            _cancel.Text = "Отмена";
            _cancel.Dock = DockStyle.Right;
            _cancel.DialogResult = DialogResult.Cancel;
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(_ok);
            buttons.Controls.Add(_cancel);
            // The grid (Fill) is added before the button panel (Bottom). WinForms docks the
            // control added last first, so the panel takes its 30 pixels at the bottom and the
            // grid fills what is left.
            Controls.Add(_propertyGrid);
            Controls.Add(buttons);
            AcceptButton = _ok;
            CancelButton = _cancel;
        }

        /// <summary>
        /// The dialog closes with OK only after Save succeeds. On failure it shows the localized
        /// error with the service config file name and stays open, so the user can retry or cancel.
        /// </summary>
        private void ok_Click(object sender, EventArgs e)
        {
            if (_settings.Save())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
                MessageBox.Show(String.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "FileSavingError", true), SheduleSettings.SERVICE_CONFIG_FILE_NAME),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
