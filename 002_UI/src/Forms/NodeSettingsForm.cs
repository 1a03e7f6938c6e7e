using System.Collections.Generic;
using System.Windows.Forms;
using OBMETRO.SharedInterfaces.Realization;
using UI.Controls;

namespace UI.Forms
{
    /// <summary>
    /// Dialog around the distributor settings page: opens on the settings of one node and, after
    /// OK, writes them to each chosen distributor.
    /// </summary>
    public class NodeSettingsForm : Form
    {
        private readonly NodeSettingsControl _control;

        public NodeSettingsForm(IWizardControl wizard)
        {
            Text = "Настройки дистрибьюторов";
            _control = new NodeSettingsControl(wizard) { Dock = DockStyle.Fill };
            Button ok = new Button { Text = "Принять", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(_control);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(_control.Width, _control.Height + ok.Height + cancel.Height);
        }

        public NodeSettings NodeSettings
        {
            get { return _control.NodeSettings; }
        }

        /// <summary>
        /// Fills the page from the node's transport settings and the schedule rules chosen so far.
        /// </summary>
        public void InitSettings(long nodeId, Dictionary<string, string> scheduleRules, bool isMultipleDistr)
        {
            SyncTransportSettings settings = Settings.Instance<SyncTransportSettings>(nodeId, DEMode.None);
            NodeSettings.Path = settings.Path;
            NodeSettings.DataFormat = settings.DataFormat;
            NodeSettings.SyncDateFormat = settings.SyncDateFormat;
            NodeSettings.DecimalSeparator = settings.DecimalSeparator;
            NodeSettings.ScheduleRules = scheduleRules;
            _control.RefreshSetting(isMultipleDistr);
        }

        public void SaveForDistr(long distrId)
        {
            _control.SaveForDistr(distrId);
        }
    }
}
