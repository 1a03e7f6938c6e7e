namespace UI.Controls
{
    partial class ExchangeFolderControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExchangeFolderControl));
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.labelHeader = new System.Windows.Forms.Label();
            this.labelHeader2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.tbExchangeFolder = new System.Windows.Forms.TextBox();
            this.btSelectFolder = new System.Windows.Forms.Button();
            this.windowsServiceChecker1 = new WindowsServiceChecker();
            this.pnlDistrNumber = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.spinDistrNumber = new System.Windows.Forms.NumericUpDown();
            this.pnlEditSchedule = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.lblEditSchedule = new System.Windows.Forms.Label();
            this.btnEditSchedule = new System.Windows.Forms.Button();
            this.epExchangeFolder = new System.Windows.Forms.ErrorProvider(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.pnlDistrNumber.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinDistrNumber)).BeginInit();
            this.pnlEditSchedule.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epExchangeFolder)).BeginInit();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.labelHeader);
            this.flowLayoutPanel1.Controls.Add(this.labelHeader2);
            this.flowLayoutPanel1.Controls.Add(this.label3);
            this.flowLayoutPanel1.Controls.Add(this.flowLayoutPanel2);
            this.flowLayoutPanel1.Controls.Add(this.windowsServiceChecker1);
            this.flowLayoutPanel1.Controls.Add(this.pnlDistrNumber);
            this.flowLayoutPanel1.Controls.Add(this.pnlEditSchedule);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(400, 454);
            this.flowLayoutPanel1.TabIndex = 11;
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelHeader.Location = new System.Drawing.Point(3, 0);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(376, 30);
            this.labelHeader.TabIndex = 0;
            this.labelHeader.Text = "Папка обмена используется для синхронизации данных между мобильным устройством и" +
                " учетной системой.";
            // 
            // labelHeader2
            // 
            this.labelHeader2.AutoSize = true;
            this.labelHeader2.Location = new System.Drawing.Point(4, 36);
            this.labelHeader2.Margin = new System.Windows.Forms.Padding(4, 6, 3, 3);
            this.labelHeader2.Name = "labelHeader2";
            this.labelHeader2.Size = new System.Drawing.Size(391, 78);
            this.labelHeader2.TabIndex = 10;
            this.labelHeader2.Text = resources.GetString("labelHeader2.Text");
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label3.Location = new System.Drawing.Point(3, 120);
            this.label3.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(394, 14);
            this.label3.TabIndex = 2;
            this.label3.Text = "Папка обмена данными:";
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.tbExchangeFolder);
            this.flowLayoutPanel2.Controls.Add(this.btSelectFolder);
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 137);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(394, 27);
            this.flowLayoutPanel2.TabIndex = 14;
            // 
            // tbExchangeFolder
            // 
            this.tbExchangeFolder.Location = new System.Drawing.Point(4, 0);
            this.tbExchangeFolder.Margin = new System.Windows.Forms.Padding(4, 0, 3, 3);
            this.tbExchangeFolder.Name = "tbExchangeFolder";
            this.tbExchangeFolder.Size = new System.Drawing.Size(296, 20);
            this.tbExchangeFolder.TabIndex = 3;
            this.tbExchangeFolder.TextChanged += new System.EventHandler(this.tbExchangeFolder_TextChanged);
            // 
            // btSelectFolder
            // 
            this.btSelectFolder.Location = new System.Drawing.Point(315, 0);
            this.btSelectFolder.Margin = new System.Windows.Forms.Padding(12, 0, 3, 3);
            this.btSelectFolder.Name = "btSelectFolder";
            this.btSelectFolder.Size = new System.Drawing.Size(75, 23);
            this.btSelectFolder.TabIndex = 4;
            this.btSelectFolder.Text = "Обзор...";
            this.btSelectFolder.UseVisualStyleBackColor = true;
            this.btSelectFolder.Click += new System.EventHandler(this.btSelectFolder_Click);
            // 
            // windowsServiceChecker1
            // 
            this.windowsServiceChecker1.IsValid = false;
            this.windowsServiceChecker1.Location = new System.Drawing.Point(3, 167);
            this.windowsServiceChecker1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.windowsServiceChecker1.Name = "windowsServiceChecker1";
            this.windowsServiceChecker1.Size = new System.Drawing.Size(394, 172);
            this.windowsServiceChecker1.TabIndex = 11;
            // 
            // pnlDistrNumber
            // 
            this.pnlDistrNumber.Controls.Add(this.label1);
            this.pnlDistrNumber.Controls.Add(this.spinDistrNumber);
            this.pnlDistrNumber.Location = new System.Drawing.Point(0, 339);
            this.pnlDistrNumber.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.pnlDistrNumber.Name = "pnlDistrNumber";
            this.pnlDistrNumber.Size = new System.Drawing.Size(394, 25);
            this.pnlDistrNumber.TabIndex = 13;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(189, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Укажите номер дистрибютора:";
            // 
            // spinDistrNumber
            // 
            this.spinDistrNumber.Location = new System.Drawing.Point(198, 0);
            this.spinDistrNumber.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.spinDistrNumber.Maximum = new decimal(new int[] {
            50000,
            0,
            0,
            0});
            this.spinDistrNumber.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.spinDistrNumber.Name = "spinDistrNumber";
            this.spinDistrNumber.Size = new System.Drawing.Size(120, 20);
            this.spinDistrNumber.TabIndex = 1;
            this.spinDistrNumber.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // pnlEditSchedule
            // 
            this.pnlEditSchedule.Controls.Add(this.label2);
            this.pnlEditSchedule.Controls.Add(this.lblEditSchedule);
            this.pnlEditSchedule.Controls.Add(this.btnEditSchedule);
            this.pnlEditSchedule.Location = new System.Drawing.Point(0, 364);
            this.pnlEditSchedule.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.pnlEditSchedule.Name = "pnlEditSchedule";
            this.pnlEditSchedule.Size = new System.Drawing.Size(410, 61);
            this.pnlEditSchedule.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.ForeColor = System.Drawing.Color.Red;
            this.label2.Location = new System.Drawing.Point(3, 29);
            this.label2.MaximumSize = new System.Drawing.Size(390, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(388, 26);
            this.label2.TabIndex = 14;
            this.label2.Text = "Внимание: При настройке будет скрыт мастер установки и будет открыто окно настро" +
                "йки расписания";
            // 
            // lblEditSchedule
            // 
            this.lblEditSchedule.AutoSize = true;
            this.lblEditSchedule.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblEditSchedule.Location = new System.Drawing.Point(3, 6);
            this.lblEditSchedule.Name = "lblEditSchedule";
            this.lblEditSchedule.Size = new System.Drawing.Size(255, 15);
            this.lblEditSchedule.TabIndex = 1;
            this.lblEditSchedule.Text = "Хотите настроить работу по расписанию?";
            // 
            // btnEditSchedule
            // 
            this.btnEditSchedule.Location = new System.Drawing.Point(264, 3);
            this.btnEditSchedule.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.btnEditSchedule.Name = "btnEditSchedule";
            this.btnEditSchedule.Size = new System.Drawing.Size(127, 23);
            this.btnEditSchedule.TabIndex = 13;
            this.btnEditSchedule.Text = "Настроить";
            this.btnEditSchedule.UseVisualStyleBackColor = true;
            this.btnEditSchedule.Click += new System.EventHandler(this.btnEditSchedule_Click);
            // 
            // epExchangeFolder
            // 
            this.epExchangeFolder.ContainerControl = this;
            // 
            // ExchangeFolderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "ExchangeFolderControl";
            this.Size = new System.Drawing.Size(400, 454);
            this.Load += new System.EventHandler(this.ExchangeFolderControl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ExchangeFolderControl_Paint);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.pnlDistrNumber.ResumeLayout(false);
            this.pnlDistrNumber.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinDistrNumber)).EndInit();
            this.pnlEditSchedule.ResumeLayout(false);
            this.pnlEditSchedule.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epExchangeFolder)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbExchangeFolder;
        private System.Windows.Forms.Button btSelectFolder;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.ErrorProvider epExchangeFolder;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label labelHeader2;
        private WindowsServiceChecker windowsServiceChecker1;
        private System.Windows.Forms.Panel pnlEditSchedule;
        private System.Windows.Forms.Label lblEditSchedule;
        private System.Windows.Forms.Button btnEditSchedule;
        private System.Windows.Forms.FlowLayoutPanel pnlDistrNumber;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown spinDistrNumber;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.Label label2;
    }
}
