/*
 * A wizard page where the user picks a usage profile for the install and can optionally point to
 * an existing copy whose settings files preset that choice. Init arms the page by setting a
 * restore flag and subscribing the Next and Back handlers. The first Paint after Init copies the
 * wizard's saved step type and flags back into the radio buttons and checkboxes. The change
 * handlers keep the enabled states and the description label in step with the controls. Next
 * writes the selection into SetupWizard and removes both handlers, but only if a profile is
 * chosen. Back also removes them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
using OBMETRO.SharedInterfaces.Realization;
using System.IO;
using System.Linq;

namespace UI.Controls
{
    public class ProfileControl : WizardPage
    {
        public override string NavigationName
        {
            get { return "Профиль использования"; }
        }

        /// <summary>
        /// Kept as a field so the folder last chosen is still selected when the dialog is opened
        /// again.
        /// </summary>
        FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

        /// <summary>
        /// Both constants are matched as exact text: the description logic checks for _copyDescr
        /// and strips it again, so changing one string changes only what is shown.
        /// </summary>
        const string _coDescr = "Серверная часть ПО.";
        const string _copyDescr = "Профиль будет определен из указанной копии ПО, но при необходимости его можно изменить.";

        /// <summary>
        /// Starts at MinValue, so the first edit is always more than 5 seconds after the "previous"
        /// one and is checked at once.
        /// </summary>
        DateTime lastTextChange = DateTime.MinValue;

        /// <summary>
        /// Set by Init and cleared by the first Paint, so saved wizard state is restored only once
        /// per visit to the page.
        /// </summary>
        bool restoreState;

        private IContainer components;
        private RadioButton radioCO;
        private RadioButton radioDirect;
        private RadioButton radioDistr;
        private CheckBox checkAS2Chicago;
        private CheckBox checkMT2Chicago;
        private CheckBox checkSTTransport;
        private GroupBox groupBox1;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label lblDescription;
        private CheckBox checkDirectDemo;
        private Button buttonBrowse;
        private TextBox Path;
        private FlowLayoutPanel flowLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckBox allowSettingsCopy;


        public ProfileControl(IWizardControl control)
            : base(control)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handlers subscribed here remove themselves on Back or on a valid Next, so running
        /// Init on a later visit leaves one subscription each.
        /// </summary>
        public override void Init()
        {
            base.Init();
            restoreState = true;
            _wizard.NextClick += new EventHandler(ProfileControl_Next_Click);
            _wizard.BackClick += new EventHandler(_wizard_BackClick);
        }

        private void _wizard_BackClick(object sender, EventArgs e)
        {
            // Back goes to copy removal only when SetupWizard reports an installed replication
            // copy; otherwise it goes to the More step.
            _wizard.CurrentAction = (_wizard as SetupWizard).InstalledSomeRepl ? SetupActions.RemoveCopySelect : SetupActions.More;
            // Removing a freshly built delegate works because delegates compare equal when target
            // and method match.
            _wizard.NextClick -= new EventHandler(ProfileControl_Next_Click);
            _wizard.BackClick -= new EventHandler(_wizard_BackClick);
        }

        /// <summary>
        /// Restores the radio and checkbox state from the wizard on the first repaint after Init.
        /// Setting Checked to its current value raises no event.
        /// </summary>
        private void ProfileControl_Paint(object sender, PaintEventArgs e)
        {
            _wizard.Back.Visible = true;
            // The flag is copied and cleared before the checks, so later repaints, such as after
            // resizing, never overwrite what the user has since changed.
            bool restore = restoreState;
            restoreState = false;
            if (restore && _wizard.CurrentStepType == StepType.ReplicationCO)
            {
                radioCO.Checked = true;

                if ((_wizard as SetupWizard).AS2Chicago == true)
                    checkAS2Chicago.Checked = true;

                if ((_wizard as SetupWizard).MT2Chicago == true)
                    checkMT2Chicago.Checked = true;

                if ((_wizard as SetupWizard).STTransport == true)
                    checkSTTransport.Checked = true;
            }
            else if (restore && _wizard.CurrentStepType == StepType.Direct)
            {
                radioDirect.Checked = true;
            }
            else if (restore && _wizard.CurrentStepType == StepType.DemoDirect)
            {
                radioDirect.Checked = true;
                checkDirectDemo.Checked = true;
            }
            else if (restore && _wizard.CurrentStepType == StepType.ReplicationDistr)
                radioDistr.Checked = true;

            // Разрешаем кнопку "далее"
            (_wizard as SetupWizard).Next.Enabled = true;
        }

        /// <summary>
        /// Only the ReplicationCO profile takes the three checkbox values. Every other profile
        /// clears all three flags. For example, Direct with the demo box checked stores
        /// StepType.DemoDirect and sets all flags to false.
        /// </summary>
        private void ProfileControl_Next_Click(object sender, EventArgs e)
        {
            if (radioCO.Checked)
            {
                (_wizard as SetupWizard).MT2Chicago = checkMT2Chicago.Checked;

                (_wizard as SetupWizard).STTransport = checkSTTransport.Checked;

                (_wizard as SetupWizard).AS2Chicago = checkAS2Chicago.Checked;

                _wizard.CurrentStepType = StepType.ReplicationCO;
            }
            else if (radioDirect.Checked && !checkDirectDemo.Checked)
            {
                (_wizard as SetupWizard).MT2Chicago = false;

                (_wizard as SetupWizard).STTransport = false;

                (_wizard as SetupWizard).AS2Chicago = false;

                _wizard.CurrentStepType = StepType.Direct;
            }
            else if (radioDirect.Checked && checkDirectDemo.Checked)
            {
                (_wizard as SetupWizard).MT2Chicago = false;

                (_wizard as SetupWizard).STTransport = false;

                (_wizard as SetupWizard).AS2Chicago = false;

                _wizard.CurrentStepType = StepType.DemoDirect;
            }
            else if (radioDistr.Checked)
            {
                (_wizard as SetupWizard).MT2Chicago = false;

                (_wizard as SetupWizard).STTransport = false;

                (_wizard as SetupWizard).AS2Chicago = false;

                _wizard.CurrentStepType = StepType.ReplicationDistr;
            }
            else
            {
                // Returning here skips the unsubscription, so the handlers stay attached and the
                // next click runs this check again.
                MessageBox.Show("Пожалуйста, выберите профиль использования ПО.");
                return;
            }

            _wizard.NextClick -= new EventHandler(ProfileControl_Next_Click);
            _wizard.BackClick -= new EventHandler(_wizard_BackClick);
        }

        /// <summary>
        /// Shared by all three radios, so it also runs for the radio being unchecked. It reads
        /// every radio's current state rather than the sender, which gives the same result on each
        /// call.
        /// </summary>
        private void radio_CheckedChanged(object sender, EventArgs e)
        {
            checkMT2Chicago.Enabled = checkAS2Chicago.Enabled = checkSTTransport.Enabled = radioCO.Checked;

            // Next is enabled only while some profile is selected.
            _wizard.Next.Enabled = radioCO.Checked || radioDirect.Checked || radioDistr.Checked;

            if (radioCO.Checked || radioDistr.Checked)
            {
                checkDirectDemo.Enabled = false;

                if (radioCO.Checked)
                    co_CheckedChanged(null, null);
                else
                    lblDescription.Text = "Клиентская часть ПО, устанавливаемая на площадке у дистрибьютора.";
            }
            else if (radioDirect.Checked)
            {
                checkDirectDemo.Enabled = true;
                checkDirectDemo_CheckedChanged(null, null);
            }

            // Each branch above may overwrite the label, so the settings-copy sentence is added
            // again at the end.
            allowSettingsCopy_CheckedChanged(null, null);
        }



        /// <summary>
        /// Hides the replication choices and leaves Direct as the only visible profile. It then
        /// moves Direct and its demo checkbox to the hidden controls' places.
        /// </summary>
        private void ProfileControl_Load(object sender, EventArgs e)
        {
            radioCO.Visible = checkAS2Chicago.Visible = checkMT2Chicago.Visible = checkSTTransport.Visible = radioDistr.Visible = false;

            // This raises radio_CheckedChanged, which enables the demo checkbox and sets the
            // description text.
            radioDirect.Checked = true;
            radioDirect.Location = new Point(radioCO.Location.X, radioCO.Location.Y);
            checkDirectDemo.Location = new Point(checkMT2Chicago.Location.X, checkMT2Chicago.Location.Y);
        }

        /// <summary>
        /// Changes the text only while Direct is selected. If another profile is selected, only the
        /// copy suffix is updated.
        /// </summary>
        private void checkDirectDemo_CheckedChanged(object sender, EventArgs e)
        {
            if (radioDirect.Checked)
            {
                if (checkDirectDemo.Checked)
                    lblDescription.Text = "Для подключения к базе данных 1С из поставки демокомплекса. Позволяет работать с 3 маршрутами торговых представителей. Не требует лицензии.";
                else
                    lblDescription.Text = "Для подключения к базе данных 1С, установленной на предприятии. Позволяет работать без ограничений. Необходимо приобретение лицензии.";
            }

            allowSettingsCopy_CheckedChanged(null, null);
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // A typed path seeds the dialog only if it names an existing folder.
            if (Directory.Exists(Path.Text))
                folderBrowserDialog.SelectedPath = Path.Text;

            folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;


            // Path.Text is assigned only when the chosen folder differs, which triggers the
            // validation in Path_TextChanged.
            if (FolderBrowserLauncher.ShowFolderBrowser(folderBrowserDialog, this) == DialogResult.OK &&
                folderBrowserDialog.SelectedPath != Path.Text)
                Path.Text = folderBrowserDialog.SelectedPath;
        }

        /// <summary>
        /// A change made more than 5 seconds after the previous one is checked straight away, such
        /// as a folder picked with the browse button. A change made within 5 seconds is not
        /// checked, and the timestamp moves on either way.
        /// </summary>
        private void Path_TextChanged(object sender, EventArgs e)
        {
            // Производим проверку папки только если был перерыв, т.е. пользователь не печатает
            if ((DateTime.Now - lastTextChange).TotalSeconds > 5 && !string.IsNullOrEmpty(Path.Text))
            {
                // Не найдены config
                if (
                    !Directory.Exists(Path.Text) ||
                    !File.Exists(System.IO.Path.Combine(Path.Text, "cyrobex.dll.config")))
                {
                    // Clearing the text re-enters this handler. Empty text skips the check and
                    // only updates the timestamp.
                    Path.Text = string.Empty;
                    MessageBox.Show("Не найдены конфигурационные файлы Репликации по данному пути.", "Внимание", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
                else
                {
                    // Настройки репликации
                    if (File.Exists(System.IO.Path.Combine(Path.Text, "obmetro_MSSQLTransport.dll.config")))
                    {
                        // Checking radioCO enables the three checkboxes through
                        // radio_CheckedChanged. Setting them below then raises co_CheckedChanged,
                        // which rebuilds the description.
                        radioCO.Checked = true;
                        radioDirect.Checked = radioDistr.Checked = false;

                        try
                        {
                            // The base path must be set before SheduleSettings.Instance is read
                            // below. If setting it fails, each read below may throw and leave its
                            // checkbox false.
                            SheduleSettings.BasePath = _wizard.BasePath = Path.Text;
                        }
                        catch { }


                        try
                        {
                            checkMT2Chicago.Checked = !string.IsNullOrEmpty(SheduleSettings.Instance.BaseAddress);
                        }
                        catch { checkMT2Chicago.Checked = false; }

                        try
                        {
                            // Checked when Synchronization\Config has any subfolder. If that
                            // folder is missing, GetDirectories throws and the checkbox is
                            // cleared.
                            checkAS2Chicago.Checked = Directory.GetDirectories(
                                System.IO.Path.Combine(Path.Text, "Synchronization", "Config")).Any();
                        }
                        catch { checkAS2Chicago.Checked = false; }

                        try
                        {
                            // Checked when either the HTTP or the HTTPS setting is non-empty.
                            checkSTTransport.Checked = !string.IsNullOrEmpty(SheduleSettings.Instance.HTTP) ||
                                                      !string.IsNullOrEmpty(SheduleSettings.Instance.HTTPS);
                        }
                        catch { checkSTTransport.Checked = false; }
                    }
                    // Настройки прямой
                    else if (Directory.Exists(System.IO.Path.Combine(Path.Text, "MT")) &&
                             Directory.GetDirectories(System.IO.Path.Combine(Path.Text, "MT")).Any())
                    {
                        radioDirect.Checked = true;
                        radioCO.Checked = radioDistr.Checked = false;
                    }

                    (_wizard as SetupWizard).CopySettingsPath = Path.Text;
                 
                }
            }

            // Updated on every call, including the call re-entered after the path is cleared.
            lastTextChange = DateTime.Now;
        }

        /// <summary>
        /// Called after every description rebuild. The Contains check keeps the suffix from being
        /// added twice when several handlers run in a row.
        /// </summary>
        private void allowSettingsCopy_CheckedChanged(object sender, EventArgs e)
        {
            Path.Enabled = buttonBrowse.Enabled = allowSettingsCopy.Checked;

            if (allowSettingsCopy.Checked)
            {
                if (!lblDescription.Text.Contains(_copyDescr))
                    lblDescription.Text += Environment.NewLine + _copyDescr;
            }
            else
                lblDescription.Text = lblDescription.Text.Replace(Environment.NewLine + _copyDescr, "");
        }

        /// <summary>
        /// Rebuilds the text from _coDescr and adds one line per checked option. For example, with
        /// the MT3 and ST boxes checked the label has three lines.
        /// </summary>
        private void co_CheckedChanged(object sender, EventArgs e)
        {
            lblDescription.Text = _coDescr;

            if (checkMT2Chicago.Checked)
                lblDescription.Text += System.Environment.NewLine + "Поддерживает сбор информации от «ST - Мобильная Торговля».";

            if (checkAS2Chicago.Checked)
                lblDescription.Text += System.Environment.NewLine + "Обеспечивает сбор информации от дистрибьюторов в центральную БД.";

            if (checkSTTransport.Checked)
                lblDescription.Text += System.Environment.NewLine + "HTTP-сервис для сбора информации от дистрибьюторов по сети.";

            allowSettingsCopy_CheckedChanged(null, null);
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only if it was created. The child controls are released
            // through base.Dispose.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and wires the controls. The settings-copy row (tableLayoutPanel1) starts hidden.
        /// The three replication checkboxes start disabled until radioCO is chosen. The demo
        /// checkbox starts checked but disabled until Direct is selected.
        /// </summary>
        private void InitializeComponent()
        {
            radioCO = new RadioButton();
            radioDirect = new RadioButton();
            radioDistr = new RadioButton();
            checkAS2Chicago = new CheckBox();
            checkMT2Chicago = new CheckBox();
            checkSTTransport = new CheckBox();
            groupBox1 = new GroupBox();
            flowLayoutPanel2 = new FlowLayoutPanel();
            tableLayoutPanel1 = new TableLayoutPanel();
            allowSettingsCopy = new CheckBox();
            Path = new TextBox();
            buttonBrowse = new Button();
            checkDirectDemo = new CheckBox();
            flowLayoutPanel1 = new FlowLayoutPanel();
            lblDescription = new Label();
            groupBox1.SuspendLayout();
            flowLayoutPanel2.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // radioCO
            // 
            radioCO.AutoSize = true;
            radioCO.Location = new Point(3, 54);
            radioCO.Name = "radioCO";
            radioCO.Size = new Size(105, 17);
            radioCO.TabIndex = 1;
            radioCO.TabStop = true;
            radioCO.Text = "Репликация ЦО";
            radioCO.UseVisualStyleBackColor = true;
            radioCO.CheckedChanged += new EventHandler(radio_CheckedChanged);
            // 
            // radioDirect
            // 
            radioDirect.AutoSize = true;
            radioDirect.Location = new Point(3, 146);
            radioDirect.Name = "radioDirect";
            radioDirect.Size = new Size(126, 17);
            radioDirect.TabIndex = 2;
            radioDirect.TabStop = true;
            radioDirect.Text = "Прямая интеграция";
            radioDirect.UseVisualStyleBackColor = true;
            radioDirect.CheckedChanged += new EventHandler(radio_CheckedChanged);
            // 
            // radioDistr
            // 
            radioDistr.AutoSize = true;
            radioDistr.Location = new Point(3, 192);
            radioDistr.Name = "radioDistr";
            radioDistr.Size = new Size(167, 17);
            radioDistr.TabIndex = 3;
            radioDistr.TabStop = true;
            radioDistr.Text = "Репликация дистрибьютора";
            radioDistr.UseVisualStyleBackColor = true;
            radioDistr.CheckedChanged += new EventHandler(radio_CheckedChanged);
            // 
            // checkAS2Chicago
            // 
            checkAS2Chicago.AutoSize = true;
            checkAS2Chicago.Enabled = false;
            checkAS2Chicago.Location = new Point(20, 100);
            checkAS2Chicago.Margin = new Padding(20, 3, 3, 3);
            checkAS2Chicago.Name = "checkAS2Chicago";
            checkAS2Chicago.Size = new Size(187, 17);
            checkAS2Chicago.TabIndex = 4;
            checkAS2Chicago.Text = "настройка обмена УС — Чикаго";
            checkAS2Chicago.UseVisualStyleBackColor = true;
            checkAS2Chicago.CheckedChanged += new EventHandler(co_CheckedChanged);
            // 
            // checkMT2Chicago
            // 
            checkMT2Chicago.AutoSize = true;
            checkMT2Chicago.Enabled = false;
            checkMT2Chicago.Location = new Point(20, 77);
            checkMT2Chicago.Margin = new Padding(20, 3, 3, 3);
            checkMT2Chicago.Name = "checkMT2Chicago";
            checkMT2Chicago.Size = new Size(194, 17);
            checkMT2Chicago.TabIndex = 5;
            checkMT2Chicago.Text = "настройка обмена МТ3 — Чикаго";
            checkMT2Chicago.UseVisualStyleBackColor = true;
            checkMT2Chicago.CheckedChanged += new EventHandler(co_CheckedChanged);
            // 
            // checkSTTransport
            // 
            checkSTTransport.AutoSize = true;
            checkSTTransport.Enabled = false;
            checkSTTransport.Location = new Point(20, 123);
            checkSTTransport.Margin = new Padding(20, 3, 3, 3);
            checkSTTransport.Name = "checkSTTransport";
            checkSTTransport.Size = new Size(152, 17);
            checkSTTransport.TabIndex = 6;
            checkSTTransport.Text = "сервис «ST - Транспорт»";
            checkSTTransport.UseVisualStyleBackColor = true;
            checkSTTransport.CheckedChanged += new EventHandler(co_CheckedChanged);
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(flowLayoutPanel2);
            groupBox1.Location = new Point(16, 20);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(371, 253);
            groupBox1.TabIndex = 7;
            groupBox1.TabStop = false;
            groupBox1.Text = "Выберите профиль использования:";
            // 
            // flowLayoutPanel2
            // 
            flowLayoutPanel2.Controls.Add(tableLayoutPanel1);
            flowLayoutPanel2.Controls.Add(radioCO);
            flowLayoutPanel2.Controls.Add(checkMT2Chicago);
            flowLayoutPanel2.Controls.Add(checkAS2Chicago);
            flowLayoutPanel2.Controls.Add(checkSTTransport);
            flowLayoutPanel2.Controls.Add(radioDirect);
            flowLayoutPanel2.Controls.Add(checkDirectDemo);
            flowLayoutPanel2.Controls.Add(radioDistr);
            flowLayoutPanel2.Dock = DockStyle.Fill;
            flowLayoutPanel2.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanel2.Location = new Point(3, 16);
            flowLayoutPanel2.Name = "flowLayoutPanel2";
            flowLayoutPanel2.Size = new Size(365, 234);
            flowLayoutPanel2.TabIndex = 11;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 80F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            tableLayoutPanel1.Controls.Add(allowSettingsCopy, 0, 0);
            tableLayoutPanel1.Controls.Add(Path, 0, 1);
            tableLayoutPanel1.Controls.Add(buttonBrowse, 1, 1);
            tableLayoutPanel1.Location = new Point(3, 3);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(359, 45);
            tableLayoutPanel1.TabIndex = 11;
            tableLayoutPanel1.Visible = false;
            // 
            // allowSettingsCopy
            // 
            allowSettingsCopy.AutoSize = true;
            allowSettingsCopy.Location = new Point(2, 2);
            allowSettingsCopy.Margin = new Padding(2);
            allowSettingsCopy.Name = "allowSettingsCopy";
            allowSettingsCopy.Size = new Size(138, 16);
            allowSettingsCopy.TabIndex = 0;
            allowSettingsCopy.Text = "Перенос настроек из:";
            allowSettingsCopy.UseVisualStyleBackColor = true;
            allowSettingsCopy.CheckedChanged += new EventHandler(allowSettingsCopy_CheckedChanged);
            // 
            // Path
            // 
            Path.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Path.Enabled = false;
            Path.Location = new Point(19, 23);
            Path.Margin = new Padding(2);
            Path.Name = "Path";
            Path.Size = new Size(266, 20);
            Path.TabIndex = 9;
            Path.TextChanged += new EventHandler(Path_TextChanged);
            // 
            // buttonBrowse
            // 
            buttonBrowse.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonBrowse.Enabled = false;
            buttonBrowse.Location = new Point(289, 25);
            buttonBrowse.Margin = new Padding(2);
            buttonBrowse.Name = "buttonBrowse";
            buttonBrowse.Size = new Size(35, 18);
            buttonBrowse.TabIndex = 10;
            buttonBrowse.Text = "...";
            buttonBrowse.UseVisualStyleBackColor = true;
            buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
            // 
            // checkDirectDemo
            // 
            checkDirectDemo.AutoSize = true;
            checkDirectDemo.Checked = true;
            checkDirectDemo.CheckState = CheckState.Checked;
            checkDirectDemo.Enabled = false;
            checkDirectDemo.Location = new Point(20, 169);
            checkDirectDemo.Margin = new Padding(20, 3, 3, 3);
            checkDirectDemo.Name = "checkDirectDemo";
            checkDirectDemo.Size = new Size(178, 17);
            checkDirectDemo.TabIndex = 7;
            checkDirectDemo.Text = "демонстрационная установка";
            checkDirectDemo.UseVisualStyleBackColor = true;
            checkDirectDemo.CheckedChanged += new EventHandler(checkDirectDemo_CheckedChanged);
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Controls.Add(lblDescription);
            flowLayoutPanel1.Location = new Point(16, 280);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new Size(371, 97);
            flowLayoutPanel1.TabIndex = 8;
            // 
            // lblDescription
            // 
            lblDescription.AutoSize = true;
            lblDescription.Location = new Point(3, 0);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new Size(0, 13);
            lblDescription.TabIndex = 0;
            // 
            // ProfileControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(flowLayoutPanel1);
            Controls.Add(groupBox1);
            Name = "ProfileControl";
            Size = new Size(400, 380);
            Load += new EventHandler(ProfileControl_Load);
            Paint += new PaintEventHandler(ProfileControl_Paint);
            groupBox1.ResumeLayout(false);
            flowLayoutPanel2.ResumeLayout(false);
            flowLayoutPanel2.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
