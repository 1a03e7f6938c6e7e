/*
 * Loads three groups of settings into the wizard pages and saves them back when the wizard
 * finishes: the company ID of the SQLite transport, the shared sync transport settings, and the
 * scheduler settings for the account-system (УС) connection. Each group has its own dirty flag,
 * set by change handlers that are attached after the initial values are loaded, and the Finish
 * handler saves only the groups whose flag is set. The Load handler fills the pages in a fixed
 * order, and the account-system step reads the sync folder path from `_syncSettings`, so it must
 * run last. The database lists found per server version are shared by the page-entry,
 * version-switch and save paths. Saving the scheduler group also tries to restart the exchange
 * service.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using static OBMETRO.SharedInterfaces.Realization.AccountSystemUtils;

namespace OBMETRO.SettingsWizard.Realization
{
	public partial class MtSyncForm : Form
	{
		/// <summary>
		/// Object key passed to every ResourcesManager lookup in this form. It is public, so other
		/// code can read it.
		/// </summary>
		public const string LocalizationObject = "wizard_MtSyncForm";
		/// <summary>
		/// Compared case-insensitively with the company ID to decide whether the demo label is
		/// shown. The Demo button writes this value into the company ID field.
		/// </summary>
		private const string DemoCompanyId = "bdd5cd1a-6353-4cdd-bb28-882f14513f82";

		/// <summary>
		/// Set only by the TextChanged lambda from InitSQLiteSettings. That lambda is attached
		/// after the stored ID is put into the field, so loading alone does not set this flag.
		/// </summary>
		private bool _isSqliteSettingsChanged;

		/// <summary>
		/// Shared singleton. The service page, the account-system page and the schedule page all
		/// read from it, and SaveShedulerSettings writes all of their values back to it.
		/// </summary>
		private SheduleSettings _shedulerSettings = SheduleSettings.Instance;

		/// <summary>
		/// Assigned in SynchronizationSettings. InitASConnectionSettings reads its Path, so it must
		/// be set before that method runs.
		/// </summary>
		private SyncTransportSettings _syncSettings;
		private bool _isSyncSettingsChanged;
		/// <summary>
		/// Set by shedulerSettingsChanged. The designer wires btnMtShedulePath.EditValueChanged to
		/// that handler. Loading therefore sets this flag when it assigns the schedule path or
		/// selects the first database row, even if the user changes nothing.
		/// </summary>
		private bool _isShedulerSettingsChanged;
		/// <summary>
		/// Filled by FillControlsWithASConnectionSettings during Load. LoadDefOrLastDbSettings
		/// reads their Count later, so the lists must be created before the connection page is
		/// entered.
		/// </summary>
		private List<ASDbConnectionSettings> _db_8_1_ConnSettings;
		private List<ASDbConnectionSettings> _db_8_2_ConnSettings;

		/// <summary>
		/// Инициализирует снекзепляр класса <see cref="MtSyncForm"/>
		/// </summary>
		public MtSyncForm()
		{
			InitializeComponent();
			// Passing a null member key gets the form title for the whole localization object.
			this.Text = ResourcesManager.Instance().GetMember(LocalizationObject, null);
			// The check-connection button is not created by InitializeComponent. It must exist
			// before the wizard raises CustomizeCommandButtons, which moves or hides it.
			CreateButtonForCheckConnection();
		}

		#region SQLite

		private void MtSyncForm_Load(object sender, EventArgs e)
		{
			// Order matters: SynchronizationSettings sets `_syncSettings`, and
			// InitASConnectionSettings then reads its Path for the sync folder field.
			InitSQLiteSettings();
			SynchronizationSettings();
			InitASConnectionSettings();
		}

		/// <summary>
		/// Saves each group only if its dirty flag is set. The event is never cancelled, so the
		/// wizard always closes after saving.
		/// </summary>
		private void wizard_FinishClick(object sender, CancelEventArgs e)
		{
			if (_isSqliteSettingsChanged)
			{
				SaveSQLiteSettings();
			}

			if (_isSyncSettingsChanged)
			{
				SaveSyncSettings();
			}

			if (_isShedulerSettingsChanged)
			{
				SaveShedulerSettings();
			}
		}

		/// <summary>
		/// Изменяет положение кнопки для проверки соединения, чтобы она находилась доле кнопки "Back"
		/// </summary>
		private void wizard_CustomizeCommandButtons(object sender, CustomizeCommandButtonsEventArgs e)
		{
			// The button is moved to x=10, level with the Back button, only on the connection
			// page. On every other page it is hidden. Whether it shows on the connection page is
			// decided by the version and action handlers and by LoadDefOrLastDbSettings.
			if (e.Page is WizardPage && ((Control)e.Page).Name == pageASConnectionSettings.Name)
			{
				this.btnCheckASConnection.Location = new System.Drawing.Point(10, e.PrevButton.Location.Y);
			}
			else
			{
				this.btnCheckASConnection.Visible = false;
			}
		}

		/// <summary>
		/// Управление фокусом, для стартовой страницы теста значений.
		/// </summary>
		private void wizard_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
		{
			if (e.Page == this.pageASConnectionSettings)
			{
				// Runs every time the page is entered. Values the user already typed on this page
				// are replaced by the last saved connection settings when such settings exist.
				LoadDefOrLastDbSettings();
			}

			if (e.Page == pageMtShedule)
			{
				// используется потому что если перейти кнопкой конфигурации настроек
				// назад, то выбор папки не будет активен
				btnMtShedulePath.Focus();
				btnMtSheduleConfig.Focus();
				btnMtShedulePath.Focus();
			}

		}
		private void InitSQLiteSettings()
		{
			this.pageCompanyInfo.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "pageCompanyInfoHeaderText");
			this.lblCompanyId.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblCompanyId");
			this.lblCompanyIdInfo.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblCompanyIdInfo");
			this.btnDemo.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "btnDemo");
			this.lblCompanyDemo.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblCompanyDemo");
			// Shows the demo note at startup when the stored ID is the demo ID, ignoring case.
			this.lblCompanyDemo.Visible = DemoCompanyId.Equals(SQLiteTransportSettings.Instance.CompanyID, StringComparison.OrdinalIgnoreCase);

			this.txtCompanyId.Text = SQLiteTransportSettings.Instance.CompanyID;
			// Attached after the stored ID is assigned on the line above, so only user edits and
			// the Demo button set the flag.
			this.txtCompanyId.TextChanged += (o, e) => { _isSqliteSettingsChanged = true; };
		}

		private void SaveSQLiteSettings()
		{
			// The ID is trimmed before saving. txtCompanyId_Validating rejects input that is only
			// whitespace.
			SQLiteTransportSettings.Instance.CompanyID = this.txtCompanyId.Text.Trim();
			SQLiteTransportSettings.Instance.Save();
		}

		#endregion

		private void txtCompanyId_Validating(object sender, CancelEventArgs e)
		{
			// A whitespace-only value also counts as empty. The form's AutoValidate mode is
			// EnableAllowFocusChange, so focus can still move on; the error icon stays until the
			// value is fixed.
			if (String.IsNullOrEmpty(this.txtCompanyId.Text.Trim()))
			{
				e.Cancel = true;
				this.txtCompanyId.ErrorText = ResourcesManager.Instance().GetMember(LocalizationObject, "FieldCompanyIdIsMandatory");
				this.txtCompanyId.ErrorIconAlignment = ErrorIconAlignment.MiddleRight;
			}
		}

		private void btnDemo_Click(object sender, EventArgs e)
		{
			// Setting EditValue also raises TextChanged, so the company group is marked dirty. It
			// also raises EditValueChanged, which re-checks whether the demo label should show.
			this.txtCompanyId.EditValue = DemoCompanyId;
			this.lblCompanyDemo.Visible = true;
		}

		private void txtCompanyId_EditValueChanged(object sender, EventArgs e)
		{
			// Compares the untrimmed text, so the demo ID with a trailing space hides the label,
			// even though the saved value would be trimmed.
			this.lblCompanyDemo.Visible = DemoCompanyId.Equals(this.txtCompanyId.Text, StringComparison.OrdinalIgnoreCase);
		}

		#region Настройка онлайн обмена

		private void SynchronizationSettings()
		{
			// Gets the shared instance, so other code that reads these settings sees the values
			// changed on save.
			_syncSettings = Settings.Instance<SyncTransportSettings>();
			_syncSettings.CheckPath = false;

			//страница настройки сервиса репликации
			InitPageReplicationServiceSettings();

			//страница настройки параметров данных
			InitPageDataSettings();

			//страница настройки архивирования
			InitPageArchiving();
		}

		private void InitPageReplicationServiceSettings()
		{
			this.pageServiceSettings.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "pageReplicationServiceSettings");
			this.lblObmetroServicePath.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblObmetroServicePath");

			// The service address belongs to the scheduler group, not the sync group. Editing it
			// marks the scheduler settings dirty.
			txtObmetroServicePath.Text = _shedulerSettings.BaseAddress;
			txtObmetroServicePath.TextChanged += shedulerSettingsChanged;
		}

		private void InitPageDataSettings()
		{
			this.pageDataSettings.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "pageDataSettingsHeaderText");
			this.lblDataSeperator.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblDataSeperator");
			this.lblSymbolCoding.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblSymbolCoding");

			//Символы разделения данных
			FillLookupEditWithLocalizedValues(this.cmbDataSeperator, typeof(DecimalSeparator), _syncSettings.DecimalSeparator);
			this.cmbDataSeperator.EditValueChanged += syncSettingsChanged;

			//Символы кодировки текста
			this.cmbSymbolCoding.Properties.DataSource = Enum.GetValues(typeof(SyncEncoding));
			this.cmbSymbolCoding.Properties.ShowHeader = false;
			this.cmbSymbolCoding.EditValue = _syncSettings.SyncEncoding;
			this.cmbSymbolCoding.EditValueChanged += syncSettingsChanged;
		}

		private void InitPageArchiving()
		{
			this.pageArchiving.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "pageArchivingHeaderText");
			this.lblArchiveCommand.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblArchiveCommand");
			this.lblArchiveFolderName.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblArchiveFolderName");
			this.lblArchiveDesc.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblArchiveDesc");

			//Режимы архивирования, обработки файлов
			cmbArchiveCommand.Properties.EditValueChanged += Properties_EditValueChanged;
			FillLookupEditWithLocalizedValues(cmbArchiveCommand, typeof(ArchiveCommand), _syncSettings.ArchiveCommand);
			cmbArchiveCommand.Properties.EditValueChanged += syncSettingsChanged;

			//Имя папки для сохранения архивируемых данных
			btnArchiveFolderName.Text = Path.Combine(_syncSettings.Path ?? String.Empty, _syncSettings.ArchiveFolderName);
			btnArchiveFolderName.TextChanged += syncSettingsChanged;
			btnArchiveFolderName.ButtonClick += btnArchiveFolderName_ButtonClick;

			//Архивировать файлы старше
			spinRetentionPeriod.Properties.MinValue = 1;
			// Limits the period to 1..1000 days. The initial value takes only TimeSpan.Days, so a
			// stored 2 days 12 hours shows as 2.
			spinRetentionPeriod.Properties.MaxValue = 1000;
			spinRetentionPeriod.Value = _syncSettings.RetentionPeriod.Days;
			spinRetentionPeriod.ValueChanged += syncSettingsChanged;
		}

		private void SaveSyncSettings()
		{
			// The sync folder field sits on the account-system page, but its value is saved in the
			// sync group.
			_syncSettings.Path = btnSyncFolderPath.Text;
			// Reads the Key column of the selected row of the localized data source, which is the
			// DecimalSeparator value.
			_syncSettings.DecimalSeparator = (DecimalSeparator)this.cmbDataSeperator.GetColumnValue("Key");
			_syncSettings.SyncEncoding = (SyncEncoding)this.cmbSymbolCoding.EditValue;
			_syncSettings.ArchiveCommand = (ArchiveCommand)this.cmbArchiveCommand.EditValue;
			_syncSettings.ArchiveFolderName = Path.GetFileName(btnArchiveFolderName.Text);
			// Whole days only. For example, a spin value of 14 becomes a 14-day TimeSpan with zero
			// hours, minutes and seconds.
			_syncSettings.RetentionPeriod = new TimeSpan(Convert.ToInt32(spinRetentionPeriod.Value), 0, 0, 0);
			_syncSettings.Save();
		}

		/// <summary>
		/// Pairs each enum value with the localized name at the same index and returns KeyValuePair
		/// items, whose Key and Value properties become the lookup columns. It assumes
		/// GetLocalizedNames returns names in the same order and count. An enum with two names for
		/// one value would make Dictionary.Add throw.
		/// </summary>
		private Array GetLocalizedEnumData(Type dateType)
		{
			Dictionary<object, string> resultList = new Dictionary<object, string>();
			var enumData = Enum.GetValues(dateType);
			var names = new List<String>(Extensions.LocalizedEnumExtensions.GetLocalizedNames(Enum.GetValues(dateType)));
			for (int i = 0; i < enumData.Length; i++)
			{
				resultList.Add(enumData.GetValue(i), names[i]);
			}

			return resultList.ToArray();
		}

		private void FillLookupEditWithLocalizedValues(DevExpress.XtraEditors.LookUpEdit control, Type dateType, Object defValue)
		{
			// ForceInitialize and PopulateColumns build the Key and Value columns from the pair
			// type. The Key column exists only after that, so only then can it be hidden.
			control.Properties.DataSource = GetLocalizedEnumData(dateType);
			control.Properties.DisplayMember = "Value";
			control.Properties.ValueMember = "Key";
			control.Properties.ForceInitialize();
			control.Properties.PopulateColumns();
			control.Properties.Columns["Key"].Visible = false;
			// The stored value is looked up through the Key column, and the matching row's key
			// becomes the selection.
			int index = control.Properties.GetDataSourceRowIndex("Key", defValue);
			control.EditValue = control.Properties.GetDataSourceValue("Key", index);
			control.Properties.ShowHeader = false;
		}

		/// <summary>
		/// Shared by the sync folder field and the schedule path field. The dialog opens at the
		/// current path only if that folder exists. The field changes only when the user picks a
		/// different folder; DoValidate then re-runs its Validating handler so the error icon is
		/// refreshed at once.
		/// </summary>
		private void btnFolderPath_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			if (sender is DevExpress.XtraEditors.ButtonEdit)
			{
				FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
				if (Directory.Exists(((DevExpress.XtraEditors.ButtonEdit)sender).Text))
				{
					folderBrowserDialog.SelectedPath = ((DevExpress.XtraEditors.ButtonEdit)sender).Text;
				}
				if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
				{
					if (((DevExpress.XtraEditors.ButtonEdit)sender).Text != folderBrowserDialog.SelectedPath)
					{
						((DevExpress.XtraEditors.ButtonEdit)sender).Text = folderBrowserDialog.SelectedPath;
						((DevExpress.XtraEditors.ButtonEdit)sender).DoValidate(DevExpress.XtraEditors.PopupCloseMode.Normal);
					}
				}
			}

		}

		/// <summary>
		/// Only the last segment of the chosen folder is used, and it is placed under the sync
		/// folder. For example, picking "D:\Backup\Old" with sync folder "C:\Sync" gives
		/// "C:\Sync\Old". Picking a folder with the same last name as the current one changes
		/// nothing, even if its parent differs.
		/// </summary>
		private void btnArchiveFolderName_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			if (Directory.Exists(btnArchiveFolderName.Text))
			{
				folderBrowserDialog.SelectedPath = btnArchiveFolderName.Text;
			}
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				var fileName = Path.GetFileName(btnArchiveFolderName.Text);
				var selectedFileName = Path.GetFileName(folderBrowserDialog.SelectedPath);
				if (selectedFileName != fileName)
				{
					btnArchiveFolderName.Text = Path.Combine(btnSyncFolderPath.Text, selectedFileName);
				}
			}
		}

		private void Properties_EditValueChanged(object sender, EventArgs e)
		{
			// Needed because the fill can raise this handler before any value is selected.
			if (cmbArchiveCommand.EditValue == null) return;
			// Archive shows the folder and the period, Delete shows only the period, and None
			// hides both. The period label text is switched so it matches the chosen mode.
			if ((ArchiveCommand)cmbArchiveCommand.EditValue == ArchiveCommand.Archive)
			{
				btnArchiveFolderName.Visible = true;
				lblArchiveFolderName.Visible = true;
				spinRetentionPeriod.Visible = true;
				lblRetentionPeriod.Visible = true;
				lblDays.Visible = true;
				lblRetentionPeriod.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblArchivePeriod", true);
			}
			else if ((ArchiveCommand)cmbArchiveCommand.EditValue == ArchiveCommand.Delete)
			{
				btnArchiveFolderName.Visible = false;
				lblArchiveFolderName.Visible = false;
				spinRetentionPeriod.Visible = true;
				lblRetentionPeriod.Visible = true;
				lblDays.Visible = true;
				lblRetentionPeriod.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblDeletePeriod", true);
			}
			else if ((ArchiveCommand)cmbArchiveCommand.EditValue == ArchiveCommand.None)
			{
				btnArchiveFolderName.Visible = false;
				lblArchiveFolderName.Visible = false;
				spinRetentionPeriod.Visible = false;
				lblRetentionPeriod.Visible = false;
				lblDays.Visible = false;
			}
		}

		/// <summary>
		/// Shared by every control of the sync group.
		/// </summary>
		private void syncSettingsChanged(object sender, EventArgs e)
		{
			_isSyncSettingsChanged = true;
		}

		#endregion

		#region Настройка данных учетной системы

		private void InitASConnectionSettings()
		{
			this.pageASConnectionSettings.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "pageASConnectionSettingsHeaderText");
			this.pageMtShedule.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "pageMtSheduleText");
			this.lblTimeoutExchangeWithAS.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblTimeoutExchangeWithAC");
			this.lblQueuePath.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblQueuePath");
			this.lblTimeoutQueue.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblTimeoutQueue");
			this.lblSyncFolderPath.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblSyncFolderPath");
			this.labelMTVersion.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "labelMTVersion");
			this.lblUserName.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblUserName");
			this.lblPassword.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblPassword");
			this.lblTimeoutExchangeWithAS.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblTimeoutExchangeWithAS");
			this.lblDbChoose.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblDbChoose");
			this.lblQueuePath.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblQueuePath");
			this.lblTimeoutQueue.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblTimeoutQueue");
			this.lblMtShedulePath.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblMtShedulePath");
			this.lblMtSheduleWarning.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "lblMtSheduleWarning");


			btnSyncFolderPath.ToolTip = ResourcesManager.Instance().GetMember(LocalizationObject, "btnSyncFolderPathToolTip");
			btnMtSheduleConfig.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "btnMtSheduleConfigText");

			// Each item's value is the enum member. The description key below is built from its
			// name, for example "TradeManagementVersion_V_11_Description".
			this.rgUTVersion.Properties.Items.AddRange(new[]
				{
					new DevExpress.XtraEditors.Controls.RadioGroupItem(TradeManagementVersion.V_11, "1С Управление торговлей 11"),
					new DevExpress.XtraEditors.Controls.RadioGroupItem(TradeManagementVersion.V_10_3, "1С Управление торговлей 10.3"),
				});

			// Starts at UT 11. LoadDefOrLastDbSettings may replace this for a saved 8.2
			// connection.
			this.rgUTVersion.EditValue = TradeManagementVersion.V_11;

			foreach (DevExpress.XtraEditors.Controls.RadioGroupItem item in this.rgUTVersion.Properties.Items)
			{
				item.Description = ResourcesManager.Instance().GetMember(LocalizationObject, $"TradeManagementVersion_{item.Value}_Description");
			}

			txtUserName.ErrorIconAlignment = ErrorIconAlignment.MiddleRight;
			this.txtUserName.CausesValidation = true;
			this.txtQueuePath.CausesValidation = true;
			this.btnSyncFolderPath.CausesValidation = true;

			// Maps the stored string to an index. "2.0" gives 0, and "3.0", null or any other
			// value gives 1. SaveShedulerSettings maps the index back.
			switch (_shedulerSettings.MTVersion)
			{
				case "2.0": comboMTVersion.SelectedIndex = 0; break;
				case "3.0": comboMTVersion.SelectedIndex = 1; break;
				default: comboMTVersion.SelectedIndex = 1; break;
			}
			comboMTVersion.SelectedText = _shedulerSettings.MTVersion;

			spinTimeoutExchangeWithAC.Properties.MinValue = 1;
			spinTimeoutExchangeWithAC.Properties.MaxValue = 1000;
			// Stored in seconds, shown in minutes. For example, 120 becomes 2, and the save path
			// turns 2 back into 120.
			spinTimeoutExchangeWithAC.Value = Convert.ToDecimal(TimeSpan.FromSeconds(_shedulerSettings.TimeoutASexchange).TotalMinutes);
			spinTimeoutExchangeWithAC.ValueChanged += shedulerSettingsChanged;

			this.txtQueuePath.Text = _shedulerSettings.QueuePath;
			this.txtQueuePath.TextChanged += shedulerSettingsChanged;

			spinTimeoutQueue.Properties.MinValue = 1;
			spinTimeoutQueue.Properties.MaxValue = 1000;
			spinTimeoutQueue.Value = Convert.ToDecimal(TimeSpan.FromSeconds(_shedulerSettings.QueueTimeout).TotalMinutes);
			spinTimeoutQueue.ValueChanged += shedulerSettingsChanged;

			// Both groups are marked dirty by this field, because SaveSyncSettings stores it as
			// Path and GetASConnSettings uses it as DataExchangePath.
			btnSyncFolderPath.Text = _syncSettings.Path;
			this.btnSyncFolderPath.ButtonClick += btnFolderPath_ButtonClick;
			this.btnSyncFolderPath.TextChanged += syncSettingsChanged;
			this.btnSyncFolderPath.TextChanged += shedulerSettingsChanged;

			this.btnMtShedulePath.ButtonClick += btnFolderPath_ButtonClick;
			// This assignment raises the EditValueChanged handler wired by the designer. That
			// handler sets the scheduler flag and validates the path.
			this.btnMtShedulePath.EditValue = _shedulerSettings.MtTaskShedulePath;

			this.txtUserName.TextChanged += shedulerSettingsChanged;
			this.txtPassword.TextChanged += shedulerSettingsChanged;

			// Attached before the lists are filled, so selecting the first database during load
			// already sets the scheduler flag.
			this.cmbDbSettings.EditValueChanged += shedulerSettingsChanged;

			FillControlsWithASConnectionSettings();
		}

		private void FillControlsWithASConnectionSettings()
		{
			Dictionary<AccountSystemVersion, string> avilableASVersions = new Dictionary<AccountSystemVersion, string>();

			// Databases are queried for both 8.x versions. A version with no databases is left out
			// of the version list.
			_db_8_1_ConnSettings = AccountSystemUtils.GetDbListByServer(AccountSystemVersion.V_8_1);
			_db_8_2_ConnSettings = AccountSystemUtils.GetDbListByServer(AccountSystemVersion.V_8_2);

			//требует прав Админов. Если не выполнятеся,то нужно внести в реестр праву на запись для группы пользователей Users для ветки HKLM\SYSTEM\CurrentControlSet\Services\EventLog
			if (_db_8_1_ConnSettings.Count > 0 || _db_8_2_ConnSettings.Count > 0)
			{
				AccountSystemUtils.SetRegKey();
			}

			if (_db_8_1_ConnSettings.Count > 0)
			{
				avilableASVersions.Add(AccountSystemVersion.V_8_1, ResourcesManager.Instance().GetMember(LocalizationObject, "AccountSystemVersion_V_8_1"));
			}
			if (_db_8_2_ConnSettings.Count > 0)
			{
				avilableASVersions.Add(AccountSystemVersion.V_8_2, ResourcesManager.Instance().GetMember(LocalizationObject, "AccountSystemVersion_V_8_2"));
			}

			// Version 7.7 is always added last, so the list is never empty. The default is its
			// first entry: 8.1 if any 8.1 databases were found, otherwise 8.2, otherwise 7.7.
			avilableASVersions.Add(AccountSystemVersion.V_7_7, ResourcesManager.Instance().GetMember(LocalizationObject, "AccountSystemVersion_V_7_7"));

			this.cmbAsVersions.Properties.DataSource = new BindingSource(avilableASVersions, null);
			this.cmbAsVersions.Properties.DisplayMember = "Value";
			this.cmbAsVersions.Properties.ValueMember = "Key";

			this.cmbAsVersions.Properties.ForceInitialize();
			this.cmbAsVersions.Properties.PopulateColumns();
			// Attached before the default is set, so the database list, panels and validation
			// flags match the first version right away.
			this.cmbAsVersions.EditValueChanged += cmbAsVersions_EditValueChanged;
			this.cmbAsVersions.EditValue = cmbAsVersions.Properties.GetDataSourceValue("Key", 0);
			this.cmbAsVersions.Properties.ShowHeader = false;
			// Only the Value column stays visible. The caption comparison ignores case.
			foreach (DevExpress.XtraEditors.Controls.LookUpColumnInfo item in this.cmbAsVersions.Properties.Columns)
			{
				if (!item.Caption.Equals("Value", StringComparison.OrdinalIgnoreCase))
				{
					item.Visible = false;
				}
			}

			// UseSettings comes first, so it becomes the default selection.
			Dictionary<SettingsAction, string> actionList = new Dictionary<SettingsAction, string>();
			actionList.Add(SettingsAction.UseSettings, "Использовать указанные настройки");
			actionList.Add(SettingsAction.DoNothing, "Не менять настройки");
			actionList.Add(SettingsAction.ClearSettings, "Нет связи с УС");

			this.cmbSettingAction.Properties.DataSource = new BindingSource(actionList, null);
			this.cmbSettingAction.Properties.DisplayMember = "Value";
			this.cmbSettingAction.Properties.ValueMember = "Key";

			this.cmbSettingAction.Properties.ForceInitialize();
			this.cmbSettingAction.Properties.PopulateColumns();
			// Setting the default below raises this handler, which calls the version handler to
			// lay out the page again.
			this.cmbSettingAction.EditValueChanged += cmbSettingAction_EditValueChanged;
			this.cmbSettingAction.EditValue = cmbSettingAction.Properties.GetDataSourceValue("Key", 0);
			this.cmbSettingAction.Properties.ShowHeader = false;
			foreach (DevExpress.XtraEditors.Controls.LookUpColumnInfo item in this.cmbSettingAction.Properties.Columns)
			{
				if (!item.Caption.Equals("Value", StringComparison.OrdinalIgnoreCase))
				{
					item.Visible = false;
				}
			}
		}

		private void CreateButtonForCheckConnection()
		{
			// Created by hand as a WizardButton of the wizard and kept hidden until the connection
			// page and an 8.x version show it.
			this.btnCheckASConnection = new WizardButton(this.wizard);
			this.btnCheckASConnection.Name = "btnCheckASConnection";
			this.btnCheckASConnection.Size = new System.Drawing.Size(175, 23);
			this.btnCheckASConnection.Text = ResourcesManager.Instance().GetMember(LocalizationObject, "btnCheckASConnectionText");
			this.btnCheckASConnection.Visible = false;
			this.btnCheckASConnection.Click += btnCheckASConnection_Click;
		}

		private void SaveShedulerSettings()
		{
			// DoNothing returns before anything is saved, so the service address, MT version and
			// schedule path are not saved either, and the service is not restarted.
			if ((SettingsAction)this.cmbSettingAction.EditValue == SettingsAction.DoNothing)
			{
				return;
			}

			if ((SettingsAction)this.cmbSettingAction.EditValue == SettingsAction.ClearSettings)
			{
				// ClearSettings empties both the exchange path and the queue, removes the last
				// exchange settings, and then goes on to save the common fields below.
				_shedulerSettings.PathASexchange = String.Empty;
				_shedulerSettings.QueuePath = String.Empty;
				AccountSystemUtils.DeleteLastExchangeSettings();
			}
			else if (((AccountSystemVersion)this.cmbAsVersions.EditValue == AccountSystemVersion.V_8_1)
				|| ((AccountSystemVersion)this.cmbAsVersions.EditValue == AccountSystemVersion.V_8_2))
			{
				// The file is created first, so the path read from AccountSystemUtils on the next
				// line refers to it. The queue path is emptied, since 8.x exchange uses a file and
				// not a queue.
				AccountSystemUtils.CreateExchangeFile(GetASConnSettings());
				_shedulerSettings.PathASexchange = AccountSystemUtils._exchangeFile;
				// Minutes to seconds. For example, 3 becomes 180.
				_shedulerSettings.TimeoutASexchange = (int)TimeSpan.FromMinutes(Convert.ToDouble(this.spinTimeoutExchangeWithAC.Value)).TotalSeconds;
				_shedulerSettings.QueuePath = String.Empty;
			}
			else if (((AccountSystemVersion)this.cmbAsVersions.EditValue == AccountSystemVersion.V_7_7))
			{
				AccountSystemUtils.DeleteLastExchangeSettings();
				_shedulerSettings.QueuePath = this.txtQueuePath.Text;
				_shedulerSettings.QueueTimeout = (int)TimeSpan.FromMinutes(Convert.ToDouble(this.spinTimeoutQueue.Value)).TotalSeconds;
				_shedulerSettings.PathASexchange = String.Empty;
			}

			// Index 0 saves "2.0". Index 1, or no selection (-1), saves "3.0".
			switch (comboMTVersion.SelectedIndex)
			{
				case 0: _shedulerSettings.MTVersion = "2.0"; break;
				case 1: _shedulerSettings.MTVersion = "3.0"; break;
				default: _shedulerSettings.MTVersion = "3.0"; break;
			}

			_shedulerSettings.BaseAddress = this.txtObmetroServicePath.Text;
			// Convert.ToString turns a null EditValue into an empty string.
			_shedulerSettings.MtTaskShedulePath = Convert.ToString(btnMtShedulePath.EditValue);
			_shedulerSettings.Save();


			// Перезагружаем сервис обмена
			try
			{
				// Stops the service if it is running or starting and can be stopped, re-reads its
				// status, and starts it if it is now stopped or stopping. WaitForStatus has no
				// timeout, so the UI waits until each state is reached. If the service cannot
				// stop, it stays running and is not restarted. Any exception, such as a missing
				// service, is only logged.
				ServiceController controller = new ServiceController(_shedulerSettings.ServiceName);
				if (controller.Status.Equals(ServiceControllerStatus.Running) || controller.Status.Equals(ServiceControllerStatus.StartPending))
				{
					if (controller.CanStop)
					{
						controller.Stop();
						controller.WaitForStatus(ServiceControllerStatus.Stopped);
						LogAdapter.Log(LogLevel.Info, SettingsWizardPlugin.AssemblyName, string.Format(ResourcesManager.Instance().GetMember(LocalizationObject, "StopSheduler"),_shedulerSettings.ServiceName));
					}
				}

				controller.Refresh();

				if (controller.Status.Equals(ServiceControllerStatus.Stopped) || controller.Status.Equals(ServiceControllerStatus.StopPending))
				{
					controller.Start();
					controller.WaitForStatus(ServiceControllerStatus.Running);
					LogAdapter.Log(LogLevel.Info, SettingsWizardPlugin.AssemblyName, string.Format(ResourcesManager.Instance().GetMember(LocalizationObject, "StartSheduler"), _shedulerSettings.ServiceName));
				}

				controller.Refresh();
			}
			catch
			{
				LogAdapter.Log(LogLevel.Error, SettingsWizardPlugin.AssemblyName, ResourcesManager.Instance().GetMember(LocalizationObject, "ErrorDuringRestartingService"));
			}
		}

		/// <summary>
		/// Метод для заполнения списка найденых баз с УС.
		/// </summary>
		private void InitCmbDbSettings()
		{
			// The caller sets DataSource first. Here the Name and Path columns are bound and
			// built, and the first database is selected.
			this.cmbDbSettings.Properties.DisplayMember = "Name";
			this.cmbDbSettings.Properties.ValueMember = "Path";

			this.cmbDbSettings.Properties.ForceInitialize();
			this.cmbDbSettings.Properties.PopulateColumns();

			this.cmbDbSettings.EditValue = cmbDbSettings.Properties.GetDataSourceValue("Path", 0);

			// Name and Path get localized captions. Version stays visible only for 8.2 servers,
			// and every other column is hidden.
			foreach (DevExpress.XtraEditors.Controls.LookUpColumnInfo item in this.cmbDbSettings.Properties.Columns)
			{
				if (item.FieldName == "Name")
				{
					item.Caption = ResourcesManager.Instance().GetMember(LocalizationObject, "columnName");
				}
				else if (item.FieldName == "Path")
				{
					item.Caption = ResourcesManager.Instance().GetMember(LocalizationObject, "columnPath");
				}
				else if (item.FieldName == "Version" && (AccountSystemVersion)(this.cmbAsVersions.EditValue) == AccountSystemVersion.V_8_2)
				{
					item.Caption = ResourcesManager.Instance().GetMember(LocalizationObject, "columnVersion");
				}
				else
				{
					item.Visible = false;
				}
			}
		}

		private void LoadDefOrLastDbSettings()
		{
			// With no 8.x databases there is nothing to restore, and the page keeps the 7.7
			// default.
			if ((_db_8_1_ConnSettings.Count == 0) && (_db_8_2_ConnSettings.Count == 0))
			{
				return;
			}

			// Производится попытка загрузки последних настроек в форму, если они есть
			ASDbConnectionSettings setting = AccountSystemUtils.GetLastSettings();
			if (setting == null)
			{
				// Если последних настроек нет, то пробуем сделать запись "Нет связи с УС"
				if (!String.IsNullOrEmpty(_shedulerSettings.QueuePath))
				{
					this.cmbAsVersions.EditValue = AccountSystemVersion.V_7_7;
					return;
				}
				this.cmbSettingAction.EditValue = SettingsAction.ClearSettings;
				return;
			}

			// The saved version is selected only if databases for it were found. Otherwise the
			// current version selection stays.
			this.btnCheckASConnection.Visible = true;
			if ((setting.ServerVersion == AccountSystemVersion.V_8_1) && (_db_8_1_ConnSettings.Count > 0))
			{
				this.cmbAsVersions.EditValue = AccountSystemVersion.V_8_1;
			}
			else if ((setting.ServerVersion == AccountSystemVersion.V_8_2) && (_db_8_2_ConnSettings.Count > 0))
			{
				this.cmbAsVersions.EditValue = AccountSystemVersion.V_8_2;
			}

			this.txtUserName.Text = setting.User;
			this.txtPassword.Text = setting.Password;

			// Selects the saved database by its Path column.
			var ind = cmbDbSettings.Properties.GetDataSourceRowIndex("Path", setting.Path);
			this.cmbDbSettings.EditValue = cmbDbSettings.Properties.GetDataSourceValue("Path", ind);

			if (setting.ServerVersion == AccountSystemVersion.V_8_2)
			{
				this.rgUTVersion.SelectedIndex = this.rgUTVersion.Properties.Items.GetItemIndexByValue(setting.TMVersion);
			}

			// Runs validation at once so missing fields show their error icons as soon as the page
			// opens.
			this.pageASConnectionSettings.ValidateChildren();
		}

		/// <summary>
		/// Switches the database list and panels to the chosen version. CausesValidation is set
		/// only on the required field of the visible group: the user name for 8.x and the queue
		/// path for 7.7.
		/// </summary>
		private void cmbAsVersions_EditValueChanged(object sender, EventArgs e)
		{
			if ((AccountSystemVersion)(this.cmbAsVersions.EditValue) == AccountSystemVersion.V_8_1)
			{
				this.cmbDbSettings.Properties.DataSource = _db_8_1_ConnSettings;
				this.InitCmbDbSettings();
				this.tlpDbConnection.Visible = true;
				this.rgUTVersion.Visible = false;
				this.tlpQueueSettings.Visible = false;
				this.btnCheckASConnection.Visible = true;
				this.txtUserName.CausesValidation = true;
				this.txtQueuePath.CausesValidation = false;
			}
			else if ((AccountSystemVersion)(this.cmbAsVersions.EditValue) == AccountSystemVersion.V_8_2)
			{
				this.cmbDbSettings.Properties.DataSource = _db_8_2_ConnSettings;
				this.InitCmbDbSettings();
				this.tlpDbConnection.Visible = true;
				this.rgUTVersion.Visible = true;
				this.tlpQueueSettings.Visible = false;
				this.btnCheckASConnection.Visible = true;
				this.txtUserName.CausesValidation = true;
				this.txtQueuePath.CausesValidation = false;
			}
			else if ((AccountSystemVersion)(this.cmbAsVersions.EditValue) == AccountSystemVersion.V_7_7)
			{
				this.tlpDbConnection.Visible = false;
				this.tlpQueueSettings.Visible = true;
				this.btnCheckASConnection.Visible = false;
				this.txtUserName.CausesValidation = false;
				this.txtQueuePath.CausesValidation = true;
			}

			// Validates again so the error icons match the fields that are now shown.
			this.pageASConnectionSettings.ValidateChildren();
		}

		private void cmbSettingAction_EditValueChanged(object sender, EventArgs e)
		{
			if ((SettingsAction)this.cmbSettingAction.EditValue == SettingsAction.UseSettings)
			{
				this.cmbAsVersions.Visible = true;
				// Called directly with null arguments. The handler ignores its arguments and reads
				// the current version from the combo.
				this.cmbAsVersions_EditValueChanged(null, null);
			}
			else
			{
				// With any action other than UseSettings, every connection control is hidden, and
				// neither required field takes part in validation.
				this.cmbAsVersions.Visible = false;
				this.tlpDbConnection.Visible = false;
				this.tlpQueueSettings.Visible = false;
				this.btnCheckASConnection.Visible = false;
				this.txtUserName.CausesValidation = false;
				this.txtQueuePath.CausesValidation = false;
			}
		}

		/// <summary>
		/// Shared by all scheduler-group controls. The validation call only acts on ButtonEdit
		/// senders, and its fresh CancelEventArgs is discarded, so for a text box or spin this only
		/// sets the flag.
		/// </summary>
		private void shedulerSettingsChanged(object sender, EventArgs e)
		{
			_isShedulerSettingsChanged = true;
			this.btnFolderPath_Validating(sender, new CancelEventArgs());
		}

		private void btnCheckASConnection_Click(object sender, EventArgs e)
		{
			// Connects only if every field on the page passes validation.
			if (this.pageASConnectionSettings.ValidateChildren())
			{
				AccountSystemUtils.RunCheckConnection(GetASConnSettings());
			}
		}

		/// <summary>
		/// Finds the selected database by path, ignoring case, and fills in the version-specific
		/// trade management version, the user, the password and the sync folder. Returns null for
		/// 7.7, which has no database connection. The user name is trimmed, but the password is
		/// kept as typed.
		/// </summary>
		private ASDbConnectionSettings GetASConnSettings()
		{
			ASDbConnectionSettings result;
			if ((AccountSystemVersion)this.cmbAsVersions.EditValue == AccountSystemVersion.V_8_1)
			{
				result = _db_8_1_ConnSettings.Find(s => s.Path.Equals(this.cmbDbSettings.EditValue.ToString(), StringComparison.OrdinalIgnoreCase));
				result.TMVersion = TradeManagementVersion.V_10_3; // нет возможности выбрать версию УТ, поэтому всегда 1С 10.3
			}
			else if ((AccountSystemVersion)this.cmbAsVersions.EditValue == AccountSystemVersion.V_8_2)
			{
				result = _db_8_2_ConnSettings.Find(s => s.Path.Equals(this.cmbDbSettings.EditValue.ToString(), StringComparison.OrdinalIgnoreCase));
				result.TMVersion = (TradeManagementVersion)this.rgUTVersion.Properties.Items[this.rgUTVersion.SelectedIndex].Value;
			}
			else
			{
				return null;
			}

			result.User = this.txtUserName.Text.Trim();
			result.Password = this.txtPassword.Text;
			result.DataExchangePath = this.btnSyncFolderPath.Text;

			return result;
		}

		private void txtUserName_Validating(object sender, CancelEventArgs e)
		{
			// A whitespace-only login counts as empty.
			if (String.IsNullOrEmpty(this.txtUserName.Text.Trim()))
			{
				e.Cancel = true;
				this.txtUserName.ErrorText = ResourcesManager.Instance().GetMember(LocalizationObject, "FieldLoginIsMandatory");
				this.txtUserName.ErrorIconAlignment = ErrorIconAlignment.MiddleRight;
			}
		}

		/// <summary>
		/// Handles only controls whose exact type is ButtonEdit. A null value or a path to a folder
		/// that does not exist is marked with an error; a valid path clears the error text and
		/// icon.
		/// </summary>
		private void btnFolderPath_Validating(object sender, CancelEventArgs e)
		{
			if (sender.GetType() == typeof(DevExpress.XtraEditors.ButtonEdit))
			{
				if (((DevExpress.XtraEditors.ButtonEdit)sender).EditValue == null ||
					!Directory.Exists(((DevExpress.XtraEditors.ButtonEdit)sender).EditValue.ToString()))
				{
					e.Cancel = true;
					((DevExpress.XtraEditors.ButtonEdit)sender).ErrorText = ResourcesManager.Instance().GetMember(LocalizationObject, "FieldSyncFolderPathValidationError");
					((DevExpress.XtraEditors.ButtonEdit)sender).ErrorIconAlignment = ErrorIconAlignment.MiddleRight;
				}
				else
				{
					((DevExpress.XtraEditors.ButtonEdit)sender).ErrorText = string.Empty;
					((DevExpress.XtraEditors.ButtonEdit)sender).ErrorIcon = null;
				}
				// Вынужден обойти проверку за неимением источников по валидации контрола.
				if (((DevExpress.XtraEditors.ButtonEdit)sender).Name.Equals("btnMtShedulePath", StringComparison.OrdinalIgnoreCase))
				{
					// The schedule path therefore shows its error icon but never blocks focus or
					// page validation.
					e.Cancel = false;
				}
			}
		}

		private void txtQueuePath_Validating(object sender, CancelEventArgs e)
		{
			// A whitespace-only queue name counts as empty.
			if (String.IsNullOrEmpty(this.txtQueuePath.Text.Trim()))
			{
				e.Cancel = true;
				this.txtQueuePath.ErrorText = ResourcesManager.Instance().GetMember(LocalizationObject, "FieldQueuePathIsMandatory");
				this.txtQueuePath.ErrorIconAlignment = ErrorIconAlignment.MiddleRight;
			}
		}

		private void btnMtSheduleConfig_Click(object sender, EventArgs e)
		{
			// The form is hidden and disabled while the external schedule editor runs with the
			// "-mtshedule" argument. WaitForExit blocks the UI thread until that process exits,
			// and then the form is shown again.
			this.Enabled = false;
			this.Hide();
			ProcessStartInfo processInfo = new ProcessStartInfo("obmetro_Sheduler.exe", "-mtshedule");
			processInfo.CreateNoWindow = true;
			processInfo.WindowStyle = ProcessWindowStyle.Hidden;
			Process process = new Process();
			process.StartInfo = processInfo;
			process.Start();
			process.WaitForExit();
			this.Enabled = true;
			this.Show();
		}


		#endregion

	}
}
