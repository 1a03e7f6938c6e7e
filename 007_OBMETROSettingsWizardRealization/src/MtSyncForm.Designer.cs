namespace OBMETRO.SettingsWizard.Realization
{
	partial class MtSyncForm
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MtSyncForm));
			this.wizard = new DevExpress.XtraWizard.WizardControl();
			this.pageCompanyInfo = new DevExpress.XtraWizard.WizardPage();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.lblCompanyIdInfo = new DevExpress.XtraEditors.LabelControl();
			this.lblCompanyId = new DevExpress.XtraEditors.LabelControl();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.txtCompanyId = new DevExpress.XtraEditors.TextEdit();
			this.btnDemo = new DevExpress.XtraEditors.SimpleButton();
			this.lblCompanyDemo = new DevExpress.XtraEditors.LabelControl();
			this.pageDataSettings = new DevExpress.XtraWizard.WizardPage();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.cmbSymbolCoding = new DevExpress.XtraEditors.LookUpEdit();
			this.lblDataSeperator = new DevExpress.XtraEditors.LabelControl();
			this.lblSymbolCoding = new DevExpress.XtraEditors.LabelControl();
			this.cmbDataSeperator = new DevExpress.XtraEditors.LookUpEdit();
			this.pageArchiving = new DevExpress.XtraWizard.WizardPage();
			this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
			this.lblArchiveCommand = new DevExpress.XtraEditors.LabelControl();
			this.lblArchiveFolderName = new DevExpress.XtraEditors.LabelControl();
			this.lblRetentionPeriod = new DevExpress.XtraEditors.LabelControl();
			this.lblArchiveDesc = new DevExpress.XtraEditors.LabelControl();
			this.cmbArchiveCommand = new DevExpress.XtraEditors.LookUpEdit();
			this.btnArchiveFolderName = new DevExpress.XtraEditors.ButtonEdit();
			this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
			this.spinRetentionPeriod = new DevExpress.XtraEditors.SpinEdit();
			this.lblDays = new DevExpress.XtraEditors.LabelControl();
			this.pageServiceSettings = new DevExpress.XtraWizard.WizardPage();
			this.tlpServiceSettings = new System.Windows.Forms.TableLayoutPanel();
			this.lblObmetroServicePath = new DevExpress.XtraEditors.LabelControl();
			this.txtObmetroServicePath = new DevExpress.XtraEditors.TextEdit();
			this.pageASConnectionSettings = new DevExpress.XtraWizard.WizardPage();
			this.tlpASConnectionSettings = new System.Windows.Forms.TableLayoutPanel();
			this.tlpDbConnection = new System.Windows.Forms.TableLayoutPanel();
			this.rgUTVersion = new DevExpress.XtraEditors.RadioGroup();
			this.lblUserName = new DevExpress.XtraEditors.LabelControl();
			this.txtUserName = new DevExpress.XtraEditors.TextEdit();
			this.lblPassword = new DevExpress.XtraEditors.LabelControl();
			this.txtPassword = new DevExpress.XtraEditors.TextEdit();
			this.lblTimeoutExchangeWithAS = new DevExpress.XtraEditors.LabelControl();
			this.spinTimeoutExchangeWithAC = new DevExpress.XtraEditors.SpinEdit();
			this.lblDbChoose = new DevExpress.XtraEditors.LabelControl();
			this.cmbDbSettings = new DevExpress.XtraEditors.LookUpEdit();
			this.tlpQueueSettings = new System.Windows.Forms.TableLayoutPanel();
			this.lblQueuePath = new DevExpress.XtraEditors.LabelControl();
			this.txtQueuePath = new DevExpress.XtraEditors.TextEdit();
			this.lblTimeoutQueue = new DevExpress.XtraEditors.LabelControl();
			this.spinTimeoutQueue = new DevExpress.XtraEditors.SpinEdit();
			this.lblSyncFolderPath = new DevExpress.XtraEditors.LabelControl();
			this.btnSyncFolderPath = new DevExpress.XtraEditors.ButtonEdit();
			this.labelMTVersion = new DevExpress.XtraEditors.LabelControl();
			this.comboMTVersion = new DevExpress.XtraEditors.ComboBoxEdit();
			this.cmbSettingAction = new DevExpress.XtraEditors.LookUpEdit();
			this.cmbAsVersions = new DevExpress.XtraEditors.LookUpEdit();
			this.pageMtShedule = new DevExpress.XtraWizard.WizardPage();
			this.tblMtShedule = new System.Windows.Forms.TableLayoutPanel();
			this.lblMtSheduleWarning = new DevExpress.XtraEditors.LabelControl();
			this.btnMtShedulePath = new DevExpress.XtraEditors.ButtonEdit();
			this.btnMtSheduleConfig = new DevExpress.XtraEditors.SimpleButton();
			this.lblMtShedulePath = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.wizard)).BeginInit();
			this.wizard.SuspendLayout();
			this.pageCompanyInfo.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).BeginInit();
			this.pageDataSettings.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cmbSymbolCoding.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbDataSeperator.Properties)).BeginInit();
			this.pageArchiving.SuspendLayout();
			this.tableLayoutPanel5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cmbArchiveCommand.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnArchiveFolderName.Properties)).BeginInit();
			this.flowLayoutPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.spinRetentionPeriod.Properties)).BeginInit();
			this.pageServiceSettings.SuspendLayout();
			this.tlpServiceSettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtObmetroServicePath.Properties)).BeginInit();
			this.pageASConnectionSettings.SuspendLayout();
			this.tlpASConnectionSettings.SuspendLayout();
			this.tlpDbConnection.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rgUTVersion.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtUserName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinTimeoutExchangeWithAC.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbDbSettings.Properties)).BeginInit();
			this.tlpQueueSettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtQueuePath.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinTimeoutQueue.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSyncFolderPath.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboMTVersion.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbSettingAction.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbAsVersions.Properties)).BeginInit();
			this.pageMtShedule.SuspendLayout();
			this.tblMtShedule.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnMtShedulePath.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// wizard
			// 
			this.wizard.CancelText = "Отмена";
			this.wizard.Controls.Add(this.pageCompanyInfo);
			this.wizard.Controls.Add(this.pageDataSettings);
			this.wizard.Controls.Add(this.pageArchiving);
			this.wizard.Controls.Add(this.pageServiceSettings);
			this.wizard.Controls.Add(this.pageASConnectionSettings);
			this.wizard.Controls.Add(this.pageMtShedule);
			this.wizard.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wizard.FinishText = "&Готово";
			this.wizard.HeaderImage = ((System.Drawing.Image)(resources.GetObject("wizard.HeaderImage")));
			this.wizard.Location = new System.Drawing.Point(0, 0);
			this.wizard.Name = "wizard";
			this.wizard.NextText = "&Далее >";
			this.wizard.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
			this.pageCompanyInfo,
			this.pageDataSettings,
			this.pageArchiving,
			this.pageServiceSettings,
			this.pageMtShedule,
			this.pageASConnectionSettings});
			this.wizard.PreviousText = "< &Назад";
			this.wizard.Size = new System.Drawing.Size(554, 571);
			this.wizard.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(this.wizard_SelectedPageChanged);
			this.wizard.FinishClick += new System.ComponentModel.CancelEventHandler(this.wizard_FinishClick);
			this.wizard.CustomizeCommandButtons += new DevExpress.XtraWizard.WizardCustomizeCommandButtonsEventHandler(this.wizard_CustomizeCommandButtons);
			// 
			// pageCompanyInfo
			// 
			this.pageCompanyInfo.Controls.Add(this.tableLayoutPanel2);
			this.pageCompanyInfo.DescriptionText = "";
			this.pageCompanyInfo.Name = "pageCompanyInfo";
			this.pageCompanyInfo.Size = new System.Drawing.Size(522, 426);
			this.pageCompanyInfo.Text = "Данные о компании";
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Controls.Add(this.lblCompanyIdInfo, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.lblCompanyId, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.flowLayoutPanel1, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.lblCompanyDemo, 0, 3);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 5;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(522, 426);
			this.tableLayoutPanel2.TabIndex = 0;
			// 
			// lblCompanyIdInfo
			// 
			this.lblCompanyIdInfo.Appearance.ForeColor = System.Drawing.Color.Maroon;
			this.lblCompanyIdInfo.Location = new System.Drawing.Point(3, 55);
			this.lblCompanyIdInfo.Name = "lblCompanyIdInfo";
			this.lblCompanyIdInfo.Size = new System.Drawing.Size(387, 13);
			this.lblCompanyIdInfo.TabIndex = 9;
			this.lblCompanyIdInfo.Text = "Неправильное значение приведет к отказу работы обмена с клиентом МТ3.";
			// 
			// lblCompanyId
			// 
			this.lblCompanyId.Location = new System.Drawing.Point(3, 3);
			this.lblCompanyId.Name = "lblCompanyId";
			this.lblCompanyId.Size = new System.Drawing.Size(137, 13);
			this.lblCompanyId.TabIndex = 0;
			this.lblCompanyId.Text = "Идентификатор компании:";
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this.txtCompanyId);
			this.flowLayoutPanel1.Controls.Add(this.btnDemo);
			this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 22);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(481, 27);
			this.flowLayoutPanel1.TabIndex = 10;
			// 
			// txtCompanyId
			// 
			this.txtCompanyId.Location = new System.Drawing.Point(3, 3);
			this.txtCompanyId.Name = "txtCompanyId";
			this.txtCompanyId.Size = new System.Drawing.Size(250, 20);
			this.txtCompanyId.TabIndex = 8;
			this.txtCompanyId.EditValueChanged += new System.EventHandler(this.txtCompanyId_EditValueChanged);
			this.txtCompanyId.Validating += new System.ComponentModel.CancelEventHandler(this.txtCompanyId_Validating);
			// 
			// btnDemo
			// 
			this.btnDemo.Location = new System.Drawing.Point(259, 3);
			this.btnDemo.Name = "btnDemo";
			this.btnDemo.Size = new System.Drawing.Size(75, 23);
			this.btnDemo.TabIndex = 9;
			this.btnDemo.Text = "Демо";
			this.btnDemo.Click += new System.EventHandler(this.btnDemo_Click);
			// 
			// lblCompanyDemo
			// 
			this.lblCompanyDemo.Appearance.ForeColor = System.Drawing.Color.Maroon;
			this.lblCompanyDemo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblCompanyDemo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblCompanyDemo.Location = new System.Drawing.Point(3, 75);
			this.lblCompanyDemo.Name = "lblCompanyDemo";
			this.lblCompanyDemo.Size = new System.Drawing.Size(516, 26);
			this.lblCompanyDemo.TabIndex = 11;
			this.lblCompanyDemo.Text = "Данный идентификатор компании имеет две лицензии с номерами маршрутов 1 и 2 и используется для тестирования системы в демо режиме.";
			// 
			// pageDataSettings
			// 
			this.pageDataSettings.Controls.Add(this.tableLayoutPanel4);
			this.pageDataSettings.DescriptionText = "";
			this.pageDataSettings.Name = "pageDataSettings";
			this.pageDataSettings.Size = new System.Drawing.Size(522, 426);
			this.pageDataSettings.Text = "Настройки данных в XML-файле";
			// 
			// tableLayoutPanel4
			// 
			this.tableLayoutPanel4.ColumnCount = 1;
			this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel4.Controls.Add(this.cmbSymbolCoding, 0, 3);
			this.tableLayoutPanel4.Controls.Add(this.lblDataSeperator, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this.lblSymbolCoding, 0, 2);
			this.tableLayoutPanel4.Controls.Add(this.cmbDataSeperator, 0, 1);
			this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			this.tableLayoutPanel4.RowCount = 5;
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel4.Size = new System.Drawing.Size(522, 426);
			this.tableLayoutPanel4.TabIndex = 0;
			// 
			// cmbSymbolCoding
			// 
			this.cmbSymbolCoding.Location = new System.Drawing.Point(3, 67);
			this.cmbSymbolCoding.Name = "cmbSymbolCoding";
			this.cmbSymbolCoding.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbSymbolCoding.Size = new System.Drawing.Size(250, 20);
			this.cmbSymbolCoding.TabIndex = 3;
			// 
			// lblDataSeperator
			// 
			this.lblDataSeperator.Location = new System.Drawing.Point(3, 3);
			this.lblDataSeperator.Name = "lblDataSeperator";
			this.lblDataSeperator.Size = new System.Drawing.Size(222, 13);
			this.lblDataSeperator.TabIndex = 0;
			this.lblDataSeperator.Text = "Разделитель целой и дробной части чисел:";
			// 
			// lblSymbolCoding
			// 
			this.lblSymbolCoding.Location = new System.Drawing.Point(3, 48);
			this.lblSymbolCoding.Name = "lblSymbolCoding";
			this.lblSymbolCoding.Size = new System.Drawing.Size(174, 13);
			this.lblSymbolCoding.TabIndex = 1;
			this.lblSymbolCoding.Text = "Кодировка символов XML-файлов:";
			// 
			// cmbDataSeperator
			// 
			this.cmbDataSeperator.Location = new System.Drawing.Point(3, 22);
			this.cmbDataSeperator.Name = "cmbDataSeperator";
			this.cmbDataSeperator.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbDataSeperator.Size = new System.Drawing.Size(250, 20);
			this.cmbDataSeperator.TabIndex = 2;
			// 
			// pageArchiving
			// 
			this.pageArchiving.Controls.Add(this.tableLayoutPanel5);
			this.pageArchiving.DescriptionText = "";
			this.pageArchiving.Name = "pageArchiving";
			this.pageArchiving.Size = new System.Drawing.Size(522, 426);
			this.pageArchiving.Text = "Настройки архивирования данных";
			// 
			// tableLayoutPanel5
			// 
			this.tableLayoutPanel5.ColumnCount = 1;
			this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel5.Controls.Add(this.lblArchiveCommand, 0, 0);
			this.tableLayoutPanel5.Controls.Add(this.lblArchiveFolderName, 0, 2);
			this.tableLayoutPanel5.Controls.Add(this.lblRetentionPeriod, 0, 4);
			this.tableLayoutPanel5.Controls.Add(this.lblArchiveDesc, 0, 6);
			this.tableLayoutPanel5.Controls.Add(this.cmbArchiveCommand, 0, 1);
			this.tableLayoutPanel5.Controls.Add(this.btnArchiveFolderName, 0, 3);
			this.tableLayoutPanel5.Controls.Add(this.flowLayoutPanel3, 0, 5);
			this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel5.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel5.Name = "tableLayoutPanel5";
			this.tableLayoutPanel5.RowCount = 8;
			this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel5.Size = new System.Drawing.Size(522, 426);
			this.tableLayoutPanel5.TabIndex = 0;
			// 
			// lblArchiveCommand
			// 
			this.lblArchiveCommand.Location = new System.Drawing.Point(3, 3);
			this.lblArchiveCommand.Name = "lblArchiveCommand";
			this.lblArchiveCommand.Size = new System.Drawing.Size(134, 13);
			this.lblArchiveCommand.TabIndex = 0;
			this.lblArchiveCommand.Text = "Режим обработки файлов:";
			// 
			// lblArchiveFolderName
			// 
			this.lblArchiveFolderName.Location = new System.Drawing.Point(3, 48);
			this.lblArchiveFolderName.Name = "lblArchiveFolderName";
			this.lblArchiveFolderName.Size = new System.Drawing.Size(254, 13);
			this.lblArchiveFolderName.TabIndex = 1;
			this.lblArchiveFolderName.Text = "Имя папки для сохранения архивируемых данных:";
			// 
			// lblRetentionPeriod
			// 
			this.lblRetentionPeriod.Location = new System.Drawing.Point(3, 93);
			this.lblRetentionPeriod.Name = "lblRetentionPeriod";
			this.lblRetentionPeriod.Size = new System.Drawing.Size(153, 13);
			this.lblRetentionPeriod.TabIndex = 2;
			this.lblRetentionPeriod.Text = "Архивировать файлы старше:";
			// 
			// lblArchiveDesc
			// 
			this.lblArchiveDesc.Appearance.ForeColor = System.Drawing.Color.Maroon;
			this.lblArchiveDesc.Location = new System.Drawing.Point(3, 140);
			this.lblArchiveDesc.Name = "lblArchiveDesc";
			this.lblArchiveDesc.Size = new System.Drawing.Size(428, 13);
			this.lblArchiveDesc.TabIndex = 3;
			this.lblArchiveDesc.Text = "В качестве режима обработки файлов рекомендуется использовать архивирование";
			// 
			// cmbArchiveCommand
			// 
			this.cmbArchiveCommand.Location = new System.Drawing.Point(3, 22);
			this.cmbArchiveCommand.Name = "cmbArchiveCommand";
			this.cmbArchiveCommand.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbArchiveCommand.Size = new System.Drawing.Size(250, 20);
			this.cmbArchiveCommand.TabIndex = 4;
			// 
			// btnArchiveFolderName
			// 
			this.btnArchiveFolderName.Location = new System.Drawing.Point(3, 67);
			this.btnArchiveFolderName.Name = "btnArchiveFolderName";
			this.btnArchiveFolderName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.btnArchiveFolderName.Size = new System.Drawing.Size(250, 20);
			this.btnArchiveFolderName.TabIndex = 7;
			// 
			// flowLayoutPanel3
			// 
			this.flowLayoutPanel3.AutoSize = true;
			this.flowLayoutPanel3.Controls.Add(this.spinRetentionPeriod);
			this.flowLayoutPanel3.Controls.Add(this.lblDays);
			this.flowLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel3.Location = new System.Drawing.Point(3, 112);
			this.flowLayoutPanel3.Name = "flowLayoutPanel3";
			this.flowLayoutPanel3.Size = new System.Drawing.Size(516, 22);
			this.flowLayoutPanel3.TabIndex = 8;
			// 
			// spinRetentionPeriod
			// 
			this.spinRetentionPeriod.Dock = System.Windows.Forms.DockStyle.Fill;
			this.spinRetentionPeriod.EditValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.spinRetentionPeriod.Location = new System.Drawing.Point(3, 3);
			this.spinRetentionPeriod.Name = "spinRetentionPeriod";
			this.spinRetentionPeriod.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.spinRetentionPeriod.Properties.Mask.EditMask = "d";
			this.spinRetentionPeriod.Size = new System.Drawing.Size(241, 20);
			this.spinRetentionPeriod.TabIndex = 6;
			// 
			// lblDays
			// 
			this.lblDays.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left)));
			this.lblDays.Location = new System.Drawing.Point(250, 6);
			this.lblDays.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.lblDays.Name = "lblDays";
			this.lblDays.Size = new System.Drawing.Size(25, 13);
			this.lblDays.TabIndex = 9;
			this.lblDays.Text = "дней";
			// 
			// pageServiceSettings
			// 
			this.pageServiceSettings.Controls.Add(this.tlpServiceSettings);
			this.pageServiceSettings.DescriptionText = "";
			this.pageServiceSettings.Name = "pageServiceSettings";
			this.pageServiceSettings.Size = new System.Drawing.Size(522, 426);
			this.pageServiceSettings.Text = "Настройки сервиса Репликации";
			// 
			// tlpServiceSettings
			// 
			this.tlpServiceSettings.ColumnCount = 1;
			this.tlpServiceSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpServiceSettings.Controls.Add(this.lblObmetroServicePath, 0, 0);
			this.tlpServiceSettings.Controls.Add(this.txtObmetroServicePath, 0, 1);
			this.tlpServiceSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpServiceSettings.Location = new System.Drawing.Point(0, 0);
			this.tlpServiceSettings.Name = "tlpServiceSettings";
			this.tlpServiceSettings.RowCount = 5;
			this.tlpServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
			this.tlpServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpServiceSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpServiceSettings.Size = new System.Drawing.Size(522, 426);
			this.tlpServiceSettings.TabIndex = 0;
			// 
			// lblObmetroServicePath
			// 
			this.lblObmetroServicePath.Location = new System.Drawing.Point(3, 3);
			this.lblObmetroServicePath.Name = "lblObmetroServicePath";
			this.lblObmetroServicePath.Size = new System.Drawing.Size(344, 13);
			this.lblObmetroServicePath.TabIndex = 0;
			this.lblObmetroServicePath.Text = "Адрес для инициирования обработки данных службой репликации:";
			// 
			// txtObmetroServicePath
			// 
			this.txtObmetroServicePath.Location = new System.Drawing.Point(3, 22);
			this.txtObmetroServicePath.Name = "txtObmetroServicePath";
			this.txtObmetroServicePath.Size = new System.Drawing.Size(250, 20);
			this.txtObmetroServicePath.TabIndex = 6;
			// 
			// pageASConnectionSettings
			// 
			this.pageASConnectionSettings.Controls.Add(this.tlpASConnectionSettings);
			this.pageASConnectionSettings.DescriptionText = "";
			this.pageASConnectionSettings.Name = "pageASConnectionSettings";
			this.pageASConnectionSettings.Size = new System.Drawing.Size(522, 426);
			this.pageASConnectionSettings.Text = "Настройка взаемодействия с учетной системой";
			// 
			// tlpASConnectionSettings
			// 
			this.tlpASConnectionSettings.AutoScroll = true;
			this.tlpASConnectionSettings.ColumnCount = 1;
			this.tlpASConnectionSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpASConnectionSettings.Controls.Add(this.tlpDbConnection, 0, 6);
			this.tlpASConnectionSettings.Controls.Add(this.tlpQueueSettings, 0, 7);
			this.tlpASConnectionSettings.Controls.Add(this.lblSyncFolderPath, 0, 0);
			this.tlpASConnectionSettings.Controls.Add(this.btnSyncFolderPath, 0, 1);
			this.tlpASConnectionSettings.Controls.Add(this.labelMTVersion, 0, 2);
			this.tlpASConnectionSettings.Controls.Add(this.comboMTVersion, 0, 3);
			this.tlpASConnectionSettings.Controls.Add(this.cmbSettingAction, 0, 4);
			this.tlpASConnectionSettings.Controls.Add(this.cmbAsVersions, 0, 5);
			this.tlpASConnectionSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpASConnectionSettings.Location = new System.Drawing.Point(0, 0);
			this.tlpASConnectionSettings.Name = "tlpASConnectionSettings";
			this.tlpASConnectionSettings.RowCount = 9;
			this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpASConnectionSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpASConnectionSettings.Size = new System.Drawing.Size(522, 426);
			this.tlpASConnectionSettings.TabIndex = 0;
			// 
			// tlpDbConnection
			// 
			this.tlpDbConnection.AutoSize = true;
			this.tlpDbConnection.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpDbConnection.ColumnCount = 1;
			this.tlpDbConnection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpDbConnection.Controls.Add(this.rgUTVersion, 0, 8);
			this.tlpDbConnection.Controls.Add(this.lblUserName, 0, 0);
			this.tlpDbConnection.Controls.Add(this.txtUserName, 0, 1);
			this.tlpDbConnection.Controls.Add(this.lblPassword, 0, 2);
			this.tlpDbConnection.Controls.Add(this.txtPassword, 0, 3);
			this.tlpDbConnection.Controls.Add(this.lblTimeoutExchangeWithAS, 0, 4);
			this.tlpDbConnection.Controls.Add(this.spinTimeoutExchangeWithAC, 0, 5);
			this.tlpDbConnection.Controls.Add(this.lblDbChoose, 0, 6);
			this.tlpDbConnection.Controls.Add(this.cmbDbSettings, 0, 7);
			this.tlpDbConnection.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpDbConnection.Location = new System.Drawing.Point(3, 171);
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
			this.tlpDbConnection.Size = new System.Drawing.Size(516, 242);
			this.tlpDbConnection.TabIndex = 1;
			// 
			// rgUTVersion
			// 
			this.rgUTVersion.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rgUTVersion.Location = new System.Drawing.Point(3, 183);
			this.rgUTVersion.Name = "rgUTVersion";
			this.rgUTVersion.Size = new System.Drawing.Size(510, 56);
			this.rgUTVersion.TabIndex = 7;
			// 
			// lblUserName
			// 
			this.lblUserName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblUserName.Location = new System.Drawing.Point(3, 3);
			this.lblUserName.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(262, 13);
			this.lblUserName.TabIndex = 3;
			this.lblUserName.Text = "Логин пользователя в УС для организации обмена:";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(3, 20);
			this.txtUserName.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(330, 20);
			this.txtUserName.TabIndex = 1;
			this.txtUserName.Validating += new System.ComponentModel.CancelEventHandler(this.txtUserName_Validating);
			// 
			// lblPassword
			// 
			this.lblPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPassword.Location = new System.Drawing.Point(3, 46);
			this.lblPassword.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(269, 13);
			this.lblPassword.TabIndex = 4;
			this.lblPassword.Text = "Пароль пользователя в УС для организации обмена:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(3, 63);
			this.txtPassword.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Size = new System.Drawing.Size(330, 20);
			this.txtPassword.TabIndex = 2;
			// 
			// lblTimeoutExchangeWithAS
			// 
			this.lblTimeoutExchangeWithAS.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTimeoutExchangeWithAS.Location = new System.Drawing.Point(3, 92);
			this.lblTimeoutExchangeWithAS.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.lblTimeoutExchangeWithAS.Name = "lblTimeoutExchangeWithAS";
			this.lblTimeoutExchangeWithAS.Size = new System.Drawing.Size(223, 13);
			this.lblTimeoutExchangeWithAS.TabIndex = 11;
			this.lblTimeoutExchangeWithAS.Text = "Таймаут завершения работы с УС (минуты):";
			// 
			// spinTimeoutExchangeWithAC
			// 
			this.spinTimeoutExchangeWithAC.EditValue = new decimal(new int[] {
			2,
			0,
			0,
			0});
			this.spinTimeoutExchangeWithAC.Location = new System.Drawing.Point(3, 112);
			this.spinTimeoutExchangeWithAC.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
			this.spinTimeoutExchangeWithAC.Name = "spinTimeoutExchangeWithAC";
			this.spinTimeoutExchangeWithAC.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.spinTimeoutExchangeWithAC.Properties.Mask.EditMask = "d";
			this.spinTimeoutExchangeWithAC.Size = new System.Drawing.Size(100, 20);
			this.spinTimeoutExchangeWithAC.TabIndex = 8;
			// 
			// lblDbChoose
			// 
			this.lblDbChoose.Location = new System.Drawing.Point(3, 141);
			this.lblDbChoose.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
			this.lblDbChoose.Name = "lblDbChoose";
			this.lblDbChoose.Size = new System.Drawing.Size(90, 13);
			this.lblDbChoose.TabIndex = 6;
			this.lblDbChoose.Text = "Выбор базы в УС:";
			// 
			// cmbDbSettings
			// 
			this.cmbDbSettings.Location = new System.Drawing.Point(3, 157);
			this.cmbDbSettings.Name = "cmbDbSettings";
			this.cmbDbSettings.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbDbSettings.Properties.PopupWidth = 510;
			this.cmbDbSettings.Size = new System.Drawing.Size(330, 20);
			this.cmbDbSettings.TabIndex = 5;
			// 
			// tlpQueueSettings
			// 
			this.tlpQueueSettings.AutoSize = true;
			this.tlpQueueSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpQueueSettings.ColumnCount = 1;
			this.tlpQueueSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpQueueSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlpQueueSettings.Controls.Add(this.lblQueuePath, 0, 0);
			this.tlpQueueSettings.Controls.Add(this.txtQueuePath, 0, 1);
			this.tlpQueueSettings.Controls.Add(this.lblTimeoutQueue, 0, 2);
			this.tlpQueueSettings.Controls.Add(this.spinTimeoutQueue, 0, 3);
			this.tlpQueueSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpQueueSettings.Location = new System.Drawing.Point(3, 419);
			this.tlpQueueSettings.Name = "tlpQueueSettings";
			this.tlpQueueSettings.RowCount = 5;
			this.tlpQueueSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlpQueueSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpQueueSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlpQueueSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
			this.tlpQueueSettings.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpQueueSettings.Size = new System.Drawing.Size(516, 99);
			this.tlpQueueSettings.TabIndex = 17;
			// 
			// lblQueuePath
			// 
			this.lblQueuePath.Location = new System.Drawing.Point(3, 6);
			this.lblQueuePath.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.lblQueuePath.Name = "lblQueuePath";
			this.lblQueuePath.Size = new System.Drawing.Size(128, 13);
			this.lblQueuePath.TabIndex = 4;
			this.lblQueuePath.Text = "Имя очереди сообщений:";
			// 
			// txtQueuePath
			// 
			this.txtQueuePath.Location = new System.Drawing.Point(3, 24);
			this.txtQueuePath.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
			this.txtQueuePath.Name = "txtQueuePath";
			this.txtQueuePath.Size = new System.Drawing.Size(330, 20);
			this.txtQueuePath.TabIndex = 9;
			this.txtQueuePath.Validating += new System.ComponentModel.CancelEventHandler(this.txtQueuePath_Validating);
			// 
			// lblTimeoutQueue
			// 
			this.lblTimeoutQueue.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblTimeoutQueue.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTimeoutQueue.Location = new System.Drawing.Point(3, 53);
			this.lblTimeoutQueue.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.lblTimeoutQueue.Name = "lblTimeoutQueue";
			this.lblTimeoutQueue.Size = new System.Drawing.Size(510, 13);
			this.lblTimeoutQueue.TabIndex = 5;
			this.lblTimeoutQueue.Text = "Таймаут ожидания очереди сообщений (минуты):";
			// 
			// spinTimeoutQueue
			// 
			this.spinTimeoutQueue.EditValue = new decimal(new int[] {
			2,
			0,
			0,
			0});
			this.spinTimeoutQueue.Location = new System.Drawing.Point(3, 71);
			this.spinTimeoutQueue.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
			this.spinTimeoutQueue.Name = "spinTimeoutQueue";
			this.spinTimeoutQueue.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.spinTimeoutQueue.Properties.Mask.EditMask = "d";
			this.spinTimeoutQueue.Size = new System.Drawing.Size(100, 20);
			this.spinTimeoutQueue.TabIndex = 8;
			// 
			// lblSyncFolderPath
			// 
			this.lblSyncFolderPath.Location = new System.Drawing.Point(3, 6);
			this.lblSyncFolderPath.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.lblSyncFolderPath.Name = "lblSyncFolderPath";
			this.lblSyncFolderPath.Size = new System.Drawing.Size(148, 13);
			this.lblSyncFolderPath.TabIndex = 0;
			this.lblSyncFolderPath.Text = "Путь к папке синхронизации:";
			// 
			// btnSyncFolderPath
			// 
			this.btnSyncFolderPath.Location = new System.Drawing.Point(3, 26);
			this.btnSyncFolderPath.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
			this.btnSyncFolderPath.Name = "btnSyncFolderPath";
			this.btnSyncFolderPath.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.btnSyncFolderPath.Size = new System.Drawing.Size(330, 20);
			this.btnSyncFolderPath.TabIndex = 9;
			this.btnSyncFolderPath.Validating += new System.ComponentModel.CancelEventHandler(this.btnFolderPath_Validating);
			// 
			// labelMTVersion
			// 
			this.labelMTVersion.Location = new System.Drawing.Point(3, 55);
			this.labelMTVersion.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.labelMTVersion.Name = "labelMTVersion";
			this.labelMTVersion.Size = new System.Drawing.Size(161, 13);
			this.labelMTVersion.TabIndex = 14;
			this.labelMTVersion.Text = "УС интегрирована с МТ версии:";
			// 
			// comboMTVersion
			// 
			this.comboMTVersion.AllowHtmlTextInToolTip = DevExpress.Utils.DefaultBoolean.False;
			this.comboMTVersion.Location = new System.Drawing.Point(3, 75);
			this.comboMTVersion.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
			this.comboMTVersion.Name = "comboMTVersion";
			this.comboMTVersion.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboMTVersion.Properties.Items.AddRange(new object[] {
			"2.0",
			"3.0"});
			this.comboMTVersion.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.comboMTVersion.Size = new System.Drawing.Size(100, 20);
			this.comboMTVersion.TabIndex = 15;
			// 
			// cmbSettingAction
			// 
			this.cmbSettingAction.Location = new System.Drawing.Point(3, 101);
			this.cmbSettingAction.Name = "cmbSettingAction";
			this.cmbSettingAction.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbSettingAction.Properties.PopupWidth = 330;
			this.cmbSettingAction.Size = new System.Drawing.Size(330, 20);
			this.cmbSettingAction.TabIndex = 18;
			// 
			// cmbAsVersions
			// 
			this.cmbAsVersions.Location = new System.Drawing.Point(3, 131);
			this.cmbAsVersions.Name = "cmbAsVersions";
			this.cmbAsVersions.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbAsVersions.Properties.PopupWidth = 330;
			this.cmbAsVersions.Size = new System.Drawing.Size(330, 20);
			this.cmbAsVersions.TabIndex = 19;
			// 
			// pageMtShedule
			// 
			this.pageMtShedule.Controls.Add(this.tblMtShedule);
			this.pageMtShedule.DescriptionText = "";
			this.pageMtShedule.Name = "pageMtShedule";
			this.pageMtShedule.Size = new System.Drawing.Size(522, 426);
			this.pageMtShedule.Text = "Настройка обмена с учетной системой по расписанию";
			// 
			// tblMtShedule
			// 
			this.tblMtShedule.ColumnCount = 1;
			this.tblMtShedule.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tblMtShedule.Controls.Add(this.lblMtSheduleWarning, 0, 2);
			this.tblMtShedule.Controls.Add(this.btnMtShedulePath, 0, 1);
			this.tblMtShedule.Controls.Add(this.btnMtSheduleConfig, 0, 3);
			this.tblMtShedule.Controls.Add(this.lblMtShedulePath, 0, 0);
			this.tblMtShedule.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tblMtShedule.Location = new System.Drawing.Point(0, 0);
			this.tblMtShedule.Name = "tblMtShedule";
			this.tblMtShedule.RowCount = 5;
			this.tblMtShedule.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblMtShedule.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblMtShedule.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblMtShedule.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblMtShedule.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tblMtShedule.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tblMtShedule.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tblMtShedule.Size = new System.Drawing.Size(522, 426);
			this.tblMtShedule.TabIndex = 0;
			// 
			// lblMtSheduleWarning
			// 
			this.lblMtSheduleWarning.Appearance.ForeColor = System.Drawing.Color.Maroon;
			this.lblMtSheduleWarning.Location = new System.Drawing.Point(3, 49);
			this.lblMtSheduleWarning.Name = "lblMtSheduleWarning";
			this.lblMtSheduleWarning.Size = new System.Drawing.Size(459, 13);
			this.lblMtSheduleWarning.TabIndex = 13;
			this.lblMtSheduleWarning.Text = "Внимание, подготовленые данные могут занимать много много памяти на жостком диске!";
			// 
			// btnMtShedulePath
			// 
			this.btnMtShedulePath.Location = new System.Drawing.Point(3, 23);
			this.btnMtShedulePath.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
			this.btnMtShedulePath.Name = "btnMtShedulePath";
			this.btnMtShedulePath.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.btnMtShedulePath.Size = new System.Drawing.Size(330, 20);
			this.btnMtShedulePath.TabIndex = 10;
			this.btnMtShedulePath.EditValueChanged += new System.EventHandler(this.shedulerSettingsChanged);
			this.btnMtShedulePath.Validating += new System.ComponentModel.CancelEventHandler(this.btnFolderPath_Validating);
			// 
			// btnMtSheduleConfig
			// 
			this.btnMtSheduleConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMtSheduleConfig.Location = new System.Drawing.Point(394, 68);
			this.btnMtSheduleConfig.Name = "btnMtSheduleConfig";
			this.btnMtSheduleConfig.Size = new System.Drawing.Size(125, 23);
			this.btnMtSheduleConfig.TabIndex = 11;
			this.btnMtSheduleConfig.Text = "Настройка расписания";
			this.btnMtSheduleConfig.Click += new System.EventHandler(this.btnMtSheduleConfig_Click);
			// 
			// lblMtShedulePath
			// 
			this.lblMtShedulePath.Location = new System.Drawing.Point(3, 3);
			this.lblMtShedulePath.Name = "lblMtShedulePath";
			this.lblMtShedulePath.Size = new System.Drawing.Size(354, 13);
			this.lblMtShedulePath.TabIndex = 12;
			this.lblMtShedulePath.Text = "Путь к папке для хранения предварительно сформированых данных:";
			// 
			// MtSyncForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
			this.ClientSize = new System.Drawing.Size(554, 571);
			this.Controls.Add(this.wizard);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximumSize = new System.Drawing.Size(570, 610);
			this.MinimumSize = new System.Drawing.Size(570, 610);
			this.Name = "MtSyncForm";
			this.Text = "Мастер установки подсистемы обмена";
			this.Load += new System.EventHandler(this.MtSyncForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.wizard)).EndInit();
			this.wizard.ResumeLayout(false);
			this.pageCompanyInfo.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.txtCompanyId.Properties)).EndInit();
			this.pageDataSettings.ResumeLayout(false);
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cmbSymbolCoding.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbDataSeperator.Properties)).EndInit();
			this.pageArchiving.ResumeLayout(false);
			this.tableLayoutPanel5.ResumeLayout(false);
			this.tableLayoutPanel5.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cmbArchiveCommand.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnArchiveFolderName.Properties)).EndInit();
			this.flowLayoutPanel3.ResumeLayout(false);
			this.flowLayoutPanel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.spinRetentionPeriod.Properties)).EndInit();
			this.pageServiceSettings.ResumeLayout(false);
			this.tlpServiceSettings.ResumeLayout(false);
			this.tlpServiceSettings.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtObmetroServicePath.Properties)).EndInit();
			this.pageASConnectionSettings.ResumeLayout(false);
			this.tlpASConnectionSettings.ResumeLayout(false);
			this.tlpASConnectionSettings.PerformLayout();
			this.tlpDbConnection.ResumeLayout(false);
			this.tlpDbConnection.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.rgUTVersion.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtUserName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinTimeoutExchangeWithAC.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbDbSettings.Properties)).EndInit();
			this.tlpQueueSettings.ResumeLayout(false);
			this.tlpQueueSettings.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtQueuePath.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinTimeoutQueue.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSyncFolderPath.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboMTVersion.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbSettingAction.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbAsVersions.Properties)).EndInit();
			this.pageMtShedule.ResumeLayout(false);
			this.tblMtShedule.ResumeLayout(false);
			this.tblMtShedule.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnMtShedulePath.Properties)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private DevExpress.XtraWizard.WizardControl wizard;
		private DevExpress.XtraWizard.WizardPage pageCompanyInfo;
		private DevExpress.XtraWizard.WizardPage pageServiceSettings;
		private DevExpress.XtraWizard.WizardPage pageDataSettings;
		private DevExpress.XtraWizard.WizardPage pageArchiving;
		private DevExpress.XtraWizard.WizardPage pageASConnectionSettings;
		private DevExpress.XtraEditors.LabelControl lblObmetroServicePath;
		private System.Windows.Forms.TableLayoutPanel tlpASConnectionSettings;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private DevExpress.XtraEditors.LabelControl lblQueuePath;
		private DevExpress.XtraEditors.TextEdit txtObmetroServicePath;
		private DevExpress.XtraEditors.LabelControl lblTimeoutQueue;
		private DevExpress.XtraEditors.TextEdit txtQueuePath;
		private DevExpress.XtraEditors.SpinEdit spinTimeoutQueue;
		private DevExpress.XtraEditors.SpinEdit spinTimeoutExchangeWithAC;
		private DevExpress.XtraEditors.LabelControl lblTimeoutExchangeWithAS;
		private DevExpress.XtraEditors.TextEdit txtCompanyId;
		private DevExpress.XtraEditors.LabelControl lblCompanyId;
		private System.Windows.Forms.TableLayoutPanel tlpServiceSettings;
		private DevExpress.XtraEditors.LabelControl lblSyncFolderPath;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private DevExpress.XtraEditors.LookUpEdit cmbSymbolCoding;
		private DevExpress.XtraEditors.LabelControl lblDataSeperator;
		private DevExpress.XtraEditors.LabelControl lblSymbolCoding;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
		private DevExpress.XtraEditors.LabelControl lblArchiveCommand;
		private DevExpress.XtraEditors.LabelControl lblArchiveFolderName;
		private DevExpress.XtraEditors.LabelControl lblRetentionPeriod;
		private DevExpress.XtraEditors.LabelControl lblArchiveDesc;
		private DevExpress.XtraEditors.LookUpEdit cmbArchiveCommand;
		private DevExpress.XtraEditors.SpinEdit spinRetentionPeriod;
		private DevExpress.XtraEditors.ButtonEdit btnSyncFolderPath;
		private DevExpress.XtraEditors.ButtonEdit btnArchiveFolderName;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel3;
		private DevExpress.XtraEditors.LabelControl lblDays;
		private DevExpress.XtraEditors.LookUpEdit cmbDataSeperator;
		private System.Windows.Forms.TableLayoutPanel tlpDbConnection;
		private DevExpress.XtraEditors.LabelControl lblPassword;
		private DevExpress.XtraEditors.TextEdit txtUserName;
		private DevExpress.XtraEditors.TextEdit txtPassword;
		private DevExpress.XtraEditors.LabelControl lblUserName;
		private DevExpress.XtraEditors.LabelControl lblDbChoose;
		private DevExpress.XtraEditors.LookUpEdit cmbDbSettings;
		private DevExpress.XtraEditors.RadioGroup rgUTVersion;
		private DevExpress.XtraEditors.LabelControl labelMTVersion;
		private DevExpress.XtraEditors.ComboBoxEdit comboMTVersion;
		private System.Windows.Forms.TableLayoutPanel tlpQueueSettings;
		private DevExpress.XtraWizard.WizardButton btnCheckASConnection;
		private DevExpress.XtraEditors.LabelControl lblCompanyIdInfo;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private DevExpress.XtraEditors.SimpleButton btnDemo;
		private DevExpress.XtraEditors.LabelControl lblCompanyDemo;
		private DevExpress.XtraWizard.WizardPage pageMtShedule;
		private System.Windows.Forms.TableLayoutPanel tblMtShedule;
		private DevExpress.XtraEditors.LabelControl lblMtSheduleWarning;
		private DevExpress.XtraEditors.ButtonEdit btnMtShedulePath;
		private DevExpress.XtraEditors.SimpleButton btnMtSheduleConfig;
		private DevExpress.XtraEditors.LabelControl lblMtShedulePath;
		private DevExpress.XtraEditors.LookUpEdit cmbSettingAction;
		private DevExpress.XtraEditors.LookUpEdit cmbAsVersions;
	}
}
