/*
 * Moves the installer through an ordered list of pages. The constructor reads the bundle data and
 * the engine's BuildType and InstallFolder variables, looks for installed copies, and starts
 * either the RepairControl scenario or a new install. Next and Back first raise NextClick or
 * BackClick for the page, then compare CurrentAction with its value before the event: a change
 * rebuilds WorkScenario through ShowScenario, and otherwise the index moves by one. InitSettings
 * appends the configuration pages for the chosen step type to the running scenario, so BasePath
 * and CurrentStepType must be set before it is called. Finish saves what was collected for a new
 * install and closes, after which SetupApplication reads InstallComponentsResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using OBMETRO.SharedInterfaces.Realization;
using UI.Controls;

namespace UI
{
    /// <summary>
    /// The installer's main window. It shows the pages of the scenario chosen by the current action
    /// (a new install; removal, update or restore of a found copy; the database of a copy) and by
    /// the step type chosen on the profile page, one at a time, with the shared Back, Next and
    /// Cancel buttons. A page may keep Next for itself (IsBaseGoNext) or switch the scenario by
    /// setting CurrentAction in its Next or Back handler.
    /// </summary>
    public class SetupWizard : Form, IWizardControl
    {
        private readonly NavigationControl _navigation = new NavigationControl { Dock = DockStyle.Left };
        private readonly Label _description = new Label { Dock = DockStyle.Top, Height = 30, Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold) };
        private readonly Panel _pagePanel = new Panel { Dock = DockStyle.Fill };
        private readonly Button _back = new Button { Text = "Назад", Size = new Size(90, 25) };
        private readonly Button _next = new Button { Text = "Далее", Size = new Size(90, 25) };
        private readonly Button _cancel = new Button { Text = "Отмена", Size = new Size(90, 25) };
        /// <summary>
        /// Position of the shown page in WorkScenario.
        /// </summary>
        private int _pageIndex;
        private string _basePath;
        /// <summary>
        /// Set by Finish; Next_Click checks it so that it does not move on after a page's NextClick
        /// handler has already finished the wizard.
        /// </summary>
        private bool _finished;

        public SetupWizard(BootstrapperApplication bootstrapper)
        {
            Text = "Установка «ST - Репликации»";
            ClientSize = new Size(860, 470);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            // The right-to-left flow lays out the buttons, added as Cancel, Next, Back, so that
            // they read Back, Next, Cancel from left to right.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { _cancel, _next, _back });
            // Docking handles controls in reverse of the order they were added, so the fill panel,
            // added first, gets whatever space the buttons, the navigation and the title leave.
            Controls.Add(_pagePanel);
            Controls.Add(_description);
            Controls.Add(_navigation);
            Controls.Add(buttons);
            Back = new ButtonWrapper(_back);
            Next = new ButtonWrapper(_next);
            Cancel = new ButtonWrapper(_cancel);
            _back.Click += Back_Click;
            _next.Click += Next_Click;
            // Closing with Cancel leaves InstallComponentsResult false unless a page has set it,
            // so the engine is told 1602.
            _cancel.Click += (s, e) => Close();

            Bootstrapper = bootstrapper;
            AppData = new BootstrapperData();
            BuildType = bootstrapper.Engine.StringVariables.Contains("BuildType") ? bootstrapper.Engine.StringVariables["BuildType"] : string.Empty;
            if (bootstrapper.Engine.StringVariables.Contains("InstallFolder"))
                _basePath = bootstrapper.Engine.StringVariables["InstallFolder"];
            FoundProduct = new ProductFinder(bootstrapper, BuildType);
            // True when either dictionary of found copies holds at least one true value.
            InstalledSomeRepl = FoundProduct.OldMsis.Values.Any(v => v) || FoundProduct.OldRplsInfo.Values.Any(v => v);
            // Set before the first scenario is shown, because ShowScenario ends by calling the
            // first page's Init.
            IsBaseGoNext = true;
            CurrentStepType = StepType.Bootstrap;
            // An uninstall command, or any copy found, starts the RepairControl scenario;
            // otherwise a new install starts.
            ShowScenario(InstalledSomeRepl || bootstrapper.Command.Action == LaunchAction.Uninstall ? SetupActions.RemoveCopySelect : SetupActions.InstallNew);
        }

        #region IWizardControl

        public Label Description { get { return _description; } }
        public ButtonWrapper Cancel { get; private set; }
        public ButtonWrapper Next { get; private set; }
        public ButtonWrapper Back { get; private set; }
        public StepType CurrentStepType { get; set; }
        public SetupActions CurrentAction { get; set; }
        public BootstrapperApplication Bootstrapper { get; private set; }
        public BootstrapperData AppData { get; private set; }
        public ProductFinder FoundProduct { get; private set; }

        /// <summary>
        /// The copy's folder; the engine installs into it (the bundle's InstallFolder variable).
        /// </summary>
        public string BasePath
        {
            get { return _basePath; }
            set
            {
                _basePath = value;
                // The engine variable is updated along with the field, so the engine installs into
                // the folder chosen here.
                Bootstrapper.Engine.StringVariables["InstallFolder"] = value;
            }
        }

        public bool InstallComponentsResult { get; set; }
        public object SelectedRepl { get; set; }
        public BackupStructure SelectedBackup { get; set; }
        public string BuildType { get; private set; }
        public bool IsBaseGoNext { get; set; }
        public event EventHandler NextClick;
        public event EventHandler BackClick;

        /// <summary>
        /// Saves what the pages collected into the copy's settings files and closes the wizard.
        /// </summary>
        public void Finish()
        {
            // Set first: when a NextClick handler calls Finish, Next_Click returns right after the
            // event instead of moving on.
            _finished = true;
            // Every other action closes without saving any settings.
            if (CurrentAction == SetupActions.InstallNew)
            {
                // Every page of the scenario collects, including the ones before the current page.
                foreach (WizardPage page in WorkScenario)
                    page.CollectSettings();
                SheduleSettings.Instance.Save();
                SQLiteTransportSettings.Instance.Save();
                Settings.Instance<SyncTransportSettings>().Save();
                // The MS SQL settings are saved only when the scenario included a database page.
                if (WorkScenario.Any(p => p is DatabaseControl))
                    MSSQLTransportSettings.Instance.Save();
            }
            Close();
        }

        /// <summary>
        /// Points the settings at the fresh copy and adds the pages that configure it.
        /// </summary>
        public void InitSettings()
        {
            // Adds a trailing separator when it is missing: a BasePath of C:\App gives C:\App\,
            // and the SQLite settings folder becomes C:\App\MT\.
            string basePath = BasePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? BasePath : BasePath + Path.DirectorySeparatorChar;
            SheduleSettings.BasePath = basePath;
            SheduleSettings.NullingUniqueInstance();
            SQLiteTransportSettings.BasePath = Path.Combine(basePath, "MT") + Path.DirectorySeparatorChar;
            SQLiteTransportSettings.NullingUniqueInstance();
            // Unlike the SQLite folder, this path gets no trailing separator.
            SyncTransportSettings.BasePath = Path.Combine(basePath, "Synchronization", "Config");
            FTPTransportSettings.BasePath = basePath;
            AccountSystemUtils.BasePath = basePath;
            MSSQLTransportSettings.FilePath = Path.Combine(basePath, MSSQLTransportSettings.CONFIG_FILE_NAME);
            MSSQLTransportSettings.NullingUniqueInstance();

            // The pages are appended to the running scenario: if it holds ProfileControl,
            // ComponentsControl and InstallProgressControl, a Direct step adds four pages, seven
            // in all.
            if (CurrentStepType == StepType.Direct || CurrentStepType == StepType.DemoDirect)
                WorkScenario.AddRange(new WizardPage[] { new ReplicationControl(this), new AccountSystemControl(this), new ExchangeFolderControl(this), new FinishControl(this) });
            else if (CurrentStepType == StepType.ReplicationCO)
                WorkScenario.AddRange(new WizardPage[] { new DatabaseControl(this), new DBUpdateControl(this), new AccountSystemControl(this), new ExchangeFolderControl(this), new FinishControl(this) });
            else
                WorkScenario.AddRange(new WizardPage[] { new DatabaseControl(this), new DBUpdateControl(this), new ExchangeFolderControl(this), new NodeListControl(this), new FinishControl(this) });
            // The navigation list is rebuilt to include the added names, and the current page is
            // marked again.
            _navigation.InitSteps(WorkScenario.Select(p => p.NavigationName).ToList());
            _navigation.SetStep(_pageIndex);
        }

        #endregion

        public bool? MT2Chicago { get; set; }
        public bool? AS2Chicago { get; set; }
        public bool? STTransport { get; set; }
        /// <summary>
        /// Folder of another copy whose settings a new install takes over; empty for none.
        /// </summary>
        public string CopySettingsPath { get; set; }
        public bool InstalledSomeRepl { get; private set; }
        public int DistrNodeId { get; set; }
        public List<WizardPage> WorkScenario { get; private set; }

        /// <summary>
        /// Picks the pages for the action and shows the first one.
        /// </summary>
        private void ShowScenario(SetupActions action)
        {
            // Set before the switch; some cases replace it with InstallNew, and that value is what
            // Next and Back compare against afterwards.
            CurrentAction = action;
            switch (action)
            {
                case SetupActions.RemoveCopySelect:
                    WorkScenario = new List<WizardPage> { new RepairControl(this) };
                    break;
                case SetupActions.ExternalDBInstallPage:
                    WorkScenario = new List<WizardPage> { new DatabaseControl(this), new DBUpdateControl(this), new RepairControl(this) };
                    break;
                case SetupActions.ExternalDBPage:
                    // The database pages run first and the new-install pages follow them, so the
                    // action becomes InstallNew.
                    CurrentAction = SetupActions.InstallNew;
                    WorkScenario = new List<WizardPage> { new DatabaseControl(this), new DBUpdateControl(this), new ProfileControl(this), new ComponentsControl(this), new InstallProgressControl(this) };
                    break;
                case SetupActions.InstallNew:
                case SetupActions.More:
                    CurrentAction = SetupActions.InstallNew;
                    WorkScenario = new List<WizardPage> { new ProfileControl(this), new ComponentsControl(this), new InstallProgressControl(this) };
                    break;
                case SetupActions.Restore:
                    // The newest backup of the chosen copy other than of its own version, as the
                    // removal/repair page found them.
                    MsiPackage msi = SelectedRepl as MsiPackage;
                    ObmetroInstallInfo info = SelectedRepl as ObmetroInstallInfo;
                    // SelectedRepl must be an MsiPackage or an ObmetroInstallInfo, and FindBacks
                    // must return at least one backup, because Last throws on an empty sequence.
                    SelectedBackup = (msi != null ? BackupHelper.FindBacks(msi.ProductType, msi.ServiceName, msi.Version)
                        : BackupHelper.FindBacks(info.ProductType, info.ServiceName, info.Version)).OrderBy(b => b.CrDate).Last();
                    WorkScenario = new List<WizardPage> { new InstallProgressControl(this) };
                    break;
                default:
                    WorkScenario = new List<WizardPage> { new InstallProgressControl(this) };
                    break;
            }
            _navigation.InitSteps(WorkScenario.Select(p => p.NavigationName).ToList());
            ShowPage(0);
        }

        private void ShowPage(int index)
        {
            _pageIndex = index;
            WizardPage page = WorkScenario[index];
            page.Dock = DockStyle.Fill;
            // The panel holds one page at a time; the previous page is removed but not disposed,
            // so Back can show it again with its state.
            _pagePanel.Controls.Clear();
            _pagePanel.Controls.Add(page);
            _navigation.SetStep(index);
            // Init runs every time a page is shown, including when it is reached again with Back.
            page.Init();
        }

        private void Next_Click(object sender, EventArgs e)
        {
            // Kept so that a change of action by a NextClick handler can be detected.
            SetupActions action = CurrentAction;
            if (NextClick != null)
                NextClick(this, e);
            // A page that cleared IsBaseGoNext moves the wizard itself, and nothing more happens
            // here.
            if (_finished || !IsBaseGoNext)
                return;
            // A switched action takes priority over moving on; past the last page, the wizard
            // finishes.
            if (CurrentAction != action)
                ShowScenario(CurrentAction);
            else if (_pageIndex + 1 < WorkScenario.Count)
                ShowPage(_pageIndex + 1);
            else
                Finish();
        }

        private void Back_Click(object sender, EventArgs e)
        {
            SetupActions action = CurrentAction;
            if (BackClick != null)
                BackClick(this, e);
            // Back does not check IsBaseGoNext; on the first page, with the action unchanged, it
            // does nothing.
            if (CurrentAction != action)
                ShowScenario(CurrentAction);
            else if (_pageIndex > 0)
                ShowPage(_pageIndex - 1);
        }
    }
}
