namespace UI.Controls
{
    partial class InstallProgressControl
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
            this.lstProgres = new System.Windows.Forms.ListBox();
            this.barProgress = new System.Windows.Forms.ProgressBar();
            this.lblDetectedVersion = new System.Windows.Forms.Label();
            this.chkBackup = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lstProgres
            // 
            this.lstProgres.FormattingEnabled = true;
            this.lstProgres.Location = new System.Drawing.Point(3, 66);
            this.lstProgres.Name = "lstProgres";
            this.lstProgres.Size = new System.Drawing.Size(376, 277);
            this.lstProgres.TabIndex = 0;
            // 
            // barProgress
            // 
            this.barProgress.Location = new System.Drawing.Point(3, 37);
            this.barProgress.Name = "barProgress";
            this.barProgress.Size = new System.Drawing.Size(376, 23);
            this.barProgress.TabIndex = 1;
            // 
            // lblDetectedVersion
            // 
            this.lblDetectedVersion.Location = new System.Drawing.Point(3, 4);
            this.lblDetectedVersion.Name = "lblDetectedVersion";
            this.lblDetectedVersion.Size = new System.Drawing.Size(350, 30);
            this.lblDetectedVersion.TabIndex = 2;
            this.lblDetectedVersion.Text = "label1";
            this.lblDetectedVersion.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // chkBackup
            // 
            this.chkBackup.AutoSize = true;
            this.chkBackup.Location = new System.Drawing.Point(6, 349);
            this.chkBackup.Name = "chkBackup";
            this.chkBackup.Size = new System.Drawing.Size(81, 17);
            this.chkBackup.TabIndex = 3;
            this.chkBackup.Text = "chkBackup";
            this.chkBackup.UseVisualStyleBackColor = true;
            // 
            // InstallProgressControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkBackup);
            this.Controls.Add(this.lblDetectedVersion);
            this.Controls.Add(this.barProgress);
            this.Controls.Add(this.lstProgres);
            this.Name = "InstallProgressControl";
            this.Size = new System.Drawing.Size(400, 380);
            this.Load += new System.EventHandler(this.InstallProgressControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListBox lstProgres;
        private System.Windows.Forms.ProgressBar barProgress;
        private System.Windows.Forms.Label lblDetectedVersion;
        private System.Windows.Forms.CheckBox chkBackup;
    }
}
