/*
 * Keeps one NodeSettings object in step with a wizard page of combo boxes, checkboxes and buttons.
 * Each control's event handler writes its new value into NodeSettings, and RefreshSetting goes the
 * other way, pushing NodeSettings back into the controls. The FTP and ST-transport checkboxes
 * switch each other off. Turning ST transport on disables the standard schedule option.
 * SaveForDistr copies the format fields into the per-distributor SyncTransportSettings and hands
 * FTP values to the FTP form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OBMETRO.SharedInterfaces.Realization;
using System.IO;
using UI.Forms;

namespace UI.Controls
{
    public partial class NodeSettingsControl : WizardPage
    {
        public NodeSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The state shared by every handler here; RefreshSetting reads it and the change handlers
        /// overwrite single fields of it.
        /// </summary>
        public NodeSettings NodeSettings = new NodeSettings();

        private FTPSettingsForm FTPForm;

        public NodeSettingsControl(IWizardControl control)
            : base(control)
        {
            // A single FTP form lives as long as the control, so values entered in it survive
            // reopening and are still there when SaveForDistr saves them.
            FTPForm = new FTPSettingsForm(control);
            InitializeComponent();
        }

        private void BtnInstallPath_Click(object sender, EventArgs e)
        {
            // Only an existing folder seeds the dialog, so a typed but missing path is not used as
            // the start folder.
            if (Directory.Exists(txtInstallPath.Text))
            {
                folderBrowserDialog.SelectedPath = txtInstallPath.Text;
            }
            folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
            if (FolderBrowserLauncher.ShowFolderBrowser(folderBrowserDialog, this) == DialogResult.OK)
            {
                if (!folderBrowserDialog.SelectedPath.Equals(txtInstallPath.Text))
                {
                    txtInstallPath.Text = folderBrowserDialog.SelectedPath;
                }
            }
            // Runs even when the dialog is cancelled, so text typed by hand into txtInstallPath
            // reaches NodeSettings only through this button.
            NodeSettings.Path = txtInstallPath.Text;
        }

        private void NodeSettingsControl_Load(object sender, EventArgs e)
        {
            // When hosted in a SetupWizard the busy cursor goes on the whole wizard window;
            // otherwise it goes only on this control.
            if (_wizard is SetupWizard)
            {
                ((SetupWizard)_wizard).Cursor = Cursors.WaitCursor;
            }
            else
            {
                this.Cursor = Cursors.WaitCursor;
            }
            BindDecimalSeparator();
            if (_wizard is SetupWizard)
            {
                ((SetupWizard)_wizard).Cursor = Cursors.Default;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void cmbDataFormat_SelectedValueChanged(object sender, EventArgs e)
        {
            SyncDataFormat dataFormat;
            // Parsing ignores case, so "XML" or "TXT" map onto SyncDataFormat members of the same
            // name; text that matches no member leaves the previous value in place.
            if (Enum.TryParse(cmbDataFormat.SelectedItem.ToString(), true, out dataFormat))
            {
                NodeSettings.DataFormat = dataFormat;
            }
        }

        private void cmbDecimalSeparator_SelectedValueChanged(object sender, EventArgs e)
        {
            // Any item other than the localized comma text, compared ignoring case, counts as
            // Point.
            NodeSettings.DecimalSeparator = cmbDecimalSeparator.SelectedItem.ToString().Equals(ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "DecimalSeparator_Coma", true), StringComparison.OrdinalIgnoreCase)
                                               ? DecimalSeparator.Comma
                                               : DecimalSeparator.Point;
        }

        private void cmbSyncDateFormat_SelectedValueChanged(object sender, EventArgs e)
        {
            SyncDateFormat syncDateFormat;
            // For example "yyyyMMdd" parses to the SyncDateFormat member of that name; a
            // non-matching entry leaves the setting unchanged.
            if (Enum.TryParse(cmbSyncDateFormat.SelectedItem.ToString(), true, out syncDateFormat))
            {
                NodeSettings.SyncDateFormat = syncDateFormat;
            }
        }

        private void btFtpSettings_Click(object sender, EventArgs e)
        {
            FTPForm.ShowDialog();
        }

        private void BindDecimalSeparator()
        {
            // Filling only an empty list keeps repeated calls from Load and RefreshSetting from
            // adding duplicates; the comma entry is always index 0 and the point entry index 1.
            if (cmbDecimalSeparator.Items.Count == 0)
            {
                cmbDecimalSeparator.Items.Clear();
                cmbDecimalSeparator.Items.Add(ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "DecimalSeparator_Coma", true));
                cmbDecimalSeparator.Items.Add(ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "DecimalSeparator_Point", true));
            }
        }

        public void RefreshSetting(bool isMultipleDistr)
        {
            BindDecimalSeparator();
            txtInstallPath.Text = NodeSettings.Path;
            // Assigning SelectedIndex raises the matching SelectedValueChanged handler, which
            // writes the same value back into NodeSettings.
            cmbDataFormat.SelectedIndex = cmbDataFormat.Items.IndexOf(NodeSettings.DataFormat.ToString());
            cmbDecimalSeparator.SelectedIndex = NodeSettings.DecimalSeparator.Equals(DecimalSeparator.Comma)
                                                    ? cmbDecimalSeparator.Items.IndexOf(ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "DecimalSeparator_Coma", true))
                                                    : cmbDecimalSeparator.Items.IndexOf(ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "DecimalSeparator_Point", true));
            cmbSyncDateFormat.SelectedIndex = cmbSyncDateFormat.Items.IndexOf(NodeSettings.SyncDateFormat.ToString());
            cbAutoImportNewFiles.Checked = NodeSettings.AutoImportNewFiles;
            cbScheduleExchange.Checked = NodeSettings.ScheduleExchange;
            cbStTransport.Checked = NodeSettings.StTransport;
            // Called by hand because setting Checked to its current value raises no
            // CheckedChanged, yet the enabled states and ScheduleExchange must still be made to
            // match.
            cbStTransport_CheckedChanged(cbStTransport, null);
            if (isMultipleDistr)
            {
                // Shown only when several distributors are selected, because the exchange folder
                // then receives one subfolder per distributor number.
                toolTip1.SetToolTip(BtnInstallPath, "В каталоге обмена, который мы выбераем, будут создаваться каталоги с номерами дистрибьюторов!");
                toolTip1.SetToolTip(txtInstallPath, "В каталоге обмена, который мы выбераем, будут создаваться каталоги с номерами дистрибьюторов!");
            }
        }

        private void cbFtp_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking ST transport here raises its own handler, which enables the schedule
            // option again.
            if (cbStTransport.Checked && cbFtp.Checked)
            {
                cbStTransport.Checked = false;
            }
            btFtpSettings.Enabled = cbFtp.Checked;
        }

        private void cbAutoImportNewFiles_CheckedChanged(object sender, EventArgs e)
        {
            NodeSettings.AutoImportNewFiles = cbAutoImportNewFiles.Checked;
            // The rules dialog opens only when the option is switched on, not when it is switched
            // off.
            if (NodeSettings.AutoImportNewFiles)
            {
                ShowScheduleSettingsRulesFrm();
            }
        }

        private void btnStTransport_Click(object sender, EventArgs e)
        {
            if (cbStTransport.Checked)
            {
                ShowScheduleSettingsRulesFrm();
            }
        }

        private void ShowScheduleSettingsRulesFrm()
        {
            var frm = new ScheduleSettingsRulesForm(_wizard.BasePath) { ScheduleRules = NodeSettings.ScheduleRules };
            frm.RefreshRules();
            // The rules are reassigned from the form only when the dialog returns OK.
            if (frm.ShowDialog().Equals(DialogResult.OK))
            {
                NodeSettings.ScheduleRules = frm.ScheduleRules;
            }
        }

        private void cbStTransport_CheckedChanged(object sender, EventArgs e)
        {
            NodeSettings.StTransport = cbStTransport.Checked;
            if (cbStTransport.Checked && cbFtp.Checked)
            {
                cbFtp.Checked = false;
            }
            // ST transport and the standard schedule exclude each other: with ST on,
            // ScheduleExchange is forced false; with it off, the value is taken again from the
            // checkbox.
            if (NodeSettings.StTransport)
            {
                cbScheduleExchange.Enabled = false;
                NodeSettings.ScheduleExchange = false;
                btnStTransport.Enabled = true;
            }
            else
            {
                cbScheduleExchange.Enabled = true;
                NodeSettings.ScheduleExchange = cbScheduleExchange.Checked;
                btnStTransport.Enabled = false;
            }
        }

        private void cbScheduleExchange_CheckedChanged(object sender, EventArgs e)
        {
            NodeSettings.ScheduleExchange = cbScheduleExchange.Checked;
        }

        private void cbAutoExportDocs_CheckedChanged(object sender, EventArgs e)
        {
            NodeSettings.AutoExportDocs = cbAutoExportDocs.Checked;
        }

        internal void SaveForDistr(long distrId)
        {
            // Only the data format, both date formats and the decimal separator go to the
            // distributor's settings. Path, checkbox flags and schedule rules are not written
            // here.
            Settings.Instance<SyncTransportSettings>(distrId, DEMode.None).DataFormat = NodeSettings.DataFormat;
            Settings.Instance<SyncTransportSettings>(distrId, DEMode.None).SyncDateFormat = NodeSettings.SyncDateFormat;
            // The register date format always takes the same value as the sync date format.
            Settings.Instance<SyncTransportSettings>(distrId, DEMode.None).SyncDateFormatForRegisters = NodeSettings.SyncDateFormat;
            Settings.Instance<SyncTransportSettings>(distrId, DEMode.None).DecimalSeparator = NodeSettings.DecimalSeparator;
            FTPForm.SaveNodeSettings(distrId);
        }
    }

    /// <summary>
    /// Holds the values that the wizard page edits. ScheduleRules starts as an empty dictionary
    /// rather than null.
    /// </summary>
    public class NodeSettings
    {
        public SyncDateFormat SyncDateFormat { get; set; }
        public SyncDataFormat DataFormat { get; set; }
        public DecimalSeparator DecimalSeparator { get; set; }
        public string Path { get; set; }
        public bool AutoImportNewFiles { get; set; }
        public bool StTransport { get; set; }
        public bool ScheduleExchange { get; set; }
        public bool AutoExportDocs { get; set; }
        public Dictionary<string, string> ScheduleRules = new Dictionary<string, string>();
    }
}
