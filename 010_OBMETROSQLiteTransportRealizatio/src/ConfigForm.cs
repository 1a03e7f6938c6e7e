/*
 * Settings dialog that shows the SQLite transport settings in a PropertyGrid through a
 * SettingsWrapper. The wrapper is built from the shared settings instance and the transport name.
 * The grid receives the wrapper on Load, and any edit sets a changed flag. SaveChanges writes the
 * unwrapped settings only when that flag is set. ShowSettingsByAttribute swaps in a wrapper
 * filtered by an attribute, and must run before Load for the grid to show it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using OBMETRO.SQLiteTransport.Realization;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SQLiteTransport.Realization
{
    internal class ConfigForm : DevExpress.XtraEditors.XtraForm, OBMETRO.SharedInterfaces.Specification.IFormUpdate
    {
        private DevExpress.XtraEditors.GroupControl groupControl1;
        public DevExpress.XtraEditors.SimpleButton simpleButton_Cancel;
        public System.Windows.Forms.PropertyGrid propertyGrid;
        private SettingsWrapper _settingsWrapper;
        public DevExpress.XtraEditors.SimpleButton simpleButton_Ok;
        private bool _isChangedSettings = false;
        private SQLiteTransport _transport;
        private System.ComponentModel.IContainer components;
                
        public ConfigForm(SQLiteTransport transport)
        {
            _transport = transport;

            _settingsWrapper = new SettingsWrapper(OBMETRO.SharedInterfaces.Realization.SQLiteTransportSettings.Instance, _transport.Name);

            this.InitializeComponent();
            // Must follow InitializeComponent, since the controls do not exist before it; it
            // replaces the designer captions with localized resource strings.
            initControls();

            // Every edit made in the grid marks the settings as changed, which is what makes
            // SaveChanges actually write them.
            this.propertyGrid.PropertyValueChanged += propertyGrid_PropertyValueChanged;
        }

        /// <summary>
        /// Инициализация контролов.
        /// </summary>
        private void initControls()
        {
            /// Текст на кнопке отмены.
            this.simpleButton_Cancel.Text = ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "simpleButtonCancelText", true);
            /// Текст с "Параметры плагина".
            this.groupControl1.Text = ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "groupControl1Text", true);
            /// Текст на кнопке OK. 
            this.simpleButton_Ok.Text = ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "simpleButtonOkText", true);
            /// Текст окна "Настройка модуля FTPTransport"
            this.Text = ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "TransportModuleConfiguring", true);
        }

        private void ConfigForm_Load(object sender, System.EventArgs e)
        {
            // The grid edits the wrapper, while saving goes through the object returned by Unwrap.
            this.propertyGrid.SelectedObject = _settingsWrapper;
        }

        /// <summary>
        /// Сохранение произведенных изменений в глобальных настройках модуля.
        /// </summary>
        /// <returns>True, если настройки внтуреннего хранилища успешно сохранены, иначе false.</returns>
        public bool SaveChanges()
        {
            try
            {
                // Before Load assigns the grid nothing is saved and the flag is kept, yet the call
                // still reports success.
                if (this.propertyGrid.SelectedObject != null)
                {
                    if (_isChangedSettings)
                    {
                        ((OBMETRO.SharedInterfaces.Realization.SQLiteTransportSettings)_settingsWrapper.Unwrap).Save();
                    }
                    // Cleared even when nothing changed, so a second call without new edits writes
                    // nothing.
                    _isChangedSettings = false;
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "SavingSettingsError", true) + e.Message,
                    ResourcesManager.Instance().GetMember("MainForm", "STReplication", true),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Leaves the wrapper and the changed flag untouched.
        /// </summary>
        public void CancelChanges()
        {
        }

        /// <summary>
        /// Инициализирует окно настроек вывод определенных настроек модуля.
        /// </summary>
        /// <param name="attrib">Атрибут, по которому отбираются настройки для вывода в окне.</param>
        public void ShowSettingsByAttribute(Attribute attrib)
        {
            // Only replaces the wrapper; the grid picks it up when ConfigForm_Load assigns
            // SelectedObject.
            _settingsWrapper = new SettingsWrapper(OBMETRO.SharedInterfaces.Realization.SQLiteTransportSettings.Instance, _transport.Name, attrib);
        }
        
        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            _isChangedSettings = true;
        }

        #region Properties

        /// <summary>
        /// Признак, говорящий о том, что настройки модуля были изменены.
        /// </summary>
        public bool ChangedSettings
        {
            get
            {
                return _isChangedSettings;
            }
            set
            {
                _isChangedSettings = value;
            }
        }

        public bool CheckSettings { get; set; }

        #endregion

        private void simpleButton_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void simpleButton_Ok_Click(object sender, EventArgs e)
        {
            // Saves without closing the form; on failure SaveChanges has already shown the error,
            // so its result is not checked here.
            SaveChanges();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both buttons start hidden, so their click handlers fire only if a host makes the public
        /// button fields visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.simpleButton_Ok = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton_Cancel = new DevExpress.XtraEditors.SimpleButton();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // simpleButton_Ok
            // 
            this.simpleButton_Ok.Dock = System.Windows.Forms.DockStyle.Right;
            this.simpleButton_Ok.Location = new System.Drawing.Point(230, 2);
            this.simpleButton_Ok.Name = "simpleButton_Ok";
            this.simpleButton_Ok.Size = new System.Drawing.Size(80, 26);
            this.simpleButton_Ok.TabIndex = 3;
            this.simpleButton_Ok.Text = "Применить";
            this.simpleButton_Ok.Visible = false;
            this.simpleButton_Ok.Click += new System.EventHandler(this.simpleButton_Ok_Click);
            // 
            // simpleButton_Cancel
            // 
            this.simpleButton_Cancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.simpleButton_Cancel.Location = new System.Drawing.Point(310, 2);
            this.simpleButton_Cancel.Name = "simpleButton_Cancel";
            this.simpleButton_Cancel.Size = new System.Drawing.Size(80, 26);
            this.simpleButton_Cancel.TabIndex = 1;
            this.simpleButton_Cancel.Text = "Отмена";
            this.simpleButton_Cancel.Visible = false;
            this.simpleButton_Cancel.Click += new System.EventHandler(this.simpleButton_Cancel_Click);
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.propertyGrid);
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl1.Location = new System.Drawing.Point(0, 0);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(392, 336);
            this.groupControl1.TabIndex = 3;
            this.groupControl1.Text = "Параметры плагина";
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid.Location = new System.Drawing.Point(2, 22);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(388, 312);
            this.propertyGrid.TabIndex = 0;
            // 
            // ConfigForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(392, 366);
            this.Controls.Add(this.groupControl1);
            this.Controls.Add(this.simpleButton_Ok);
            this.Controls.Add(this.simpleButton_Cancel);
            this.Name = "ConfigForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройка модуля FTPTransport";
            this.Load += new System.EventHandler(this.ConfigForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
