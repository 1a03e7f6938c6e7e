using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UI.Forms
{
    partial class ScheduleSettingsRulesForm
    {
        private IContainer components;

        private Label lblImportRefs;
        private Label lblImportRegisters;
        private ComboBox cmbImportRefs;
        private ComboBox cmbImportRegisters;
        private Label lblImportRests;
        private ComboBox cmbImportRests;
        private ComboBox cmbImportDebts;
        private Label lblImportDebts;
        private ComboBox cmbImportDocs;
        private Label lblImportDocs;
        private ComboBox cmbExportRefs;
        private Label lblExportRefs;
        private ComboBox cmbExportRegisters;
        private Label lblExportRegisters;
        private ComboBox cmbExportDocs;
        private Label label1;
        private Button BtnCancel;
        private Button BtnOk;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ScheduleSettingsRulesForm));
            lblImportRefs = new Label();
            lblImportRegisters = new Label();
            cmbImportRefs = new ComboBox();
            cmbImportRegisters = new ComboBox();
            lblImportRests = new Label();
            cmbImportRests = new ComboBox();
            cmbImportDebts = new ComboBox();
            lblImportDebts = new Label();
            cmbImportDocs = new ComboBox();
            lblImportDocs = new Label();
            cmbExportRefs = new ComboBox();
            lblExportRefs = new Label();
            cmbExportRegisters = new ComboBox();
            lblExportRegisters = new Label();
            cmbExportDocs = new ComboBox();
            label1 = new Label();
            BtnCancel = new Button();
            BtnOk = new Button();
            SuspendLayout();
            // 
            // lblImportRefs
            // 
            lblImportRefs.AutoSize = true;
            lblImportRefs.Location = new Point(47, 9);
            lblImportRefs.Name = "lblImportRefs";
            lblImportRefs.Size = new Size(61, 13);
            lblImportRefs.TabIndex = 0;
            lblImportRefs.Text = "ImportRefs:";
            // 
            // lblImportRegisters
            // 
            lblImportRegisters.AutoSize = true;
            lblImportRegisters.Location = new Point(25, 37);
            lblImportRegisters.Name = "lblImportRegisters";
            lblImportRegisters.Size = new Size(83, 13);
            lblImportRegisters.TabIndex = 1;
            lblImportRegisters.Text = "ImportRegisters:";
            // 
            // cmbImportRefs
            // 
            cmbImportRefs.FormattingEnabled = true;
            cmbImportRefs.Location = new Point(114, 6);
            cmbImportRefs.Name = "cmbImportRefs";
            cmbImportRefs.Size = new Size(351, 21);
            cmbImportRefs.TabIndex = 2;
            cmbImportRefs.SelectedValueChanged += new EventHandler(cmbImportRefs_SelectedValueChanged);
            // 
            // cmbImportRegisters
            // 
            cmbImportRegisters.FormattingEnabled = true;
            cmbImportRegisters.Location = new Point(114, 34);
            cmbImportRegisters.Name = "cmbImportRegisters";
            cmbImportRegisters.Size = new Size(351, 21);
            cmbImportRegisters.TabIndex = 3;
            cmbImportRegisters.SelectedValueChanged += new EventHandler(cmbImportRegisters_SelectedValueChanged);
            // 
            // lblImportRests
            // 
            lblImportRests.AutoSize = true;
            lblImportRests.Location = new Point(42, 64);
            lblImportRests.Name = "lblImportRests";
            lblImportRests.Size = new Size(66, 13);
            lblImportRests.TabIndex = 4;
            lblImportRests.Text = "ImportRests:";
            // 
            // cmbImportRests
            // 
            cmbImportRests.FormattingEnabled = true;
            cmbImportRests.Location = new Point(114, 61);
            cmbImportRests.Name = "cmbImportRests";
            cmbImportRests.Size = new Size(351, 21);
            cmbImportRests.TabIndex = 5;
            cmbImportRests.SelectedValueChanged += new EventHandler(cmbImportRests_SelectedValueChanged);
            // 
            // cmbImportDebts
            // 
            cmbImportDebts.FormattingEnabled = true;
            cmbImportDebts.Location = new Point(114, 88);
            cmbImportDebts.Name = "cmbImportDebts";
            cmbImportDebts.Size = new Size(351, 21);
            cmbImportDebts.TabIndex = 7;
            cmbImportDebts.SelectedValueChanged += new EventHandler(cmbImportDebts_SelectedValueChanged);
            // 
            // lblImportDebts
            // 
            lblImportDebts.AutoSize = true;
            lblImportDebts.Location = new Point(41, 91);
            lblImportDebts.Name = "lblImportDebts";
            lblImportDebts.Size = new Size(67, 13);
            lblImportDebts.TabIndex = 6;
            lblImportDebts.Text = "ImportDebts:";
            // 
            // cmbImportDocs
            // 
            cmbImportDocs.FormattingEnabled = true;
            cmbImportDocs.Location = new Point(114, 115);
            cmbImportDocs.Name = "cmbImportDocs";
            cmbImportDocs.Size = new Size(351, 21);
            cmbImportDocs.TabIndex = 9;
            cmbImportDocs.SelectedValueChanged += new EventHandler(cmbImportDocs_SelectedValueChanged);
            // 
            // lblImportDocs
            // 
            lblImportDocs.AutoSize = true;
            lblImportDocs.Location = new Point(44, 118);
            lblImportDocs.Name = "lblImportDocs";
            lblImportDocs.Size = new Size(64, 13);
            lblImportDocs.TabIndex = 8;
            lblImportDocs.Text = "ImportDocs:";
            // 
            // cmbExportRefs
            // 
            cmbExportRefs.FormattingEnabled = true;
            cmbExportRefs.Location = new Point(114, 142);
            cmbExportRefs.Name = "cmbExportRefs";
            cmbExportRefs.Size = new Size(351, 21);
            cmbExportRefs.TabIndex = 11;
            cmbExportRefs.SelectedValueChanged += new EventHandler(cmbExportRefs_SelectedValueChanged);
            // 
            // lblExportRefs
            // 
            lblExportRefs.AutoSize = true;
            lblExportRefs.Location = new Point(46, 145);
            lblExportRefs.Name = "lblExportRefs";
            lblExportRefs.Size = new Size(62, 13);
            lblExportRefs.TabIndex = 10;
            lblExportRefs.Text = "ExportRefs:";
            // 
            // cmbExportRegisters
            // 
            cmbExportRegisters.FormattingEnabled = true;
            cmbExportRegisters.Location = new Point(114, 169);
            cmbExportRegisters.Name = "cmbExportRegisters";
            cmbExportRegisters.Size = new Size(351, 21);
            cmbExportRegisters.TabIndex = 13;
            cmbExportRegisters.SelectedValueChanged += new EventHandler(cmbExportRegisters_SelectedValueChanged);
            // 
            // lblExportRegisters
            // 
            lblExportRegisters.AutoSize = true;
            lblExportRegisters.Location = new Point(24, 172);
            lblExportRegisters.Name = "lblExportRegisters";
            lblExportRegisters.Size = new Size(84, 13);
            lblExportRegisters.TabIndex = 12;
            lblExportRegisters.Text = "ExportRegisters:";
            // 
            // cmbExportDocs
            // 
            cmbExportDocs.FormattingEnabled = true;
            cmbExportDocs.Location = new Point(114, 196);
            cmbExportDocs.Name = "cmbExportDocs";
            cmbExportDocs.Size = new Size(351, 21);
            cmbExportDocs.TabIndex = 15;
            cmbExportDocs.SelectedValueChanged += new EventHandler(cmbExportDocs_SelectedValueChanged);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(43, 199);
            label1.Name = "label1";
            label1.Size = new Size(65, 13);
            label1.TabIndex = 14;
            label1.Text = "ExportDocs:";
            // 
            // BtnCancel
            // 
            BtnCancel.DialogResult = DialogResult.Cancel;
            BtnCancel.Location = new Point(390, 243);
            BtnCancel.Name = "BtnCancel";
            BtnCancel.Size = new Size(75, 23);
            BtnCancel.TabIndex = 17;
            BtnCancel.Text = "Отмена";
            BtnCancel.UseVisualStyleBackColor = true;
            BtnCancel.Click += new EventHandler(BtnCancel_Click);
            // 
            // BtnOk
            // 
            BtnOk.Location = new Point(309, 243);
            BtnOk.Name = "BtnOk";
            BtnOk.Size = new Size(75, 23);
            BtnOk.TabIndex = 16;
            BtnOk.Text = "Принять";
            BtnOk.UseVisualStyleBackColor = true;
            BtnOk.Click += new EventHandler(BtnOk_Click);
            // 
            // ScheduleSettingsRulesForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(477, 278);
            Controls.Add(BtnCancel);
            Controls.Add(BtnOk);
            Controls.Add(cmbExportDocs);
            Controls.Add(label1);
            Controls.Add(cmbExportRegisters);
            Controls.Add(lblExportRegisters);
            Controls.Add(cmbExportRefs);
            Controls.Add(lblExportRefs);
            Controls.Add(cmbImportDocs);
            Controls.Add(lblImportDocs);
            Controls.Add(cmbImportDebts);
            Controls.Add(lblImportDebts);
            Controls.Add(cmbImportRests);
            Controls.Add(lblImportRests);
            Controls.Add(cmbImportRegisters);
            Controls.Add(cmbImportRefs);
            Controls.Add(lblImportRegisters);
            Controls.Add(lblImportRefs);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ScheduleSettingsRulesForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Выбор настроек правил для мониторинга";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
