namespace UI.Controls
{
    partial class NodeSettingsControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cmbDecimalSeparator = new System.Windows.Forms.ComboBox();
            this.cmbSyncDateFormat = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbDataFormat = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbAutoExportDocs = new System.Windows.Forms.CheckBox();
            this.cbStTransport = new System.Windows.Forms.CheckBox();
            this.cbFtp = new System.Windows.Forms.CheckBox();
            this.cbScheduleExchange = new System.Windows.Forms.CheckBox();
            this.cbAutoImportNewFiles = new System.Windows.Forms.CheckBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btnStTransport = new System.Windows.Forms.Button();
            this.btFtpSettings = new System.Windows.Forms.Button();
            this.BtnInstallPath = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.txtInstallPath = new System.Windows.Forms.TextBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cmbDecimalSeparator);
            this.groupBox1.Controls.Add(this.cmbSyncDateFormat);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cmbDataFormat);
            this.groupBox1.Location = new System.Drawing.Point(16, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(350, 100);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Формат данных";
            // 
            // cmbDecimalSeparator
            // 
            this.cmbDecimalSeparator.FormattingEnabled = true;
            this.cmbDecimalSeparator.Location = new System.Drawing.Point(175, 71);
            this.cmbDecimalSeparator.Name = "cmbDecimalSeparator";
            this.cmbDecimalSeparator.Size = new System.Drawing.Size(148, 21);
            this.cmbDecimalSeparator.TabIndex = 5;
            this.cmbDecimalSeparator.Text = ", (запятая)";
            this.cmbDecimalSeparator.SelectedValueChanged += new System.EventHandler(this.cmbDecimalSeparator_SelectedValueChanged);
            // 
            // cmbSyncDateFormat
            // 
            this.cmbSyncDateFormat.FormattingEnabled = true;
            this.cmbSyncDateFormat.Items.AddRange(new object[] {
            "ddMMyyyy",
            "MMddyyyy",
            "yyyyMMdd",
            "yyyyddMM"});
            this.cmbSyncDateFormat.Location = new System.Drawing.Point(175, 47);
            this.cmbSyncDateFormat.Name = "cmbSyncDateFormat";
            this.cmbSyncDateFormat.Size = new System.Drawing.Size(148, 21);
            this.cmbSyncDateFormat.TabIndex = 4;
            this.cmbSyncDateFormat.Text = "ddMMyyyy";
            this.cmbSyncDateFormat.SelectedValueChanged += new System.EventHandler(this.cmbSyncDateFormat_SelectedValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(17, 74);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(152, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Разделитель дробной части:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 50);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Формат даты:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(93, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Формат файлов:";
            // 
            // cmbDataFormat
            // 
            this.cmbDataFormat.FormattingEnabled = true;
            this.cmbDataFormat.Items.AddRange(new object[] {
            "XML",
            "TXT"});
            this.cmbDataFormat.Location = new System.Drawing.Point(175, 24);
            this.cmbDataFormat.Name = "cmbDataFormat";
            this.cmbDataFormat.Size = new System.Drawing.Size(148, 21);
            this.cmbDataFormat.TabIndex = 0;
            this.cmbDataFormat.Text = "XML";
            this.cmbDataFormat.SelectedValueChanged += new System.EventHandler(this.cmbDataFormat_SelectedValueChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbAutoExportDocs);
            this.groupBox2.Controls.Add(this.cbStTransport);
            this.groupBox2.Controls.Add(this.cbFtp);
            this.groupBox2.Controls.Add(this.cbScheduleExchange);
            this.groupBox2.Controls.Add(this.cbAutoImportNewFiles);
            this.groupBox2.Controls.Add(this.textBox2);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.btnStTransport);
            this.groupBox2.Controls.Add(this.btFtpSettings);
            this.groupBox2.Controls.Add(this.BtnInstallPath);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.txtInstallPath);
            this.groupBox2.Location = new System.Drawing.Point(16, 118);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(351, 204);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Параметры обмена";
            // 
            // cbAutoExportDocs
            // 
            this.cbAutoExportDocs.AutoSize = true;
            this.cbAutoExportDocs.Location = new System.Drawing.Point(10, 177);
            this.cbAutoExportDocs.Name = "cbAutoExportDocs";
            this.cbAutoExportDocs.Size = new System.Drawing.Size(224, 17);
            this.cbAutoExportDocs.TabIndex = 13;
            this.cbAutoExportDocs.Text = "Автоматическая выгрузка документов";
            this.cbAutoExportDocs.UseVisualStyleBackColor = true;
            this.cbAutoExportDocs.CheckedChanged += new System.EventHandler(this.cbAutoExportDocs_CheckedChanged);
            // 
            // cbStTransport
            // 
            this.cbStTransport.AutoSize = true;
            this.cbStTransport.Location = new System.Drawing.Point(10, 80);
            this.cbStTransport.Name = "cbStTransport";
            this.cbStTransport.Size = new System.Drawing.Size(164, 17);
            this.cbStTransport.TabIndex = 12;
            this.cbStTransport.Text = "обмен через ST-Транспорт";
            this.cbStTransport.UseVisualStyleBackColor = true;
            this.cbStTransport.CheckedChanged += new System.EventHandler(this.cbStTransport_CheckedChanged);
            // 
            // cbFtp
            // 
            this.cbFtp.AutoSize = true;
            this.cbFtp.Location = new System.Drawing.Point(10, 51);
            this.cbFtp.Name = "cbFtp";
            this.cbFtp.Size = new System.Drawing.Size(113, 17);
            this.cbFtp.TabIndex = 11;
            this.cbFtp.Text = "обмен через FTP";
            this.cbFtp.UseVisualStyleBackColor = true;
            this.cbFtp.CheckedChanged += new System.EventHandler(this.cbFtp_CheckedChanged);
            // 
            // cbScheduleExchange
            // 
            this.cbScheduleExchange.AutoSize = true;
            this.cbScheduleExchange.Location = new System.Drawing.Point(10, 154);
            this.cbScheduleExchange.Name = "cbScheduleExchange";
            this.cbScheduleExchange.Size = new System.Drawing.Size(236, 17);
            this.cbScheduleExchange.TabIndex = 10;
            this.cbScheduleExchange.Text = "Подключить типовое расписание обмена";
            this.cbScheduleExchange.UseVisualStyleBackColor = true;
            this.cbScheduleExchange.CheckedChanged += new System.EventHandler(this.cbScheduleExchange_CheckedChanged);
            // 
            // cbAutoImportNewFiles
            // 
            this.cbAutoImportNewFiles.AutoSize = true;
            this.cbAutoImportNewFiles.Location = new System.Drawing.Point(10, 131);
            this.cbAutoImportNewFiles.Name = "cbAutoImportNewFiles";
            this.cbAutoImportNewFiles.Size = new System.Drawing.Size(340, 17);
            this.cbAutoImportNewFiles.TabIndex = 9;
            this.cbAutoImportNewFiles.Text = "Автоматически импортировать новые файлы в папке обмена";
            this.cbAutoImportNewFiles.UseVisualStyleBackColor = true;
            this.cbAutoImportNewFiles.CheckedChanged += new System.EventHandler(this.cbAutoImportNewFiles_CheckedChanged);
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(125, 105);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(198, 20);
            this.textBox2.TabIndex = 8;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(13, 108);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(109, 13);
            this.label6.TabIndex = 7;
            this.label6.Text = "Пароль архиватора:";
            // 
            // btnStTransport
            // 
            this.btnStTransport.Location = new System.Drawing.Point(182, 76);
            this.btnStTransport.Name = "btnStTransport";
            this.btnStTransport.Size = new System.Drawing.Size(33, 23);
            this.btnStTransport.TabIndex = 6;
            this.btnStTransport.Text = "..";
            this.btnStTransport.UseVisualStyleBackColor = true;
            this.btnStTransport.Click += new System.EventHandler(this.btnStTransport_Click);
            // 
            // btFtpSettings
            // 
            this.btFtpSettings.Enabled = false;
            this.btFtpSettings.Location = new System.Drawing.Point(182, 47);
            this.btFtpSettings.Name = "btFtpSettings";
            this.btFtpSettings.Size = new System.Drawing.Size(33, 23);
            this.btFtpSettings.TabIndex = 5;
            this.btFtpSettings.Text = "..";
            this.btFtpSettings.UseVisualStyleBackColor = true;
            this.btFtpSettings.Click += new System.EventHandler(this.btFtpSettings_Click);
            // 
            // BtnInstallPath
            // 
            this.BtnInstallPath.Location = new System.Drawing.Point(290, 15);
            this.BtnInstallPath.Name = "BtnInstallPath";
            this.BtnInstallPath.Size = new System.Drawing.Size(33, 23);
            this.BtnInstallPath.TabIndex = 2;
            this.BtnInstallPath.Text = "..";
            this.BtnInstallPath.Click += new System.EventHandler(this.BtnInstallPath_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 20);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(83, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "Папка обмена:";
            // 
            // txtInstallPath
            // 
            this.txtInstallPath.Location = new System.Drawing.Point(96, 17);
            this.txtInstallPath.Name = "txtInstallPath";
            this.txtInstallPath.Size = new System.Drawing.Size(187, 20);
            this.txtInstallPath.TabIndex = 0;
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.InitialDelay = 100;
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ReshowDelay = 100;
            this.toolTip1.ShowAlways = true;
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip1.ToolTipTitle = "Внимание. Выбрано несколько дистрибьюторов.";
            // 
            // NodeSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "NodeSettingsControl";
            this.Size = new System.Drawing.Size(378, 330);
            this.Load += new System.EventHandler(this.NodeSettingsControl_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox cmbDecimalSeparator;
        private System.Windows.Forms.ComboBox cmbSyncDateFormat;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbDataFormat;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox cbScheduleExchange;
        private System.Windows.Forms.CheckBox cbAutoImportNewFiles;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnStTransport;
        private System.Windows.Forms.Button btFtpSettings;
        private System.Windows.Forms.Button BtnInstallPath;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtInstallPath;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.CheckBox cbStTransport;
        private System.Windows.Forms.CheckBox cbFtp;
        private System.Windows.Forms.CheckBox cbAutoExportDocs;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
