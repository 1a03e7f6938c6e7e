namespace UI.Controls
{
    partial class NodeListControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.clbNodes = new System.Windows.Forms.DataGridView();
            this.bindingSourceNodes = new System.Windows.Forms.BindingSource(this.components);
            this.rbtnSkip = new System.Windows.Forms.RadioButton();
            this.rbtnСonfigureSetting = new System.Windows.Forms.RadioButton();
            this.btnSyncSettings = new System.Windows.Forms.Button();
            this.btnCheckAll = new System.Windows.Forms.Button();
            this.btnUnCheckAll = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.ColumnCh = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnNumberDistr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnDistrName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCutedPath = new System.Windows.Forms.DataGridViewLinkColumn();
            ((System.ComponentModel.ISupportInitialize)(this.clbNodes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceNodes)).BeginInit();
            this.SuspendLayout();
            // 
            // clbNodes
            // 
            this.clbNodes.AllowUserToAddRows = false;
            this.clbNodes.AutoGenerateColumns = false;
            this.clbNodes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnCh,
            this.ColumnNumberDistr,
            this.ColumnDistrName,
            this.ColumnCutedPath});
            this.clbNodes.DataSource = this.bindingSourceNodes;
            this.clbNodes.Enabled = false;
            this.clbNodes.Location = new System.Drawing.Point(3, 78);
            this.clbNodes.MultiSelect = false;
            this.clbNodes.Name = "clbNodes";
            this.clbNodes.RowHeadersVisible = false;
            this.clbNodes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.clbNodes.Size = new System.Drawing.Size(395, 309);
            this.clbNodes.TabIndex = 7;
            this.clbNodes.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.clbNodes_CellContentClick);
            this.clbNodes.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.clbNodes_CellContentDoubleClick);
            // 
            // rbtnSkip
            // 
            this.rbtnSkip.AutoSize = true;
            this.rbtnSkip.Checked = true;
            this.rbtnSkip.Location = new System.Drawing.Point(3, 3);
            this.rbtnSkip.Name = "rbtnSkip";
            this.rbtnSkip.Size = new System.Drawing.Size(84, 17);
            this.rbtnSkip.TabIndex = 8;
            this.rbtnSkip.TabStop = true;
            this.rbtnSkip.Text = "Пропустить";
            this.rbtnSkip.UseVisualStyleBackColor = true;
            this.rbtnSkip.CheckedChanged += new System.EventHandler(this.rbtnSkip_CheckedChanged);
            // 
            // rbtnСonfigureSetting
            // 
            this.rbtnСonfigureSetting.AutoSize = true;
            this.rbtnСonfigureSetting.Location = new System.Drawing.Point(3, 26);
            this.rbtnСonfigureSetting.Name = "rbtnСonfigureSetting";
            this.rbtnСonfigureSetting.Size = new System.Drawing.Size(183, 17);
            this.rbtnСonfigureSetting.TabIndex = 9;
            this.rbtnСonfigureSetting.TabStop = true;
            this.rbtnСonfigureSetting.Text = "Настроить параметры вручную";
            this.rbtnСonfigureSetting.UseVisualStyleBackColor = true;
            this.rbtnСonfigureSetting.CheckedChanged += new System.EventHandler(this.rbtnСonfigureSetting_CheckedChanged);
            // 
            // btnSyncSettings
            // 
            this.btnSyncSettings.Location = new System.Drawing.Point(3, 393);
            this.btnSyncSettings.Name = "btnSyncSettings";
            this.btnSyncSettings.Size = new System.Drawing.Size(146, 23);
            this.btnSyncSettings.TabIndex = 12;
            this.btnSyncSettings.Text = "Настроить";
            this.btnSyncSettings.UseVisualStyleBackColor = true;
            this.btnSyncSettings.Click += new System.EventHandler(this.btnSyncSettings_Click);
            // 
            // btnCheckAll
            // 
            this.btnCheckAll.Location = new System.Drawing.Point(3, 49);
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.Size = new System.Drawing.Size(84, 23);
            this.btnCheckAll.TabIndex = 13;
            this.btnCheckAll.Text = "Выбрать все";
            this.btnCheckAll.UseVisualStyleBackColor = true;
            this.btnCheckAll.Click += new System.EventHandler(this.btnCheckAll_Click);
            // 
            // btnUnCheckAll
            // 
            this.btnUnCheckAll.Location = new System.Drawing.Point(93, 49);
            this.btnUnCheckAll.Name = "btnUnCheckAll";
            this.btnUnCheckAll.Size = new System.Drawing.Size(84, 23);
            this.btnUnCheckAll.TabIndex = 14;
            this.btnUnCheckAll.Text = "Убрать все";
            this.btnUnCheckAll.UseVisualStyleBackColor = true;
            this.btnUnCheckAll.Click += new System.EventHandler(this.btnUnCheckAll_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblMessage.ForeColor = System.Drawing.Color.Red;
            this.lblMessage.Location = new System.Drawing.Point(90, 203);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(225, 13);
            this.lblMessage.TabIndex = 15;
            this.lblMessage.Text = "Ошибка подключения к базе данных";
            this.lblMessage.Visible = false;
            // 
            // ColumnCh
            // 
            this.ColumnCh.DataPropertyName = "Checked";
            this.ColumnCh.HeaderText = "Выбрать";
            this.ColumnCh.Name = "ColumnCh";
            this.ColumnCh.Width = 60;
            // 
            // ColumnNumberDistr
            // 
            this.ColumnNumberDistr.DataPropertyName = "Id";
            this.ColumnNumberDistr.HeaderText = "Нода";
            this.ColumnNumberDistr.Name = "ColumnNumberDistr";
            this.ColumnNumberDistr.ReadOnly = true;
            this.ColumnNumberDistr.Width = 60;
            // 
            // ColumnDistrName
            // 
            this.ColumnDistrName.DataPropertyName = "Name";
            this.ColumnDistrName.HeaderText = "Дистрибютор";
            this.ColumnDistrName.Name = "ColumnDistrName";
            this.ColumnDistrName.ReadOnly = true;
            this.ColumnDistrName.Width = 150;
            // 
            // ColumnCutedPath
            // 
            this.ColumnCutedPath.HeaderText = "Путь";
            this.ColumnCutedPath.Name = "ColumnCutedPath";
            this.ColumnCutedPath.ReadOnly = true;
            this.ColumnCutedPath.Width = 200;
            // 
            // NodeListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnUnCheckAll);
            this.Controls.Add(this.btnCheckAll);
            this.Controls.Add(this.btnSyncSettings);
            this.Controls.Add(this.rbtnСonfigureSetting);
            this.Controls.Add(this.rbtnSkip);
            this.Controls.Add(this.clbNodes);
            this.Name = "NodeListControl";
            this.Size = new System.Drawing.Size(401, 419);
            this.Load += new System.EventHandler(this.NodeListControl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.NodeListControl_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.clbNodes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceNodes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.DataGridView clbNodes;
        private System.Windows.Forms.RadioButton rbtnSkip;
        private System.Windows.Forms.RadioButton rbtnСonfigureSetting;
        private System.Windows.Forms.Button btnSyncSettings;
        private System.Windows.Forms.Button btnCheckAll;
        private System.Windows.Forms.Button btnUnCheckAll;
        private System.Windows.Forms.BindingSource bindingSourceNodes;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnCh;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnNumberDistr;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDistrName;
        private System.Windows.Forms.DataGridViewLinkColumn ColumnCutedPath;
    }
}
