namespace UI.Controls
{
  partial class NavigationControl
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
      this.tblNavigation = new System.Windows.Forms.TableLayoutPanel();
      this.SuspendLayout();
      // 
      // tblNavigation
      // 
      this.tblNavigation.ColumnCount = 2;
      this.tblNavigation.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
      this.tblNavigation.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tblNavigation.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tblNavigation.Location = new System.Drawing.Point(0, 0);
      this.tblNavigation.Margin = new System.Windows.Forms.Padding(5);
      this.tblNavigation.Name = "tblNavigation";
      this.tblNavigation.RowCount = 1;
      this.tblNavigation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tblNavigation.Size = new System.Drawing.Size(220, 360);
      this.tblNavigation.TabIndex = 4;
      // 
      // NavigationControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tblNavigation);
      this.Name = "NavigationControl";
      this.Size = new System.Drawing.Size(220, 360);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel tblNavigation;
  }
}
