/*
 * A wizard page that decides how the shared scheduler settings connect to the accounting system:
 * apply the entered settings, leave them as they are, or clear them. On Load the controls are
 * filled from the SheduleSettings singleton and from per-version database lists, then the last
 * used connection, if any, overrides those defaults. The selection handlers show only the panel
 * for the chosen version: a database login for 8.1 and 8.2, or a message queue for 7.7. When the
 * wizard asks, CollectSettings writes the chosen values back into the shared singleton, storing
 * timeouts as seconds while the form shows minutes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using OBMETRO.SharedInterfaces.Realization;
using System.IO;

namespace UI.Controls
{
    public partial class AccountSystemControl : WizardPage
    {
        /// <summary>
        /// Key passed to ResourcesManager to look up the display text of each version entry in
        /// cmbASType.
        /// </summary>
        public const string LocalizationObject = "wizard_MtSyncForm";
       
        /// <summary>
        /// Shared settings object, assigned only in InitASConnectionSettings during Load, so
        /// CollectSettings and spinTimeoutAS_Leave depend on Load having run first.
        /// </summary>
        private SheduleSettings _shedulerSettings;
        /// <summary>
        /// Databases found for each server version; their counts decide which versions cmbASType
        /// offers and which last used settings can be restored.
        /// </summary>
        private List<ASDbConnectionSettings> _db_8_1_ConnSettings;
        private List<ASDbConnectionSettings> _db_8_2_ConnSettings;

        public AccountSystemControl(IWizardControl control) : base(control)
        {
            InitializeComponent();
        }

        /// <summary>
        /// In DemoDirect the login fields are hidden because GetASConnSettings then always sends
        /// the user "ST". UserNameTextChanged sets the initial Next and Back state; with no
        /// database selected it just enables both buttons.
        /// </summary>
        public override void Init()
        {
            base.Init();
            _wizard.Next.Text = "Далее";
            if (_wizard.CurrentStepType == StepType.DemoDirect)
            {
                txtUserName.Visible = false;
                txtPassword.Visible = false;
                lblUserName.Visible = false;
                lblPassword.Visible = false;
            }
            UserNameTextChanged();
        }

        public override string NavigationName
        {
            get { return "Настройка соединения с УС"; }
        }

        private void InitASConnectionSettings()
        {
            txtUserName.CausesValidation = true;
            txtQueuePath.CausesValidation = true;

            _shedulerSettings = SheduleSettings.Instance;

            FillControlsWithASConnectionSettings();

            // Only "2.0" selects MT 2; "3.0" and any other value, including an empty one, selects
            // MT 3.
            switch (_shedulerSettings.MTVersion)
            {
                case "2.0":
                    rb_MT2.Checked = true;
                    break;
                case "3.0":
                default:
                    rb_MT3.Checked = true;
                    break;
            }
            
            // Items appear in insertion order, so UseSettings is first and selected by default.
            // The handler is attached after binding, so the binding's own selection does not
            // trigger it.
            var dataSource = new Dictionary<SettingsAction, string>();
            dataSource.Add(SettingsAction.UseSettings, "Использовать указанные настройки");
            dataSource.Add(SettingsAction.DoNothing, "Не менять настройки");
            dataSource.Add(SettingsAction.ClearSettings, "Нет связи с УС");
            cmbSettinsAction.DataSource = new BindingSource(dataSource, null);
            cmbSettinsAction.DisplayMember = "Value";
            cmbSettinsAction.ValueMember = "Key";
            cmbSettinsAction.SelectedIndexChanged += cmbSettinsAction_SelectedIndexChanged;
            // Default login; LoadDefOrLastDbSettings replaces it with the last used user when one
            // is stored.
            txtUserName.Text = "ST";
            // Binding has already selected index 0 before the handler was attached; stepping
            // through -1 and back to 0 raises SelectedIndexChanged, so the panels for the first
            // listed version are shown.
            cmbASType.SelectedIndex = -1;
            cmbASType.SelectedIndex = 0;
            txtQueuePath.Text = _shedulerSettings.QueuePath;
            spinTimeoutQueue.Minimum = 1;
            spinTimeoutQueue.Maximum = 1000;
            // Stored seconds are shown as minutes, e.g. 300 s becomes 5. The range is set before
            // the value because NumericUpDown rejects a Value outside Minimum..Maximum, so only 60
            // to 60000 seconds can be loaded.
            spinTimeoutQueue.Value = Convert.ToDecimal(TimeSpan.FromSeconds(_shedulerSettings.QueueTimeout).TotalMinutes);
            spinTimeoutAS.Minimum = 1;
            spinTimeoutAS.Maximum = 1000;
            spinTimeoutAS.Value = Convert.ToDecimal(TimeSpan.FromSeconds(_shedulerSettings.TimeoutASexchange).TotalMinutes);
        }

        private void FillControlsWithASConnectionSettings()
        {
            // A version's list must be filled before its entry is added below and before
            // cmbASType_SelectedIndexChanged binds it to cmbDbSettings.
            _db_8_1_ConnSettings = AccountSystemUtils.GetDbListByServer(AccountSystemVersion.V_8_1);
            _db_8_2_ConnSettings = AccountSystemUtils.GetDbListByServer(AccountSystemVersion.V_8_2);
            if (_db_8_1_ConnSettings.Count > 0 || _db_8_2_ConnSettings.Count > 0)
            {
                AccountSystemUtils.SetRegKey();
            }

            // 8.1 and 8.2 are offered only when databases were found for them, while 7.7 is always
            // added last, so the list is never empty. Index 0 is 8.1 if present, otherwise 8.2,
            // otherwise 7.7.
            var dataSource = new Dictionary<AccountSystemVersion, string>();

            if (_db_8_1_ConnSettings.Count > 0)
            {
                dataSource.Add(AccountSystemVersion.V_8_1, ResourcesManager.Instance().GetMember(LocalizationObject, "AccountSystemVersion_V_8_1", true));
            }
            if (_db_8_2_ConnSettings.Count > 0)
            {
                dataSource.Add(AccountSystemVersion.V_8_2, ResourcesManager.Instance().GetMember(LocalizationObject, "AccountSystemVersion_V_8_2", true));
            }
            dataSource.Add(AccountSystemVersion.V_7_7, ResourcesManager.Instance().GetMember(LocalizationObject, "AccountSystemVersion_V_7_7", true));
            
            cmbASType.DataSource = new BindingSource(dataSource, null);
            cmbASType.DisplayMember = "Value";
            cmbASType.ValueMember = "Key";
            cmbASType.SelectedIndexChanged += cmbASType_SelectedIndexChanged;

            // Defaults the configuration choice to UT 11 when neither radio button is set.
            if (!rbUT_11.Checked && !rbUT_10_3.Checked)
            {
                rbUT_11.Checked = true;
            }
        }

        /// <summary>
        /// DoNothing returns before anything is written, so even MTVersion stays unchanged.
        /// ClearSettings empties both paths but keeps the stored timeouts. For 8.x an exchange file
        /// is written and its path stored, e.g. 5 minutes becomes 300 seconds. For 7.7 the queue
        /// path and its timeout are stored and the exchange path is cleared.
        /// </summary>
        public override void CollectSettings()
        {
            if ((SettingsAction)cmbSettinsAction.SelectedValue == SettingsAction.DoNothing)
            {
                return;
            }
            if ((SettingsAction)cmbSettinsAction.SelectedValue == SettingsAction.ClearSettings)
            {
                _shedulerSettings.PathASexchange = string.Empty;
                _shedulerSettings.QueuePath = string.Empty;
            }
            else if ((AccountSystemVersion)cmbASType.SelectedValue == AccountSystemVersion.V_8_1 || (AccountSystemVersion)cmbASType.SelectedValue == AccountSystemVersion.V_8_2)
            {
                AccountSystemUtils.CreateExchangeFile(GetASConnSettings());
                _shedulerSettings.PathASexchange = AccountSystemUtils._exchangeFile;
                _shedulerSettings.QueuePath = string.Empty;
                _shedulerSettings.TimeoutASexchange = (int)TimeSpan.FromMinutes(Convert.ToDouble(spinTimeoutAS.Value)).TotalSeconds;
            }
            else if ((AccountSystemVersion)cmbASType.SelectedValue == AccountSystemVersion.V_7_7)
            {
                _shedulerSettings.QueuePath = txtQueuePath.Text;
                _shedulerSettings.QueueTimeout = (int)TimeSpan.FromMinutes(Convert.ToDouble(spinTimeoutQueue.Value)).TotalSeconds;
                _shedulerSettings.PathASexchange = string.Empty;
            }

            // Runs for every action except DoNothing, including ClearSettings.
            if (rb_MT2.Checked)
            {
                _shedulerSettings.MTVersion = "2.0";
            }
            else if(rb_MT3.Checked)
            {
                _shedulerSettings.MTVersion = "3.0";
            }
        }

        /// <summary>
        /// Does nothing when no last settings exist or when no 8.x databases were found at all, so
        /// a stored 7.7 choice is restored only if some 8.x database also exists. A version is
        /// reselected only if it is still available; 7.7 also needs a stored queue path. Otherwise
        /// the action falls back to DoNothing. Setting SelectedValue raises the selection handlers,
        /// which swap the visible panels.
        /// </summary>
        private void LoadDefOrLastDbSettings()
        {
            var lastUsedSettings = AccountSystemUtils.GetLastSettings();
            if (lastUsedSettings == null)
            {
                return;
            }
            if (_db_8_1_ConnSettings.Count == 0 && _db_8_2_ConnSettings.Count == 0)
            {
                return;
            }

            if (lastUsedSettings.ServerVersion == AccountSystemVersion.V_8_1 && _db_8_1_ConnSettings.Count > 0)
            {
                cmbASType.SelectedValue = AccountSystemVersion.V_8_1;
            }
            else if (lastUsedSettings.ServerVersion == AccountSystemVersion.V_8_2 && _db_8_2_ConnSettings.Count > 0)
            {
                cmbASType.SelectedValue = AccountSystemVersion.V_8_2;
            }
            else if (lastUsedSettings.ServerVersion == AccountSystemVersion.V_7_7 && !string.IsNullOrEmpty(_shedulerSettings.QueuePath))
            {
                cmbASType.SelectedValue = AccountSystemVersion.V_7_7;
            }
            else
            {
                cmbSettinsAction.SelectedValue = SettingsAction.DoNothing;
            }

            // The login and password are restored whichever branch ran above, and an empty stored
            // user becomes "ST".
            txtUserName.Text = string.IsNullOrEmpty(lastUsedSettings.User) ? "ST" : lastUsedSettings.User;
            txtPassword.Text = lastUsedSettings.Password;
            // The configuration choice is restored only for 8.2, the only version that shows it.
            if (lastUsedSettings.ServerVersion == AccountSystemVersion.V_8_2)
            {
                if (lastUsedSettings.TMVersion == TradeManagementVersion.V_11)
                {
                    rbUT_11.Checked = true;
                }
                else
                {
                    rbUT_10_3.Checked = true;
                }
            }
        }
        
        private void btnCheckASConnection_Click(object sender, EventArgs e)
        {
            // Tests the values currently on the form, built the same way CollectSettings builds
            // them.
            AccountSystemUtils.RunCheckConnection(GetASConnSettings());
        }

        /// <summary>
        /// The entry is looked up by the name shown in cmbDbSettings, ignoring case, and then given
        /// the configuration, user and password from the form. Returns null for 7.7, which has no
        /// database entry.
        /// </summary>
        private ASDbConnectionSettings GetASConnSettings()
        {
            ASDbConnectionSettings connSets;

            if ((AccountSystemVersion)cmbASType.SelectedValue == AccountSystemVersion.V_8_1)
            {
                connSets = _db_8_1_ConnSettings.Find(s => s.Name.Equals(cmbDbSettings.SelectedItem.ToString(), StringComparison.OrdinalIgnoreCase));
                // The 8.1 edition has no configuration choice and always gets V_10_3.
                connSets.TMVersion = TradeManagementVersion.V_10_3;
            }
            else if ((AccountSystemVersion)cmbASType.SelectedValue == AccountSystemVersion.V_8_2)
            {
                connSets = _db_8_2_ConnSettings.Find(s => s.Name.Equals(cmbDbSettings.SelectedItem.ToString(), StringComparison.OrdinalIgnoreCase));
                connSets.TMVersion = rbUT_11.Checked ? TradeManagementVersion.V_11 : TradeManagementVersion.V_10_3;
            }
            else
            {
                return null;
            }

            // In DemoDirect the hidden login box is ignored and the user is always "ST"; otherwise
            // surrounding spaces are trimmed.
            if (_wizard.CurrentStepType != StepType.DemoDirect)
            {
                connSets.User = txtUserName.Text.Trim();
            }
            else
            {
                connSets.User = "ST";
            }
            connSets.Password = txtPassword.Text;
            return connSets;
        }

        /// <summary>
        /// Initialisation must come first so the lists exist and the handlers are attached; the
        /// last settings then override those defaults.
        /// </summary>
        private void AccountSystemControl_Load(object sender, EventArgs e)
        {
            InitASConnectionSettings();
            LoadDefOrLastDbSettings();
        }

        private void txtUserName_TextChanged(object sender, EventArgs e)
        {
            UserNameTextChanged();
        }

        /// <summary>
        /// Next is blocked only when a database is selected, the login is empty and an 8.x version
        /// is chosen. Every other case clears all error marks and enables Next and Back.
        /// </summary>
        private void UserNameTextChanged()
        {
            if (cmbDbSettings.SelectedItem != null && string.IsNullOrEmpty(txtUserName.Text))
            {
                if ((AccountSystemVersion)cmbASType.SelectedValue == AccountSystemVersion.V_8_1 ||
                    (AccountSystemVersion)cmbASType.SelectedValue == AccountSystemVersion.V_8_2)
                {
                    errorProvider1.SetError(txtUserName, "Логин должен быть заполнен");
                    _wizard.Next.Enabled = false;
                    return;
                }
            }
            errorProvider1.Clear();
            _wizard.Next.Enabled = true;
            _wizard.Back.Enabled = true;
        }

        private void spinTimeoutAS_Leave(object sender, EventArgs e)
        {
            // If the field is left blank, the stored value is shown again in minutes, e.g. 600
            // seconds gives "10".
            if (string.IsNullOrEmpty(spinTimeoutAS.Text))
            {
                spinTimeoutAS.Text = TimeSpan.FromSeconds(_shedulerSettings.TimeoutASexchange).TotalMinutes.ToString();
            }
        }

        /// <summary>
        /// Shared KeyUp handler for both timeout spinners; it clamps a value above Maximum back to
        /// Maximum.
        /// </summary>
        private void spinTimeout_KeyUp(object sender, KeyEventArgs e)
        {
            var spin = (NumericUpDown)sender;
            if (spin.Value > spin.Maximum)
            {
                spin.Value = spin.Maximum;
            }
        }

        private void cmbDbSettings_TextChanged(object sender, EventArgs e)
        {
            // The connection check is enabled only while a database name is shown.
            if (string.IsNullOrEmpty(cmbDbSettings.Text))
            {
                btnCheckASConnection.Enabled = false;
            }
            else
            {
                btnCheckASConnection.Enabled = true;
            }
        }

        private void cmbASType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips calls made while the data source is being bound, when the selected value is
            // not yet the version key. It is also called directly with null arguments from
            // cmbSettinsAction_SelectedIndexChanged.
            if (cmbASType.SelectedItem == null || cmbASType.SelectedValue.GetType() != typeof(AccountSystemVersion))
            {
                return;
            }
            
            if ((AccountSystemVersion)cmbASType.SelectedValue == AccountSystemVersion.V_8_1)
            {
                cmbDbSettings.DataSource = _db_8_1_ConnSettings;
                tlpDbConnection.Visible = true;
                // The configuration panel stays hidden for 8.1 because GetASConnSettings always
                // assigns V_10_3 there.
                pnlUT.Visible = false;

                tlpQueueSettings.Visible = false;
                btnCheckASConnection.Visible = true;

                txtUserName.CausesValidation = true;
                txtQueuePath.CausesValidation = false;
            }
            else if ((AccountSystemVersion)cmbASType.SelectedValue == AccountSystemVersion.V_8_2)
            {
                cmbDbSettings.DataSource = _db_8_2_ConnSettings;
                tlpDbConnection.Visible = true;
                pnlUT.Visible = true;
                
                tlpQueueSettings.Visible = false;
                btnCheckASConnection.Visible = true;

                txtUserName.CausesValidation = true;
                txtQueuePath.CausesValidation = false;
            }
            else if ((AccountSystemVersion)cmbASType.SelectedValue == AccountSystemVersion.V_7_7)
            {
                // cmbDbSettings keeps its previous list here; only the visible panels and
                // validation flags change.
                tlpDbConnection.Visible = false;
                tlpQueueSettings.Visible = true;
                btnCheckASConnection.Visible = false;
                pnlUT.Visible = false;
                
                txtUserName.CausesValidation = false;
                txtQueuePath.CausesValidation = true;
            }
        }

        private void cmbSettinsAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Re-running the version handler restores the panels for the currently selected
            // version.
            if ((SettingsAction)cmbSettinsAction.SelectedValue == SettingsAction.UseSettings)
            {
                cmbASType.Visible = true;
                cmbASType_SelectedIndexChanged(null, null);
            }
            else
            {
                // Any other action hides every connection panel and turns off validation for both
                // text boxes.
                cmbASType.Visible = false;
                tlpDbConnection.Visible = false;
                tlpQueueSettings.Visible = false;
                btnCheckASConnection.Visible = false;
                pnlUT.Visible = false;

                txtUserName.CausesValidation = false;
                txtQueuePath.CausesValidation = false;
            }
        }

        private void btnMTSheduleConfig_Click(object sender, EventArgs e)
        {
            // The wizard form is hidden while a batch script from the wizard base path runs in a
            // hidden window. WaitForExit blocks the UI thread until the script ends, and only then
            // is the form shown again.
            this.FindForm().Hide();
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    WorkingDirectory = Path.GetFullPath(_wizard.BasePath), 
                    FileName = "_obmetroSheduleMt3.bat", 
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                }
            };
            process.Start();
            process.WaitForExit();
            this.FindForm().Show();
        }
    }
}
