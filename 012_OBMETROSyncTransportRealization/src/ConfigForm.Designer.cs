namespace OBMETRO.SyncTransport.Realization
{
    partial class ConfigForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private DevExpress.XtraEditors.PanelControl panelControlButtons;
        private DevExpress.XtraEditors.SimpleButton btApply;
        private System.Windows.Forms.Label lbDistr;
        private DevExpress.XtraEditors.PanelControl pcDistributor;
        private DevExpress.XtraEditors.LookUpEdit leDistributor;
        private DevExpress.XtraEditors.SimpleButton btnAddDistr;
        private System.Windows.Forms.ImageList images;
        private DevExpress.XtraEditors.ListBoxControl lbSettings;
        private System.Windows.Forms.Label lSettings;
        private DevExpress.XtraEditors.SimpleButton sbDelSettings;
        private DevExpress.XtraEditors.SimpleButton sbAddSettings;
        private DevExpress.XtraEditors.TextEdit tbnewSettingsName;
        private DevExpress.XtraEditors.GroupControl groupControl1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigForm));
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.lbSettings = new DevExpress.XtraEditors.ListBoxControl();
            this.panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.btApply = new DevExpress.XtraEditors.SimpleButton();
            this.lbDistr = new System.Windows.Forms.Label();
            this.pcDistributor = new DevExpress.XtraEditors.PanelControl();
            this.tbnewSettingsName = new DevExpress.XtraEditors.TextEdit();
            this.sbDelSettings = new DevExpress.XtraEditors.SimpleButton();
            this.images = new System.Windows.Forms.ImageList(this.components);
            this.sbAddSettings = new DevExpress.XtraEditors.SimpleButton();
            this.lSettings = new System.Windows.Forms.Label();
            this.btnAddDistr = new DevExpress.XtraEditors.SimpleButton();
            this.leDistributor = new DevExpress.XtraEditors.LookUpEdit();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            ((System.ComponentModel.ISupportInitialize)(this.lbSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).BeginInit();
            this.panelControlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcDistributor)).BeginInit();
            this.pcDistributor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbnewSettingsName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leDistributor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid1.Location = new System.Drawing.Point(2, 22);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(410, 214);
            this.propertyGrid1.TabIndex = 1;
            // 
            // lbSettings
            // 
            this.lbSettings.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lbSettings.Location = new System.Drawing.Point(2, 60);
            this.lbSettings.Name = "lbSettings";
            this.lbSettings.Size = new System.Drawing.Size(410, 80);
            this.lbSettings.TabIndex = 3;
            this.lbSettings.SelectedValueChanged += new System.EventHandler(this.lbSettings_SelectedValueChanged);
            // 
            // panelControlButtons
            // 
            this.panelControlButtons.Controls.Add(this.btApply);
            this.panelControlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlButtons.Location = new System.Drawing.Point(0, 380);
            this.panelControlButtons.Name = "panelControlButtons";
            this.panelControlButtons.Size = new System.Drawing.Size(414, 37);
            this.panelControlButtons.TabIndex = 3;
            this.panelControlButtons.Visible = false;
            // 
            // btApply
            // 
            this.btApply.Dock = System.Windows.Forms.DockStyle.Right;
            this.btApply.Location = new System.Drawing.Point(332, 2);
            this.btApply.Name = "btApply";
            this.btApply.Size = new System.Drawing.Size(80, 33);
            this.btApply.TabIndex = 1;
            this.btApply.Text = "Применить";
            this.btApply.Visible = false;
            // 
            // lbDistr
            // 
            this.lbDistr.AutoSize = true;
            this.lbDistr.Location = new System.Drawing.Point(13, 11);
            this.lbDistr.Name = "lbDistr";
            this.lbDistr.Size = new System.Drawing.Size(87, 13);
            this.lbDistr.TabIndex = 0;
            this.lbDistr.Text = "Дистрибьютор:";
            // 
            // pcDistributor
            // 
            this.pcDistributor.Controls.Add(this.tbnewSettingsName);
            this.pcDistributor.Controls.Add(this.sbDelSettings);
            this.pcDistributor.Controls.Add(this.sbAddSettings);
            this.pcDistributor.Controls.Add(this.lbSettings);
            this.pcDistributor.Controls.Add(this.lSettings);
            this.pcDistributor.Controls.Add(this.btnAddDistr);
            this.pcDistributor.Controls.Add(this.leDistributor);
            this.pcDistributor.Controls.Add(this.lbDistr);
            this.pcDistributor.Dock = System.Windows.Forms.DockStyle.Top;
            this.pcDistributor.Location = new System.Drawing.Point(0, 0);
            this.pcDistributor.Name = "pcDistributor";
            this.pcDistributor.Size = new System.Drawing.Size(414, 142);
            this.pcDistributor.TabIndex = 4;
            // 
            // tbnewSettingsName
            // 
            this.tbnewSettingsName.Location = new System.Drawing.Point(106, 34);
            this.tbnewSettingsName.Name = "tbnewSettingsName";
            this.tbnewSettingsName.Size = new System.Drawing.Size(223, 20);
            this.tbnewSettingsName.TabIndex = 7;
            // 
            // sbDelSettings
            // 
            this.sbDelSettings.ImageIndex = 1;
            this.sbDelSettings.ImageList = this.images;
            this.sbDelSettings.Location = new System.Drawing.Point(367, 31);
            this.sbDelSettings.Name = "sbDelSettings";
            this.sbDelSettings.Size = new System.Drawing.Size(26, 23);
            this.sbDelSettings.TabIndex = 6;
            this.sbDelSettings.ToolTip = "Удалить настройки";
            this.sbDelSettings.Click += new System.EventHandler(this.sbDelSettings_Click);
            // 
            // images
            // 
            this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
            this.images.TransparentColor = System.Drawing.Color.Transparent;
            this.images.Images.SetKeyName(0, "");
            this.images.Images.SetKeyName(1, "");
            this.images.Images.SetKeyName(2, "");
            // 
            // sbAddSettings
            // 
            this.sbAddSettings.ImageIndex = 0;
            this.sbAddSettings.ImageList = this.images;
            this.sbAddSettings.Location = new System.Drawing.Point(335, 31);
            this.sbAddSettings.Name = "sbAddSettings";
            this.sbAddSettings.Size = new System.Drawing.Size(26, 23);
            this.sbAddSettings.TabIndex = 5;
            this.sbAddSettings.ToolTip = "Добавить настройки";
            this.sbAddSettings.Click += new System.EventHandler(this.sbAddSettings_Click);
            // 
            // lSettings
            // 
            this.lSettings.AutoSize = true;
            this.lSettings.Location = new System.Drawing.Point(13, 37);
            this.lSettings.Name = "lSettings";
            this.lSettings.Size = new System.Drawing.Size(65, 13);
            this.lSettings.TabIndex = 4;
            this.lSettings.Text = "Настройки:";
            // 
            // btnAddDistr
            // 
            this.btnAddDistr.ImageIndex = 0;
            this.btnAddDistr.ImageList = this.images;
            this.btnAddDistr.Location = new System.Drawing.Point(335, 5);
            this.btnAddDistr.Name = "btnAddDistr";
            this.btnAddDistr.Size = new System.Drawing.Size(26, 23);
            this.btnAddDistr.TabIndex = 2;
            this.btnAddDistr.ToolTip = "Добавить дистрибьютора";
            this.btnAddDistr.Click += new System.EventHandler(this.btnAddDistr_Click);
            // 
            // leDistributor
            // 
            this.leDistributor.Location = new System.Drawing.Point(106, 8);
            this.leDistributor.Name = "leDistributor";
            this.leDistributor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.leDistributor.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Наименование")});
            this.leDistributor.Properties.DisplayMember = "Name";
            this.leDistributor.Properties.NullText = "";
            this.leDistributor.Properties.ValueMember = "NodeID";
            this.leDistributor.Size = new System.Drawing.Size(223, 20);
            this.leDistributor.TabIndex = 1;
            this.leDistributor.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.leDistributor_EditValueChanging);
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.propertyGrid1);
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl1.Location = new System.Drawing.Point(0, 142);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(414, 238);
            this.groupControl1.TabIndex = 7;
            this.groupControl1.Text = "groupControl1";
            // 
            // ConfigForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(414, 417);
            this.Controls.Add(this.groupControl1);
            this.Controls.Add(this.panelControlButtons);
            this.Controls.Add(this.pcDistributor);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ConfigForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройки синхронизации";
            ((System.ComponentModel.ISupportInitialize)(this.lbSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).EndInit();
            this.panelControlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pcDistributor)).EndInit();
            this.pcDistributor.ResumeLayout(false);
            this.pcDistributor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbnewSettingsName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leDistributor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
