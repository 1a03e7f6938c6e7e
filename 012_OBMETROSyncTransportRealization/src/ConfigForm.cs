/*
 * Lets the user pick a distributor node, choose, add or delete a named settings set for it, and
 * edit that set in a property grid. The caller fills LEDistrDataSource and may call
 * ShowSettingsByAttribute before the form loads. On load a distributor is selected, taken from the
 * ini value when it is in the list and otherwise the first item. Changing the distributor reloads
 * the settings list, and selecting a list entry stores its name in _curSetName and rebuilds the
 * grid. Each handler calls SetNodeSettings on the object from
 * Settings.Instance<SyncTransportSettings>() to switch it to the set it then works on, and
 * SaveChanges saves it under _curSetName.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.SyncTransport.Realization
{
    public partial class ConfigForm : XtraForm, IFormUpdate, ISyncConfigForm
    {

        /// <summary>
        /// Number of text lines given to the grid's description pane when ConfigForm_Load hides the
        /// distributor panel and the settings list.
        /// </summary>
        private const int DESC_LINES_NUMBER = 4;

        private SyncTransport _transport;
        /// <summary>
        /// Set to true by any edit in the property grid. Only a successful SaveChanges clears it,
        /// and callers can read or reset it through ChangedSettings.
        /// </summary>
        private bool _isChangedSettings;
        /// <summary>
        /// Null means every setting is shown. ShowSettingsByAttribute sets it, and ConfigForm_Load
        /// and each InitPropertyGrid call read it.
        /// </summary>
        private Attribute filterAttrib;
        /// <summary>
        /// Copied into the settings object's CheckPath just before every save. Defaults to true.
        /// </summary>
        private bool _checkPath = true;
        /// <summary>
        /// Name of the settings set chosen in lbSettings. It stays empty until a list item is
        /// selected, and InitPropertyGrid switches sets only when it is not empty.
        /// </summary>
        private string _curSetName = "";

        public ConfigForm(SyncTransport transport)
        {
            _transport = transport;

            InitializeComponent();
            // Must run after InitializeComponent, because it overwrites the captions and the
            // lookup column that the designer code creates.
            initControls();
            
            Load += new EventHandler(ConfigForm_Load);
     
            propertyGrid1.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid1_PropertyValueChanged);
        }        
        /// <summary>
        /// Replaces the captions with resource strings from the "solriTor" section. The lookup
        /// column is cleared and rebuilt so that its header is also localized.
        /// </summary>
        private void initControls()
        {
            lSettings.Text = ResourcesManager.Instance().GetMember("solriTor", "lSettingsText", true);
            this.btnAddDistr.ToolTip = ResourcesManager.Instance().GetMember("solriTor", "btnAddDistrToolTip", true);//btnAddDistr
            this.btApply.Text = ResourcesManager.Instance().GetMember("solriTor", "btApplyText", true);
            this.lbDistr.Text = ResourcesManager.Instance().GetMember("solriTor", "lbDistrText", true);
            this.sbDelSettings.ToolTip = ResourcesManager.Instance().GetMember("solriTor", "sbDelSettingsToolTip", true);//sbDelSettings
            this.sbAddSettings.ToolTip = ResourcesManager.Instance().GetMember("solriTor", "sbAddSettingsToolTip", true);//sbAddSettings
            this.Text = ResourcesManager.Instance().GetMember("solriTor", "ConfigFormTitle", true);
            this.groupControl1.Text = ResourcesManager.Instance().GetMember("solriTor", "groupControl1Text", true);
            this.leDistributor.Properties.Columns.Clear();
            this.leDistributor.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", ResourcesManager.Instance().GetMember("MainForm", "Name", true), 20, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.None)});            
        }
        void ConfigForm_Load(object sender, EventArgs e)
        {
            // The data source must be a List<SyncDistributor> or null, or this cast throws. A null
            // or empty list, or a value already set through LEDistrValue, skips the
            // auto-selection.
            List<SyncDistributor> lstDist = (List<SyncDistributor>)leDistributor.Properties.DataSource;
            // Устанавливаем первый элемент в списке
            if (leDistributor.EditValue == null && lstDist != null && lstDist.Count > 0)
            {
                // Получаем сохраненное значение из ini-файла
                var savedDistrNodeValue = GetSyncDistrFromRegistry();
                // Если из ini-файла считали значение, проверяем, есть ли это значение в списке
                if (savedDistrNodeValue != null)
                {
                    // Example: saved "42" with a node whose NodeID is 42 in the list selects 42.
                    // Saved "abc", or 42 missing from the list, selects the first node.
                    bool foundInList = false;
                    long nodeValToSelect = 0;
                    // Разбираем считанное значение
                    if (long.TryParse(savedDistrNodeValue.ToString(), out nodeValToSelect)) {
                        // Пробегаемся по списку узлов. Если считанное ранее значение есть в списке, то устанавливаем элемент соответствующий запомненному значению
                        foreach (SyncDistributor nodeItem in lstDist)
                        {
                            // Compares decimal strings, so this works whatever numeric type NodeID
                            // has.
                            if (nodeItem.NodeID.ToString().Equals(nodeValToSelect.ToString()))
                            {
                                foundInList = true;
                                break;
                            }
                        }
                        // На всяк считанное значение в списке отсутствует, то устанавливается первый объект
                        leDistributor.EditValue = foundInList ? nodeValToSelect : lstDist[0].NodeID;
                    } else
                        leDistributor.EditValue = lstDist[0].NodeID;
                } else
                    leDistributor.EditValue = lstDist[0].NodeID;
            }

            // Скрываем/отображаем элементы формы
            if (filterAttrib != null && filterAttrib is UsedInMTInstall)
            {
                // Install mode shows only the filtered grid. The grid is built here, because no
                // distributor selection runs to build it.
                lbSettings.Hide();
                pcDistributor.Hide();
                // Инициализируем стетки
                InitPropertyGrid();
                // Подгоняем размер окна, с учетом скрытых элементов
                ResizeDescriptionArea(DESC_LINES_NUMBER);                
            }
        }

        /// <summary>
        /// Reaches through reflection into the PropertyGrid child whose type is named "DocComment".
        /// It sets its Lines property and its base type's private userSized flag. This depends on
        /// internal member names of WinForms.
        /// </summary>
        private void ResizeDescriptionArea(int nNumLines)
        {
            // Форматируем размер описания PropertyGrid. По умолчанию колличество строк равно двум,
            // из-за большого размера текста приходится растягивать окно вниз.
            foreach (Control desk in propertyGrid1.Controls)
            {
                if (desk.GetType().Name == "DocComment")
                {
                    PropertyInfo pi = desk.GetType().GetProperty("Lines");
                    pi.SetValue(desk, nNumLines, null);

                    FieldInfo fi = desk.GetType().BaseType.GetField("userSized", BindingFlags.Instance | BindingFlags.NonPublic);
                    fi.SetValue(desk, true);
                }
            }
        }
        
        // Получить сохранённое значение NodeId из ini-файла
        private object GetSyncDistrFromRegistry()
        {
            // Reads key SyncDistrNodeID from section Synchronization. An empty string becomes
            // null, so ConfigForm_Load falls back to the first distributor.
            object value = INI.IniReadValue("Synchronization", "SyncDistrNodeID");
            if ((string)value == string.Empty)
                return null;
            return value;
        }

        #region Методы 

        // Установка начального значения в LookUpEdit
        public object LEDistrValue { set { leDistributor.EditValue = value; } }

        // Установка данных в LookUpEdit
        public object LEDistrDataSource
        {
                // ConfigForm_Load expects a List<SyncDistributor> here, with NodeID values that
                // serve as the lookup's EditValue.
                get { return leDistributor.Properties.DataSource; }
                set { leDistributor.Properties.DataSource = value; }
        }

        // Установка доступности кнопки "Добавить дистра"
        public bool EnableAddDistrButton { set { this.btnAddDistr.Enabled = value; } }

        // Инициализация списка доступных настроек
        public void InitSettingsList(long ContextNodeId)
        {
            // Loads the set names stored for this node, then rebuilds the grid with the current
            // _curSetName. Clearing the name is left to whoever calls this.
            lbSettings.DataSource = Settings.Instance<SyncTransportSettings>(ContextNodeId, DEMode.None).GetSettingsList();
            InitPropertyGrid();
        }

        // Инициализация формы с настройками
        public void InitPropertyGrid()
        {
            // With no set chosen, the grid shows whichever set the settings object is already on.
            if (!string.IsNullOrEmpty(_curSetName))
                Settings.Instance<SyncTransportSettings>().SetNodeSettings(_curSetName);
            // With a filter, SettingsWrapper receives the attribute as well.
            if (filterAttrib != null)
                propertyGrid1.SelectedObject = new SettingsWrapper(Settings.Instance<SyncTransportSettings>(), "solriTor", filterAttrib);
            else
                propertyGrid1.SelectedObject = new SettingsWrapper(Settings.Instance<SyncTransportSettings>(), "solriTor");
        }

        public bool CheckSettings
        {
            get { return _checkPath; }
            set { _checkPath = value; }
        }

        /// <summary>
        /// Applies CheckPath and the current set name, then saves. If Save returns false,
        /// _isChangedSettings stays true and false is returned.
        /// </summary>
        public bool SaveChanges()
        {
            Settings.Instance<SyncTransportSettings>().CheckPath = CheckSettings;
            Settings.Instance<SyncTransportSettings>().SetNodeSettings(_curSetName);
            if (Settings.Instance<SyncTransportSettings>().Save())
            {
                _isChangedSettings = false;
                return true;
            }
            else return false;
        }

        public void CancelChanges()
        {
        }

        #region ISignForm Members

        /// <summary>
        /// Affects hiding only if called before Load runs. Every later InitPropertyGrid call also
        /// reads the stored attribute.
        /// </summary>
        public void ShowSettingsByAttribute(Attribute attrib)
        {
            filterAttrib = attrib;
        }
        #endregion

        public bool ChangedSettings
        {
            get { return _isChangedSettings; }
            set { _isChangedSettings = value; }
        }

        #endregion

        #region Обработчики событий формы

        // Изменилось значение в PropertyGrid
        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            _isChangedSettings = true;
        }

        /// <summary>
        /// Raised by btnAddDistr with this form as sender. The form itself adds nothing to the
        /// distributor list.
        /// </summary>
        public event EventHandler AddNewDistributor;

        // Нажали кнопку Добавить дистра
        private void btnAddDistr_Click(object sender, EventArgs e)
        {
            if (AddNewDistributor != null)
                AddNewDistributor(this, EventArgs.Empty);
        }

        // Изменилась запись в LookUpEdit
        private void leDistributor_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            // Clearing the lookup does nothing. The unsaved-changes prompt appears only when
            // switching away from an existing distributor, and Cancel keeps the old value through
            // e.Cancel.
            if (e.NewValue != null)
            {
                // если выбираем тот же самый дистр (и ещё при том не первый) попруду спрашивает О то что настройки небыли сохранены
                if (e.OldValue != null)
                {
                    if (Settings.Instance<SyncTransportSettings>().IsSettingsChanged)
                        if (MessageBox.Show("Настройки дистра изменились и небыли сохранены, желаете продолжить?", "Репликация", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                        {
                            e.Cancel = true;
                            return;
                        }
                }
                // The settings object is requested for the new node before the list reload parses
                // the same value as a long. A value that is not numeric throws FormatException
                // there.
                Settings.Instance<SyncTransportSettings>(e.NewValue.ToString(), DEMode.None);
                InitSettingsList(long.Parse(e.NewValue.ToString()));
            }
        }
        // Выбрано значение из доступных настроек
        private void lbSettings_SelectedValueChanged(object sender, EventArgs e)
        {
            // A null selection, for example from an empty list, is ignored.
            if (lbSettings.SelectedItem != null)
            {
                _curSetName = lbSettings.SelectedItem.ToString();
                tbnewSettingsName.Text = _curSetName;
                InitPropertyGrid();
            }
        }
        // Нажали кнопку Добавить настройки
        private void sbAddSettings_Click(object sender, EventArgs e)
        {
            // Checks in order: a distributor is chosen, a name is entered, and the name is not in
            // the list and is not "default" in any letter case. Contains compares exactly, so
            // "abc" and "ABC" can both exist.
            if (string.IsNullOrEmpty(this.leDistributor.Text))
            {
                MessageBox.Show(ResourcesManager.Instance().GetMember("solriTor", "YouMustSelectDistributor", true), 
                                ResourcesManager.Instance().GetMember("solriTor", "Replication", true), 
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if (string.IsNullOrEmpty(this.tbnewSettingsName.Text))
            {
                MessageBox.Show(ResourcesManager.Instance().GetMember("solriTor", "EnterNameOfNewSettings", true), 
                                ResourcesManager.Instance().GetMember("solriTor", "Replication", true), 
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if (lbSettings.Items.Contains(tbnewSettingsName.Text) || (tbnewSettingsName.Text.ToLower() == "default"))
            {
                MessageBox.Show(ResourcesManager.Instance().GetMember("solriTor", "SettingsWithThatNameAlreadyExists", true), 
                                ResourcesManager.Instance().GetMember("solriTor", "Replication", true), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            string newSettingsName = tbnewSettingsName.Text;
            // Creates the set, switches to it and reloads the list. Selecting the new entry raises
            // lbSettings_SelectedValueChanged, which sets _curSetName and rebuilds the grid.
            Settings.Instance<SyncTransportSettings>().Add(newSettingsName);
            Settings.Instance<SyncTransportSettings>().SetNodeSettings(newSettingsName);
            InitSettingsList(long.Parse(this.leDistributor.EditValue.ToString()));
            lbSettings.SelectedItem = newSettingsName;
        }
        // Нажали кнопку Удалить настройки
        private void sbDelSettings_Click(object sender, EventArgs e)
        {
            // Deleting requires a chosen distributor and a selected set, and the set must not be
            // "default" in any letter case. With no selection the method returns silently.
            if (string.IsNullOrEmpty(this.leDistributor.Text))
            {
                MessageBox.Show(ResourcesManager.Instance().GetMember("solriTor", "YouMustSelectDistributor", true), 
                                ResourcesManager.Instance().GetMember("solriTor", "Replication", true), 
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            else if (lbSettings.SelectedItem == null)
                return;
            else if (lbSettings.SelectedItem.ToString().ToLower() == "default")
            {
                MessageBox.Show(ResourcesManager.Instance().GetMember("solriTor", "CanNotDeleteDefaultSettings", true), ResourcesManager.Instance().GetMember("solriTor", "Replication", true), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // Del acts on the set the settings object is switched to, so the switch must come
            // first. After the delete the list is reloaded for the current node.
            Settings.Instance<SyncTransportSettings>().SetNodeSettings(lbSettings.SelectedItem.ToString());
            Settings.Instance<SyncTransportSettings>().Del();
            InitSettingsList(long.Parse(this.leDistributor.EditValue.ToString()));
        }
        
        #endregion

    }
}
