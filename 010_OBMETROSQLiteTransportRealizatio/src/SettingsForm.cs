/*
 * Shows a settings dialog that hosts the configuration forms of up to three transport plugins
 * taken from a shared plugin collection. On Load, InitPlugins looks each plugin up by a fixed key,
 * adds a tree node and a grid row for it, and creates its configuration form from the Type that
 * the plugin's Configure(null) returns. That form is embedded as a borderless child form. Choosing
 * a tree node, or a grid row that focuses the matching node, swaps the right-hand split panel to
 * that plugin's form and marks it as loaded. OK saves only the loaded forms and closes the dialog
 * if every save succeeded; Apply runs the same save path with a null sender, so the dialog stays
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Drawing;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraTreeList;
using System.Data;
using DevExpress.XtraEditors;

namespace OBMETRO.SQLiteTransport.Realization
{
    public class SettingsForm : XtraForm
    {
        /// <summary>
        /// Each plugin has two fields holding the same object: this one holds the instance cast to
        /// Form for embedding, and the matching object field holds it for the IFormUpdate casts in
        /// btOk_Click.
        /// </summary>
        private Form _sqlConfigForm;
        private Form _syncTransport;
        private Form _mtTransport;
        private object _sql;
        private object _sync;
        private object _mt;
        /// <summary>
        /// Stored by the constructor and read only on Load, so the plugins are created after the
        /// designer layout is finished.
        /// </summary>
        private ListDictionary _pluginCollection;
        /// <summary>
        /// One-column table ("name") backing the grid; its row values must equal the tree node
        /// captions so grid clicks can find the node.
        /// </summary>
        private DataTable _dt;
        /// <summary>
        /// Set at the end of InitPlugins; until then Panel2_SizeChanged does nothing, because
        /// layout resizes fire before any plugin form exists.
        /// </summary>
        private bool _isPluginInit;
        /// <summary>
        /// The three load flags are set only when the user first displays a plugin's form, so
        /// btOk_Click never saves a form that was never opened.
        /// </summary>
        private bool _isLoadSqlConfigForm;
        private bool _isLoadSyncConfigForm;
        private bool _isLoadMTConfigForm;
        /// <summary>
        /// Set by Apply whether or not the save succeeded, and exposed through ApplyNewSettings.
        /// </summary>
        private bool _btApplyClicked;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl2;
        private DevExpress.XtraTreeList.TreeList treeList1;
        private DevExpress.XtraEditors.PanelControl panelAdjust;
        private DevExpress.XtraGrid.GridControl gridAdjust;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.PanelControl panelControlAdjust;
        private IPlugin sqlPlugin;
        private IPlugin syncPlugin;
        private IPlugin mtPlugin;
        private PanelControl panelControlButtons;
        private DevExpress.XtraEditors.SimpleButton btCancell;
        private DevExpress.XtraEditors.SimpleButton bt_Apply;
        private DevExpress.XtraEditors.SimpleButton btOk;
        private System.ComponentModel.Container components;
        /// <summary>
        /// The localized captions are used both as tree and grid text and as the keys that
        /// treeList1_FocusedNodeChanged compares against, so the same strings must be used
        /// everywhere.
        /// </summary>
        string _LocStringSynchronization = OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("SettingsForm", "Synchronization", true);
        string _LocStringMT = OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("SettingsForm", "MTExchange", true);
        string _LocStringConnectToDB = ResourcesManager.Instance().GetMember("SettingsForm", "ConnectToDB", true);

        public SettingsForm(ListDictionary pluginCollection)
        {
            InitializeComponent();
            // Runs after InitializeComponent so the localized captions overwrite the designer's
            // fixed ones.
            InitControls();
            
            _dt = new DataTable("Adjust");
            _dt.Columns.Add(new DataColumn("name", typeof(string)));

            _pluginCollection = pluginCollection;

            // At this point the tree holds only the root node from the designer; the plugin nodes
            // are appended on Load, which calls ExpandAll again.
            treeList1.ExpandAll();
            treeList1.Appearance.FocusedCell.BackColor = Color.FromArgb(184, 210, 248);
            gridView1.Appearance.FocusedCell.BackColor = Color.FromArgb(184, 210, 248);

            splitContainerControl2.Panel2.MinSize = 400;
            splitContainerControl2.Panel1.MinSize = 180;

            // Handlers are wired after layout so that designer-time focus and size changes don't
            // reach them.
            treeList1.FocusedNodeChanged += new FocusedNodeChangedEventHandler(treeList1_FocusedNodeChanged);
            splitContainerControl2.Panel2.SizeChanged += new EventHandler(Panel2_SizeChanged);

            gridView1.Click += new EventHandler(gridView1_Click);
            gridView1.KeyDown += new KeyEventHandler(gridView1_KeyDown);
            treeList1.KeyDown +=new KeyEventHandler(treeList1_KeyDown);
            
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The tree starts with one root node (parent -1); InitPlugins appends every plugin node
        /// with parent id 0, placing it under this root.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.panelControlAdjust = new DevExpress.XtraEditors.PanelControl();
            this.splitContainerControl2 = new DevExpress.XtraEditors.SplitContainerControl();
            this.treeList1 = new DevExpress.XtraTreeList.TreeList();
            this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.panelAdjust = new DevExpress.XtraEditors.PanelControl();
            this.gridAdjust = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.bt_Apply = new DevExpress.XtraEditors.SimpleButton();
            this.btCancell = new DevExpress.XtraEditors.SimpleButton();
            this.btOk = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlAdjust)).BeginInit();
            this.panelControlAdjust.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2)).BeginInit();
            this.splitContainerControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeList1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelAdjust)).BeginInit();
            this.panelAdjust.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridAdjust)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).BeginInit();
            this.panelControlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlAdjust
            // 
            this.panelControlAdjust.Controls.Add(this.splitContainerControl2);
            this.panelControlAdjust.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlAdjust.Location = new System.Drawing.Point(0, 0);
            this.panelControlAdjust.Name = "panelControlAdjust";
            this.panelControlAdjust.Size = new System.Drawing.Size(650, 392);
            this.panelControlAdjust.TabIndex = 1;
            this.panelControlAdjust.Text = "panelControl2";
            // 
            // splitContainerControl2
            // 
            this.splitContainerControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl2.Location = new System.Drawing.Point(4, 4);
            this.splitContainerControl2.Name = "splitContainerControl2";
            // 
            // splitContainerControl2.Panel1
            // 
            this.splitContainerControl2.Panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.splitContainerControl2.Panel1.Controls.Add(this.treeList1);
            this.splitContainerControl2.Panel1.Text = "splitContainerControl2_Panel1";
            // 
            // splitContainerControl2.Panel2
            // 
            this.splitContainerControl2.Panel2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.splitContainerControl2.Panel2.Controls.Add(this.panelAdjust);
            this.splitContainerControl2.Panel2.Text = "splitContainerControl2_Panel2";
            this.splitContainerControl2.Size = new System.Drawing.Size(642, 384);
            this.splitContainerControl2.SplitterPosition = 183;
            this.splitContainerControl2.TabIndex = 1;
            this.splitContainerControl2.Text = "splitContainerControl2";
            // 
            // treeList1
            // 
            this.treeList1.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
            this.treeList1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeList1.Location = new System.Drawing.Point(0, 0);
            this.treeList1.Name = "treeList1";
            this.treeList1.BeginUnboundLoad();
            this.treeList1.AppendNode(new object[] {
            ResourcesManager.Instance().GetMember("SettingsForm", "Setting", true)}, -1);
            this.treeList1.EndUnboundLoad();
            this.treeList1.OptionsBehavior.ImmediateEditor = false;
            this.treeList1.OptionsBehavior.PopulateServiceColumns = true;
            this.treeList1.OptionsView.ShowColumns = false;
            this.treeList1.OptionsView.ShowIndicator = false;
            this.treeList1.Size = new System.Drawing.Size(183, 384);
            this.treeList1.TabIndex = 0;
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.FieldName = "name";
            this.treeListColumn1.MinWidth = 64;
            this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.OptionsColumn.AllowEdit = false;
            this.treeListColumn1.VisibleIndex = 0;
            // 
            // panelAdjust
            // 
            this.panelAdjust.Controls.Add(this.gridAdjust);
            this.panelAdjust.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAdjust.Location = new System.Drawing.Point(0, 0);
            this.panelAdjust.Name = "panelAdjust";
            this.panelAdjust.Size = new System.Drawing.Size(455, 384);
            this.panelAdjust.TabIndex = 0;
            // 
            // gridAdjust
            // 
            this.gridAdjust.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridAdjust.EmbeddedNavigator.Name = "";
            this.gridAdjust.Location = new System.Drawing.Point(4, 4);
            this.gridAdjust.MainView = this.gridView1;
            this.gridAdjust.Name = "gridAdjust";
            this.gridAdjust.Size = new System.Drawing.Size(447, 376);
            this.gridAdjust.TabIndex = 0;
            this.gridAdjust.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.gridAdjust.KeyDown += new KeyEventHandler(gridAdjust_KeyDown);
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this.gridAdjust;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsView.ShowColumnHeaders = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            // 
            // panelControlButtons
            // 
            this.panelControlButtons.Controls.Add(this.bt_Apply);
            this.panelControlButtons.Controls.Add(this.btCancell);
            this.panelControlButtons.Controls.Add(this.btOk);
            this.panelControlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlButtons.Location = new System.Drawing.Point(0, 394);
            this.panelControlButtons.Name = "panelControlButtons";
            this.panelControlButtons.Size = new System.Drawing.Size(650, 30);
            this.panelControlButtons.TabIndex = 2;
            this.panelControlButtons.Text = "panelControl3";
            // 
            // bt_Apply
            // 
            this.bt_Apply.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.bt_Apply.Location = new System.Drawing.Point(370, 4);
            this.bt_Apply.Name = "bt_Apply";
            this.bt_Apply.Size = new System.Drawing.Size(75, 22);
            this.bt_Apply.TabIndex = 3;
            this.bt_Apply.Text = "Применить";
            this.bt_Apply.Click += new System.EventHandler(this.bt_Apply_Click);
            // 
            // btCancell
            // 
            this.btCancell.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btCancell.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancell.Location = new System.Drawing.Point(470, 4);
            this.btCancell.Name = "btCancell";
            this.btCancell.Size = new System.Drawing.Size(75, 22);
            this.btCancell.TabIndex = 2;
            this.btCancell.Text = "Отмена";
            this.btCancell.Click += new System.EventHandler(this.btCancell_Click);
            // 
            // btOk
            // 
            this.btOk.Dock = System.Windows.Forms.DockStyle.Right;
            this.btOk.Location = new System.Drawing.Point(571, 4);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 22);
            this.btOk.TabIndex = 1;
            this.btOk.Text = "OK";
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // SettingsForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(650, 424);
            this.Controls.Add(this.panelControlButtons);
            this.Controls.Add(this.panelControlAdjust);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Настройки типов обмена данными";
            this.SizeChanged += new System.EventHandler(this.SettingsForm_SizeChanged);
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlAdjust)).EndInit();
            this.panelControlAdjust.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2)).EndInit();
            this.splitContainerControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeList1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelAdjust)).EndInit();
            this.panelAdjust.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridAdjust)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).EndInit();
            this.panelControlButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// A null member name asks the resources manager for the form's own title.
        /// </summary>
        void InitControls()
        {
            bt_Apply.Text = OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("MainForm", "Apply", true);
            btCancell.Text = OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("MainForm", "Cancel", true);
            btOk.Text = OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("MainForm", "OK", true);
            this.Text = OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("SettingsForm", null, true);
                        
        }

        /// <summary>
        /// The tree nodes are appended in the order DB, Sync, MT, while InitAdjustXtraGrid lists
        /// them as DB, MT, Sync. A plugin is registered only when its key is present and its value
        /// is non-null.
        /// </summary>
        void InitPlugins(ListDictionary pluginsCollection)
        {
            if (pluginsCollection != null)
            {
                if (pluginsCollection.Contains("MSSQL transport"))
                {
                    this.sqlPlugin = (IPlugin)pluginsCollection["MSSQL transport"];
                    if (this.sqlPlugin != null)
                    {
                        treeList1.AppendNode(new object[] { _LocStringConnectToDB }, 0);
                    }
                }

                if (pluginsCollection.Contains("Sync transport"))
                {
                    this.syncPlugin = (IPlugin)pluginsCollection["Sync transport"];
                    if (this.syncPlugin != null)
                    {
                        treeList1.AppendNode(new object[] { _LocStringSynchronization }, 0);
                    }
                }

                if (pluginsCollection.Contains("SQLiteTransport"))
                {
                    this.mtPlugin = (IPlugin)pluginsCollection["SQLiteTransport"];
                    if (this.mtPlugin != null)
                    {
                        treeList1.AppendNode(new object[] { _LocStringMT }, 0);
                    }
                }

                // Called after all three plugin fields are set, so the grid lists exactly the
                // plugins that got tree nodes.
                InitAdjustXtraGrid();
                                
            }
            
                // This part runs even when the collection is null; the plugin fields then stay
                // null and no form is created.
                if (this.sqlPlugin != null)
                {
                    // Configure(null) must return a Type with a constructor taking an IPlugin, and
                    // the new instance must be a Form; otherwise the casts throw and Load fails.
                    this._sql = Activator.CreateInstance((Type)this.sqlPlugin.Configure(null), new object[] { (IPlugin)this.sqlPlugin });
                    this._sqlConfigForm = (System.Windows.Forms.Form)_sql;
                    // TopLevel must be false before a Form can be parented as a child control;
                    // Parent is first this form, and focusing a tree node later moves the form
                    // into Panel2.
                    this._sqlConfigForm.TopLevel = false;
                    this._sqlConfigForm.Show();
                    this._sqlConfigForm.FormBorderStyle = FormBorderStyle.None;
                    this._sqlConfigForm.Parent = this;
                    this._sqlConfigForm.Size = this.splitContainerControl2.Panel2.Size;
                }

                if (this.syncPlugin != null)
                {
                    // Unlike the SQL form, the Sync and MT instances must also implement
                    // IFormUpdate here, and they are not shown until their node is selected.
                    this._sync = Activator.CreateInstance((Type)this.syncPlugin.Configure(null), new object[] { (IPlugin)this.syncPlugin });
                    ((IFormUpdate)this._sync).ShowSettingsByAttribute(new UsedInMTInstall());
                    this._syncTransport = (System.Windows.Forms.Form)this._sync;
                    this._syncTransport.TopLevel = false;
                    this._syncTransport.FormBorderStyle = FormBorderStyle.None;
                    this._syncTransport.Parent = this;
                    this._syncTransport.Size = this.splitContainerControl2.Panel2.Size;
                }

                if (this.mtPlugin != null)
                {
                    this._mt = Activator.CreateInstance((Type)this.mtPlugin.Configure(null), new object[] { (IPlugin)this.mtPlugin });
                    ((IFormUpdate)this._mt).ShowSettingsByAttribute(new UsedInMTInstall());
                    this._mtTransport = (System.Windows.Forms.Form)this._mt;
                    this._mtTransport.TopLevel = false;
                    this._mtTransport.FormBorderStyle = FormBorderStyle.None;
                    this._mtTransport.Parent = this;
                    this._mtTransport.Size = this.splitContainerControl2.Panel2.Size;
                }
                
            // Marks the forms as ready for Panel2_SizeChanged.
            _isPluginInit = true;
        }

        /// <summary>
        /// Compares the focused node's "name" value with the three captions. A match clears Panel2,
        /// which detaches the previous form without disposing it, unbinds the grid, and inserts the
        /// chosen form. The root node matches none, so the panel content stays. The first match
        /// also removes panelAdjust, and with it the grid, from Panel2.
        /// </summary>
        void treeList1_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            if ((string)e.Node["name"] == _LocStringConnectToDB)
            {
                if (this.splitContainerControl2.Panel2.Controls.Count > 0)
                {
                    this.splitContainerControl2.Panel2.Controls.Clear();
                }
                if (this.gridAdjust.DataSource != null)
                {
                    this.gridAdjust.DataSource = null;
                }
                if (this._sqlConfigForm != null)
                {
                    this.splitContainerControl2.Panel2.Controls.Add(_sqlConfigForm);
                    this._sqlConfigForm.Show();
                    this._sqlConfigForm.Size = this.splitContainerControl2.Panel2.Size;
                    // Setting this flag is what makes btOk_Click consider this form.
                    this._isLoadSqlConfigForm = true;
                }
            }
            if ((string)e.Node["name"] == _LocStringSynchronization)
            {
                if (this.splitContainerControl2.Panel2.Controls.Count > 0)
                {
                    this.splitContainerControl2.Panel2.Controls.Clear();
                }
                if (this.gridAdjust.DataSource != null)
                {
                    this.gridAdjust.DataSource = null;
                }
                if (this._syncTransport != null)
                {
                    this.splitContainerControl2.Panel2.Controls.Add(_syncTransport);
                    this._syncTransport.Show();
                    this._syncTransport.Size = this.splitContainerControl2.Panel2.Size;
                    this._isLoadSyncConfigForm = true;
                }
            }
            if ((string)e.Node["name"] == _LocStringMT)
            {
                if (this.splitContainerControl2.Panel2.Controls.Count > 0)
                {
                    this.splitContainerControl2.Panel2.Controls.Clear();
                }
                if (this.gridAdjust.DataSource != null)
                {
                    this.gridAdjust.DataSource = null;
                }
                if (this._mtTransport != null)
                {
                    this.splitContainerControl2.Panel2.Controls.Add(_mtTransport);
                    this._mtTransport.Show();
                    this._mtTransport.Size = this.splitContainerControl2.Panel2.Size;
                    this._isLoadMTConfigForm = true;
                }
            }
        }
  
        /// <summary>
        /// Leaves room for the button panel plus 30 pixels; for example, a form Height of 460 with
        /// the 30-pixel button panel gives the upper panel 400.
        /// </summary>
        private void SettingsForm_Load(object sender, EventArgs e)
        {
            panelControlAdjust.Size = new System.Drawing.Size(this.Width, this.Height - panelControlButtons.Height - 30);

            // Plugin nodes are appended here, so ExpandAll is needed again to show them under the
            // root.
            InitPlugins(_pluginCollection);            
            treeList1.ExpandAll();
        }

        /// <summary>
        /// Resizes every embedded form, including hidden ones, so a form already has the panel's
        /// size when its node is chosen again.
        /// </summary>
        private void Panel2_SizeChanged(object sender, EventArgs e)
        {
            if (_isPluginInit)
            {
                if (this._sqlConfigForm != null)
                {
                    this._sqlConfigForm.Size = this.splitContainerControl2.Panel2.Size;
                }
                if (this._syncTransport != null)
                {
                    this._syncTransport.Size = this.splitContainerControl2.Panel2.Size;
                }
                if (this._mtTransport != null)
                {
                    this._mtTransport.Size = this.splitContainerControl2.Panel2.Size;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch: it unbinds the grid first, empties the table, then adds
        /// one row per non-null plugin and rebinds the grid.
        /// </summary>
        void InitAdjustXtraGrid()
        {
            if (this.gridAdjust.DataSource != null)
            {
                this.gridAdjust.DataSource = null;
            }
            if (this._dt.Rows.Count > 0)
            {
                this._dt.Rows.Clear();
            }

            // This first row is created even when there is no SQL plugin; in that case it is never
            // added to the table, and the later branches create rows of their own.
            DataRow _dataRow = _dt.NewRow();
            if (this.sqlPlugin != null)
            {
                _dataRow["name"] = _LocStringConnectToDB;
                _dt.Rows.Add(_dataRow);
            }

            if (this.mtPlugin != null)
            {
                _dataRow = _dt.NewRow();
                _dataRow["name"] = _LocStringMT;                
                _dt.Rows.Add(_dataRow);
            }

            if (this.syncPlugin != null)
            {
                _dataRow = _dt.NewRow();
                _dataRow["name"] = _LocStringSynchronization;
                _dt.Rows.Add(_dataRow);
            }

            this.gridAdjust.DataSource = _dt;
        }

        /// <summary>
        /// Maps the focused grid row to the tree node with the same caption; setting FocusedNode
        /// raises treeList1_FocusedNodeChanged, which shows the plugin form.
        /// </summary>
        private void gridView1_Click(object sender, EventArgs e)
        {
            DataRow _dataRow = this.gridView1.GetDataRow(this.gridView1.FocusedRowHandle);
            if (_dataRow != null)
            {
                this.treeList1.FocusedNode = this.treeList1.FindNodeByFieldValue("name", _dataRow["name"].ToString());
            }                
        }

        /// <summary>
        /// Enter does the same as a click on the grid.
        /// </summary>
        void gridAdjust_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                DataRow _dataRow = this.gridView1.GetDataRow(this.gridView1.FocusedRowHandle);
                if (_dataRow != null)
                {
                    this.treeList1.FocusedNode = this.treeList1.FindNodeByFieldValue("name", _dataRow["name"].ToString());
                }
            }
        }

        void SettingsForm_SizeChanged(object sender, EventArgs e)
        {
            panelControlAdjust.Size = new System.Drawing.Size(this.Width, this.Height - panelControlButtons.Height - 30);
            // Keeps the settings side at 73% of the width, truncated; for example, a width of 656
            // gives 656 * 0.73 = 478.88, so MinSize is 478.
            splitContainerControl2.Panel2.MinSize = (int)(this.Size.Width * 0.73);
        }

        /// <summary>
        /// Saves each loaded plugin form and keeps the dialog open if any save fails. The SQL and
        /// MT forms are saved only when ChangedSettings is true, while the Sync form is saved
        /// whenever it was loaded.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            // The unset object fields cast to null, so a plugin that is absent is skipped by the
            // null checks below.
            var sqlSettings = (IFormUpdate)this._sql;
            var syncSettings = (IFormUpdate)this._sync;
            var mtSettings = (IFormUpdate)this._mt;

            bool result = true;
            if ((sqlSettings != null) && this._isLoadSqlConfigForm && (sqlSettings.ChangedSettings))
            {
                bool sqlTransportSave = sqlSettings.SaveChanges();

                if (!sqlTransportSave)
                {
                    MessageBox.Show(ResourcesManager.Instance().GetMember("SettingsForm", "MSSQLTransportSettingsNotSaved", true), ResourcesManager.Instance().GetMember("MainForm", "STReplication", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    result = false;
                }

            }
            if ((syncSettings != null) && this._isLoadSyncConfigForm)
            {
                bool syncTransportSave = syncSettings.SaveChanges();
                
                if (!syncTransportSave)
                {
                    result = false;
                    // Yes repeats the save with CheckSettings turned off and restores it to true
                    // afterwards; No tries to focus the node with the localized "MainSettings"
                    // caption, and leaves the focus unchanged if no such node exists.
                    DialogResult dr = MessageBox.Show(ResourcesManager.Instance().GetMember("SettingsForm", "InvalidPathToSynchronization", true), ResourcesManager.Instance().GetMember("MainForm", "STReplication", true), MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                    if (dr == DialogResult.Yes)
                    {
                        //установка в созданное значение, не прверять устройство обмена
                        syncSettings.CheckSettings = false;
                        if (syncSettings.SaveChanges())
                        {
                            result = true;
                        }
                        else
                        {
                            MessageBox.Show(ResourcesManager.Instance().GetMember("SettingsForm", "ErrorSavingSynchronizationSettings", true), ResourcesManager.Instance().GetMember("MainForm", "STReplication", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        //указываем что проверять надо
                        syncSettings.CheckSettings = true;
                    }
                    else if (dr == DialogResult.No)//если нет - настроим еще раз
                    {
                        TreeListNode node = this.treeList1.FindNodeByFieldValue("name", ResourcesManager.Instance().GetMember("SettingsForm", "MainSettings", true));
                        if (node != null)
                        {
                            this.treeList1.FocusedNode = node;
                        }
                        
                    }
                }
            }
            if ((mtSettings != null) && this._isLoadMTConfigForm && mtSettings.ChangedSettings)
            {
                bool mtTransportSave = mtSettings.SaveChanges();
                if (!mtTransportSave)
                {
                    MessageBox.Show("Ошибка", ResourcesManager.Instance().GetMember("MainForm", "STReplication", true), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    result = false;
                }
            }

            // Any failed save leaves the dialog open with its current forms and flags.
            if (!result)
            {
                return;
            }

            //ошибок нет
            if (sender != null)
            {
                // This is skipped when called from Apply with a null sender, so Apply saves
                // without closing.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Escape closes the dialog without saving, in the same way as Cancel.
        /// </summary>
        void gridView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                this.Close();
            }
        }

        void treeList1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// The designer also sets DialogResult.Cancel on this button, so the caller sees Cancel.
        /// </summary>
        private void btCancell_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void bt_Apply_Click(object sender, EventArgs e)
        {
            // This shares all save and error handling with OK; the null sender prevents the dialog
            // from closing.
            btOk_Click(null, null);//применение настроек
            // Set after btOk_Click returns, even if a save failed.
            this._btApplyClicked = true;
        }

        /// <summary>
        /// нажата кнопка Применить
        /// </summary>
        public bool ApplyNewSettings
        {
            // Lets the caller find out that Apply was pressed at least once, even when the dialog
            // was later cancelled.
            get 
            { 
                return this._btApplyClicked; 
            }
        }
    }
}
