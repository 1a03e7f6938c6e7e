/*
 * A wizard page where the user chooses the data exchange folder and, depending on the wizard's
 * current step type, sets a distributor number or opens an external schedule editor. On Load the
 * folder box is filled from an encrypted registry value, or from a default path if that value
 * can't be read. Each change to the box checks that the folder exists and, if it does, writes the
 * path into SyncTransportSettings and SheduleSettings. Paint attaches the handler for the wizard's
 * Next click, and that handler detaches itself, creates the folder and stores the path;
 * CollectSettings saves the distributor number for ReplicationDistr.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Runtime.Serialization.Formatters.Binary;
using OBMETRO.SharedInterfaces.Realization;
using SystemTechnologies.DataExchange;
using System.Diagnostics;
using System.Xml;

namespace UI.Controls
{
    public partial class ExchangeFolderControl : WizardPage
    {
        /// <summary>
        /// Fallback folders: the first is used when the registry value can't be read on the direct
        /// steps, the second for every other step type.
        /// </summary>
        private static readonly string _exchangeFolder = @"C:\DataExchange\";
        private static readonly string _exchangeSyncFolder = @"C:\SyncFolder\";

        /// <summary>
        /// Paint fires many times, so this flag keeps the Next handler attached only once; the
        /// handler resets it, so the next Paint attaches it again.
        /// </summary>
        private bool _isNextClickSub;

        /// <summary>
        /// The id that SaveNodeId searches for in ReplicationTree.xml; it starts as the template id
        /// and is replaced by each number written.
        /// </summary>
        private string _treeNodeId = "2";

        public ExchangeFolderControl(IWizardControl control)
            : base(control)
        {
            InitializeComponent();

            windowsServiceChecker1.ValidationChanged += (s, e) =>
            {
                // Next needs both a valid service state and no error on the folder box, where
                // GetError returns an empty string.
                _wizard.Next.Enabled = windowsServiceChecker1.IsValid && string.IsNullOrEmpty(epExchangeFolder.GetError(tbExchangeFolder));
            };
        }

        public override void Init()
        {
            base.Init();
            // The checker is initialised before its IsValid is read on the next lines.
            windowsServiceChecker1.Init(_wizard);
            _wizard.Next.Text = "Далее";
            _wizard.Next.Enabled = windowsServiceChecker1.IsValid;
            _wizard.Back.Enabled = false;
        }

        public override string NavigationName
        {
            get
            {
                return "Обмен данными";
            }
        }        

        private void InitControl()
        {
            // This value is replaced by Load right after InitControl returns, and each assignment
            // raises TextChanged, which validates again.
            tbExchangeFolder.Text = Settings.Instance<SyncTransportSettings>().Path;

            var step = _wizard.CurrentStepType;
            // The schedule panel is hidden here only for ReplicationCO; Paint hides it again for
            // Direct and DemoDirect.
            if (step == StepType.ReplicationCO)
            {
                pnlEditSchedule.Hide();
            }
            else
            {
                pnlEditSchedule.Show();
            }
        }

        private void btSelectFolder_Click(object sender, EventArgs e)
        {
            // The dialog opens at the current path only when that folder exists.
            if (Directory.Exists(tbExchangeFolder.Text))
                folderBrowserDialog.SelectedPath = tbExchangeFolder.Text;
            if (FolderBrowserLauncher.ShowFolderBrowser(folderBrowserDialog, this) == DialogResult.OK)
            {
                // Setting Text raises TextChanged, which validates and stores an existing path;
                // the block below stores the path again and ignores any exception from the
                // settings.
                tbExchangeFolder.Text = folderBrowserDialog.SelectedPath;
                try
                {
                    Settings.Instance<SyncTransportSettings>().Path = folderBrowserDialog.SelectedPath;
                    SheduleSettings.Instance.MtTaskShedulePath = folderBrowserDialog.SelectedPath;
                }
                catch{}
            }
        }

        private void ExchangeFolderControl_Load(object sender, EventArgs e)
        {
            (_wizard as SetupWizard).Cursor = Cursors.WaitCursor;
            InitControl();
            WorkFolder wf;
            // The registry is read for Direct, DemoDirect, and ReplicationCO when MT2Chicago is
            // true.
            if (_wizard.CurrentStepType == StepType.Direct || _wizard.CurrentStepType == StepType.DemoDirect
                || (_wizard.CurrentStepType == StepType.ReplicationCO && (_wizard as SetupWizard).MT2Chicago == true))
            {
                try
                {
                    // A missing key, a missing "_W" value, or a failure in decryption or
                    // deserialization all end in the catch, which uses the default folder.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\Data Exchange Service\Parameters");
                    BinaryFormatter bf = new BinaryFormatter();
                    MemoryStream ms = new MemoryStream((byte[])key.GetValue("_W"));
                    ms = Crypto.Decrypt(ms, "WORKFOLDER_CRYPTO_KEY_PLACEHOLDER", String.Empty);
                    // The stream is rewound so that deserialization starts at the first decrypted
                    // byte.
                    ms.Position = 0;
                    wf = (WorkFolder)bf.Deserialize(ms);
                }
                catch
                {
                    wf = new WorkFolder(_exchangeFolder);
                }
            }
            else
            {
                wf = new WorkFolder(_exchangeSyncFolder);
            }

            // This assignment runs TextChanged, so a default folder that doesn't exist yet shows
            // the error and disables Next.
            tbExchangeFolder.Text = wf._path;
            (_wizard as SetupWizard).Cursor = Cursors.Default;
        }

        /// <summary>
        /// If the folder can't be created, the error is logged and the method returns, but the
        /// finally block still detaches the handler, clears the error and stores the typed path.
        /// </summary>
        private void ExchangeFolderControl_Next_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Directory.Exists(tbExchangeFolder.Text))
                    Directory.CreateDirectory(tbExchangeFolder.Text);
            }
            catch (Exception eDir)
            {
                SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Error, "Setup", "Ошибка создания каталога синхронизации. ", eDir);
                return;
            }
            finally
            {
                _wizard.NextClick -= ExchangeFolderControl_Next_Click;
                _isNextClickSub = false;
                epExchangeFolder.Clear();

                Settings.Instance<SyncTransportSettings>().Path = tbExchangeFolder.Text;
                SheduleSettings.Instance.MtTaskShedulePath = tbExchangeFolder.Text;
            }

        }

        private void tbExchangeFolder_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke is checked, so a partly typed path sets the error and disables Next,
            // and only existing folders reach the settings.
            if (!Directory.Exists(tbExchangeFolder.Text))
            {
                epExchangeFolder.SetError(tbExchangeFolder, "Введен несуществующий каталог синхронизации.");
                _wizard.Next.Enabled = false;
                return;
            }

            epExchangeFolder.Clear();

            Settings.Instance<SyncTransportSettings>().Path = tbExchangeFolder.Text;
            SheduleSettings.Instance.MtTaskShedulePath = tbExchangeFolder.Text;
            _wizard.Next.Enabled = windowsServiceChecker1.IsValid;
        }

        private void ExchangeFolderControl_Paint(object sender, PaintEventArgs e)
        {
            if (!_isNextClickSub)
            {
                _wizard.NextClick += ExchangeFolderControl_Next_Click;
                _isNextClickSub = true;
            }
            
            // Header text and panel visibility depend on the step. For example, ReplicationCO with
            // AS2Chicago false, STTransport true and MT2Chicago true takes the first branch and
            // then has the HTTP-server sentence appended.
            switch (_wizard.CurrentStepType)
            {
                case StepType.ReplicationCO:
                    {
                        if ((_wizard as SetupWizard).AS2Chicago == false
                            && (_wizard as SetupWizard).STTransport == true)
                        {
                            labelHeader.Text = "Папка обмена по умолчанию используется для синхронизации данных.";
                        }
                        else if ((_wizard as SetupWizard).AS2Chicago == false
                                 && (_wizard as SetupWizard).MT2Chicago == true)
                        {
                            labelHeader.Text = "Папка обмена по умолчанию используется для синхронизации данных с мобильной торговлей.";
                        }
                        else
                        {
                            labelHeader.Text = "Папка обмена по умолчанию используется для синхронизации данных с учетной системой, если не указана папка для конкретного дистрибьютора.";
                        }
                        
                        if ((_wizard as SetupWizard).STTransport == true
                            || (_wizard as SetupWizard).MT2Chicago == true)
                        {
                            labelHeader.Text += " Также там хранятся временные файлы встроенного HTTP-сервера ПО.";
                        }

                        // No branch makes this panel visible again once it is hidden, so only
                        // ReplicationDistr and the default case leave the designer's setting in
                        // place.
                        pnlDistrNumber.Visible = false;
                    }
                    break;
                case StepType.ReplicationDistr:
                    {
                        labelHeader.Text = "Папка обмена используется для синхронизации данных между учетной системой и центральный офисом.";
                    }
                    break;
                case StepType.DemoDirect:
                case StepType.Direct:
                    {
                        labelHeader.Text = "Папка обмена используется для синхронизации данных между мобильным устройством и учетной системой.";

                        // Load's InitControl showed this panel for these steps, and this hides it
                        // again after Load.
                        pnlEditSchedule.Visible = false;
                        pnlDistrNumber.Visible = false;
                    }
                    break;

                default:
                    labelHeader.Text = "";
                    break;
            }
        }

        public override void CollectSettings()
        {
            // The checker's settings are always collected, and the node id is saved only for
            // ReplicationDistr.
            windowsServiceChecker1.CollectSettings();

            if (_wizard.CurrentStepType == StepType.ReplicationDistr)
            {
                SaveNodeId();
            }
        }

        /// <summary>
        /// Writes the spin value to the ObmetroNodeId entry, which must already exist in
        /// cyrobex.dll.config, then renumbers the tree node and stores the number on the wizard.
        /// </summary>
        private void SaveNodeId()
        {
            XmlDocument doc = new XmlDocument();
            // The spin value is limited to 2..50000 by the designer, so ObmetroNodeId always gets a
            // whole number in that range.
            doc.Load(Path.Combine(_wizard.BasePath, "cyrobex.dll.config"));

            XmlNode node = doc.SelectSingleNode("/configuration/asmSettings/add[@key='ObmetroNodeId']");
            node.Attributes["value"].Value = spinDistrNumber.Value.ToString();
            doc.Save(Path.Combine(_wizard.BasePath, "cyrobex.dll.config"));

            doc.Load(Path.Combine(_wizard.BasePath, "ReplicationTree.xml"));
            // The template node with id 2 is renumbered to the distributor number, and its
            // children are removed. A later call finds it by the number written last.
            node = doc.SelectSingleNode("descendant::Node[@id='" + _treeNodeId + "']");
            // If no node with the id is found, the tree file is left unsaved, but DistrNodeId is
            // still updated below. Example: with spin value 15, node "2" becomes "15"; a later
            // call with 20 finds "15" and makes it "20".
            if (node != null)
            {
                node.Attributes["id"].Value = spinDistrNumber.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                _treeNodeId = node.Attributes["id"].Value;
                // Children are removed one at a time from the front until the node is empty.
                while (node.ChildNodes.Count > 0)
                {

                    node.ChildNodes[0].ParentNode.RemoveChild(node.ChildNodes[0]);
                }

                doc.Save(Path.Combine(_wizard.BasePath, "ReplicationTree.xml"));
            }

            (_wizard as SetupWizard).DistrNodeId = Convert.ToInt32(spinDistrNumber.Value);
        }

        /// <summary>
        /// Saves the node id first so the external tool reads the current number, then hides the
        /// form while the tool runs.
        /// </summary>
        private void btnEditSchedule_Click(object sender, EventArgs e)
        {
            if (_wizard.CurrentStepType == StepType.ReplicationDistr)
            {
                SaveNodeId();
            }

            this.FindForm().Hide();
            // ReplicationCO with MT2Chicago runs the scheduler tool; every other case runs the GUI
            // tool. Both start in BasePath.
            if (_wizard.CurrentStepType == StepType.ReplicationCO
                && (_wizard as SetupWizard).MT2Chicago == true)
            {
                Process p = Process.Start(new ProcessStartInfo()
                {
                    WorkingDirectory = Path.GetFullPath(_wizard.BasePath),
                    FileName = "obmetro_Sheduler.exe",
                    Arguments = "-mtshedule",
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Normal
                });
                // WaitForExit blocks the UI thread until the tool closes, and only then is the
                // form shown again.
                p.WaitForExit();
            }
            else
            {
                Process p = Process.Start(new ProcessStartInfo()
                {
                    WorkingDirectory = Path.GetFullPath(_wizard.BasePath),
                    FileName = "obmetro_GUI.exe",
                    Arguments = "showshedule",
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Normal
                });
                p.WaitForExit();
            }
            this.FindForm().Show();
        }
    }
}
