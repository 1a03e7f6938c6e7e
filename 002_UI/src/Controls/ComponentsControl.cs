/*
 * A wizard page that lists the components to be installed and fills version numbers into its
 * header labels when it loads. The first header takes its version from the wizard's found product.
 * The second header takes its version from the file version of sde2_setup.exe, which sits next to
 * the running assembly, and falls back to a fixed string if that file yields nothing. The second
 * pair of labels is hidden outside the Direct and DemoDirect steps unless MT2Chicago is true.
 * Painting resets the Next caption and shows Back.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace UI.Controls
{
    public class ComponentsControl : WizardPage
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelToInstall;
        private Label labelHeaderRepl;
        private Label labelHeaderDEX;
        private Label labelDEX;

        public ComponentsControl(IWizardControl control) : base(control)
        {
            InitializeComponent();
        }

        public override string NavigationName
        {
            get
            {
                return "Компоненты";
            }
        }

        private void ComponentsControl_Load(object sender, EventArgs e)
        {
            // The catch swallows any exception in the FoundProduct/CurVersion chain. The
            // placeholder is then replaced with an empty string.
            string repl_version = "";
            try
            {
                repl_version = _wizard.FoundProduct.CurVersion.ToString();
            }
            catch { }
            labelHeaderRepl.Text = labelHeaderRepl.Text.Replace("%repl_version%", repl_version);

            // In other step types the DEX labels stay only when MT2Chicago has a value and it is
            // true. Null or false hides them and skips the file version lookup.
            if (_wizard.CurrentStepType != StepType.Direct && _wizard.CurrentStepType != StepType.DemoDirect)
            {
                if (!(_wizard as SetupWizard).MT2Chicago.HasValue || !(_wizard as SetupWizard).MT2Chicago.Value)
                {
                    this.labelDEX.Visible = this.labelHeaderDEX.Visible = false;
                    return;
                }
            }

            this.labelDEX.Visible = this.labelHeaderDEX.Visible = true;

            string dex_version = "";
            try
            {
                // A missing file or any other failure is swallowed and leaves dex_version empty.
                dex_version = FileVersionInfo.GetVersionInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "sde2_setup.exe")).FileVersion;
            }
            catch { }
            // A null or empty FileVersion falls back to the fixed literal.
            labelHeaderDEX.Text = labelHeaderDEX.Text.Replace("%dex_version%", string.IsNullOrEmpty(dex_version) ? "2.2.1.149" : dex_version);
        }

        /// <summary>
        /// The handler runs on every repaint, so these button settings are applied again each time
        /// the page draws.
        /// </summary>
        private void ComponentsControl_Paint(object sender, PaintEventArgs e)
        {
            _wizard.Next.Text = "Далее";
            _wizard.Back.Visible = true;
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
            this.labelDEX = new System.Windows.Forms.Label();
            this.labelHeaderDEX = new System.Windows.Forms.Label();
            this.labelHeaderRepl = new System.Windows.Forms.Label();
            this.labelToInstall = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelDEX
            // 
            this.labelDEX.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelDEX.Location = new System.Drawing.Point(20, 108);
            this.labelDEX.Name = "labelDEX";
            this.labelDEX.Size = new System.Drawing.Size(362, 78);
            this.labelDEX.TabIndex = 3;
            this.labelDEX.Text = "Обеспечивает обмен данными между мобильными устройствами и папкой обмена.";
            // 
            // labelHeaderDEX
            // 
            this.labelHeaderDEX.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelHeaderDEX.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.labelHeaderDEX.Location = new System.Drawing.Point(20, 82);
            this.labelHeaderDEX.Name = "labelHeaderDEX";
            this.labelHeaderDEX.Size = new System.Drawing.Size(380, 26);
            this.labelHeaderDEX.TabIndex = 2;
            this.labelHeaderDEX.Text = "«ST - Служба обмена данными» %dex_version%";
            // 
            // labelHeaderRepl
            // 
            this.labelHeaderRepl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelHeaderRepl.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.labelHeaderRepl.Location = new System.Drawing.Point(20, 57);
            this.labelHeaderRepl.Name = "labelHeaderRepl";
            this.labelHeaderRepl.Size = new System.Drawing.Size(362, 25);
            this.labelHeaderRepl.TabIndex = 1;
            this.labelHeaderRepl.Text = "«ST - Репликация» %repl_version%";
            // 
            // labelToInstall
            // 
            this.labelToInstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelToInstall.Location = new System.Drawing.Point(20, 11);
            this.labelToInstall.Name = "labelToInstall";
            this.labelToInstall.Size = new System.Drawing.Size(362, 46);
            this.labelToInstall.TabIndex = 0;
            this.labelToInstall.Text = "Будут установлены следующие компоненты обмена данными:";
            // 
            // ComponentsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelDEX);
            this.Controls.Add(this.labelHeaderDEX);
            this.Controls.Add(this.labelHeaderRepl);
            this.Controls.Add(this.labelToInstall);
            this.Name = "ComponentsControl";
            this.Size = new System.Drawing.Size(400, 380);
            this.Load += new System.EventHandler(this.ComponentsControl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ComponentsControl_Paint);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
