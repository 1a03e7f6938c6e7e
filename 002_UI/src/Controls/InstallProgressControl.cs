/*
 * Runs the install, update, reinstall, uninstall and restore work behind one wizard page, using
 * the WiX bootstrapper engine. Init sets the page up for the wizard's CurrentAction and wires the
 * engine events. Next_Click is pressed by the user, or fired by a timer for a new install. It does
 * local steps such as backups, stopping the scheduler service and removing old versions, then asks
 * the engine to plan. The plan handlers pick package states, PlanComplete starts Apply,
 * CacheVerifyComplete rewrites the cached MSI's codes and ApplyComplete runs the follow-up work.
 * The shared _isComplete flag turns the next Next press into leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using OBMETRO.SharedInterfaces.Realization;
using FileAttributes = System.IO.FileAttributes;
using SharedInterfaces.Realization;
using GarreNix;
using GarreNix.ChangeSetCreator;

namespace UI.Controls
{
    public partial class InstallProgressControl : WizardPage
    {
        /// <summary>
        /// Caption of the message boxes raised while settings files are merged in
        /// SoftwareUpdateProcess and when the MT extension update fails.
        /// </summary>
        private const string SoftwareUpdateCaption = "Обновление настроек";
        /// <summary>
        /// Becomes true once the page's work has ended, whether by success, cancellation or a
        /// failed step. While it is false, Next_Click starts the work; once it is true, the next
        /// Next_Click leaves the page or finishes the wizard. It is set in ApplyComplete, in
        /// PlanComplete on failure, and in the branches of Next_Click that end without the engine.
        /// </summary>
        private System.Boolean _isComplete;
        /// <summary>
        /// Step type seen by Init. After a completed InstallNew, Next_Click writes it back to the
        /// wizard, so the wizard continues with the step type the page started with.
        /// </summary>
        private StepType CurrentType;

        #region Запрет закрытия формы

        /// <summary>
        /// Used with DeleteMenu in Next_Click. With bRevert false, GetSystemMenu returns the handle
        /// of the window's existing system menu instead of resetting it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hwnd, bool bRevert);

        /// <summary>
        /// Removes an item from a menu. With uFlags 0 (MF_BYCOMMAND), uPosition is read as a
        /// command id, not as a position.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool DeleteMenu(IntPtr hMenu, uint uPosition, uint uFlags);
        
        /// <summary>
        /// Command id of the system menu's Close item, passed to DeleteMenu so the window's close
        /// command is removed while the work runs.
        /// </summary>
        private const UInt32 SC_CLOSE = 0xF060;

        #endregion
        
        /// <summary>
        /// The wizard control is handed to the base page and is reached here through _wizard.
        /// InitializeComponent builds the designer controls that Init and the handlers use.
        /// </summary>
        public InstallProgressControl(IWizardControl control) 
            : base(control)
        {
            InitializeComponent();
        }
        /// <summary>
        /// Page title chosen from CurrentAction. ReInstallNSIS shares the update title with Update,
        /// and any action not tested here, such as ReInstallMSI, Downgrade or None, gets the
        /// removal title.
        /// </summary>
        public override string NavigationName
        {
            get
            {
                if (this._wizard.CurrentAction == SetupActions.InstallNew)
                    return "Установка";
                if (this._wizard.CurrentAction == SetupActions.Restore)
                    return "Восстановление";
                if ((this._wizard.CurrentAction == SetupActions.Update) || (this._wizard.CurrentAction == SetupActions.ReInstallNSIS))
                    return "Обновление";

                return "Удаление";
            }
        }

        /// <summary>
        /// Engine events are subscribed when the control loads and again in Init, and arrive on the
        /// engine thread; the handlers marshal UI work through Invoke. Back_Click removes these
        /// subscriptions.
        /// </summary>
        private void InstallProgressControl_Load(object sender, EventArgs e)
        {
            _wizard.Bootstrapper.ApplyComplete += Bootstrapper_ApplyComplete;
            _wizard.Bootstrapper.Progress += Bootstrapper_Progress;
            _wizard.Bootstrapper.PlanPackageBegin += Bootstrapper_PlanPackageBegin;
            _wizard.Bootstrapper.PlanComplete += Bootstrapper_PlanComplete;
            _wizard.Bootstrapper.PlanPackageComplete += Bootstrapper_PlanPackageComplete;
            _wizard.Bootstrapper.CacheVerifyComplete += Bootstrapper_CacheVerifyComplete;
            _wizard.Bootstrapper.PlanRelatedBundle += Bootstrapper_PlanRelatedBundle;
        }

        /// <summary>
        /// Prepares the page for the wizard's CurrentAction each time it is shown. It resets the
        /// log list and backup box, sets captions and the version label, then wires the Back button
        /// and the engine events. With an engine present, a new install starts by itself after a
        /// short delay while the other actions wait for Next. With no engine the page does no work
        /// and reports success at once.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // The backup box is hidden by default and shown only for Update and ReInstallNSIS, the
            // two actions whose backup it controls.
            this.chkBackup.Visible = false;

            // Saved here so that a finished InstallNew can restore it in Next_Click.
            this.CurrentType = this._wizard.CurrentStepType;

            // Cleared so a page shown again starts with an empty log instead of appending to the
            // previous run's lines.
            this.lstProgres.Items.Clear();

            // Without an engine none of the branches below runs: no handlers, no Next hook, and
            // only InstallComponentsResult is set.
            if (this._wizard.Bootstrapper.Engine != null)
            {
                if (this._wizard.CurrentAction == SetupActions.InstallNew)
                {
                    this.lstProgres.Items.Add("Запуск.");

                    this._wizard.Next.Text = "Установка";
                    this.lblDetectedVersion.Text = String.Format("Установка компонентов «ST - Репликации» (версия: {0})", this._wizard.FoundProduct.CurVersion);
                }
                else if (this._wizard.CurrentAction == SetupActions.Uninstall)
                {
                    this.lstProgres.Items.Add("Хотите удалить этот продукт?");

                    String uVersion;
                    // The version shown in the prompt comes from the MsiPackage, then from the
                    // ObmetroInstallInfo, and otherwise from the found product's current version.
                    if (this._wizard.SelectedRepl is MsiPackage)
                        uVersion = ((MsiPackage)this._wizard.SelectedRepl).Version;
                    else if (this._wizard.SelectedRepl is ObmetroInstallInfo)
                        uVersion = ((ObmetroInstallInfo)this._wizard.SelectedRepl).Version;
                    else
                        uVersion = this._wizard.FoundProduct.CurVersion.ToString();

                    this._wizard.Next.Text = "Удаление";

                    this.lblDetectedVersion.Text = String.Format("Обнаружена версия «ST - Репликации» : {0} \r\nХотите удалить этот продукт? ", uVersion);
                }
                else if ((this._wizard.CurrentAction == SetupActions.Update) || (this._wizard.CurrentAction == SetupActions.ReInstallNSIS))
                {
                    this.lstProgres.Items.Add("Запуск.");

                    this._wizard.Next.Text = "Обновить";

                    this.lblDetectedVersion.Text = String.Format("Обновление компонентов «ST - Репликации» до версии: {0}", this._wizard.FoundProduct.CurVersion);
                    // These warnings match what Next_Click does for these actions: the old version
                    // is backed up and removed, and ApplyComplete later copies settings back into
                    // the new install.
                    this.lstProgres.Items.Add("Внимание старая версия продукта будет удалена!");
                    this.lstProgres.Items.Add("Все файлы настроек будут сохранены.");

                    // Checked by default. BakReplicationFolder reads its state and passes it to
                    // BackupHelper.BackupReplication. ApplyComplete also reads it, and copies the
                    // backup folder back over BasePath after a failed apply only when it is
                    // checked.
                    this.chkBackup.Visible = true;
                    this.chkBackup.Checked = true;
                    this.chkBackup.Text = "Создать резервную копию выбраной версии Репликации";
                }
                else if (this._wizard.CurrentAction == SetupActions.Restore)
                {
                    this.lstProgres.Items.Add("Запуск.");

                    this._wizard.Next.Text = "Восстановить";

                    // Restore shows the version of SelectedBackup, the backup that Next_Click
                    // restores, not the found product's version.
                    this.lblDetectedVersion.Text = String.Format("Восстановление компонентов «ST - Репликации» до версии: {0}", this._wizard.SelectedBackup.Version);
                    this.lstProgres.Items.Add("Внимание текущая версия продукта будет удалена!");
                    this._wizard.Next.Enabled = true;
                }

                // Back is subscribed on every Init. Back_Click removes this subscription together
                // with the engine handlers, so pressing Back undoes what Init wired.
                this._wizard.Back.Visible = true;
                this._wizard.Back.Enabled = true;
                this._wizard.BackClick += Back_Click;

                // Each handler is removed before it is added again. Repeated Init calls, and an
                // Init that follows the Load subscription, therefore leave one subscription per
                // event instead of a handler that runs twice. Removing a delegate that is not
                // attached does nothing.
                _wizard.Bootstrapper.ApplyComplete -= Bootstrapper_ApplyComplete;
                _wizard.Bootstrapper.ApplyComplete += Bootstrapper_ApplyComplete;
                _wizard.Bootstrapper.Progress -= Bootstrapper_Progress;
                _wizard.Bootstrapper.Progress += Bootstrapper_Progress;
                _wizard.Bootstrapper.PlanPackageBegin -= Bootstrapper_PlanPackageBegin;
                _wizard.Bootstrapper.PlanPackageBegin += Bootstrapper_PlanPackageBegin;
                _wizard.Bootstrapper.PlanComplete -= Bootstrapper_PlanComplete;
                _wizard.Bootstrapper.PlanComplete += Bootstrapper_PlanComplete;
                _wizard.Bootstrapper.PlanPackageComplete -= Bootstrapper_PlanPackageComplete;
                _wizard.Bootstrapper.PlanPackageComplete += Bootstrapper_PlanPackageComplete;
                _wizard.Bootstrapper.CacheVerifyComplete -= Bootstrapper_CacheVerifyComplete;
                _wizard.Bootstrapper.CacheVerifyComplete += Bootstrapper_CacheVerifyComplete;
                _wizard.Bootstrapper.PlanRelatedBundle -= Bootstrapper_PlanRelatedBundle;
                _wizard.Bootstrapper.PlanRelatedBundle += Bootstrapper_PlanRelatedBundle;

                // Cancel is hidden and disabled for the whole page. The only ways off it are Back,
                // before the work starts, and Next once it ends.
                this._wizard.Cancel.Enabled = false;
                this._wizard.Cancel.Visible = false;

                // A new install does not wait for the user: Back and Next are disabled and the
                // work starts on its own.
                if (this._wizard.CurrentAction == SetupActions.InstallNew)
                {
                    this._wizard.Back.Enabled = false;
                    this._wizard.Next.Enabled = false;

                    //Запуск логики установки сразу после окончательной загрузки формы
                    System.Timers.Timer timer = new System.Timers.Timer(500);
                    // The timer raises Elapsed on a thread-pool thread after 500 ms, and AutoReset
                    // stays true, so it would go on ticking every 500 ms. Stop makes later ticks
                    // see Enabled false and skip the call. Next_Click marshals its work onto the
                    // UI thread with Invoke.
                    timer.Elapsed += (s, e1) =>
                                         {
                                             if (timer.Enabled)
                                             {
                                                 timer.Stop();
                                                 Next_Click(null, null);
                                             }
                                         };
                    // Started only after all handlers above are in place, so the engine events
                    // raised by the plan that Next_Click starts reach this page.
                    timer.Start();
                }
                else
                {
                    // For every other action the work waits for the user's Next press.
                    // IsBaseGoNext is cleared while the page handles Next itself. It is set back
                    // to true in Next_Click once _isComplete is true, and in Back_Click.
                    this._wizard.NextClick += Next_Click;
                    this._wizard.IsBaseGoNext = false;
                }
            }
            else
            {
                // With no engine the page records success without doing anything, and Next_Click
                // is not hooked for this case.
                this._wizard.InstallComponentsResult = true;
            }
        }

        #region Обработчики событий плана запуска инсталяции
        /// <summary>
        /// Decides what the engine does with each related bundle it reports. For InstallNew, Update
        /// and ReInstallNSIS the bundle is kept Present when no OldVersionBA is known or CurVersion
        /// is newer, and made Absent otherwise. For example, CurVersion 2.1 against OldVersionBA
        /// 2.0 gives Present, and equal versions give Absent. ReInstallMSI, Restore and any other
        /// action fall to None.
        /// </summary>
        private void Bootstrapper_PlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            if ((_wizard.CurrentAction == SetupActions.InstallNew) || this._wizard.CurrentAction == SetupActions.Update || (this._wizard.CurrentAction == SetupActions.ReInstallNSIS))
            {
                if ((_wizard.FoundProduct.OldVersionBA == null) || (_wizard.FoundProduct.CurVersion > _wizard.FoundProduct.OldVersionBA))
                {
                    e.State = RequestState.Present;
                }
                else
                {
                    e.State = RequestState.Absent;
                }
            }
            else if ((this._wizard.CurrentAction == SetupActions.Uninstall) && (((_wizard.FoundProduct.OldMsis.Count +  _wizard.FoundProduct.OldRplsInfo.Count) <= 1)))
            {
                e.State = RequestState.Absent;
            }
            else
            {
                e.State = RequestState.None;
            }
        }

        /// <summary>
        /// Runs after the engine has verified a cached payload. For install-type actions it opens
        /// the cached MSI of the matching package and gives it a new ProductCode, a chosen
        /// UpgradeCode, a rewritten Upgrade table and a new package code. Windows Installer
        /// therefore sees the package as a product distinct from any installed one. The payload
        /// filter mirrors the step-type filter that PlanPackageBegin applies for InstallNew.
        /// </summary>
        void Bootstrapper_CacheVerifyComplete(object sender, CacheVerifyCompleteEventArgs e)
        {
            if ((_wizard.CurrentAction == SetupActions.InstallNew) || (this._wizard.CurrentAction == SetupActions.ReInstallNSIS) || (this._wizard.CurrentAction == SetupActions.ReInstallMSI) || (this._wizard.CurrentAction == SetupActions.Update))
            {
                // Payloads of other product lines are left untouched. For Direct and DemoDirect
                // only ids starting with MT3Sync are processed, for ReplicationCO only ObmetroCO,
                // and for ReplicationDistr only ObmetroDistr, ignoring case.
                if ((_wizard.CurrentStepType == StepType.DemoDirect) ||
                    (_wizard.CurrentStepType == StepType.Direct))
                {
                    if (!e.PayloadId.StartsWith("MT3Sync", StringComparison.OrdinalIgnoreCase))
                        return;
                }
                if ((_wizard.CurrentStepType == StepType.ReplicationCO) && (!e.PayloadId.StartsWith("ObmetroCO", StringComparison.OrdinalIgnoreCase)))
                    return;

                if ((_wizard.CurrentStepType == StepType.ReplicationDistr) && (!e.PayloadId.StartsWith("ObmetroDistr", StringComparison.OrdinalIgnoreCase)))
                    return;

                try 
                {
                    // The package is looked up by the event's PackageId. First throws when there
                    // is no match, and that exception is logged and rethrown by the catch below.
                    var p = _wizard.AppData.Data.Packages.First(p1 => p1.Id.Equals(e.PackageId, StringComparison.OrdinalIgnoreCase));
                    // The cached MSI path is built from the package's ProductCode and Version:
                    // code "{A}" and version "1.2" give "C:\ProgramData\Package
                    // Cache\{A}v1.2\bin.msi". When that file is absent nothing is changed.
                    String msiPath = @"C:\ProgramData\Package Cache\" + p.ProductCode + "v" + p.Version + @"\bin.msi";

                    if (!System.IO.File.Exists(msiPath))
                        return;

                    // Direct mode writes changes into the file itself; they are kept only by the
                    // Commit below.
                    var db = new Database(msiPath, DatabaseOpenMode.Direct);
                    // A fresh braced GUID (the "b" format) replaces the ProductCode on every
                    // verification, so each run installs under a new product code.
                    db.Execute(String.Format("UPDATE Property SET Value = '{0}'  WHERE Property = 'ProductCode'",
                                             Guid.NewGuid().ToString("b")));
                    
                    // New installs and both reinstall actions get a new random UpgradeCode. Update
                    // keeps the selected package's UpgradeCode when it is a plain MSI, so the
                    // installed product stays in the same upgrade family. It gets a new one when
                    // the old version came from an MSI_EXE bundle.
                    String upgradecode = string.Empty;
                    if ((_wizard.CurrentAction == SetupActions.InstallNew) || (_wizard.CurrentAction == SetupActions.ReInstallNSIS) || (_wizard.CurrentAction == SetupActions.ReInstallMSI))
                        upgradecode = System.Guid.NewGuid().ToString("b");
                    else
                    {
                        // In this branch only Update remains, and the cast expects SelectedRepl to
                        // be an MsiPackage. Any other type throws, which the catch logs and
                        // rethrows.
                        MsiPackage upgradeProduct = (MsiPackage)this._wizard.SelectedRepl;
                        if (upgradeProduct.Type == PackageType.MSI_EXE)
                            upgradecode = System.Guid.NewGuid().ToString("b");
                        else
                            upgradecode = upgradeProduct.UpgradeCode;
                    }

                    //изменить код продукта
                    using (Record upgradeCodeRecord = new Record(upgradecode))
                    {
                        // The value goes in through a Record bound to the '?' placeholder rather
                        // than being formatted into the query text.
                        db.Execute("UPDATE Property SET Value = ?  WHERE Property = 'UpgradeCode'", upgradeCodeRecord);
                    }

                    //изменить код обновления
                    var upgradeCodes = db.ExecuteStringQuery("SELECT * FROM Upgrade");
                    int columnCount = db.Tables["Upgrade"].Columns.Count;
                    // The first string is column 0 of the first row, the Upgrade table's
                    // UpgradeCode column. With an empty table it is null and no row is rewritten.
                    string oldUpgradeCode = upgradeCodes.Count > 0 ? upgradeCodes[0] : null;
                    // All rows are deleted and each row is written back by its own insert, whose
                    // '?' placeholders are filled with that row's values. Rows that carried the
                    // first row's upgrade code get the new code.
                    db.Execute("DELETE FROM Upgrade");
                    // SqlInsertString gives an INSERT over every column of the table with one '?'
                    // per column, filled in below in column order.
                    string insertTemplate = db.Tables["Upgrade"].SqlInsertString;
                    // Walks the flat list one row at a time: with 7 columns and 14 strings, row
                    // takes 0 and then 7. The loop condition skips a trailing partial row, and a
                    // table reporting no columns runs no rows at all.
                    for (int row = 0; columnCount > 0 && row + columnCount <= upgradeCodes.Count; row += columnCount)
                    {
                        string insertSQL = insertTemplate;
                        for (int col = 0; col < columnCount; col++)
                        {
                            string item = upgradeCodes[row + col];
                            // Only column 0 is compared. A row moves to the new UpgradeCode only
                            // when its own code equals the first row's; rows with other codes are
                            // written back unchanged.
                            if (col == 0 && item == oldUpgradeCode)
                                item = upgradecode;
                            // Each value replaces the first remaining '?', wrapped in single
                            // quotes. When no '?' is left, the rest of the row's values are
                            // dropped.
                            int i = insertSQL.IndexOf('?');
                            if (i >= 0)
                            {
                                insertSQL = insertSQL.Remove(i, 1);
                                insertSQL = insertSQL.Insert(i, String.Format("'{0}'", item));
                            }
                            else
                                break;
                        }

                        db.Execute(insertSQL);
                    }

                    // The summary RevisionNumber holds the MSI package code. A new GUID marks the
                    // changed file as a different package from the one cached before.
                    db.SummaryInfo.RevisionNumber = System.Guid.NewGuid().ToString("b"); 
                    
                    // Without the Commit, closing the Direct-mode database would drop the changes
                    // made above.
                    db.Commit();
                    db.Close();
                }
                catch (Exception ex) 
                {
                    // Message and stack trace are logged at Debug level, and then the exception is
                    // rethrown to the engine's event call.
                    LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", ex.Message);
                    LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", ex.StackTrace);
                    throw; 
                }

            }
        }

        /// <summary>
        /// Chooses the requested state of each package as the engine plans it. Returning with State
        /// None excludes the package. Packages that pass every filter are set Present for
        /// InstallNew, Update and ReInstallNSIS; for other actions the state the engine proposed
        /// stays as it was.
        /// </summary>
        private void Bootstrapper_PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // Packages for the other bitness are skipped by a substring test on the id. On a
            // 64-bit OS any id containing "32" is excluded, and on a 32-bit OS any id containing
            // "64".
            if ((Environment.Is64BitOperatingSystem && e.PackageId.Contains("32")) || ((!Environment.Is64BitOperatingSystem && e.PackageId.Contains("64")))) //не ставим лишние пакеты
            {
                e.State = RequestState.None;
                return;
            } 
            // For a new install the wizard's step type picks the product line: Direct and
            // DemoDirect keep only MT3Sync packages, ReplicationCO only ObmetroCO, and
            // ReplicationDistr only ObmetroDistr. Other step types pass all packages through.
            if (_wizard.CurrentAction == SetupActions.InstallNew)
            {
                if ((_wizard.CurrentStepType == StepType.DemoDirect) ||
                    (_wizard.CurrentStepType == StepType.Direct))
                {
                    if (!e.PackageId.StartsWith("MT3Sync", StringComparison.OrdinalIgnoreCase))
                    {
                        e.State = RequestState.None;
                        return;
                    }
                }
                if ((_wizard.CurrentStepType == StepType.ReplicationCO) && (!e.PackageId.StartsWith("ObmetroCO", StringComparison.OrdinalIgnoreCase)))
                {
                    e.State = RequestState.None;
                    return;
                }

                if ((_wizard.CurrentStepType == StepType.ReplicationDistr) && (!e.PackageId.StartsWith("ObmetroDistr", StringComparison.OrdinalIgnoreCase)))
                {
                    e.State = RequestState.None;
                    return;
                }
            }

            if (this._wizard.CurrentAction == SetupActions.Update || this._wizard.CurrentAction == SetupActions.ReInstallNSIS)
            {
                // Assumes SelectedRepl is either an MsiPackage or an ObmetroInstallInfo; any other
                // type throws on the cast.
                ProductType prodType = (_wizard.SelectedRepl is MsiPackage) ? ((MsiPackage)_wizard.SelectedRepl).ProductType : ((ObmetroInstallInfo)_wizard.SelectedRepl).ProductType;

                // For Update and ReInstallNSIS, the product type of the replication being replaced
                // picks the package prefix in the same way.
                if ((prodType == ProductType.Mt3Sync) && (!e.PackageId.StartsWith("MT3Sync", StringComparison.OrdinalIgnoreCase)))
                {
                    e.State = RequestState.None;
                    return;
                }
                if ((prodType == ProductType.ReplicationCO) && (!e.PackageId.StartsWith("ObmetroCO", StringComparison.OrdinalIgnoreCase)))
                {
                    e.State = RequestState.None;
                    return;
                }

                if ((prodType == ProductType.ReplicationDistr) && (!e.PackageId.StartsWith("ObmetroDistr", StringComparison.OrdinalIgnoreCase)))
                {
                    e.State = RequestState.None;
                    return;
                }

                if (prodType == ProductType.Undefined) //Мы не знаем что обновлять, вручную обновим потом
                {
                    e.State = RequestState.None;
                    return;
                }
            }

            // Present is set last, only for packages no filter rejected. Uninstall and the
            // remaining actions keep the engine's own choice.
            if ((_wizard.CurrentAction == SetupActions.InstallNew) || this._wizard.CurrentAction == SetupActions.Update || (this._wizard.CurrentAction == SetupActions.ReInstallNSIS))
            {
                e.State = RequestState.Present;
            }
        }

        /// <summary>
        /// Logs the planned states of each package. Invoke runs the log call on the UI thread and
        /// holds the engine thread until it is done.
        /// </summary>
        private void Bootstrapper_PlanPackageComplete(object sender, PlanPackageCompleteEventArgs e)
        {
            this.Invoke((MethodInvoker)(() => 
            {
                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", String.Format("Завершение планирования пакета. Id пакета {0}, состояние выполнения {1}, команда на выполнение {2}, команда на откат {3}, состояние пакета {4}, статус {5} .", e.PackageId, e.Execute, e.Requested, e.Rollback, e.State, e.Status));
            }));
        }

        /// <summary>
        /// Tells the user that the installation failed, resets the step type to None and closes
        /// the form. Runs on the UI thread.
        /// </summary>
        private void ShowInstallErrorAndClose()
        {
            MessageBox.Show(this, "Произошла ошибка установки репликации. Установка будет прекращена. Обратитесь в службу поддержки.",
                "", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            this._wizard.CurrentStepType = StepType.None;
            var form = this.FindForm();
            if (form != null)
                form.Close();
        }

        /// <summary>
        /// Invoke holds this engine thread until the UI thread has logged and read the window
        /// handle that Apply needs as its owner. Apply itself is called off the UI thread. A
        /// negative status is a failed HRESULT; in that case nothing is applied, the completion
        /// flag is set and, as after a failed apply, the error is shown and the form closed.
        /// </summary>
        private void Bootstrapper_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // Filled inside the Invoke. Because Invoke blocks until the delegate has run, owner
            // already holds the form handle when it is read below.
            System.IntPtr owner = IntPtr.Zero;

            this.Invoke((MethodInvoker)(() =>
            {
                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug,  "Setup", String.Format("Статус выполнения запланированых действий {0}", e.Status));
                owner = this.FindForm().Handle;
            }));

            if (e.Status >= 0)
            {
                // Apply runs the plan, and its outcome arrives later through Progress and
                // ApplyComplete.
                _wizard.Bootstrapper.Engine.Apply(owner);
            }
            else
            {
                _isComplete = true;
                this.Invoke((MethodInvoker)ShowInstallErrorAndClose);
            }
        }

        /// <summary>
        /// Moves the progress bar on the UI thread. ReInstallNSIS maps the engine's 0 to 100 onto
        /// 35 to 85, since Next_Click has already set 35 for the removal steps: 50 percent gives 35
        /// + 25 = 60. Integer division also turns 51 into 25. Update stops following above 90, the
        /// point from which ApplyComplete sets 90, 95 and 100 itself. Other actions show the
        /// percentage directly.
        /// </summary>
        void Bootstrapper_Progress(object sender, ProgressEventArgs e)
        {
            this.Invoke((MethodInvoker)(() =>
            {
                if (this._wizard.CurrentAction == SetupActions.ReInstallNSIS)
                    this.barProgress.Value = 35 + e.ProgressPercentage/2;
                else if ((this._wizard.CurrentAction == SetupActions.Update) && (e.ProgressPercentage > 90))
                    return;
                else
                    barProgress.Value = e.ProgressPercentage;
            }));
        }

        /// <summary>
        /// Runs after the engine has applied the plan. A negative Status is a failed HRESULT. For
        /// Update and ReInstallNSIS, the backup is then copied back over BasePath when the backup
        /// box is checked and the folder exists, ignoring copy errors, before the error is shown
        /// and the form closed. On success, the follow-up work runs on the UI thread and ends by
        /// setting _isComplete and enabling Next.
        /// </summary>
        void Bootstrapper_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            if (e.Status < 0)
            {
                if ((this._wizard.CurrentAction == SetupActions.ReInstallNSIS) || (this._wizard.CurrentAction == SetupActions.Update))
                {
                    if (this.chkBackup.Checked && Directory.Exists(BackupHelper.BackupFolder))
                    {
                        try
                        {
                            ObmetroHelper.CopyDir(BackupHelper.BackupFolder, _wizard.BasePath, true);
                        }
                        catch
                        {
                        }
                    }
                }

                this.Invoke((MethodInvoker)ShowInstallErrorAndClose);
            }
            else
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    // Set before the follow-up steps below, none of which changes it, so success
                    // is recorded even when a later step only logs a problem.
                    _wizard.InstallComponentsResult = true;
                    LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", String.Format("Завершение применения результатов. Небходимость перезагрузки {0}, результат {1}, статус {2}.", e.Restart, e.Result, e.Status));
                    
                    // A needed reboot is only reported; nothing here restarts the machine.
                    if (e.Restart == ApplyRestart.RestartRequired)
                        MessageBox.Show(this, "Для дальнейшей работы требуется перезагрузка!", "", System.Windows.Forms.MessageBoxButtons.OK);

                    // InitSettings is called only after a new install.
                    if (this._wizard.CurrentAction == SetupActions.InstallNew)
                        this._wizard.InitSettings();

                    if ((this._wizard.CurrentAction == SetupActions.ReInstallNSIS) || (this._wizard.CurrentAction == SetupActions.Update))
                    {
                        //скопируем настройки в чистую установку
                        if ((this._wizard.CurrentAction == SetupActions.ReInstallNSIS) || ((this._wizard.CurrentAction == SetupActions.Update) 
                            && (((MsiPackage)this._wizard.SelectedRepl).Type == PackageType.MSI_EXE)))
                        {
                            CopyConfigAndProgramData(BackupHelper.BackupFolder, this._wizard.BasePath);
                        }
                        else if ((this._wizard.CurrentAction == SetupActions.Update) 
                            && (((MsiPackage)this._wizard.SelectedRepl).Type == PackageType.MSI)) //в msi может остаться информация (невозможно при переключении на другой продукт)
                        {
                           this._wizard.FoundProduct.DeleteBrokenProdKeys(true);
                        }

                        // The old MT_Protocols databases are copied next to the new ones with an
                        // ".old" suffix, overwriting earlier copies. A failure on any of the four
                        // files logs a warning and skips the files after it, without stopping the
                        // update.
                        if (Directory.Exists(Path.Combine(BackupHelper.BackupFolder, "MT", "MT_Protocols")))
                        {
                            String bakMt_Protocols = Path.Combine(BackupHelper.BackupFolder, "MT", "MT_Protocols");
                            String lirMt_Protocols = Path.Combine(_wizard.BasePath, "MT", "MT_Protocols");
                            try
                            {
                                File.Copy(Path.Combine(bakMt_Protocols, "GeneralScheme.db3"), Path.Combine(lirMt_Protocols, "GeneralScheme.db3.old"), true);
                                File.Copy(Path.Combine(bakMt_Protocols, "LocalStorage.db3"), Path.Combine(lirMt_Protocols, "LocalStorage.db3.old"), true);
                                File.Copy(Path.Combine(bakMt_Protocols, "template_FullSend.db3"), Path.Combine(lirMt_Protocols, "template_FullSend.db3.old"), true);
                                File.Copy(Path.Combine(bakMt_Protocols, "template_Send.db3"), Path.Combine(lirMt_Protocols, "template_Send.db3.old"), true);
                            }
                            catch (Exception exc)
                            {
                                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Warn, "Setup", "Ошибка копирования шаблонов.", exc);
                            }
                        }

                        //удалим старые бекапы
                        if (Directory.Exists(BackupHelper.BackupFolder))
                        {
                            // The backup folder is emptied only after the settings and databases
                            // above were copied out of it; errors are ignored.
                            try
                            {
                                ObmetroHelper.EmptyDir(BackupHelper.BackupFolder, true);
                            }
                            catch
                            {
                            }
                        }
                        this.barProgress.Value = 90;

                        //проиграем на скопированных файлах изменения из нового файла конфигураций
                        this.lstProgres.Items.Add("Обновление настроек.");
                        // Settings files are merged with the new templates only for Update;
                        // ReInstallNSIS keeps the files as copied from the backup.
                        if (this._wizard.CurrentAction == SetupActions.Update)
                        {
                            SoftwareUpdateProcess();
                        }

                        this.barProgress.Value = 95;
                        // The local-agent storage update runs only when the replaced replication
                        // is of product type Mt3Sync, checked for either kind of SelectedRepl.
                        if ((this._wizard.SelectedRepl is MsiPackage && ((MsiPackage)this._wizard.SelectedRepl).ProductType == ProductType.Mt3Sync) ||
                            (this._wizard.SelectedRepl is ObmetroInstallInfo && ((ObmetroInstallInfo)this._wizard.SelectedRepl).ProductType == ProductType.Mt3Sync))
                        {
                            //Выполним скрипты по обновлению локального агента
                            ExecuteUpdateScripts();
                        }

                        // Выполним обновление шаблонов МТ
                        if (Directory.Exists(Path.Combine(_wizard.BasePath, "MT", "Extensions")))
                        {
                            // Runs only when the install has an MT\Extensions folder, which
                            // CopyConfigAndProgramData fills from the backup.
                            ExecuteMtExtensions();
                        }

                        this.barProgress.Value = 100;
                    }
                    else if (((this._wizard.CurrentAction == SetupActions.InstallNew) && (!String.IsNullOrEmpty((this._wizard as SetupWizard).CopySettingsPath))))
                    {
                        //скопируем настройки в чистую установку
                        CopyConfigAndProgramData((this._wizard as SetupWizard).CopySettingsPath, this._wizard.BasePath); 
                    }

                    if ((this._wizard.CurrentAction == SetupActions.InstallNew) || (this._wizard.CurrentAction == SetupActions.ReInstallNSIS))
                    {
                        this.lstProgres.Items.Add("Процесс установки компонентов «ST - Репликации» завершен успешно.");
                    }
                    else if (this._wizard.CurrentAction == SetupActions.Update)
                    {
                        this.lstProgres.Items.Add("Процесс обновления компонентов «ST - Репликации» завершен успешно.");
                    }
                    else if (this._wizard.CurrentAction == SetupActions.Uninstall)
                    {
                        this.lstProgres.Items.Add("Процесс удаления компонентов «ST - Репликации» завершен успешно.");
                    }

                    //Установка VS 2010 Redistributable Package
                    if ((this._wizard.CurrentAction == SetupActions.InstallNew) || (this._wizard.CurrentAction == SetupActions.Update) || (this._wizard.CurrentAction == SetupActions.ReInstallNSIS))
                    {
                        // The runtime counts as present only when the Installed value under the VC
                        // 10.0 VCRedist key for the OS bitness reads "1". A missing key or value
                        // makes GetValue return null and ToString throw; the catch leaves
                        // installed empty, so the installer is started.
                        String installed = String.Empty;
                        try
                        {
                            installed = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\VisualStudio\10.0\VC\VCRedist\" + 
                                (Environment.Is64BitOperatingSystem ? "x64" : "x86"), "Installed", null).ToString();
                        }
                        catch
                        {
                        }
                        
                        if ((String.IsNullOrEmpty(installed)) || (installed != "1"))
                        {
                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Попытка установки MS VS 2010 Redistributable" );
                            Process proc = new Process();
                            // The runtime installer is looked for beside the executing assembly,
                            // x64 or x86 by OS bitness, and run with "/q /norestart".
                            proc.StartInfo.FileName = Environment.Is64BitOperatingSystem ? 
                                Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "vcredist_x64.exe") :
                                Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "vcredist_x86.exe");
                            proc.StartInfo.Arguments = "/q /norestart";
                            // Without the runtime's installer beside the UI nothing starts, which
                            // is reported as a failed install below.
                            bool started = File.Exists(proc.StartInfo.FileName) && proc.Start();
                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Запустили установку MS VS 2010 Redistributable" );
                            this.lstProgres.Items.Add("Подождите устанавливаем MS VS 2010 Redistributable.");

                            // The UI thread waits at most 600 × 1000 ms, ten minutes. An installer
                            // still running then, or one that never started, is reported as a
                            // failure along with the path to run by hand.
                            if (started && proc.WaitForExit(600 * 1000)) //Надеемся, за 10 минут установится
                            {
                                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "MS VS 2010 Redistributable - установка завершена" );
                                this.lstProgres.Items.Add("MS VS 2010 Redistributable - установка завершена.");
                            }
                            else
                            {
                                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, "Setup", "MS VS 2010 Redistributable - ошибка установки." );
                                this.lstProgres.Items.Add("MS VS 2010 Redistributable - ошибка установки.");
                                this.lstProgres.Items.Add(String.Format("Попробуйте установить вручную, запустив файл: {0}.", proc.StartInfo.FileName));
                            }
                        }

                        //Устанавливаем СОД (только для алгоритма передачи крепость 3 и демо-алгоритма)
                        if ((this._wizard.CurrentStepType == StepType.Direct) || 
                            (this._wizard.CurrentStepType == StepType.DemoDirect) ||
                            ((this._wizard.CurrentStepType == StepType.ReplicationCO) && ((this._wizard as SetupWizard).MT2Chicago.HasValue) && ((this._wizard as SetupWizard).MT2Chicago.Value)))
                        {
                            // The data exchange service is installed for Direct and DemoDirect,
                            // and for ReplicationCO only when MT2Chicago is set and true.
                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Попытка установки СОД"); 
                            System.Version installedSODVersion;
                            System.Version currentSODVersion;
                            try
                            {
                                // The installed version is read from the service's uninstall entry
                                // under Wow6432Node. A missing entry, an empty value or an
                                // unparsable one all give 0.0.0.0.
                                String sodVer = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Data Exchange Service",
                                   "DisplayVersion", null).ToString();
                                installedSODVersion = (!String.IsNullOrEmpty(sodVer)) ? new System.Version(sodVer) : new System.Version("0.0.0.0");
                            }
                            catch
                            {
                                installedSODVersion = new System.Version("0.0.0.0");
                            }

                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Версия установленного СОД: " + installedSODVersion.ToString()); 

                            try
                            {
                                currentSODVersion = new System.Version(FileVersionInfo.GetVersionInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                                    "sde2_setup.exe")).FileVersion);
                            }
                            catch
                            {
                                currentSODVersion = new System.Version("1.0.0.0"); 
                            }
                            
                            if (currentSODVersion > installedSODVersion)
                            {
                                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Попытка установки СОД");
                                this.lstProgres.Items.Add("Установка Службы обмена данными.");
                                Process procInstallSods = new Process();
                                procInstallSods.StartInfo.FileName = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "sde2_setup.exe");
                                if (File.Exists(procInstallSods.StartInfo.FileName))
                                {
                                    procInstallSods.Start();
                                    LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Запустили установку СОД");
                                    // Waits on the UI thread, with no time limit, until the
                                    // service installer exits.
                                    procInstallSods.WaitForExit();
                                    LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Установка СОД закончена"); 
                                    this.lstProgres.Items.Add("Установка Службы обмена данными завершена.");
                                }
                                else
                                {
                                    LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Warn, "Setup", "Инсталлятор СОД не обнаружен.");
                                }
                            }
                            else
                            {
                                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Warn, "Setup", "СОД не устанавливаем, т.к. на компьютере уже установлена служба той же или более новой версии.");
                                this.lstProgres.Items.Add("Установка Службы обмена данными не производится,");
                                this.lstProgres.Items.Add("    т.к. уже установлена служба той же или более новой версии " + installedSODVersion.ToString());
                            }
                        }

                        // Next is relabelled for its last press, which Next_Click turns into
                        // moving on or finishing. Update and ReInstallNSIS get the finishing
                        // caption, as does Uninstall below.
                        this._wizard.Next.Text = "Далее";
                        if ((this._wizard.CurrentAction == SetupActions.Update) || (this._wizard.CurrentAction == SetupActions.ReInstallNSIS))
                        {
                            this._wizard.Next.Text = "Готово"; //чтобы пользователь успел открыть ридми
                        }
                    }
                    else if (this._wizard.CurrentAction == SetupActions.Uninstall)
                    {
                        // Uninstall progress may stop short of 100, so it is completed here.
                        if (barProgress.Value != 100)
                            barProgress.Value = 100;

                        this._wizard.Next.Text = "Готово"; //чтобы пользователь успел открыть ридми

                    }

                    this.lstProgres.Items.Add("Готово.");

                    // From here, the next Next press runs the completion switch in Next_Click
                    // instead of starting the work again.
                    this._isComplete = true;

                    this._wizard.Back.Enabled = false;
                    this._wizard.Next.Enabled = true;
                    this._wizard.Next.Focus();
                }));
            }
        }
        #endregion

        /// <summary>
        /// Undoes what Init wired: the Next and Back hooks and all seven engine handlers, including
        /// the ones added in Load. It also hands Next back to the wizard through IsBaseGoNext.
        /// Invoke keeps this on the UI thread whatever thread raises BackClick.
        /// </summary>
        private void Back_Click(object sender, EventArgs e)
        {
            this.Invoke((MethodInvoker)(() =>
            {
                this._wizard.NextClick -= this.Next_Click;
                this._wizard.BackClick -= this.Back_Click;
                this._wizard.IsBaseGoNext = true;
                this._wizard.Bootstrapper.ApplyComplete -=
                    this.Bootstrapper_ApplyComplete;
                this._wizard.Bootstrapper.Progress -=
                    this.Bootstrapper_Progress;
                this._wizard.Bootstrapper.PlanPackageBegin -=
                    this.Bootstrapper_PlanPackageBegin;
                this._wizard.Bootstrapper.PlanComplete -=
                    this.Bootstrapper_PlanComplete;
                this._wizard.Bootstrapper.PlanPackageComplete -=
                    this.Bootstrapper_PlanPackageComplete;
                this._wizard.Bootstrapper.CacheVerifyComplete -=
                    this.Bootstrapper_CacheVerifyComplete;
                this._wizard.Bootstrapper.PlanRelatedBundle -=
                    this.Bootstrapper_PlanRelatedBundle;
            }));
        }

        /// <summary>
        /// Does the page's work on the first press and leaves the page on the press after
        /// _isComplete is set. All of it runs on the UI thread through Invoke, so the process waits
        /// below hold the window. Called from the timer thread, Invoke also holds that thread until
        /// the work returns.
        /// </summary>
        private void Next_Click(object sender, EventArgs e)
        {
            this.Invoke((MethodInvoker)(() =>
            {

                if (this._isComplete)
                {
                    // Once complete, Next goes back to the wizard. InstallNew restores the step
                    // type saved in Init, and ReInstallMSI, None and Downgrade do nothing more
                    // here. Update, ReInstallNSIS, Uninstall and Restore end the wizard with
                    // Finish.
                    this._wizard.IsBaseGoNext = true;
                    switch (this._wizard.CurrentAction)
                    {
                        case SetupActions.InstallNew:
                            this._wizard.CurrentStepType = this.CurrentType;
                            break;
                        case SetupActions.ReInstallMSI:
                        case SetupActions.None:
                        case SetupActions.Downgrade:
                            break;
                        case SetupActions.ReInstallNSIS:
                        case SetupActions.Update:
                        case SetupActions.Uninstall:
                        case SetupActions.Restore:
                            this._wizard.Finish();
                            break;
                    }
                }
                else
                {
                    // Back, Next and the backup box are locked before any step runs, so these
                    // choices can't change while the work is under way.
                    this._wizard.Back.Enabled = false;
                    this._wizard.Next.Enabled = false;
                    chkBackup.Enabled = false;


                    #region Запрет закрытия формы

                    // Removing the Close item from the window's system menu takes away its close
                    // command for the rest of the work; nothing in this page puts it back.
                    DeleteMenu(GetSystemMenu(this.FindForm().Handle, false), SC_CLOSE, 0);

                    #endregion

                    this.lstProgres.Items.Add("Процесс может занять несколько минут, подождите пожалуйста.");

                    // The folder worked on is BasePath for a new install, and otherwise the
                    // selected replication's InstallLocation. The cast expects SelectedRepl to be
                    // an MsiPackage or an ObmetroInstallInfo.
                    String workDir = String.Empty;

                    if (this._wizard.CurrentAction == SetupActions.InstallNew)
                        workDir = this._wizard.BasePath;
                    else
                        workDir = (this._wizard.SelectedRepl is MsiPackage) ? ((MsiPackage)this._wizard.SelectedRepl).InstallLocation : ((ObmetroInstallInfo)this._wizard.SelectedRepl).InstallLocation;

                    switch (this._wizard.CurrentAction)
                    {
                        case SetupActions.Uninstall:
                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Запуск логики удаления.");
                            this._wizard.Next.Enabled = false;
                            this._wizard.CurrentStepType = StepType.Delete;
                            //Удаление сервиса и клиента при msi

                            if (this._wizard.SelectedRepl is MsiPackage)
                            {
                                lstProgres.Items.Add("Удаление компонентов «ST - Репликации».");

                                MsiPackage p = (MsiPackage)_wizard.SelectedRepl;

                                _wizard.BasePath = p.InstallLocation;

                                if (p.Type == PackageType.MSI)
                                {
                                    // A plain MSI install first has its scheduler service
                                    // uninstalled, then the product removed by MsiExec.
                                    SendCommandToShedulerService(workDir, "Удаление службы «ST - Репликации».", "Удаление службы «ST - Репликации» завершено.", ShedulerServiceCommand.Uninstall);
                                    this.barProgress.Value = 10;

                                    // The arguments are the uninstall string from its first space
                                    // on, with /I turned into /X and /quiet added: "MsiExec.exe
                                    // /I{code}" gives " /X{code} /quiet". The string must contain
                                    // a space, or IndexOf gives -1 and Substring throws.
                                    string args = p.UninstallString.Substring(p.UninstallString.IndexOf(' ')).Replace("/I", "/X") + " /quiet";
                                    var proc = new Process();
                                    proc.StartInfo = new ProcessStartInfo("MsiExec.exe", args);
                                    proc.StartInfo.UseShellExecute = false;
                                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                    int exitCode;
                                    try
                                    {
                                        proc.Start();
                                        proc.WaitForExit();
                                        exitCode = proc.ExitCode;
                                    }
                                    catch (System.ComponentModel.Win32Exception msiExecMissing)
                                    {
                                        // No Windows Installer here (Mono): a failed removal.
                                        exitCode = msiExecMissing.NativeErrorCode;
                                    }

                                    // A non-zero exit code is only logged; the removal goes on
                                    // with the registry and backup cleanup either way.
                                    if (exitCode != 0)
                                    {
                                        LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, "Setup", String.Format("Ошибка выполнения удаления пакета с помошью команды - {0} . Код возврата - {1}. ", "MsiExec.exe " + args, exitCode));
                                    }

                                    this.barProgress.Value = 40;

                                    // Leftover product keys and the install folder's registry
                                    // entries are removed. Then backups of every type for this
                                    // product type and service name are deleted.
                                    _wizard.FoundProduct.DeleteBrokenProdKeys(false);
                                    _wizard.FoundProduct.DeleteReplicationFoldersInReg(p.InstallLocation); 

                                   //Удаляем бекапы версий всех типов
                                    BackupHelper.DeleteBacks(p.ProductType, p.ServiceName);
                                    this.barProgress.Value = 60;
                                }
                                else if (p.Type == PackageType.MSI_EXE)
                                {
                                    // An MSI_EXE install is removed by the old bundle's own
                                    // uninstaller. If RemoveOldBA reports failure, the page ends
                                    // at once with an error, and the break skips the folder
                                    // deletion and the engine plan below.
                                    if (!this.RemoveOldBA(p))
                                    {
                                        this.barProgress.Value = 100;
                                        this.lstProgres.Items.Add("Удаление компонентов старой «ST - Репликации» отменено,");
                                        this.lstProgres.Items.Add(" или произошла ошибка."); 
                                        this._wizard.Next.Text = "Выход";
                                        this.lstProgres.Items.Add("Ошибка удаления.");

                                        this._isComplete = true;
                                        this._wizard.Back.Enabled = false;
                                        this._wizard.Next.Enabled = true;
                                        this._wizard.Next.Focus();
                                        break;
                                    } 
                                }
                            }
                            else
                            {
                                // An install known only through ObmetroInstallInfo has no package
                                // to remove. Its service is uninstalled, its folder emptied and,
                                // when it has a RegKey, its registry entries cleared.
                                SendCommandToShedulerService(workDir, "Удаление службы «ST - Репликации».", "Удаление службы \"ST - Репликации\" завершено.", ShedulerServiceCommand.Uninstall);
                                this.barProgress.Value = 10;
                                ObmetroInstallInfo p = (ObmetroInstallInfo)_wizard.SelectedRepl;

                                //Типа удаляем файлы репликации
                                DelReplicationFolder(workDir);
                                if (!String.IsNullOrEmpty(p.RegKey))
                                    ClearReg(p);

                                this.barProgress.Value = 80; 
                            }

                            //Удаление папки установки
                            if (System.IO.Directory.Exists(workDir))
                            {
                                try
                                {
                                    // Errors while emptying the install folder are ignored so the
                                    // uninstall can continue.
                                    ObmetroHelper.EmptyDir(workDir, true);
                                }
                                catch
                                {
                                }
                            }
                            
                            //Если есть другие  репликации, то завершается логика работы
                            if ((this._wizard.FoundProduct.OldMsis.Count + this._wizard.FoundProduct.OldRplsInfo.Count) > 1)
                            {
                                // The count includes the replication just removed, so more than
                                // one means others remain. With two found the uninstall ends here
                                // without the engine; with one it plans a full uninstall. This
                                // matches PlanRelatedBundle's at-most-one test.
                                if (this.barProgress.Value != 100)
                                    this.barProgress.Value = 100;

                                this._wizard.Next.Text = "Готово"; 
                                this.lstProgres.Items.Add("Готово.");

                                this._isComplete = true;
                                this._wizard.Back.Enabled = false;
                                this._wizard.Next.Enabled = true;
                                this._wizard.Next.Focus();
                                break;
                            }

                            // The rest of the uninstall continues in the plan and apply handlers
                            // and ends in ApplyComplete.
                            this._wizard.Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
                            break;
                        case SetupActions.InstallNew:
                            this._wizard.Next.Enabled = false;
                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Запуск логики установки «ST - Репликации».");
                            this.lstProgres.Items.Add("Установка компонентов «ST - Репликации».");
                            // The engine does the whole new install; PlanPackageBegin picks its
                            // packages by the step type.
                            this._wizard.Bootstrapper.Engine.Plan(LaunchAction.Install);
                            break;
                        case SetupActions.Update:
                            this._wizard.Next.Enabled = false;
                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Запуск логики обновления «ST - Репликации».");
                            // Declining ends the page with InstallComponentsResult false and
                            // nothing changed. The return leaves the delegate before any backup is
                            // taken.
                            if (MessageBox.Show("При обновлении будет удалена старая версия продукта, хотите продолжить?", "Обновление", System.Windows.Forms.MessageBoxButtons.YesNo) == DialogResult.No)
                            {
                                this._isComplete = true;
                                this.lstProgres.Items.Add("Обновление отменено.");
                                this._wizard.InstallComponentsResult = false;
                                this._wizard.Next.Text = "Готово";

                                this._wizard.Next.Enabled = true;
                                this._wizard.Next.Focus();
                                return;
                            }  

                            //Бекапим текущие шаблоны, освобождаем папку
                            this.CreatePreviousDataTemplate();

                            // Follows CreatePreviousDataTemplate, which copies the old templates
                            // aside so SoftwareUpdateProcess can later compare against them. The
                            // cast expects an MsiPackage for Update.
                            MsiPackage replicationInfo = (MsiPackage)this._wizard.SelectedRepl;
                            this.BakReplicationFolder(replicationInfo.ProductType, replicationInfo.InstallLocation, replicationInfo.Version, replicationInfo.ServiceName);

                            // A plain MSI is updated in place: the service is stopped and the
                            // engine plans Modify with BasePath at the current location.
                            if (replicationInfo.Type == PackageType.MSI)
                            {
                                SendCommandToShedulerService(workDir, "Подготовка к обновлению «ST - Репликации».", "Подготовка завершена.", ShedulerServiceCommand.Stop);
                                this.lstProgres.Items.Add("Запуск обновления компонентов «ST - Репликации».");
                                this._wizard.BasePath = replicationInfo.InstallLocation;
                                this._wizard.Bootstrapper.Engine.Plan(LaunchAction.Modify);
                            }
                            else if (replicationInfo.Type == PackageType.MSI_EXE)
                            {
                                this.lstProgres.Items.Add("Запуск обновления компонентов «ST - Репликации».");
                                if (!this.RemoveOldBA(replicationInfo))
                                {
                                    this.barProgress.Value = 100;
                                    this.lstProgres.Items.Add("Удаление компонентов старой версии «ST - Репликации» отменено,");
                                    this.lstProgres.Items.Add(" или произошла ошибка.");
                                    this._wizard.Next.Text = "Выход";
                                    this.lstProgres.Items.Add("Ошибка обновления.");
                                    this._isComplete = true;
                                    this._wizard.Back.Enabled = false;
                                    this._wizard.Next.Enabled = true;
                                    this._wizard.Next.Focus();
                                    break;
                                }

                                this.barProgress.Value = 35;

                                this.lstProgres.Items.Add("Запуск установки компонентов новой версии «ST - Репликации».");
                                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup" ,"Запуск установки компонентов новой версии «ST - Репликации».");
                                this._wizard.BasePath = workDir;
                                this._wizard.Bootstrapper.Engine.Plan(LaunchAction.Install);
                            }
                            else
                                throw new ArgumentException();

                            break;
                        // ReInstallNSIS replaces an install known by ObmetroInstallInfo. Templates
                        // are copied aside and the service stopped, then the folder is backed up,
                        // emptied, its registry cleared, and the new version installed into the
                        // same folder. The backup must come before the deletion, since
                        // ApplyComplete restores settings from it.
                        case SetupActions.ReInstallNSIS:
                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Запуск логики переустановки «ST - Репликации».");
                            //Бекапим текущие шаблоны, освобождаем папку
                            this.CreatePreviousDataTemplate();

                            //Останавливаем сервис
                            SendCommandToShedulerService(workDir, "Остановка службы «ST - Репликации».", "Остановка службы «ST - Репликации» завершено.", ShedulerServiceCommand.Stop);

                            ObmetroInstallInfo obmetroToChange = (ObmetroInstallInfo)this._wizard.SelectedRepl;

                            //Бекапим репликации
                            this.BakReplicationFolder(obmetroToChange.ProductType, obmetroToChange.InstallLocation, obmetroToChange.Version, obmetroToChange.ServiceName);

                            //Типа удаляем файлы репликации
                            this.DelReplicationFolder(workDir);

                            //Удаляем все записи в реестре
                            if (!String.IsNullOrEmpty(obmetroToChange.RegKey))
                                this.ClearReg(obmetroToChange);

                            this.barProgress.Value = 35;

                            this.lstProgres.Items.Add("Запуск установки компонентов новой версии «ST - Репликации».");
                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Запуск установки компонентов новой версии «ST - Репликации».");
                            this._wizard.BasePath = workDir;
                            this._wizard.Bootstrapper.Engine.Plan(LaunchAction.Install);
                            break;
                        // Restore is done without the engine. The service is stopped,
                        // BackupHelper.RestoreReplication copies the selected backup into workDir,
                        // and the page completes at once.
                        case SetupActions.Restore:

                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Запуск логики восстановления «ST - Репликации».");

                            SendCommandToShedulerService(workDir, "Остановка службы «ST - Репликации».", "Остановка службы «ST - Репликации» завершено.", ShedulerServiceCommand.Stop);

                            this.barProgress.Value = 35;
 
                            this.lstProgres.Items.Add("Восстановление компонентов «ST - Репликации».");

                            // RestoreReplication's result picks the messages and the Next caption.
                            // On success the recorded version of the MSI product is set to the
                            // backup's version, with a cast that expects an MsiPackage. Either way
                            // InstallComponentsResult becomes true.
                            if (BackupHelper.RestoreReplication(workDir, _wizard.SelectedBackup))
                            {
                                this.lstProgres.Items.Add("Восстановление компонентов «ST - Репликации» завершено.");
                                this.barProgress.Value = 95;
                                this._wizard.FoundProduct.UpdateVersionForMSI((MsiPackage)this._wizard.SelectedRepl, _wizard.SelectedBackup.Version.ToString());
                                 this.lstProgres.Items.Add("Готово.");
                                 this._wizard.Next.Text = "Готово";
                             }
                             else
                             {
                                 this.lstProgres.Items.Add("Ошибка восстановление компонентов «ST - Репликации». ");
                                 this.lstProgres.Items.Add("Изменения не применены. ");
                                 this._wizard.Next.Text = "Выход";
                             }

                             this.barProgress.Value = 100;
                             
                            this._isComplete = true;

                            this._wizard.InstallComponentsResult = true;

                            this._wizard.Back.Enabled = false;
                            this._wizard.Next.Enabled = true;
                            this._wizard.BasePath = workDir;
                            this._wizard.Next.Focus();

                            break;
                    }
                }

            }));
        }

        /// <summary>
        /// Runs the old bundle's uninstaller and reports whether the bundle went away. Only MSI_EXE
        /// packages are handled; others return false. After the uninstaller exits and a 500 ms
        /// pause, CheckMt3SyncBundleCode judges the result. A bundle code still registered gives
        /// false, as does any exception, which is logged.
        /// </summary>
        private Boolean RemoveOldBA(MsiPackage p)
        {
            if (p.Type != PackageType.MSI_EXE)
                return false;
            try
            {
                string uninstallString = p.UninstallString;
                string app = uninstallString;
                string args = String.Empty;

                // The uninstall string is split into program and arguments at the first separator
                // found, tried in the order shown. For "C:\x\setup.exe" /uninstall, in quotes, the
                // program becomes C:\x\setup.exe once quotes are stripped, and the arguments are "
                // /uninstall". A string with none of the separators is run whole with no
                // arguments.
                if (uninstallString.Contains(" \\"))
                {
                    args = uninstallString.Substring(uninstallString.IndexOf(@" \\"));
                    app = uninstallString.Remove(uninstallString.IndexOf(@" \\"));
                }
                else if (uninstallString.Contains(" /"))
                {
                    args = uninstallString.Substring(uninstallString.IndexOf(@" /"));
                    app = uninstallString.Remove(uninstallString.IndexOf(@" /"));
                }
                else if (uninstallString.Contains(" -"))
                {
                    args = uninstallString.Substring(uninstallString.IndexOf(@" -"));
                    app = uninstallString.Remove(uninstallString.IndexOf(@" -"));
                }

                app = app.Replace("\"", String.Empty);

                var proc = new Process();
                proc.StartInfo = new ProcessStartInfo(app, args);
                // With the runas verb the shell asks for elevation; a declined prompt throws, and
                // the catch turns that into false.
                proc.StartInfo.Verb = "runas";
                proc.Start();
                proc.WaitForExit();
                Thread.Sleep(500);
                // A bundle code still found means the uninstaller was cancelled or failed.
                if (_wizard.FoundProduct.CheckMt3SyncBundleCode(p.ProductCode))
                    return false;

                // The old Mt3Sync registry key is deleted only after a confirmed removal.
                this._wizard.FoundProduct.DeleteOldMt3SyncKey(p.ProductType);
                 

                return true;
            }
            catch (Exception e)
            {
                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Ошибка.", e);
                return false;
            }
        }

        /// <summary>
        /// Empties the old install folder, logging before and after. Errors are ignored so the
        /// caller's removal continues, and the bar moves to 25.
        /// </summary>
        private void DelReplicationFolder(String workDir)
        {
            this.lstProgres.Items.Add("Удаление компонентов старой версии «ST - Репликации».");
            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Удаление компонентов старой версии «ST - Репликации».");
            this.barProgress.Value = 25;

            try
            {
                ObmetroHelper.EmptyDir(workDir, true);
            }
            catch
            {
            }

            this.lstProgres.Items.Add("Удаление компонентов старой версии «ST - Репликации» завершено.");
        }

        /// <summary>
        /// Backs up the replication before it is removed, passing the backup box's state on to
        /// BackupHelper; the bar moves to 15.
        /// </summary>
        private void BakReplicationFolder(ProductType prodType, String workDir, String version, String serviceName)
        {
            this.lstProgres.Items.Add("Бекапирование компонентов «ST - Репликации».");
            this.barProgress.Value = 15;

            BackupHelper.BackupReplication(prodType, workDir, version, serviceName, this.chkBackup.Checked);

            this.lstProgres.Items.Add("Бекапирование компонентов «ST - Репликации» завершено.");
        }

        /// <summary>
        /// Clears the old registry entries for the info's product type, ignoring errors; the bar
        /// moves to 30.
        /// </summary>
        private void ClearReg(ObmetroInstallInfo info)
        {
            this.lstProgres.Items.Add("Очистка реестра старой версии «ST - Репликации».");
            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Очистка реестра старой версии «ST - Репликации».");
            this.barProgress.Value = 30;

            try
            {
                this._wizard.FoundProduct.ClearNSISRegistry(info.ProductType);
            }
            catch
            {
            }

            this.lstProgres.Items.Add("Очистка реестра старой версии «ST - Репликации» завершена.");
        }

        /// <summary>
        /// obmetro_Sheduler.exe runs only if it exists in workDir; otherwise just the two messages are
        /// shown. After the process exits, the method waits another 500 ms.
        /// </summary>
        private void SendCommandToShedulerService(String workDir, String startMessage, String endMessage, ShedulerServiceCommand cmd)
        {
            this.lstProgres.Items.Add(startMessage);

            var proc = new Process();
            proc.StartInfo.WorkingDirectory = workDir;
            proc.StartInfo.FileName = Path.Combine(workDir, "obmetro_Sheduler.exe");
            // Stop sends "/stop /s", Install "/is" and Uninstall "/us". Any other value leaves the
            // arguments empty.
            switch (cmd)
            {
                case ShedulerServiceCommand.Stop:
                    proc.StartInfo.Arguments = "/stop /s";
                    break;
                case ShedulerServiceCommand.Install:
                    proc.StartInfo.Arguments = "/is";
                    break;
                case ShedulerServiceCommand.Uninstall:
                    proc.StartInfo.Arguments = "/us";
                    break;
            }
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            this.barProgress.Value = 5;

            // With an absolute workDir, FileName is already absolute, and Path.Combine returns it
            // unchanged, so this checks the same file that is started.
            if (System.IO.File.Exists(Path.Combine(proc.StartInfo.WorkingDirectory, proc.StartInfo.FileName)))
            {
                proc.Start();
                proc.WaitForExit();
                Thread.Sleep(500);
            }

            this.lstProgres.Items.Add(endMessage);
        }

        #region Операции с каталогом настроек

        /// <summary>
        /// Copies settings from a backup or a settings folder into an install. A missing or empty
        /// bakPath only logs an error. Localizations.xml is never copied, and when CopySettingsPath
        /// is set, the GUI and Client exe configs of the new install are kept. Each remaining
        /// config file goes through CopyFileCheckDir. Then the Synchronization\Config subfolders,
        /// MT protocol folders, MT extensions, MtLogs and Previous_Data_Template are copied,
        /// overwriting.
        /// </summary>
        private void CopyConfigAndProgramData(String bakPath, String installPath)
        {
            if (String.IsNullOrEmpty(bakPath) || (!Directory.Exists(bakPath)))
            {
                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, "Setup", "Ошибка, невозможно скопировать клиентские настроеки. ");
                return;
            }

            Boolean copySett = (!String.IsNullOrEmpty((this._wizard as SetupWizard).CopySettingsPath) ? true : false); //Это старая установка или будем копировать настройки
            //настройки соединения не обновляем при старой установке (мы не сможем обновить настройки в бд)
            //Получается настройки соединения в клиенте не обновится до тех пор, пока не выполним установку исходя из КПМ (обновившись по своему скрипту
            //мы получим актуальные настройки и по вызову команды мы обновим данные в БД)
    

            foreach (String file in SetupConsts.ConfigFiles)
            {
                if (file == "Localizations.xml")
                    continue;
                if (copySett && ((file == "obmetro_GUI.exe.config") || (file == "obmetro_Client.exe.config")))
                        continue; 
                CopyFileCheckDir(bakPath, installPath, file);
            }

            // Synchronization\Config subfolders are copied for a settings copy, ReInstallNSIS and
            // Update. Directory.GetDirectories throws when bakPath has no Synchronization\Config
            // folder.
            if (copySett || ((this._wizard.CurrentAction == SetupActions.ReInstallNSIS) || (this._wizard.CurrentAction == SetupActions.Update)))
            {
                foreach (String dir in Directory.GetDirectories(Path.Combine(bakPath, "Synchronization", "Config")))
                {
                    // Each subfolder keeps its own name: the last path segment of dir is appended
                    // under the install's Synchronization\Config.
                    ObmetroHelper.CopyDir(dir, Path.Combine(installPath, "Synchronization", "Config", dir.Split(Path.DirectorySeparatorChar).Last()), true);
                }
            }

            //Вернем настройки клиента МТ
            if (Directory.Exists(Path.Combine(bakPath, "MT", "MT_Protocols")))
            {
                foreach (String dir in Directory.GetDirectories(Path.Combine(bakPath, "MT", "MT_Protocols")))
                {
                    ObmetroHelper.CopyDir(dir, Path.Combine(installPath, "MT", "MT_Protocols", Path.GetFileName(dir)), true);
                }
            }

            // вернем доработки клиента МТ
            if (Directory.Exists(Path.Combine(bakPath, "MT", "Extensions")))
            {
                // Extensions go to the wizard's BasePath rather than to installPath. ApplyComplete
                // passes BasePath as installPath in both its calls, so there both name the same
                // folder.
                ObmetroHelper.CopyDir(Path.Combine(bakPath, "MT", "Extensions"), Path.Combine(this._wizard.BasePath, "MT", "Extensions"), true);
            }

            if (Directory.Exists(Path.Combine(bakPath, "MtLogs")))
            {
                ObmetroHelper.CopyDir(Path.Combine(bakPath, "MtLogs"), Path.Combine(installPath, "MtLogs"), true);
            }

            if (Directory.Exists(Path.Combine(bakPath, "Previous_Data_Template")))
            {
                // Returning Previous_Data_Template puts the old templates where
                // SoftwareUpdateProcess reads them.
                ObmetroHelper.CopyDir(Path.Combine(bakPath, "Previous_Data_Template"), Path.Combine(installPath, "Previous_Data_Template"), true);
            }
        }

        /// <summary>
        /// Copies one file between two trees by relative path, overwriting. Nothing happens when
        /// the source file or the target root is missing. A read-only target is reset to Normal
        /// first, and any copy error, such as a missing target subfolder, is logged as a warning.
        /// </summary>
        private void CopyFileCheckDir(String baseFrom, String baseTo, String relativeFilePath)
        {
            if (!File.Exists(Path.Combine(baseFrom, relativeFilePath)))
                return;

            if (!Directory.Exists(baseTo))
                return;

            String pathFrom = Path.Combine(baseFrom, relativeFilePath);
            String pathTo = Path.Combine(baseTo, relativeFilePath);

            try
            {
                if (File.Exists(pathTo))
                    File.SetAttributes(pathTo, FileAttributes.Normal);

                File.Copy(pathFrom, pathTo, true);
            }
            catch (Exception e)
            {
                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Warn, "Setup", "Ошибка копирования файла: " + e.Message) ;
            }
        }

        #endregion

        #region Доп. операции по установке

        /// <summary>
        /// Runs obmetro_Client.exe from BasePath, hidden, with "-action=update_mt_local_storage",
        /// and waits for it; only for ReInstallNSIS and Update.
        /// </summary>
        private void ExecuteUpdateScripts()
        {
            if ((this._wizard.CurrentAction == SetupActions.ReInstallNSIS) || (this._wizard.CurrentAction == SetupActions.Update))
            {
                this.lstProgres.Items.Add("Обновление бд локальных агентов.");

                Process procUpdateStorage = new Process()
                {
                    StartInfo =
                    {
                        WorkingDirectory = Path.GetFullPath(this._wizard.BasePath),
                        FileName = Path.GetFullPath(Path.Combine(this._wizard.BasePath, "obmetro_Client.exe")),
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = "-action=update_mt_local_storage"
                    }
                };
                procUpdateStorage.Start();
                procUpdateStorage.WaitForExit();

                this.lstProgres.Items.Add("Обновление бд локальных агентов завершено.");
            }
        }

        

        /// <summary>
        /// Runs obmetro_Client.exe with "-action=update_mt_extensions" for ReInstallNSIS and
        /// Update. A non-zero exit code is shown to the user, logged and listed, and the update
        /// goes on; exit code zero logs completion.
        /// </summary>
        private void ExecuteMtExtensions()
        {
            if ((this._wizard.CurrentAction == SetupActions.ReInstallNSIS) || (this._wizard.CurrentAction == SetupActions.Update))
            {
                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Обновление клиентских доработок на шаблоны МТ3.");
                this.lstProgres.Items.Add("Обновление клиентских доработок на шаблоны МТ3.");

                Process procUpdateStorage = new Process
                {
                    StartInfo =
                    {
                        WorkingDirectory = Path.GetFullPath(this._wizard.BasePath),
                        FileName = Path.GetFullPath(Path.Combine(this._wizard.BasePath, "obmetro_Client.exe")),
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = "-action=update_mt_extensions"
                    }
                };
                procUpdateStorage.Start();
                procUpdateStorage.WaitForExit();

                if (procUpdateStorage.ExitCode != 0)
                {
                    MessageBox.Show("Во время обновление клиентских доработок произошла ошибка. Смотрите детальный лог обновления в папке Репликации.", SoftwareUpdateCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Во время обновление клиентских доработок произошла ошибка. Смотрите детальный лог обновления в папке Репликации.");
                    this.lstProgres.Items.Add("Во время обновление клиентских доработок произошла ошибка.");
                    this.lstProgres.Items.Add("... Смотрите детальный лог обновления в папке Репликации.");
                    return;
                }

                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Обновление клиентских доработок на шаблоны МТ3 завершено.");
                this.lstProgres.Items.Add("Обновление клиентских доработок на шаблоны МТ3 завершено.");
            }
        }

        #endregion

        #region Операции с файлами настроек

        /// <summary>
        /// Copies every file in BasePath\Data_Templates into BasePath\Previous_Data_Template,
        /// creating that folder if needed and overwriting read-only copies. Called before an update
        /// or reinstall replaces the templates, so SoftwareUpdateProcess can later compare the old
        /// templates with the install's files. Without Data_Templates nothing is done.
        /// </summary>
        private void CreatePreviousDataTemplate()
        {
            String templatePath = Path.Combine(this._wizard.BasePath, "Data_Templates");
            String prevDataTemplatesPath = Path.Combine(this._wizard.BasePath, "Previous_Data_Template");

            if (!Directory.Exists(templatePath))
                return;
            
            if (!Directory.Exists(prevDataTemplatesPath))
                Directory.CreateDirectory(prevDataTemplatesPath);

            DirectoryInfo di = new DirectoryInfo(templatePath);
            foreach (FileInfo fileInfo in di.GetFiles())
            {
                String nFrom = Path.Combine(templatePath, Path.GetFileName(fileInfo.Name));
                String nTo = Path.Combine(prevDataTemplatesPath, Path.GetFileName(fileInfo.Name));
                //Копируем шаблоны
                if (File.Exists(nFrom))
                {
                    if (File.Exists(nTo))
                        File.SetAttributes(nTo, FileAttributes.Normal);
                    File.Copy(nFrom, nTo, true);
                }
                else
                {
                    LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Warn, "Setup", String.Format("Не существует файла {0} в шаблонах.", nFrom));
                }
            }
        }

        /// <summary>
        /// Merges each settings file of the install with the new templates. For every matching file
        /// it looks up the template of the same name in Data_Templates (new) and
        /// Previous_Data_Template (old). A file equal to the old template is replaced by the new
        /// one. Otherwise the changes from the old template to the file are recorded in
        /// Changeset.changeset and applied to the new template, and the result replaces the file.
        /// Each failure asks the user whether to take the new template instead.
        /// </summary>
        private void SoftwareUpdateProcess()
        {
            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup" ,"START SoftwareUpdateProcess");
            String templatePath = Path.Combine(this._wizard.BasePath, "Data_Templates");
            String prevDataTemplatesPath = Path.Combine(this._wizard.BasePath, "Previous_Data_Template");

            DirectoryInfo di = new DirectoryInfo(templatePath);
            // Candidate names are template names without their last extension. For example,
            // "obmetro_Client.exe.config" gives "obmetro_Client.exe". The install tree is then searched
            // recursively for .xml, .config and .log4net files with such a name.
            var fileNames = di.GetFiles().Select(fileInfo => Path.GetFileNameWithoutExtension(fileInfo.Name)).Distinct().ToList();
            List<FileInfo> filesWhichNeedUpdate = new List<FileInfo>();
            GetFilesWhichNeedUpdate(this._wizard.BasePath, filesWhichNeedUpdate, fileNames);
            var currentDataTemplatesFileInfos = di.GetFiles();
            // GetFiles throws DirectoryNotFoundException when Previous_Data_Template is missing,
            // so the templates must have been copied aside before this runs.
            var prevDataTemplatesFileInfos = new DirectoryInfo(prevDataTemplatesPath).GetFiles();
            foreach (FileInfo fileInfo in filesWhichNeedUpdate)
            {
                // Templates are matched by the whole file name, ignoring case, though the search
                // matched names without their extension. An "obmetro_Client.exe.xml" would be
                // found but has no template, so it is left alone.
                FileInfo newFile = currentDataTemplatesFileInfos.FirstOrDefault(c => c.Name.Equals(fileInfo.Name, StringComparison.OrdinalIgnoreCase));
                FileInfo prevFile = prevDataTemplatesFileInfos.FirstOrDefault(c => c.Name.Equals(fileInfo.Name, StringComparison.OrdinalIgnoreCase));
                if ((newFile != null) && (prevFile != null))
                {
                    bool areEqualFiles;
                    #region SmartCheckFile
                    String changeSetFileName = Path.Combine(this._wizard.BasePath, "Changeset.changeset");

                    // XmlDifference compares the old template with the install's file. Equal
                    // content leaves nothing of the file's own to carry over, so the new template
                    // is copied over it and the merge is skipped.
                    using (XmlDifference xmlDifference = new XmlDifference(prevFile.FullName, fileInfo.FullName))
                    {
                        if (!xmlDifference.Init())
                        {
                            if (MessageBox.Show(String.Format("Ошибка инициализации сущности сравнения файлов(XmlDifference): \n {0} \n {1}. \n Заменить данный файл на новый, который находится в каталоге {2}",
                                prevFile.FullName, fileInfo.FullName, templatePath), SoftwareUpdateCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                CopyFromDataTemplate(templatePath, fileInfo);
                            }
                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", String.Format("Ошибка инициализации сущности сравнения файлов(XmlDifference): \n {0} \n {1}.",
                                prevFile.FullName, fileInfo.FullName));
                            continue;
                        }
                        areEqualFiles = xmlDifference.AreEqual(true);
                        if (areEqualFiles)
                        {
                            LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", String.Format("КОПИРОВАНИЕ (XmlDifference): из \n {0} \n в {1}.",
                                templatePath, fileInfo.FullName));
                            CopyFromDataTemplate(templatePath, fileInfo);
                            continue;
                        }
                    }
                    // Past this point the file differs from the old template. ChangeSetProcessor
                    // records the changes from prevFile to the file in Changeset.changeset under
                    // BasePath.
                    var changeSetProcessor = new ChangeSetProcessor(CreatorMode.Adaptive, prevFile.FullName, fileInfo.FullName, changeSetFileName);
                    // Here areEqualFiles holds CreateChangeSets' result, which the branches below
                    // treat as success when true.
                    areEqualFiles = changeSetProcessor.CreateChangeSets();
                    if (changeSetProcessor.ResultType == ResultTypeChangeSetCreator.ErrorInitialize)
                    {
                        if (MessageBox.Show(String.Format("Ошибка инициализации сущности создания набора изменений(ChangeSetProcessor) для файлов: \n {0} \n {1}. \n Заменить данный файл на новый, который находится в каталоге {2}",
                                prevFile.FullName, fileInfo.FullName, templatePath), SoftwareUpdateCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            CopyFromDataTemplate(templatePath, fileInfo);
                        }
                        LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", String.Format("Ошибка инициализации сущности создания набора изменений(ChangeSetProcessor) для файлов: \\n {0} \\n {1}.", 
                            prevFile.FullName, fileInfo.FullName));
                    }
                    else if (!areEqualFiles)
                    {
                        if (MessageBox.Show(String.Format("При формировании набора изменений произошел збой(ChangeSetProcessor) для файлов: \n {0} \n {1}. \n Заменить данный файл на новый, который находится в каталоге {2}",
                                prevFile.FullName, fileInfo.FullName, templatePath), SoftwareUpdateCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            CopyFromDataTemplate(templatePath, fileInfo);
                        }
                        LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", String.Format("При формировании набора изменений произошел збой(ChangeSetProcessor) для файлов:  \\n {0} \\n {1}.",
                            prevFile.FullName, fileInfo.FullName));
                    }
                    else
                    {
                        // XmlPatcher applies the changeset to the new template and writes
                        // PatchedFile.xml in the process's current directory, which then replaces
                        // the install's file.
                        String patchedFileName = Path.Combine(Environment.CurrentDirectory, "PatchedFile.xml");
                        using (XmlPatcher xmlPatcher = new XmlPatcher(newFile.FullName, changeSetFileName, patchedFileName, true))
                        {
                            if (!xmlPatcher.Init())
                            {
                                if (MessageBox.Show(String.Format("Ошибка инициализации сущности применения набора изменений(XmlPatcher) для файлов: \n {0} \n {1}. \n Заменить данный файл на новый, который находится в каталоге {2}",
                                prevFile.FullName, fileInfo.FullName, templatePath), SoftwareUpdateCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    CopyFromDataTemplate(templatePath, fileInfo);
                                }
                                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", String.Format("Ошибка инициализации сущности применения набора изменений(XmlPatcher) для файлов: \\n {0} \\n {1}.",
                                    prevFile.FullName, fileInfo.FullName));
                                continue;
                            }
                            if (!xmlPatcher.ApplyPatch())
                            {
                                if (MessageBox.Show(String.Format("Ошибка применения набора изменений(XmlPatcher) для файлов: \n {0} \n {1}. \n Заменить данный файл на новый, который находится в каталоге {2}",
                                                prevFile.FullName, fileInfo.FullName, templatePath), SoftwareUpdateCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    CopyFromDataTemplate(templatePath, fileInfo);
                                }
                                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", 
                                    String.Format("Ошибка применения набора изменений(XmlPatcher) для файлов: \\n {0} \\n {1}. Ошибка: '{2}'",
                                    prevFile.FullName, fileInfo.FullName, xmlPatcher.MessageError));
                                // Conflicts add an extra log line. The file stays as it was unless
                                // the user chose the template.
                                if (xmlPatcher.ResultType.Equals(ResultTypeOfXmlPatcher.ErrorHasConflicts))
                                    LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Debug, "Setup", "Возникла конфликтная ситуация"); 
                                continue;
                            }
                            // The target is made writable before being overwritten. The patched
                            // file and the changeset are then deleted, so the next file starts
                            // without them.
                            File.SetAttributes(fileInfo.FullName, FileAttributes.Normal);
                            File.Copy(patchedFileName, fileInfo.FullName, true);
                            if (File.Exists(patchedFileName))
                            {
                                File.SetAttributes(patchedFileName, FileAttributes.Normal);
                                File.Delete(patchedFileName);
                            }
                            if (File.Exists(changeSetFileName))
                            {
                                File.SetAttributes(changeSetFileName, FileAttributes.Normal);
                                File.Delete(changeSetFileName);
                            }
                        }
                    }

                    #endregion
                }
                else if (newFile != null)
                {
                    // A file with a new template but no old one is replaced by the new template
                    // without merging; a file with no new template is left as it is.
                    CopyFromDataTemplate(templatePath, fileInfo);
                }
            }
        }

        /// <summary>
        /// Collects, recursively from destDir, the files whose name without extension is in
        /// fileNames and whose extension is .xml, .config or .log4net. The name test is
        /// case-sensitive; the extension test ignores case. Folders named exactly Data_Templates or
        /// Previous_Data_Template are skipped at every depth, so the templates themselves are never
        /// merged.
        /// </summary>
        private static void GetFilesWhichNeedUpdate(String destDir, List<FileInfo> filesWhichNeedUpdate, List<String> fileNames)
        {
            DirectoryInfo d = new DirectoryInfo(destDir);

            filesWhichNeedUpdate.AddRange(d.GetFiles().Where(fileInfo => fileNames.Contains(Path.GetFileNameWithoutExtension(fileInfo.Name)) &&
                                                                         (Path.GetExtension(fileInfo.Name).Equals(".xml", StringComparison.OrdinalIgnoreCase) ||
                                                                          Path.GetExtension(fileInfo.Name).Equals(".config", StringComparison.OrdinalIgnoreCase) ||
                                                                          Path.GetExtension(fileInfo.Name).Equals(".log4net", StringComparison.OrdinalIgnoreCase))));

            foreach (var dir in d.GetDirectories().Where(dir => !dir.Name.Equals("Data_Templates") && !dir.Name.Equals("Previous_Data_Template")))
            {
                GetFilesWhichNeedUpdate(dir.FullName, filesWhichNeedUpdate, fileNames);
            }
        }

        /// <summary>
        /// Overwrites the target with the template of the same file name from dataTemplate after
        /// clearing the target's attributes. A missing template only logs a warning.
        /// </summary>
        private void CopyFromDataTemplate(String dataTemplate, FileInfo fileInfo)
        {
            String nt = Path.Combine(dataTemplate, Path.GetFileName(fileInfo.Name));
            if (File.Exists(nt))
            {
                File.SetAttributes(fileInfo.FullName, FileAttributes.Normal);
                File.Copy(nt, fileInfo.FullName, true);
            }
            else
            {
                LogAdapter.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Warn, "Setup", String.Format("Не существует файла {0} в шаблонах.", nt));
            }
        }

        #endregion
    }
}
