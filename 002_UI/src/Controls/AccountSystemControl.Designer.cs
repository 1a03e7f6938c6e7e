namespace UI.Controls
{
    partial class AccountSystemControl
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
            this.tlpASConnectionSettings = new System.Windows.Forms.TableLayoutPanel();
            this.tlpDbConnection = new System.Windows.Forms.TableLayoutPanel();
            this.spinTimeoutAS = new System.Windows.Forms.NumericUpDown();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblDbChoose = new System.Windows.Forms.Label();
            this.cmbDbSettings = new System.Windows.Forms.ComboBox();
            this.lblTimeoutAS = new System.Windows.Forms.Label();
            this.lblMinute2 = new System.Windows.Forms.Label();
            this.btnCheckASConnection = new System.Windows.Forms.Button();
            this.tlpQueueSettings = new System.Windows.Forms.TableLayoutPanel();
            this.lblQueuePath = new System.Windows.Forms.Label();
            this.lblTimeoutQueue = new System.Windows.Forms.Label();
            this.spinTimeoutQueue = new System.Windows.Forms.NumericUpDown();
            this.lbMinute = new System.Windows.Forms.Label();
            this.txtQueuePath = new System.Windows.Forms.TextBox();
            this.labelMTVersion = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.cmbASType = new System.Windows.Forms.ComboBox();
            this.pnlUT = new System.Windows.Forms.FlowLayoutPanel();
            this.lbl = new System.Windows.Forms.Label();
            this.rbUT_11 = new System.Windows.Forms.RadioButton();
            this.rbUT_10_3 = new System.Windows.Forms.RadioButton();
            this.pnlMTVer = new System.Windows.Forms.FlowLayoutPanel();
            this.rb_MT2 = new System.Windows.Forms.RadioButton();
            this.rb_MT3 = new System.Windows.Forms.RadioButton();
            this.cmbSettinsAction = new System.Windows.Forms.ComboBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.lblMTSheduleConfig = new System.Windows.Forms.Label();
            this.btnMTSheduleConfig = new System.Windows.Forms.Button();
            this.tlpASConnectionSettings.SuspendLayout();
            this.tlpDbConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinTimeoutAS)).BeginInit();
            this.tlpQueueSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinTimeoutQueue)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.pnlUT.SuspendLayout();
            this.pnlMTVer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpASConnectionSettings
            // 
            this.tlpASConnectionSettings.AutoScroll = true;
            this.tlpASConnectionSettings.ColumnCount = 2;
            this.tlpASConnectionSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 222F));
            this.tlpASConnectionSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpASConnectionSettings.Controls.Add(this.tlpDbConnection, 0, 4);
            this.tlpASConnectionSettings.Controls.Add(this.tlpQueueSettings, 0, 5);
            this.tlpASConnectionSettings.Controls.Add(this.labelMTVersion, 0, 0);
            this.tlpASConnectionSettings.Controls.Add(this.flowLayoutPanel1, 0, 3);
            this.tlpASConnectionSettings.Controls.Add(this.pnlUT, 1, 3);
            this.tlpASConnectionSettings.Controls.Add(this.pnlMTVer, 0, 1);
            this.tlpASConnectionSettings.Controls.Add(this.cmbSettinsAction, 0, 2);
            this.tlpASConnectionSettings.Controls.Add(this.lblMTSheduleConfig, 0, 6);
            this.tlpASConnectionSettings.Controls.Add(this.btnMTSheduleConfig, 1, 6);
            this.tlpASConnectionSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpASConnectionSettings.Location = new System.Drawing.Point(0, 0);
            this.tlpASConnectionSettings.Name = "tlpASConnectionSettings";
            this.tlpASConnectionSettings.RowCount = 8;
            this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpASConnectionSettings.Size = new System.Drawing.Size(390, 620);
            this.tlpASConnectionSettings.TabIndex = 4;
            // 
            // tlpDbConnection
            // 
            this.tlpDbConnection.AutoSize = true;
            this.tlpDbConnection.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpDbConnection.ColumnCount = 2;
            this.tlpASConnectionSettings.SetColumnSpan(this.tlpDbConnection, 2);
            this.tlpDbConnection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDbConnection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 166F));
            this.tlpDbConnection.Controls.Add(this.spinTimeoutAS, 0, 5);
            this.tlpDbConnection.Controls.Add(this.lblUserName, 0, 0);
            this.tlpDbConnection.Controls.Add(this.txtUserName, 0, 1);
            this.tlpDbConnection.Controls.Add(this.lblPassword, 0, 2);
            this.tlpDbConnection.Controls.Add(this.txtPassword, 0, 3);
            this.tlpDbConnection.Controls.Add(this.lblDbChoose, 0, 6);
            this.tlpDbConnection.Controls.Add(this.cmbDbSettings, 0, 7);
            this.tlpDbConnection.Controls.Add(this.lblTimeoutAS, 0, 4);
            this.tlpDbConnection.Controls.Add(this.lblMinute2, 1, 5);
            this.tlpDbConnection.Controls.Add(this.btnCheckASConnection, 1, 7);
            this.tlpDbConnection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDbConnection.Location = new System.Drawing.Point(3, 184);
            this.tlpDbConnection.Name = "tlpDbConnection";
            this.tlpDbConnection.RowCount = 9;
            this.tlpDbConnection.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDbConnection.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDbConnection.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDbConnection.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDbConnection.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDbConnection.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDbConnection.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDbConnection.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDbConnection.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDbConnection.Size = new System.Drawing.Size(384, 172);
            this.tlpDbConnection.TabIndex = 1;
            // 
            // spinTimeoutAS
            // 
            this.spinTimeoutAS.Location = new System.Drawing.Point(3, 103);
            this.spinTimeoutAS.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.spinTimeoutAS.Name = "spinTimeoutAS";
            this.spinTimeoutAS.Size = new System.Drawing.Size(212, 20);
            this.spinTimeoutAS.TabIndex = 9;
            this.spinTimeoutAS.KeyUp += new System.Windows.Forms.KeyEventHandler(this.spinTimeout_KeyUp);
            this.spinTimeoutAS.Leave += new System.EventHandler(this.spinTimeoutAS_Leave);
            // 
            // lblUserName
            // 
            this.tlpDbConnection.SetColumnSpan(this.lblUserName, 2);
            this.lblUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblUserName.Location = new System.Drawing.Point(3, 3);
            this.lblUserName.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(378, 13);
            this.lblUserName.TabIndex = 3;
            this.lblUserName.Text = "Логин пользователя в УС для организации обмена:";
            // 
            // txtUserName
            // 
            this.tlpDbConnection.SetColumnSpan(this.txtUserName, 2);
            this.txtUserName.Location = new System.Drawing.Point(3, 20);
            this.txtUserName.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(330, 20);
            this.txtUserName.TabIndex = 1;
            this.txtUserName.TextChanged += new System.EventHandler(this.txtUserName_TextChanged);
            // 
            // lblPassword
            // 
            this.tlpDbConnection.SetColumnSpan(this.lblPassword, 2);
            this.lblPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPassword.Location = new System.Drawing.Point(3, 46);
            this.lblPassword.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(378, 13);
            this.lblPassword.TabIndex = 4;
            this.lblPassword.Text = "Пароль пользователя в УС для организации обмена:";
            // 
            // txtPassword
            // 
            this.tlpDbConnection.SetColumnSpan(this.txtPassword, 2);
            this.txtPassword.Location = new System.Drawing.Point(3, 63);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(330, 20);
            this.txtPassword.TabIndex = 2;
            // 
            // lblDbChoose
            // 
            this.tlpDbConnection.SetColumnSpan(this.lblDbChoose, 2);
            this.lblDbChoose.Location = new System.Drawing.Point(3, 132);
            this.lblDbChoose.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lblDbChoose.Name = "lblDbChoose";
            this.lblDbChoose.Size = new System.Drawing.Size(182, 13);
            this.lblDbChoose.TabIndex = 6;
            this.lblDbChoose.Text = "Выбор базы в УС:";
            // 
            // cmbDbSettings
            // 
            this.cmbDbSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDbSettings.Location = new System.Drawing.Point(3, 148);
            this.cmbDbSettings.Name = "cmbDbSettings";
            this.cmbDbSettings.Size = new System.Drawing.Size(212, 21);
            this.cmbDbSettings.TabIndex = 5;
            this.cmbDbSettings.TextChanged += new System.EventHandler(this.cmbDbSettings_TextChanged);
            // 
            // lblTimeoutAS
            // 
            this.lblTimeoutAS.AutoSize = true;
            this.tlpDbConnection.SetColumnSpan(this.lblTimeoutAS, 2);
            this.lblTimeoutAS.Location = new System.Drawing.Point(3, 86);
            this.lblTimeoutAS.Name = "lblTimeoutAS";
            this.lblTimeoutAS.Size = new System.Drawing.Size(185, 13);
            this.lblTimeoutAS.TabIndex = 7;
            this.lblTimeoutAS.Text = "Таймаут завершения работы с УС:";
            // 
            // lblMinute2
            // 
            this.lblMinute2.Location = new System.Drawing.Point(221, 105);
            this.lblMinute2.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.lblMinute2.Name = "lblMinute2";
            this.lblMinute2.Size = new System.Drawing.Size(100, 15);
            this.lblMinute2.TabIndex = 11;
            this.lblMinute2.Text = "мин.";
            // 
            // btnCheckASConnection
            // 
            this.btnCheckASConnection.Location = new System.Drawing.Point(221, 148);
            this.btnCheckASConnection.Name = "btnCheckASConnection";
            this.btnCheckASConnection.Size = new System.Drawing.Size(148, 21);
            this.btnCheckASConnection.TabIndex = 22;
            this.btnCheckASConnection.Text = "Проверить связь с УС";
            this.btnCheckASConnection.UseVisualStyleBackColor = true;
            this.btnCheckASConnection.Click += new System.EventHandler(this.btnCheckASConnection_Click);
            // 
            // tlpQueueSettings
            // 
            this.tlpQueueSettings.AutoSize = true;
            this.tlpQueueSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpQueueSettings.ColumnCount = 2;
            this.tlpASConnectionSettings.SetColumnSpan(this.tlpQueueSettings, 2);
            this.tlpQueueSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpQueueSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 268F));
            this.tlpQueueSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpQueueSettings.Controls.Add(this.lblQueuePath, 0, 0);
            this.tlpQueueSettings.Controls.Add(this.lblTimeoutQueue, 0, 2);
            this.tlpQueueSettings.Controls.Add(this.spinTimeoutQueue, 0, 3);
            this.tlpQueueSettings.Controls.Add(this.lbMinute, 1, 3);
            this.tlpQueueSettings.Controls.Add(this.txtQueuePath, 0, 1);
            this.tlpQueueSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpQueueSettings.Location = new System.Drawing.Point(3, 362);
            this.tlpQueueSettings.Name = "tlpQueueSettings";
            this.tlpQueueSettings.RowCount = 5;
            this.tlpQueueSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tlpQueueSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpQueueSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tlpQueueSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tlpQueueSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpQueueSettings.Size = new System.Drawing.Size(384, 99);
            this.tlpQueueSettings.TabIndex = 17;
            // 
            // lblQueuePath
            // 
            this.tlpQueueSettings.SetColumnSpan(this.lblQueuePath, 2);
            this.lblQueuePath.Location = new System.Drawing.Point(3, 6);
            this.lblQueuePath.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.lblQueuePath.Name = "lblQueuePath";
            this.lblQueuePath.Size = new System.Drawing.Size(145, 13);
            this.lblQueuePath.TabIndex = 4;
            this.lblQueuePath.Text = "Имя очереди сообщений:";
            // 
            // lblTimeoutQueue
            // 
            this.tlpQueueSettings.SetColumnSpan(this.lblTimeoutQueue, 2);
            this.lblTimeoutQueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTimeoutQueue.Location = new System.Drawing.Point(3, 55);
            this.lblTimeoutQueue.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.lblTimeoutQueue.Name = "lblTimeoutQueue";
            this.lblTimeoutQueue.Size = new System.Drawing.Size(378, 14);
            this.lblTimeoutQueue.TabIndex = 5;
            this.lblTimeoutQueue.Text = "Таймаут ожидания очереди сообщений:";
            // 
            // spinTimeoutQueue
            // 
            this.spinTimeoutQueue.Location = new System.Drawing.Point(3, 76);
            this.spinTimeoutQueue.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.spinTimeoutQueue.Name = "spinTimeoutQueue";
            this.spinTimeoutQueue.Size = new System.Drawing.Size(100, 20);
            this.spinTimeoutQueue.TabIndex = 8;
            this.spinTimeoutQueue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.spinTimeout_KeyUp);
            // 
            // lbMinute
            // 
            this.lbMinute.Location = new System.Drawing.Point(119, 78);
            this.lbMinute.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.lbMinute.Name = "lbMinute";
            this.lbMinute.Size = new System.Drawing.Size(100, 15);
            this.lbMinute.TabIndex = 10;
            this.lbMinute.Text = "мин.";
            // 
            // txtQueuePath
            // 
            this.tlpQueueSettings.SetColumnSpan(this.txtQueuePath, 2);
            this.txtQueuePath.Location = new System.Drawing.Point(3, 26);
            this.txtQueuePath.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.txtQueuePath.Name = "txtQueuePath";
            this.txtQueuePath.Size = new System.Drawing.Size(330, 20);
            this.txtQueuePath.TabIndex = 9;
            // 
            // labelMTVersion
            // 
            this.tlpASConnectionSettings.SetColumnSpan(this.labelMTVersion, 2);
            this.labelMTVersion.Location = new System.Drawing.Point(3, 6);
            this.labelMTVersion.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.labelMTVersion.Name = "labelMTVersion";
            this.labelMTVersion.Size = new System.Drawing.Size(371, 13);
            this.labelMTVersion.TabIndex = 14;
            this.labelMTVersion.Text = "Версия «ST - Мобильная торговля», которая интегрирована с УС:";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.cmbASType);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 106);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(216, 72);
            this.flowLayoutPanel1.TabIndex = 20;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // cmbASType
            // 
            this.cmbASType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbASType.Location = new System.Drawing.Point(3, 3);
            this.cmbASType.Name = "cmbASType";
            this.cmbASType.Size = new System.Drawing.Size(213, 21);
            this.cmbASType.TabIndex = 26;
            // 
            // pnlUT
            // 
            this.pnlUT.Controls.Add(this.lbl);
            this.pnlUT.Controls.Add(this.rbUT_11);
            this.pnlUT.Controls.Add(this.rbUT_10_3);
            this.pnlUT.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnlUT.Location = new System.Drawing.Point(225, 106);
            this.pnlUT.Name = "pnlUT";
            this.pnlUT.Size = new System.Drawing.Size(159, 72);
            this.pnlUT.TabIndex = 21;
            // 
            // lbl
            // 
            this.lbl.AutoSize = true;
            this.lbl.Location = new System.Drawing.Point(3, 0);
            this.lbl.Name = "lbl";
            this.lbl.Size = new System.Drawing.Size(83, 13);
            this.lbl.TabIndex = 26;
            this.lbl.Text = "Конфигурация:";
            // 
            // rbUT_11
            // 
            this.rbUT_11.AutoSize = true;
            this.rbUT_11.Location = new System.Drawing.Point(3, 16);
            this.rbUT_11.Name = "rbUT_11";
            this.rbUT_11.Size = new System.Drawing.Size(71, 17);
            this.rbUT_11.TabIndex = 18;
            this.rbUT_11.TabStop = true;
            this.rbUT_11.Text = "1С УТ 11";
            this.rbUT_11.UseVisualStyleBackColor = true;
            // 
            // rbUT_10_3
            // 
            this.rbUT_10_3.AutoSize = true;
            this.rbUT_10_3.Location = new System.Drawing.Point(3, 39);
            this.rbUT_10_3.Name = "rbUT_10_3";
            this.rbUT_10_3.Size = new System.Drawing.Size(80, 17);
            this.rbUT_10_3.TabIndex = 19;
            this.rbUT_10_3.TabStop = true;
            this.rbUT_10_3.Text = "1С УТ 10.3";
            this.rbUT_10_3.UseVisualStyleBackColor = true;
            // 
            // pnlMTVer
            // 
            this.pnlMTVer.Controls.Add(this.rb_MT2);
            this.pnlMTVer.Controls.Add(this.rb_MT3);
            this.pnlMTVer.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnlMTVer.Location = new System.Drawing.Point(3, 25);
            this.pnlMTVer.Name = "pnlMTVer";
            this.pnlMTVer.Size = new System.Drawing.Size(216, 48);
            this.pnlMTVer.TabIndex = 24;
            // 
            // rb_MT2
            // 
            this.rb_MT2.AutoSize = true;
            this.rb_MT2.Location = new System.Drawing.Point(3, 3);
            this.rb_MT2.Name = "rb_MT2";
            this.rb_MT2.Size = new System.Drawing.Size(50, 17);
            this.rb_MT2.TabIndex = 23;
            this.rb_MT2.TabStop = true;
            this.rb_MT2.Text = "MT 2";
            this.rb_MT2.UseVisualStyleBackColor = true;
            // 
            // rb_MT3
            // 
            this.rb_MT3.AutoSize = true;
            this.rb_MT3.Location = new System.Drawing.Point(3, 26);
            this.rb_MT3.Name = "rb_MT3";
            this.rb_MT3.Size = new System.Drawing.Size(50, 17);
            this.rb_MT3.TabIndex = 24;
            this.rb_MT3.TabStop = true;
            this.rb_MT3.Text = "MT 3";
            this.rb_MT3.UseVisualStyleBackColor = true;
            // 
            // cmbSettinsAction
            // 
            this.tlpASConnectionSettings.SetColumnSpan(this.cmbSettinsAction, 2);
            this.cmbSettinsAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSettinsAction.Location = new System.Drawing.Point(3, 79);
            this.cmbSettinsAction.Name = "cmbSettinsAction";
            this.cmbSettinsAction.Size = new System.Drawing.Size(305, 21);
            this.cmbSettinsAction.TabIndex = 27;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // lblMTSheduleConfig
            // 
            this.lblMTSheduleConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblMTSheduleConfig.Location = new System.Drawing.Point(3, 464);
            this.lblMTSheduleConfig.Name = "lblMTSheduleConfig";
            this.lblMTSheduleConfig.Size = new System.Drawing.Size(216, 30);
            this.lblMTSheduleConfig.TabIndex = 28;
            this.lblMTSheduleConfig.Text = "Хотите настроить обмен с учетной системой по расписанию?";
            // 
            // btnMTSheduleConfig
            // 
            this.btnMTSheduleConfig.Location = new System.Drawing.Point(225, 467);
            this.btnMTSheduleConfig.Name = "btnMTSheduleConfig";
            this.btnMTSheduleConfig.Size = new System.Drawing.Size(148, 21);
            this.btnMTSheduleConfig.TabIndex = 29;
            this.btnMTSheduleConfig.Text = "Настроить";
            this.btnMTSheduleConfig.UseVisualStyleBackColor = true;
            this.btnMTSheduleConfig.Click += new System.EventHandler(this.btnMTSheduleConfig_Click);
            // 
            // AccountSystemControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpASConnectionSettings);
            this.Name = "AccountSystemControl";
            this.Size = new System.Drawing.Size(390, 620);
            this.Load += new System.EventHandler(this.AccountSystemControl_Load);
            this.tlpASConnectionSettings.ResumeLayout(false);
            this.tlpASConnectionSettings.PerformLayout();
            this.tlpDbConnection.ResumeLayout(false);
            this.tlpDbConnection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinTimeoutAS)).EndInit();
            this.tlpQueueSettings.ResumeLayout(false);
            this.tlpQueueSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinTimeoutQueue)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.pnlUT.ResumeLayout(false);
            this.pnlUT.PerformLayout();
            this.pnlMTVer.ResumeLayout(false);
            this.pnlMTVer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TableLayoutPanel tlpASConnectionSettings;
        private System.Windows.Forms.TableLayoutPanel tlpDbConnection;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblDbChoose;
        private System.Windows.Forms.ComboBox cmbDbSettings;
        private System.Windows.Forms.TableLayoutPanel tlpQueueSettings;
        private System.Windows.Forms.Label lblQueuePath;
        private System.Windows.Forms.TextBox txtQueuePath;
        private System.Windows.Forms.Label lblTimeoutQueue;
        private System.Windows.Forms.NumericUpDown spinTimeoutQueue;
        private System.Windows.Forms.Label labelMTVersion;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel pnlUT;
        private System.Windows.Forms.RadioButton rbUT_11;
        private System.Windows.Forms.RadioButton rbUT_10_3;
        private System.Windows.Forms.Button btnCheckASConnection;
        private System.Windows.Forms.Label lbMinute;
        private System.Windows.Forms.FlowLayoutPanel pnlMTVer;
        private System.Windows.Forms.RadioButton rb_MT2;
        private System.Windows.Forms.RadioButton rb_MT3;
        private System.Windows.Forms.Label lbl;
        private System.Windows.Forms.NumericUpDown spinTimeoutAS;
        private System.Windows.Forms.Label lblTimeoutAS;
        private System.Windows.Forms.Label lblMinute2;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ComboBox cmbASType;
        private System.Windows.Forms.ComboBox cmbSettinsAction;
        private System.Windows.Forms.Label lblMTSheduleConfig;
        private System.Windows.Forms.Button btnMTSheduleConfig;
    }
}
