/*
 * A wizard page that edits the SQL Server connection settings held in
 * MSSQLTransportSettings.Instance. On load, if obmetro_MSSQLTransport.dll.config exists in the
 * wizard's BasePath, the stored connection string is parsed into the fields. From then on, each
 * change to the server, database, authentication, user, password or application name rebuilds the
 * connection string through params_Changed and writes it back to Instance. The timeout and packet
 * size boxes write their values straight to Instance. The dropdowns list servers and databases on
 * demand through DBHelper. The Check button tries to open the stored connection string.
 */
using OBMETRO.SharedInterfaces.Realization;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

namespace UI.Controls
{
    public class DatabaseControl : WizardPage
    {
        private System.ComponentModel.IContainer components = null;
        private RadioButton IntegratedSecurity;
        private RadioButton MSSQLSecurity;
        private TextBox Username;
        private Label label2;
        private Label labelUname;
        private TextBox Password;
        private Label labelPw;
        private Label label5;
        private GroupBox groupBox1;
        private ComboBox DBName;
        private ComboBox SQLServer;
        private TextBox AppName;
        private Label labelAppName;
        private CheckBox showPw;
        private Button buttonCheck;
        private GroupBox groupAdvanced;
        private NumericUpDown Timeout;
        private Label labelTimeout;
        private NumericUpDown SyncPacketSize;
        private Label labelSyncPacketSize;

        public DatabaseControl(IWizardControl control) : base(control)
        {
            InitializeComponent();
            // Besides the designer's SelectedIndexChanged, TextChanged is hooked here so that
            // typed server or database names also update the connection string.
            SQLServer.DropDown += new EventHandler(SQLServer_DropDown);
            SQLServer.TextChanged += new EventHandler(params_Changed);
            DBName.DropDown += new EventHandler(DBName_DropDown);
            DBName.TextChanged += new EventHandler(params_Changed);
        }

        public override string NavigationName
        {
            get
            {
                return "Соединение с сервером БД";
            }
        }

        public override void Init()
        {
            base.Init();
        }

        private void DatabaseControl_Load(object sender, EventArgs e)
        {
            ((_wizard as SetupWizard).Cursor) = Cursors.WaitCursor;

            InitControls();

            ((_wizard as SetupWizard).Cursor) = Cursors.Default;
        }

        private void DatabaseControl_Paint(object sender, PaintEventArgs e)
        {
            _wizard.Next.Text = "Далее";
        }

        private void InitControls()
        {
            MSSQLTransportSettings.FilePath = Path.Combine(_wizard.BasePath, "obmetro_MSSQLTransport.dll.config");
            // If the file is absent, FilePath is cleared and the fields keep their designer
            // defaults.
            if (!File.Exists(MSSQLTransportSettings.FilePath))
            {
                MSSQLTransportSettings.FilePath = string.Empty;
            }
            else
            {
                // The stored string is parsed into a local builder before any field is set. Each
                // assignment below fires params_Changed, which overwrites Instance.ConnectionStr
                // with a string rebuilt from fields that are only partly filled.
                SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder(MSSQLTransportSettings.Instance.ConnectionStr);
                SQLServer.Text = cs.DataSource;
                DBName.Text = cs.InitialCatalog;
                Username.Text = cs.UserID;
                // Trimming first means a password of only whitespace leaves the box empty.
                if (!string.IsNullOrEmpty(cs.Password.Trim()))
                {
                    Password.Text = cs.Password.Trim();
                }

                // Setting both radios fires radio_CheckedChanged, which enables or disables the
                // credential fields to match.
                IntegratedSecurity.Checked = cs.IntegratedSecurity;
                MSSQLSecurity.Checked = !cs.IntegratedSecurity;
                AppName.Text = cs.ApplicationName;
                // Setting Value requires the stored number to lie within each control's Minimum
                // and Maximum.
                Timeout.Value = MSSQLTransportSettings.Instance.CommandTimeOut;
                SyncPacketSize.Value = MSSQLTransportSettings.Instance.SyncPageSize;
            }
            // The packet size row is hidden only when AS2Chicago compares equal to false.
            if ((_wizard as SetupWizard).AS2Chicago == false)
            {
                labelSyncPacketSize.Visible = SyncPacketSize.Visible = false;
            }
        }

        private void SQLServer_DropDown(object sender, EventArgs e)
        {
            ((_wizard as SetupWizard).Cursor) = Cursors.WaitCursor;
            string[] servers = DBHelper.EnumerateSQLServers();
            SQLServer.Items.Clear();
            foreach (string s in servers)
            {
                SQLServer.Items.Add(s);
            }
            ((_wizard as SetupWizard).Cursor) = Cursors.Default;
        }

        private void DBName_DropDown(object sender, EventArgs e)
        {
            try
            {
                ((_wizard as SetupWizard).Cursor) = Cursors.WaitCursor;
                try
                {
                    // The listing string omits InitialCatalog. Any failure, such as an unreachable
                    // server or bad credentials, is swallowed before Items.Clear, so the previous
                    // list stays. The finally block still restores the cursor.
                    DataTable t = DBHelper.EnumerateSQLServersDatabases(new SqlConnectionStringBuilder
                    {
                        DataSource = SQLServer.Text,
                        IntegratedSecurity = this.IntegratedSecurity.Checked,
                        UserID = this.Username.Text,
                        Password = this.Password.Text,
                        ApplicationName = this.AppName.Text
                    }.ConnectionString);
                    DBName.Items.Clear();
                    foreach (DataRow r in t.Rows)
                    {
                        // The first column of each returned row is taken as the database name.
                        DBName.Items.Add(r[0].ToString());
                    }
                }
                catch { }
            }
            finally
            {
                ((_wizard as SetupWizard).Cursor) = Cursors.Default;
            }
        }

        private void radio_CheckedChanged(object sender, EventArgs e)
        {
            // User name, password and show-password are enabled only for SQL Server
            // authentication. Both radios run this handler on each switch, and both runs give the
            // same result.
            this.Username.Enabled = this.labelUname.Enabled = this.Password.Enabled = 
                this.labelPw.Enabled = this.showPw.Enabled = !IntegratedSecurity.Checked;
            // The connection string is rebuilt so it follows the authentication switch.
            params_Changed(null, null);
        }

        private void showPw_CheckedChanged(object sender, EventArgs e)
        {
            if (showPw.Checked)
            {
                // A PasswordChar of '\0' shows the text in plain form.
                Password.PasswordChar = '\0';
            }
            else
            {
                Password.PasswordChar = '*';
            }
        }

        private void params_Changed(object sender, EventArgs e)
        {
            // A fresh builder is used each time, so only these keys survive. Any other keyword
            // from the loaded string is dropped on the first edit.
            SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder();
            cs.DataSource = SQLServer.Text;
            cs.IntegratedSecurity = IntegratedSecurity.Checked;
            cs.InitialCatalog = DBName.Text;
            cs.UserID = Username.Text;
            // An empty box adds no Password keyword. A non-empty one is stored trimmed.
            if (!string.IsNullOrEmpty(Password.Text))
            {
                cs.Password = Password.Text.Trim();
            }
            cs.ApplicationName = AppName.Text;
            
            MSSQLTransportSettings.Instance.ConnectionStr = cs.ConnectionString;
        }

        private void buttonCheck_Click(object sender, EventArgs e)
        {
            ((_wizard as SetupWizard).Cursor) = Cursors.WaitCursor;
            // Uses the stored string, which params_Changed keeps in step with the fields. Any
            // exception from Open only produces the warning box, and its details are discarded.
            SqlConnection cn = new SqlConnection(MSSQLTransportSettings.Instance.ConnectionStr);
            try
            {
                cn.Open();
                cn.Close();
                MessageBox.Show("Соединение установлено!", "Соединение с БД", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch
            {
                MessageBox.Show("Ошибка установки соединения.", "Соединение с БД", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            ((_wizard as SetupWizard).Cursor) = Cursors.Default;
        }

        private void Timeout_ValueChanged(object sender, EventArgs e)
        {
            // The decimal value is cast to int and stored directly. It is not part of the
            // connection string.
            MSSQLTransportSettings.Instance.CommandTimeOut = (int)Timeout.Value;
        }

        private void SyncPacketSize_ValueChanged(object sender, EventArgs e)
        {
            MSSQLTransportSettings.Instance.SyncPageSize = (int)SyncPacketSize.Value;
        }

        #region Component Designer generated code
        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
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
            this.IntegratedSecurity = new System.Windows.Forms.RadioButton();
            this.MSSQLSecurity = new System.Windows.Forms.RadioButton();
            this.Username = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.labelUname = new System.Windows.Forms.Label();
            this.Password = new System.Windows.Forms.TextBox();
            this.labelPw = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonCheck = new System.Windows.Forms.Button();
            this.showPw = new System.Windows.Forms.CheckBox();
            this.AppName = new System.Windows.Forms.TextBox();
            this.labelAppName = new System.Windows.Forms.Label();
            this.DBName = new System.Windows.Forms.ComboBox();
            this.SQLServer = new System.Windows.Forms.ComboBox();
            this.groupAdvanced = new System.Windows.Forms.GroupBox();
            this.SyncPacketSize = new System.Windows.Forms.NumericUpDown();
            this.labelSyncPacketSize = new System.Windows.Forms.Label();
            this.Timeout = new System.Windows.Forms.NumericUpDown();
            this.labelTimeout = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupAdvanced.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SyncPacketSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Timeout)).BeginInit();
            this.SuspendLayout();
            // 
            // IntegratedSecurity
            // 
            this.IntegratedSecurity.AutoSize = true;
            this.IntegratedSecurity.Location = new System.Drawing.Point(26, 57);
            this.IntegratedSecurity.Name = "IntegratedSecurity";
            this.IntegratedSecurity.Size = new System.Drawing.Size(138, 17);
            this.IntegratedSecurity.TabIndex = 1;
            this.IntegratedSecurity.TabStop = true;
            this.IntegratedSecurity.Text = "Авторизация Windows";
            this.IntegratedSecurity.UseVisualStyleBackColor = true;
            this.IntegratedSecurity.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // MSSQLSecurity
            // 
            this.MSSQLSecurity.AutoSize = true;
            this.MSSQLSecurity.Location = new System.Drawing.Point(26, 80);
            this.MSSQLSecurity.Name = "MSSQLSecurity";
            this.MSSQLSecurity.Size = new System.Drawing.Size(241, 17);
            this.MSSQLSecurity.TabIndex = 2;
            this.MSSQLSecurity.TabStop = true;
            this.MSSQLSecurity.Text = "Встроенная авторизация сервера MS SQL";
            this.MSSQLSecurity.UseVisualStyleBackColor = true;
            this.MSSQLSecurity.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // Username
            // 
            this.Username.Enabled = false;
            this.Username.Location = new System.Drawing.Point(130, 104);
            this.Username.Name = "Username";
            this.Username.Size = new System.Drawing.Size(208, 20);
            this.Username.TabIndex = 4;
            this.Username.TextChanged += new System.EventHandler(this.params_Changed);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(23, 158);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(51, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Имя БД:";
            // 
            // labelUname
            // 
            this.labelUname.AutoSize = true;
            this.labelUname.Enabled = false;
            this.labelUname.Location = new System.Drawing.Point(23, 108);
            this.labelUname.Name = "labelUname";
            this.labelUname.Size = new System.Drawing.Size(106, 13);
            this.labelUname.TabIndex = 6;
            this.labelUname.Text = "Имя пользователя:";
            // 
            // Password
            // 
            this.Password.Enabled = false;
            this.Password.Location = new System.Drawing.Point(130, 130);
            this.Password.Name = "Password";
            this.Password.PasswordChar = '*';
            this.Password.Size = new System.Drawing.Size(135, 20);
            this.Password.TabIndex = 7;
            this.Password.TextChanged += new System.EventHandler(this.params_Changed);
            // 
            // labelPw
            // 
            this.labelPw.AutoSize = true;
            this.labelPw.Enabled = false;
            this.labelPw.Location = new System.Drawing.Point(23, 133);
            this.labelPw.Name = "labelPw";
            this.labelPw.Size = new System.Drawing.Size(48, 13);
            this.labelPw.TabIndex = 8;
            this.labelPw.Text = "Пароль:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(23, 32);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(66, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Сервер БД:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonCheck);
            this.groupBox1.Controls.Add(this.showPw);
            this.groupBox1.Controls.Add(this.AppName);
            this.groupBox1.Controls.Add(this.labelAppName);
            this.groupBox1.Controls.Add(this.DBName);
            this.groupBox1.Controls.Add(this.SQLServer);
            this.groupBox1.Controls.Add(this.labelUname);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.MSSQLSecurity);
            this.groupBox1.Controls.Add(this.Username);
            this.groupBox1.Controls.Add(this.IntegratedSecurity);
            this.groupBox1.Controls.Add(this.labelPw);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.Password);
            this.groupBox1.Location = new System.Drawing.Point(20, 20);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(343, 241);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Параметры соединения с БД";
            // 
            // buttonCheck
            // 
            this.buttonCheck.Location = new System.Drawing.Point(130, 215);
            this.buttonCheck.Margin = new System.Windows.Forms.Padding(2);
            this.buttonCheck.Name = "buttonCheck";
            this.buttonCheck.Size = new System.Drawing.Size(207, 20);
            this.buttonCheck.TabIndex = 16;
            this.buttonCheck.Text = "Проверить";
            this.buttonCheck.UseVisualStyleBackColor = true;
            this.buttonCheck.Click += new System.EventHandler(this.buttonCheck_Click);
            // 
            // showPw
            // 
            this.showPw.AutoSize = true;
            this.showPw.Location = new System.Drawing.Point(270, 130);
            this.showPw.Margin = new System.Windows.Forms.Padding(2);
            this.showPw.Name = "showPw";
            this.showPw.Size = new System.Drawing.Size(73, 17);
            this.showPw.TabIndex = 15;
            this.showPw.Text = "показать";
            this.showPw.UseVisualStyleBackColor = true;
            this.showPw.CheckedChanged += new System.EventHandler(this.showPw_CheckedChanged);
            // 
            // AppName
            // 
            this.AppName.Location = new System.Drawing.Point(130, 187);
            this.AppName.Margin = new System.Windows.Forms.Padding(2);
            this.AppName.MaxLength = 100;
            this.AppName.Name = "AppName";
            this.AppName.Size = new System.Drawing.Size(208, 20);
            this.AppName.TabIndex = 14;
            this.AppName.Text = "ST-Replication";
            this.AppName.TextChanged += new System.EventHandler(this.params_Changed);
            // 
            // labelAppName
            // 
            this.labelAppName.AutoSize = true;
            this.labelAppName.Location = new System.Drawing.Point(23, 187);
            this.labelAppName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelAppName.Name = "labelAppName";
            this.labelAppName.Size = new System.Drawing.Size(97, 13);
            this.labelAppName.TabIndex = 13;
            this.labelAppName.Text = "Имя приложения:";
            // 
            // DBName
            // 
            this.DBName.FormattingEnabled = true;
            this.DBName.Location = new System.Drawing.Point(130, 158);
            this.DBName.Margin = new System.Windows.Forms.Padding(2);
            this.DBName.Name = "DBName";
            this.DBName.Size = new System.Drawing.Size(208, 21);
            this.DBName.TabIndex = 12;
            this.DBName.SelectedIndexChanged += new System.EventHandler(this.params_Changed);
            // 
            // SQLServer
            // 
            this.SQLServer.FormattingEnabled = true;
            this.SQLServer.Location = new System.Drawing.Point(130, 32);
            this.SQLServer.Margin = new System.Windows.Forms.Padding(2);
            this.SQLServer.Name = "SQLServer";
            this.SQLServer.Size = new System.Drawing.Size(208, 21);
            this.SQLServer.TabIndex = 11;
            this.SQLServer.SelectedIndexChanged += new System.EventHandler(this.params_Changed);
            // 
            // groupAdvanced
            // 
            this.groupAdvanced.Controls.Add(this.SyncPacketSize);
            this.groupAdvanced.Controls.Add(this.labelSyncPacketSize);
            this.groupAdvanced.Controls.Add(this.Timeout);
            this.groupAdvanced.Controls.Add(this.labelTimeout);
            this.groupAdvanced.Location = new System.Drawing.Point(20, 267);
            this.groupAdvanced.Margin = new System.Windows.Forms.Padding(2);
            this.groupAdvanced.Name = "groupAdvanced";
            this.groupAdvanced.Padding = new System.Windows.Forms.Padding(2);
            this.groupAdvanced.Size = new System.Drawing.Size(343, 72);
            this.groupAdvanced.TabIndex = 12;
            this.groupAdvanced.TabStop = false;
            this.groupAdvanced.Text = "Дополнительные параметры";
            // 
            // SyncPacketSize
            // 
            this.SyncPacketSize.Location = new System.Drawing.Point(255, 40);
            this.SyncPacketSize.Margin = new System.Windows.Forms.Padding(2);
            this.SyncPacketSize.Maximum = new decimal(new int[] {
            1215752192,
            23,
            0,
            0});
            this.SyncPacketSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SyncPacketSize.Name = "SyncPacketSize";
            this.SyncPacketSize.Size = new System.Drawing.Size(82, 20);
            this.SyncPacketSize.TabIndex = 3;
            this.SyncPacketSize.Value = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            this.SyncPacketSize.ValueChanged += new System.EventHandler(this.SyncPacketSize_ValueChanged);
            // 
            // labelSyncPacketSize
            // 
            this.labelSyncPacketSize.AutoSize = true;
            this.labelSyncPacketSize.Location = new System.Drawing.Point(25, 42);
            this.labelSyncPacketSize.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelSyncPacketSize.Name = "labelSyncPacketSize";
            this.labelSyncPacketSize.Size = new System.Drawing.Size(226, 13);
            this.labelSyncPacketSize.TabIndex = 2;
            this.labelSyncPacketSize.Text = "Количество записей в пакете на выгрузку:";
            // 
            // Timeout
            // 
            this.Timeout.Location = new System.Drawing.Point(256, 16);
            this.Timeout.Margin = new System.Windows.Forms.Padding(2);
            this.Timeout.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
            this.Timeout.Name = "Timeout";
            this.Timeout.Size = new System.Drawing.Size(82, 20);
            this.Timeout.TabIndex = 1;
            this.Timeout.Value = new decimal(new int[] {
            480,
            0,
            0,
            0});
            this.Timeout.ValueChanged += new System.EventHandler(this.Timeout_ValueChanged);
            // 
            // labelTimeout
            // 
            this.labelTimeout.AutoSize = true;
            this.labelTimeout.Location = new System.Drawing.Point(23, 18);
            this.labelTimeout.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelTimeout.Name = "labelTimeout";
            this.labelTimeout.Size = new System.Drawing.Size(133, 13);
            this.labelTimeout.TabIndex = 0;
            this.labelTimeout.Text = "Таймаут БД, в секундах:";
            // 
            // DatabaseControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupAdvanced);
            this.Controls.Add(this.groupBox1);
            this.Name = "DatabaseControl";
            this.Size = new System.Drawing.Size(380, 400);
            this.Load += new System.EventHandler(this.DatabaseControl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.DatabaseControl_Paint);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupAdvanced.ResumeLayout(false);
            this.groupAdvanced.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SyncPacketSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Timeout)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
