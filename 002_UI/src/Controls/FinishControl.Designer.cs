namespace UI.Controls
{
    partial class FinishControl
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.finish_text2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.HTTPProxy = new System.Windows.Forms.TextBox();
            this.HTTPSPort = new System.Windows.Forms.NumericUpDown();
            this.labelHTTP = new System.Windows.Forms.Label();
            this.labelHTTPS = new System.Windows.Forms.Label();
            this.HTTPPort = new System.Windows.Forms.NumericUpDown();
            this.labelHTTPProxy = new System.Windows.Forms.Label();
            this.HTTP = new System.Windows.Forms.TextBox();
            this.HTTPS = new System.Windows.Forms.TextBox();
            this.richTB_AccountText = new System.Windows.Forms.RichTextBox();
            this.finish_text1 = new System.Windows.Forms.RichTextBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.labelPort = new System.Windows.Forms.Label();
            this.port = new System.Windows.Forms.NumericUpDown();
            this.label_badPort = new System.Windows.Forms.Label();
            this.linkWiki = new System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HTTPSPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.HTTPPort)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.port)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.finish_text2, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.richTB_AccountText, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.finish_text1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.linkWiki, 0, 4);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(4, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(393, 371);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // finish_text2
            // 
            this.finish_text2.AutoSize = true;
            this.finish_text2.Location = new System.Drawing.Point(0, 319);
            this.finish_text2.Margin = new System.Windows.Forms.Padding(0, 10, 3, 0);
            this.finish_text2.Name = "finish_text2";
            this.finish_text2.Size = new System.Drawing.Size(249, 13);
            this.finish_text2.TabIndex = 1;
            this.finish_text2.Text = "Для завершения установки нажмите «Готово».";
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.HTTPProxy);
            this.panel1.Controls.Add(this.HTTPSPort);
            this.panel1.Controls.Add(this.labelHTTP);
            this.panel1.Controls.Add(this.labelHTTPS);
            this.panel1.Controls.Add(this.HTTPPort);
            this.panel1.Controls.Add(this.labelHTTPProxy);
            this.panel1.Controls.Add(this.HTTP);
            this.panel1.Controls.Add(this.HTTPS);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 223);
            this.panel1.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(390, 83);
            this.panel1.TabIndex = 9;
            // 
            // HTTPProxy
            // 
            this.HTTPProxy.Location = new System.Drawing.Point(226, 61);
            this.HTTPProxy.Margin = new System.Windows.Forms.Padding(2);
            this.HTTPProxy.Name = "HTTPProxy";
            this.HTTPProxy.Size = new System.Drawing.Size(160, 20);
            this.HTTPProxy.TabIndex = 6;
            // 
            // HTTPSPort
            // 
            this.HTTPSPort.Location = new System.Drawing.Point(331, 36);
            this.HTTPSPort.Margin = new System.Windows.Forms.Padding(2);
            this.HTTPSPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.HTTPSPort.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.HTTPSPort.Name = "HTTPSPort";
            this.HTTPSPort.Size = new System.Drawing.Size(55, 20);
            this.HTTPSPort.TabIndex = 8;
            this.HTTPSPort.Value = new decimal(new int[] {
            8100,
            0,
            0,
            0});
            this.HTTPSPort.ValueChanged += new System.EventHandler(this.Port_ValueChanged);
            // 
            // labelHTTP
            // 
            this.labelHTTP.AutoSize = true;
            this.labelHTTP.Location = new System.Drawing.Point(0, 15);
            this.labelHTTP.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelHTTP.Name = "labelHTTP";
            this.labelHTTP.Size = new System.Drawing.Size(153, 13);
            this.labelHTTP.TabIndex = 1;
            this.labelHTTP.Text = "Адрес и порт HTTP-сервера:";
            // 
            // labelHTTPS
            // 
            this.labelHTTPS.AutoSize = true;
            this.labelHTTPS.Location = new System.Drawing.Point(0, 39);
            this.labelHTTPS.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelHTTPS.Name = "labelHTTPS";
            this.labelHTTPS.Size = new System.Drawing.Size(160, 13);
            this.labelHTTPS.TabIndex = 2;
            this.labelHTTPS.Text = "Адрес и порт HTTPS-сервера:";
            // 
            // HTTPPort
            // 
            this.HTTPPort.Location = new System.Drawing.Point(331, 12);
            this.HTTPPort.Margin = new System.Windows.Forms.Padding(2);
            this.HTTPPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.HTTPPort.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.HTTPPort.Name = "HTTPPort";
            this.HTTPPort.Size = new System.Drawing.Size(55, 20);
            this.HTTPPort.TabIndex = 7;
            this.HTTPPort.Value = new decimal(new int[] {
            8095,
            0,
            0,
            0});
            this.HTTPPort.ValueChanged += new System.EventHandler(this.Port_ValueChanged);
            // 
            // labelHTTPProxy
            // 
            this.labelHTTPProxy.AutoSize = true;
            this.labelHTTPProxy.Location = new System.Drawing.Point(-1, 63);
            this.labelHTTPProxy.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelHTTPProxy.Name = "labelHTTPProxy";
            this.labelHTTPProxy.Size = new System.Drawing.Size(223, 13);
            this.labelHTTPProxy.TabIndex = 3;
            this.labelHTTPProxy.Text = "URL внешнего шлюза (для обмена с МТ3):";
            // 
            // HTTP
            // 
            this.HTTP.Location = new System.Drawing.Point(164, 12);
            this.HTTP.Margin = new System.Windows.Forms.Padding(2);
            this.HTTP.Name = "HTTP";
            this.HTTP.Size = new System.Drawing.Size(163, 20);
            this.HTTP.TabIndex = 4;
            this.HTTP.TextChanged += new System.EventHandler(this.HTTP_TextChanged);
            // 
            // HTTPS
            // 
            this.HTTPS.Location = new System.Drawing.Point(164, 36);
            this.HTTPS.Margin = new System.Windows.Forms.Padding(2);
            this.HTTPS.Name = "HTTPS";
            this.HTTPS.Size = new System.Drawing.Size(163, 20);
            this.HTTPS.TabIndex = 5;
            this.HTTPS.TextChanged += new System.EventHandler(this.HTTP_TextChanged);
            // 
            // richTB_AccountText
            // 
            this.richTB_AccountText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTB_AccountText.Location = new System.Drawing.Point(3, 3);
            this.richTB_AccountText.Name = "richTB_AccountText";
            this.richTB_AccountText.ReadOnly = true;
            this.richTB_AccountText.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.richTB_AccountText.Size = new System.Drawing.Size(387, 98);
            this.richTB_AccountText.TabIndex = 1;
            this.richTB_AccountText.Text = "Установка подсистем обмена данными выполнена.\n\n%account_text%";
            // 
            // finish_text1
            // 
            this.finish_text1.BackColor = System.Drawing.SystemColors.Control;
            this.finish_text1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.finish_text1.Location = new System.Drawing.Point(3, 152);
            this.finish_text1.Name = "finish_text1";
            this.finish_text1.ReadOnly = true;
            this.finish_text1.Size = new System.Drawing.Size(387, 52);
            this.finish_text1.TabIndex = 4;
            this.finish_text1.Text = "Для начала работы с «ST - Мобильная Торговля» 3.X необходимо в ее настройках указ" +
    "ать параметры подключения.\nПодробнее см. вики-статью:";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.labelPort);
            this.flowLayoutPanel1.Controls.Add(this.port);
            this.flowLayoutPanel1.Controls.Add(this.label_badPort);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 107);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(389, 39);
            this.flowLayoutPanel1.TabIndex = 5;
            // 
            // labelPort
            // 
            this.labelPort.Location = new System.Drawing.Point(0, 5);
            this.labelPort.Margin = new System.Windows.Forms.Padding(0, 5, 3, 0);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(330, 18);
            this.labelPort.TabIndex = 0;
            this.labelPort.Text = "Порт веб-сервиса «ST - Репликации»:";
            // 
            // port
            // 
            this.port.Location = new System.Drawing.Point(336, 3);
            this.port.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.port.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.port.Name = "port";
            this.port.Size = new System.Drawing.Size(50, 20);
            this.port.TabIndex = 1;
            this.port.Tag = "";
            this.port.Value = new decimal(new int[] {
            8081,
            0,
            0,
            0});
            this.port.ValueChanged += new System.EventHandler(this.port_ValueChanged);
            this.port.KeyUp += new System.Windows.Forms.KeyEventHandler(this.port_KeyUp);
            // 
            // label_badPort
            // 
            this.label_badPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_badPort.AutoSize = true;
            this.label_badPort.ForeColor = System.Drawing.Color.Red;
            this.label_badPort.Location = new System.Drawing.Point(0, 26);
            this.label_badPort.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.label_badPort.Name = "label_badPort";
            this.label_badPort.Size = new System.Drawing.Size(222, 13);
            this.label_badPort.TabIndex = 2;
            this.label_badPort.Text = "Данный порт не может быть использован";
            this.label_badPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label_badPort.Visible = false;
            // 
            // linkWiki
            // 
            this.linkWiki.AutoSize = true;
            this.linkWiki.Location = new System.Drawing.Point(3, 207);
            this.linkWiki.Name = "linkWiki";
            this.linkWiki.Size = new System.Drawing.Size(230, 13);
            this.linkWiki.TabIndex = 1;
            this.linkWiki.TabStop = true;
            this.linkWiki.Text = "ST - Мобильная Торговля. Обмен данными.";
            this.linkWiki.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkWiki_LinkClicked);
            // 
            // FinishControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FinishControl";
            this.Size = new System.Drawing.Size(400, 380);
            this.Load += new System.EventHandler(this.FinishControl_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HTTPSPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.HTTPPort)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.port)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label finish_text2;
        private System.Windows.Forms.RichTextBox finish_text1;
        private System.Windows.Forms.RichTextBox richTB_AccountText;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.NumericUpDown port;
        private System.Windows.Forms.Label label_badPort;
        private System.Windows.Forms.LinkLabel linkWiki;
        private System.Windows.Forms.Label labelHTTP;
        private System.Windows.Forms.Label labelHTTPS;
        private System.Windows.Forms.Label labelHTTPProxy;
        private System.Windows.Forms.TextBox HTTP;
        private System.Windows.Forms.TextBox HTTPS;
        private System.Windows.Forms.TextBox HTTPProxy;
        private System.Windows.Forms.NumericUpDown HTTPPort;
        private System.Windows.Forms.NumericUpDown HTTPSPort;
        private System.Windows.Forms.Panel panel1;
    }
}
