/*
 * Wizard page that lists the installed copies of the product and lets the user pick one copy and
 * an operation to run on it: update, restore, configure or delete. Init fills the grid from the
 * wizard's found MSI packages and NSIS installs, and it attaches the Next and Back handlers to the
 * shared wizard. Each change of the selected row re-enables the radio buttons. This depends on the
 * launch action, the service name, the product type, any backups found and the row's version
 * compared with the wizard's current version. Next maps the selected row back to its package
 * object by install path, then sets the wizard's SelectedRepl and CurrentAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Bootstrapper;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;
using GarreNix;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace UI.Controls
{
    /// <summary>
    /// Страница выбора вида ремонта установки
    /// </summary>
    public class RepairControl : WizardPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Внутренний класс для сортировки строк в гриде по типу - версии
        /// </summary>
        private class RowComparer : IComparer
        {
            #region Implementation of IComparer

            /// <summary>
            /// Performs a case-insensitive comparison of two objects of the same type and returns a value indicating whether one is less than, equal to, or greater than the other.
            /// </summary>
            /// <returns>
            /// Value Condition Less than zero <paramref name="x"/> is less than <paramref name="y"/>.
            ///                     Zero <paramref name="x"/> equals <paramref name="y"/>.
            ///                     Greater than zero <paramref name="x"/> is greater than <paramref name="y"/>. 
            /// </returns>
            /// <param name="x">The first object to compare.</param><param name="y">The second object to compare.</param><exception cref="T:System.ArgumentException">Neither <paramref name="x"/> nor <paramref name="y"/> implements the <see cref="T:System.IComparable"/> interface.-or-<paramref name="x"/> and <paramref name="y"/> are of different types and neither one can handle comparisons with the other. </exception>
            public int Compare(object x, object y)
            {
                // The grid passes its DataGridViewRow objects to the comparer. Rows are ordered by
                // their type label, compared case-insensitively, and then by version within the
                // same type.
                var row1 = (DataGridViewRow)x;
                var row2 = (DataGridViewRow)y;
                var strCmp = String.Compare(row1.Cells["colType"].Value.ToString(), row2.Cells["colType"].Value.ToString(),
                                    StringComparison.OrdinalIgnoreCase);
                if (strCmp == 0)
                {
                    Version v1, v2;
                    // Versions are compared numerically when both parse. For example, "1.10.0"
                    // against "1.9.5" gives 1, while an ordinal string comparison would put
                    // "1.10.0" first. If either value fails to parse, the comparison falls back to
                    // the raw strings.
                    if (Version.TryParse(row1.Cells["colVersion"].Value.ToString(), out v1) &&
                        Version.TryParse(row2.Cells["colVersion"].Value.ToString(), out v2))
                    {
                        strCmp = v1 == v2 ? 0 : v1 > v2 ? 1 : -1;
                    }
                    else
                    {
                        strCmp = String.Compare(row1.Cells["colVersion"].Value.ToString(), row2.Cells["colVersion"].Value.ToString(),
                                                StringComparison.OrdinalIgnoreCase);
                    }
                }
                return strCmp;
            }

            #endregion
        }
        private RadioButton rbDelete;
        private RadioButton rbConfigure;
        private RadioButton rbUpdate;
        private DataGridView gridInstaledVersions;
        private RadioButton rbRestore;
        private DataGridViewTextBoxColumn colVersion;
        private DataGridViewTextBoxColumn colPath;
        private DataGridViewTextBoxColumn colService;
        private DataGridViewTextBoxColumn colType;
        private FlowLayoutPanel flowLayoutPanel1;

        /// <summary>
        /// Заголовок страницы, для вывода в навигации
        /// </summary>
        public override string NavigationName
        {
            // An empty name gives this page no visible title in the navigation.
            get { return ""; }
        }

        public RepairControl(IWizardControl control)
            : base(control)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Загтузка формы
        /// </summary>
        public override void Init()
        {
            _wizard.Description.Visible = false;
            _wizard.Next.Enabled = true;
            _wizard.Next.Text = "Далее";
            _wizard.Next.Focus();
            _wizard.Back.Visible = true;
            _wizard.Cancel.Visible = true;
            _wizard.Cancel.Enabled = true;
            // The label shows the version the wizard would install. The button stays disabled
            // until the row selection handler finds an older installed version.
            rbUpdate.Text = String.Format("Обновить (до версии {0})", _wizard.FoundProduct.CurVersion);
            rbUpdate.Enabled = false;
            // Delete is the default choice. LoadGridData runs next, and adding and selecting rows
            // raises SelectionChanged, which may change which button is checked.
            rbDelete.Select();
            LoadGridData();
            // The handlers are removed again in Back_Click and in the delete, update and restore
            // branches of Next_Click, so running Init again does not attach them twice.
            _wizard.NextClick += Next_Click;
            _wizard.BackClick += Back_Click;
        }

        /// <summary>
        /// Возврат к предыдущей странице
        /// </summary>
        void Back_Click(object sender, EventArgs e)
        {
            // If the scenario contains no DBUpdateControl, going back redirects to an external
            // database page. That is the install variant when InstalledSomeRepl is set, otherwise
            // the plain one.
            if (!((SetupWizard)_wizard).WorkScenario.Any(p => p is DBUpdateControl))
            {
                _wizard.CurrentAction = (((SetupWizard)_wizard).InstalledSomeRepl ? SetupActions.ExternalDBInstallPage : SetupActions.ExternalDBPage);
            }
            _wizard.NextClick -= Next_Click;
            _wizard.BackClick -= Back_Click;
        }

        /// <summary>
        /// Загружает данны в грид
        /// </summary>
        private void LoadGridData()
        {
            // Clearing first keeps rows from being duplicated when the page is shown again.
            gridInstaledVersions.Rows.Clear();

            //Установленные MSI
            foreach (var keyValuePair in _wizard.FoundProduct.OldMsis)
                if (keyValuePair.Value)
                {

                    // These labels are parsed back into ProductType in
                    // gridInstaledVersions_SelectionChanged, so both places must use the same
                    // strings. Any type other than Mt3Sync or ReplicationCO shows as the distributor
                    // label.
                    var type = keyValuePair.Key.ProductType == ProductType.Mt3Sync
                         ? "Прямая интеграция"
                         : keyValuePair.Key.ProductType == ProductType.ReplicationCO
                                    ? "Репликация ЦО"
                                    : "Репликация Дистрибьютора";

                    // Only entries whose dictionary value is true are listed. The cell order is
                    // version, path, service, type, matching the column order, and other methods
                    // read the cells by these indexes 0 to 3.
                    gridInstaledVersions.Rows.Add(keyValuePair.Key.Version, keyValuePair.Key.InstallLocation, keyValuePair.Key.ServiceName, type);
                }
            // Установленные Cab от NSIS
            foreach (var keyValuePair in _wizard.FoundProduct.OldRplsInfo)
                if (keyValuePair.Value)
                {
                    var type = keyValuePair.Key.ProductType == ProductType.Mt3Sync
                        ? "Прямая интеграция"
                        : keyValuePair.Key.ProductType == ProductType.ReplicationCO
                                   ? "Репликация ЦО"
                                   : "Репликация Дистрибьютора";

                    // NSIS installs use the same type labels and cell order as the MSI rows, so
                    // the comparer and the selection handler treat both kinds alike.
                    gridInstaledVersions.Rows.Add(keyValuePair.Key.Version, keyValuePair.Key.InstallLocation, keyValuePair.Key.ServiceName, type);
                }

            //Сортить
            gridInstaledVersions.Sort(new RowComparer());

            //по умолчанию выделяем первую строку           
            gridInstaledVersions.Rows[0].Selected = true;
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Далее"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Next_Click(object sender, EventArgs e)
        {
            try
            {


                if (rbDelete.Checked)
                {
                    // SetSelectedObmetro then resolves the highlighted row, so the uninstall step
                    // acts on that copy.
                    _wizard.CurrentAction = SetupActions.Uninstall;
                    SetSelectedObmetro();
                    _wizard.NextClick -= Next_Click;
                }
                else if (rbConfigure.Checked)
                {
                    var startInfo = new ProcessStartInfo();

                    // Cell 1 holds the install path. The batch file is looked up relative to this
                    // working directory.
                    startInfo.WorkingDirectory = Path.GetFullPath(gridInstaledVersions.SelectedRows[0].Cells[1].Value.ToString());
                    startInfo.FileName = "_obmetroWizard.bat";
                    // The "runas" verb asks the shell to start the file elevated.
                    startInfo.Verb = "runas";

                    try
                    {
                        // A failure to start is only logged. The page still ends the step and
                        // closes the form.
                        Process.Start(startInfo);
                    }
                    catch
                    {
                        LogAdapter.Log(LogLevel.Error, "Setup", "Ошибка запуска мастера настройки по пути: " + Path.Combine(startInfo.WorkingDirectory, startInfo.FileName));
                    }
                    // Setting the step to None and closing the form ends the wizard after the
                    // configuration tool is started.
                    _wizard.CurrentStepType = StepType.None;
                    FindForm().Close();
                }
                else if (rbUpdate.Checked || rbRestore.Checked)
                {
                    // The selection must be resolved first, because the choice between Update and
                    // ReInstallNSIS depends on the type of SelectedRepl.
                    SetSelectedObmetro();
                    if (rbRestore.Checked)
                    {
                        _wizard.CurrentAction = SetupActions.Restore;
                    }
                    else if (_wizard.SelectedRepl is MsiPackage)
                    {
                        // An MSI package is updated in place, and any other package is handled as
                        // an NSIS reinstall.
                        _wizard.CurrentAction = SetupActions.Update;
                    }
                    else
                    {
                        _wizard.CurrentAction = SetupActions.ReInstallNSIS;
                    }
                    _wizard.NextClick -= Next_Click;
                }
            }
            catch (Exception ex)
            {
                // The error is logged with its message and stack trace, and then rethrown so the
                // caller still sees the original exception.
                LogAdapter.Log(LogLevel.Error, "Setup", "Ошибка в работе сетапа: " + ex.Message + Environment.NewLine + ex.StackTrace);
                throw;
            }
           
        }

        /// <summary>
        /// Finds the package whose install location equals the selected row's path, ignoring case.
        /// MSI packages are searched before NSIS installs, and the first match wins. The search
        /// covers every key, including entries hidden from the grid. If nothing matches, it throws
        /// ArgumentException.
        /// </summary>
        private void SetSelectedObmetro()
        {
            var path = gridInstaledVersions.SelectedRows[0].Cells[1].Value.ToString();
            var msi = _wizard.FoundProduct.OldMsis.Keys.FirstOrDefault(
                p => p.InstallLocation.Equals(path, StringComparison.OrdinalIgnoreCase));
            if (msi != null)
            {
                _wizard.SelectedRepl = msi;
                return;
            }
            var cab = _wizard.FoundProduct.OldRplsInfo.Keys.FirstOrDefault(
                i => i.InstallLocation.Equals(path, StringComparison.OrdinalIgnoreCase));
            if (cab != null)
            {
                _wizard.SelectedRepl = cab;
                return;
            }
            throw new ArgumentException();
        }

        #region Copied code

        /// <summary>
        /// Disposes the designer container, when one exists, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        Label label1;

        /// <summary>
        /// Designer layout code. The flow panel stacks the title, update, restore, configure and
        /// delete buttons and the grid from top to bottom. It also attaches the grid's
        /// SelectionChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.rbDelete = new System.Windows.Forms.RadioButton();
            this.rbConfigure = new System.Windows.Forms.RadioButton();
            this.rbUpdate = new System.Windows.Forms.RadioButton();
            this.gridInstaledVersions = new System.Windows.Forms.DataGridView();
            this.colVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colService = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rbRestore = new System.Windows.Forms.RadioButton();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.gridInstaledVersions)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(25, 15);
            this.label1.Margin = new System.Windows.Forms.Padding(25, 15, 3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(298, 29);
            this.label1.TabIndex = 0;
            this.label1.Text = "Выберите тип операции";
            // 
            // rbDelete
            // 
            this.rbDelete.AutoSize = true;
            this.rbDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbDelete.Location = new System.Drawing.Point(30, 140);
            this.rbDelete.Margin = new System.Windows.Forms.Padding(30, 3, 3, 3);
            this.rbDelete.Name = "rbDelete";
            this.rbDelete.Size = new System.Drawing.Size(94, 24);
            this.rbDelete.TabIndex = 1;
            this.rbDelete.TabStop = true;
            this.rbDelete.Text = "Удалить";
            this.rbDelete.UseVisualStyleBackColor = true;
            // 
            // rbConfigure
            // 
            this.rbConfigure.AutoSize = true;
            this.rbConfigure.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbConfigure.Location = new System.Drawing.Point(30, 110);
            this.rbConfigure.Margin = new System.Windows.Forms.Padding(30, 3, 3, 3);
            this.rbConfigure.Name = "rbConfigure";
            this.rbConfigure.Size = new System.Drawing.Size(110, 24);
            this.rbConfigure.TabIndex = 2;
            this.rbConfigure.TabStop = true;
            this.rbConfigure.Text = "Настроить";
            this.rbConfigure.UseVisualStyleBackColor = true;
            // 
            // rbUpdate
            // 
            this.rbUpdate.AutoSize = true;
            this.rbUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbUpdate.Location = new System.Drawing.Point(30, 50);
            this.rbUpdate.Margin = new System.Windows.Forms.Padding(30, 3, 3, 3);
            this.rbUpdate.Name = "rbUpdate";
            this.rbUpdate.Size = new System.Drawing.Size(102, 24);
            this.rbUpdate.TabIndex = 4;
            this.rbUpdate.TabStop = true;
            this.rbUpdate.Text = "Обновить";
            this.rbUpdate.UseVisualStyleBackColor = true;
            // 
            // gridInstaledVersions
            // 
            this.gridInstaledVersions.AllowUserToAddRows = false;
            this.gridInstaledVersions.AllowUserToDeleteRows = false;
            this.gridInstaledVersions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridInstaledVersions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colVersion,
            this.colPath,
            this.colService,
            this.colType});
            this.gridInstaledVersions.Location = new System.Drawing.Point(30, 170);
            this.gridInstaledVersions.Margin = new System.Windows.Forms.Padding(30, 3, 3, 3);
            this.gridInstaledVersions.MultiSelect = false;
            this.gridInstaledVersions.Name = "gridInstaledVersions";
            this.gridInstaledVersions.ReadOnly = true;
            this.gridInstaledVersions.RowHeadersVisible = false;
            this.gridInstaledVersions.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridInstaledVersions.Size = new System.Drawing.Size(586, 194);
            this.gridInstaledVersions.TabIndex = 5;
            this.gridInstaledVersions.SelectionChanged += new System.EventHandler(this.gridInstaledVersions_SelectionChanged);
            // 
            // colVersion
            // 
            this.colVersion.FillWeight = 60F;
            this.colVersion.HeaderText = "Версия";
            this.colVersion.Name = "colVersion";
            this.colVersion.ReadOnly = true;
            this.colVersion.Width = 60;
            // 
            // colPath
            // 
            this.colPath.FillWeight = 98.47716F;
            this.colPath.HeaderText = "Путь";
            this.colPath.Name = "colPath";
            this.colPath.ReadOnly = true;
            this.colPath.Width = 333;
            // 
            // colService
            // 
            this.colService.HeaderText = "Имя службы";
            this.colService.Name = "colService";
            this.colService.ReadOnly = true;
            this.colService.Width = 90;
            // 
            // colType
            // 
            this.colType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colType.HeaderText = "Тип установки";
            this.colType.Name = "colType";
            this.colType.ReadOnly = true;
            // 
            // rbRestore
            // 
            this.rbRestore.AutoSize = true;
            this.rbRestore.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbRestore.Location = new System.Drawing.Point(30, 80);
            this.rbRestore.Margin = new System.Windows.Forms.Padding(30, 3, 3, 3);
            this.rbRestore.Name = "rbRestore";
            this.rbRestore.Size = new System.Drawing.Size(135, 24);
            this.rbRestore.TabIndex = 6;
            this.rbRestore.TabStop = true;
            this.rbRestore.Text = "Восстановить";
            this.rbRestore.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.rbUpdate);
            this.flowLayoutPanel1.Controls.Add(this.rbRestore);
            this.flowLayoutPanel1.Controls.Add(this.rbConfigure);
            this.flowLayoutPanel1.Controls.Add(this.rbDelete);
            this.flowLayoutPanel1.Controls.Add(this.gridInstaledVersions);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(640, 380);
            this.flowLayoutPanel1.TabIndex = 7;
            // 
            // RepairControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "RepairControl";
            this.Size = new System.Drawing.Size(640, 380);
            ((System.ComponentModel.ISupportInitialize)(this.gridInstaledVersions)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Runs on every selection change, including the row adds and the first-row selection in
        /// LoadGridData.
        /// </summary>
        private void gridInstaledVersions_SelectionChanged(object sender, EventArgs e)
        {
            if (gridInstaledVersions.SelectedRows.Count > 0)
            {
                // In an uninstall launch, or for a row without a service name, deleting is the
                // only operation offered.
                if (_wizard.Bootstrapper.Command.Action == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall
                    || gridInstaledVersions.SelectedRows[0].Cells[2].Value == null
                    || string.IsNullOrEmpty(gridInstaledVersions.SelectedRows[0].Cells[2].Value.ToString()))
                {
                    rbUpdate.Enabled = false;
                    rbRestore.Enabled = false;
                    rbDelete.Enabled = true;
                    rbDelete.Checked = true;
                    rbConfigure.Enabled = false;
                    return;
                }
                var version = gridInstaledVersions.SelectedRows[0].Cells[0].Value.ToString();
                var serviceName = gridInstaledVersions.SelectedRows[0].Cells[2].Value.ToString();
                // This turns the type label back into ProductType. Any label other than the first
                // two becomes ReplicationDistr.
                var mode = gridInstaledVersions.SelectedRows[0].Cells[3].Value.ToString().Equals("Прямая интеграция", StringComparison.OrdinalIgnoreCase)
                                   ? ProductType.Mt3Sync
                                   : gridInstaledVersions.SelectedRows[0].Cells[3].Value.ToString().Equals("Репликация ЦО", StringComparison.OrdinalIgnoreCase)
                                          ? ProductType.ReplicationCO
                                          : ProductType.ReplicationDistr;

                // Restore is offered only when BackupHelper finds at least one backup for this
                // type, service and version.
                rbRestore.Enabled = BackupHelper.FindBacks(mode, serviceName, version).Count > 0;
                // Configure is offered only for the Mt3Sync type.
                rbConfigure.Enabled = mode == ProductType.Mt3Sync;
                //Если это не лоукал мтс то сбрасываем
                if (!rbConfigure.Enabled && !rbUpdate.Checked)
                    rbDelete.Checked = true;
                //Версия старее нашей значит можно апдейтить

                Version ver;                
                // With a current version of 2.4.0, a row showing "2.3.0" enables and checks
                // Update. A row showing "2.4.0", a newer version or a value that does not parse
                // falls back to Delete, overriding any earlier choice.
                if (Version.TryParse(version, out ver) && ver < _wizard.FoundProduct.CurVersion)
                {
                    rbUpdate.Enabled = true;
                    rbUpdate.Checked = true;
                }
                //версия новее нашего бинарника - можно только удалять!
                else
                {
                    rbUpdate.Enabled = false;
                    rbDelete.Checked = true;
                }
                // BasePath follows the selected row only when its path is non-empty and exists on
                // disk. Otherwise the previous value is kept.
                if (!String.IsNullOrEmpty(gridInstaledVersions.SelectedRows[0].Cells[1].Value.ToString()) && Directory.Exists(gridInstaledVersions.SelectedRows[0].Cells[1].Value.ToString()))
                {
                    _wizard.BasePath = gridInstaledVersions.SelectedRows[0].Cells[1].Value.ToString();
                }
                rbDelete.Enabled = true;
            }
            else
            {
             
                // With no row selected, every operation is disabled.
                rbUpdate.Enabled = false;
                rbRestore.Enabled = false;
                rbConfigure.Enabled = false;
                rbDelete.Enabled = false;
            }

        } 
        #endregion
    }
}
