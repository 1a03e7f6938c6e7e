/*
 * Shows distributors read from the database as a checkable grid on a wizard page, lets the user
 * pick some and edit their transport and schedule settings in a dialog, and writes those settings
 * out when the wizard collects them. LoadDistributors fills the shared _nodes list, which
 * bindingSourceNodes feeds to the grid, so every change to a node's Checked flag is shown only
 * after ResetBindings. It runs on Load and again on Paint when _reloadNodes is set by a Back
 * click. btnSyncSettings_Click stores the dialog result in _nodeSettings and per-node paths.
 * CollectSettings later reads _nodeSettings and the checked nodes to save settings, a schedule
 * file, a rules config and a whitelist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using OBMETRO.SharedInterfaces.Realization;
using UI.Forms;

namespace UI.Controls
{
    public partial class NodeListControl : WizardPage
    {
        /// <summary>
        /// Rows of the grid, bound through bindingSourceNodes; the same list instance is kept and
        /// refilled so the binding never has to be redirected.
        /// </summary>
        private readonly List<NodeDistr> _nodes = new List<NodeDistr>();
        /// <summary>
        /// Starts true so the first paint loads the list; BackOnClick sets it again so the page
        /// reloads when the user returns to it.
        /// </summary>
        private bool _reloadNodes = true;

        /// <summary>
        /// Replaced by the dialog's result after an OK in btnSyncSettings_Click; until then
        /// CollectSettings works from a default instance.
        /// </summary>
        private NodeSettings _nodeSettings = new NodeSettings();

        public NodeListControl(IWizardControl control) : base(control)
        {
            InitializeComponent();

            // Binds the list once; later loads clear and refill it, then call ResetBindings.
            bindingSourceNodes.DataSource = _nodes;

            _wizard.NextClick += WizardOnNextClick;
            _wizard.BackClick += BackOnClick;

            // Puts the controls into the disabled state that matches rbtnSkip being checked by
            // default.
            rbtnSkip_CheckedChanged(null, null);
        }

        public override string NavigationName
        {
            get { return "Настройки дистрибьюторов"; }
        }

        /// <summary>
        /// One-shot handler: it removes itself on the first Next click.
        /// </summary>
        private void WizardOnNextClick(object sender, EventArgs eventArgs)
        {
            _wizard.NextClick -= WizardOnNextClick;
        }

        /// <summary>
        /// Marks the list for reload and unsubscribes; NodeListControl_Paint subscribes again after
        /// reloading, so each later Back press triggers one more reload.
        /// </summary>
        private void BackOnClick(object sender, EventArgs eventArgs)
        {
            _reloadNodes = true;
            _wizard.BackClick -= BackOnClick;
        }

        /// <summary>
        /// Disables the grid and all buttons whichever way the radio changed.
        /// </summary>
        private void rbtnSkip_CheckedChanged(object sender, EventArgs e)
        {
            clbNodes.Enabled = false;
            clbNodes.ForeColor = Color.Gray;
            btnCheckAll.Enabled = false;
            btnUnCheckAll.Enabled = false;
            btnSyncSettings.Enabled = false;

            // Recomputes btnSyncSettings.Enabled from the checked rows, so it ends up true if any
            // node is checked even though it was just set to false.
            EnableBtnSyncTable();
        }

        private void rbtnСonfigureSetting_CheckedChanged(object sender, EventArgs e)
        {
            clbNodes.Enabled = true;
            clbNodes.ForeColor = Color.Black;
            btnCheckAll.Enabled = true;
            btnUnCheckAll.Enabled = true;
            btnSyncSettings.Enabled = true;

            EnableBtnSyncTable();
        }

        private void btnSyncSettings_Click(object sender, EventArgs e)
        {
            // Needs at least one checked node; otherwise a notice is shown and nothing else
            // happens.
            if (!_nodes.Any(c => c.Checked.Equals(true)))
            {
                MessageBox.Show("Выберите хотя бы одного дистрибьютора",
                    "Уведомление", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (rbtnСonfigureSetting.Checked)
            {
                // Not null here, since the check above guarantees a checked node.
                var nd = _nodes.FirstOrDefault(c => c.Checked);

                // ContextId is 0 for a multi-node selection and the node's Id for a single one;
                // that value later picks the path layout.
                if (_nodes.Count(c => c.Checked) > 1)
                    ObmetroHelper.ContextId = 0;
                else
                    ObmetroHelper.ContextId = nd != null ? nd.Id : 0;

                // Always the first checked node's Id, because nd is non-null at this point, even
                // when several nodes are checked.
                var ctx = nd != null ? nd.Id : ObmetroHelper.ContextId;

                var settingsForm = new NodeSettingsForm(_wizard);

                // The last flag tells the dialog whether several nodes are being configured at
                // once.
                settingsForm.InitSettings(ctx, _nodeSettings.ScheduleRules, _nodes.Count(c => c.Checked) > 1);

                if (settingsForm.ShowDialog() == DialogResult.OK)
                {
                    // Kept for CollectSettings, which reads its flags, path and ScheduleRules.
                    _nodeSettings = settingsForm.NodeSettings;

                    foreach (var nodeDistr in _nodes.Where(nodeDistr => nodeDistr.Checked))
                    {
                        // With a single node the dialog's path is used as is; with several, each
                        // node gets a subfolder named after its Id. Example: Path "C:\Sync", nodes
                        // 5 and 7 checked gives "C:\Sync\5" and "C:\Sync\7".
                        string path = ObmetroHelper.ContextId > 0
                            ? _nodeSettings.Path
                            : Path.Combine(_nodeSettings.Path, nodeDistr.Id.ToString(CultureInfo.InvariantCulture));

                        // The path is set on the node's transport settings object here but only
                        // saved to storage in CollectSettings.
                        Settings.Instance<SyncTransportSettings>(nodeDistr.Id, default(DEMode)).Path = path;
                        nodeDistr.Path = path;

                        // Called once per checked node, after its path is assigned.
                        settingsForm.SaveForDistr(nodeDistr.Id);
                    }
                }
            }
        }

        private void btnCheckAll_Click(object sender, EventArgs e)
        {
            foreach (var n in _nodes)
            {
                n.Checked = true;
            }

            // NodeDistr raises no change notifications, so the grid is refreshed by hand; false
            // keeps the column metadata.
            bindingSourceNodes.ResetBindings(false);
            // True whenever the list is not empty.
            btnSyncSettings.Enabled = _nodes.Any(c => c.Checked);
        }

        private void btnUnCheckAll_Click(object sender, EventArgs e)
        {
            foreach (var n in _nodes)
            {
                n.Checked = false;
            }

            // btnSyncSettings keeps its state; its click handler shows a notice when nothing is
            // checked.
            bindingSourceNodes.ResetBindings(false);
        }

        /// <summary>
        /// Called by the wizard to persist the page's choices; only checked nodes are written.
        /// Per-node settings are saved first, then the schedule file, the rules config and the
        /// whitelist, each only when its flag in _nodeSettings is set.
        /// </summary>
        public override void CollectSettings()
        {
            var nodesStr = string.Empty;
            var fls = new Filials();

            foreach (var node in _nodes.Where(nodeDistr => nodeDistr.Checked))
            {
                // Creates the node's exchange folder from the path saved in its transport
                // settings, so the folder exists before anything uses it.
                if (!Directory.Exists(Settings.Instance<SyncTransportSettings>(node.Id, default(DEMode)).Path))
                {
                    Directory.CreateDirectory(Settings.Instance<SyncTransportSettings>(node.Id, default(DEMode)).Path);
                }

                if (_nodeSettings.AutoExportDocs)
                {
                    // Gives the node's replication queue priority when automatic document export
                    // is on.
                    Settings.Instance<SyncTransportSettings>(node.Id, default(DEMode)).ReplicationQueue = ReplicationQueue.Priority;
                }

                Settings.Instance<SyncTransportSettings>(node.Id, default(DEMode)).Save();
                Settings.Instance<FTPTransportSettings>(node.Id, default(DEMode)).Save(false);

                // Builds a comma-separated id list; the trailing comma is cut further down.
                nodesStr += node.Id + ",";

                // Each checked node gets six daily tasks on weekdays 1 to 5: exports at 18, 19 and
                // 20 o'clock and imports at 9, 10 and 11, one per group name.
                if (_nodeSettings.ScheduleExchange)
                {
                    var filial = new Filial
                    {
                        id = node.Id,
                        tasks = new Task[6]
                    };

                    // FromDate and ToDate are 0001-01-01, the same date as DateTime.MinValue.
                    filial.tasks[0] = new Task
                    {
                        action = ActionType.send,
                        ContextNodeID = new List<ContextNode> { new ContextNode { ContextNodeID = node.Id.ToString(CultureInfo.InvariantCulture) } },
                        creatorId = 1,
                        FromDate = new DateTime(0001, 01, 01),
                        groupName = "ExportDocs",
                        groupType = "synchronization",
                        ToDate = new DateTime(0001, 01, 01),
                        period = new Period
                        {
                            m_hourFrom = 18,
                            m_hours = new ArrayList { 18 },
                            m_hourTo = 18,
                            m_mDays = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,19,20,21,22,23,24,25,26,27,28,29,30,31
                                },
                            m_minutes = new ArrayList { 0 },
                            m_months = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12
                                },
                            m_year = 0,
                            m_wDays = new ArrayList { 1, 2, 3, 4, 5 },
                            periodicity = Periodicity.daily,
                            m_period = 0
                        }
                    };
                    // Called with 0, the task's hour and weekdays 1 to 5, the same values set in
                    // the Period above; the other five tasks repeat this pattern with their own
                    // hour.
                    filial.tasks[0].period.writeDailyTime(0, 18, new ArrayList { 1, 2, 3, 4, 5 });

                    filial.tasks[1] = new Task
                    {
                        action = ActionType.send,
                        ContextNodeID = new List<ContextNode> { new ContextNode { ContextNodeID = node.Id.ToString(CultureInfo.InvariantCulture) } },
                        creatorId = 1,
                        FromDate = new DateTime(0001, 01, 01),
                        groupName = "ExportRegister",
                        groupType = "synchronization",
                        ToDate = new DateTime(0001, 01, 01),
                        period = new Period
                        {
                            m_hourFrom = 19,
                            m_hours = new ArrayList { 19 },
                            m_hourTo = 19,
                            m_mDays = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,19,20,21,22,23,24,25,26,27,28,29,30,31
                                },
                            m_minutes = new ArrayList { 0 },
                            m_months = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12
                                },
                            m_year = 0,
                            m_wDays = new ArrayList { 1, 2, 3, 4, 5 },
                            periodicity = Periodicity.daily,
                            m_period = 0
                        }
                    };
                    filial.tasks[1].period.writeDailyTime(0, 19, new ArrayList { 1, 2, 3, 4, 5 });

                    filial.tasks[2] = new Task
                    {
                        action = ActionType.send,
                        ContextNodeID = new List<ContextNode> { new ContextNode { ContextNodeID = node.Id.ToString(CultureInfo.InvariantCulture) } },
                        creatorId = 1,
                        FromDate = new DateTime(0001, 01, 01),
                        groupName = "ExportRefs",
                        groupType = "synchronization",
                        ToDate = new DateTime(0001, 01, 01),
                        period = new Period
                        {
                            m_hourFrom = 20,
                            m_hours = new ArrayList { 20 },
                            m_hourTo = 20,
                            m_mDays = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,19,20,21,22,23,24,25,26,27,28,29,30,31
                                },
                            m_minutes = new ArrayList { 0 },
                            m_months = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12
                                },
                            m_year = 0,
                            m_wDays = new ArrayList { 1, 2, 3, 4, 5 },
                            periodicity = Periodicity.daily,
                            m_period = 0
                        }
                    };
                    filial.tasks[2].period.writeDailyTime(0, 20, new ArrayList { 1, 2, 3, 4, 5 });

                    filial.tasks[3] = new Task
                    {
                        action = ActionType.get,
                        ContextNodeID = new List<ContextNode> { new ContextNode { ContextNodeID = node.Id.ToString(CultureInfo.InvariantCulture) } },
                        creatorId = 1,
                        FromDate = new DateTime(0001, 01, 01),
                        groupName = "ImportDocs",
                        groupType = "synchronization",
                        ToDate = new DateTime(0001, 01, 01),
                        period = new Period
                        {
                            m_hourFrom = 9,
                            m_hours = new ArrayList { 9 },
                            m_hourTo = 9,
                            m_mDays = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,19,20,21,22,23,24,25,26,27,28,29,30,31
                                },
                            m_minutes = new ArrayList { 0 },
                            m_months = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12
                                },
                            m_year = 0,
                            m_wDays = new ArrayList { 1, 2, 3, 4, 5 },
                            periodicity = Periodicity.daily,
                            m_period = 0
                        }
                    };
                    filial.tasks[3].period.writeDailyTime(0, 9, new ArrayList { 1, 2, 3, 4, 5 });

                    filial.tasks[4] = new Task
                    {
                        action = ActionType.get,
                        ContextNodeID = new List<ContextNode> { new ContextNode { ContextNodeID = node.Id.ToString(CultureInfo.InvariantCulture) } },
                        creatorId = 1,
                        FromDate = new DateTime(0001, 01, 01),
                        groupName = "ImportRegister",
                        groupType = "synchronization",
                        ToDate = new DateTime(0001, 01, 01),
                        period = new Period
                        {
                            m_hourFrom = 10,
                            m_hours = new ArrayList { 10 },
                            m_hourTo = 10,
                            m_mDays = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,19,20,21,22,23,24,25,26,27,28,29,30,31
                                },
                            m_minutes = new ArrayList { 0 },
                            m_months = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12
                                },
                            m_year = 0,
                            m_wDays = new ArrayList { 1, 2, 3, 4, 5 },
                            periodicity = Periodicity.daily,
                            m_period = 0
                        }
                    };
                    filial.tasks[4].period.writeDailyTime(0, 10, new ArrayList { 1, 2, 3, 4, 5 });

                    filial.tasks[5] = new Task
                    {
                        action = ActionType.get,
                        ContextNodeID = new List<ContextNode> { new ContextNode { ContextNodeID = node.Id.ToString(CultureInfo.InvariantCulture) } },
                        creatorId = 1,
                        FromDate = new DateTime(0001, 01, 01),
                        groupName = "ImportRefs",
                        groupType = "synchronization",
                        ToDate = new DateTime(0001, 01, 01),
                        period = new Period
                        {
                            m_hourFrom = 11,
                            m_hours = new ArrayList { 11 },
                            m_hourTo = 11,
                            m_mDays = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,19,20,21,22,23,24,25,26,27,28,29,30,31
                                },
                            m_minutes = new ArrayList { 0 },
                            m_months = new ArrayList
                                {
                                    1,2,3,4,5,6,7,8,9,10,11,12
                                },
                            m_year = 0,
                            m_wDays = new ArrayList { 1, 2, 3, 4, 5 },
                            periodicity = Periodicity.daily,
                            m_period = 0
                        }
                    };
                    filial.tasks[5].period.writeDailyTime(0, 11, new ArrayList { 1, 2, 3, 4, 5 });

                    // Only nodes that reached this point are added, so fls stays empty when
                    // scheduling is off or nothing is checked.
                    fls.Add(filial);
                }
            }

            // The schedule file is written even when fls holds no filial.
            if (_nodeSettings.ScheduleExchange)
            {
                try
                {
                    // Overwrites Sheduler.xml in the wizard's base folder with the serialized
                    // Filials list.
                    using (TextWriter tw = new StreamWriter(Path.Combine(_wizard.BasePath, "Sheduler.xml")))
                    {
                        var xml = new XmlSerializer(typeof(Filials));
                        xml.Serialize(tw, fls);
                        tw.Close();
                    }

                    SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Info, "Setup", ResourcesManager.Instance().GetMember("cyroBex", "NewScheduleFileSaved", true));
                }
                catch (Exception ex)
                {
                    // A write or serialization failure is logged and swallowed, so the rest of
                    // CollectSettings still runs.
                    SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Error, "Setup", ResourcesManager.Instance().GetMember("cyroBex", "ErrorSavingScheduleFile", true), ex);
                }
            }

            if (_nodeSettings.AutoImportNewFiles || _nodeSettings.StTransport)
            {
                // Cuts the trailing comma; with no checked node, nodesStr stays empty.
                // Example: "5,7," becomes "5,7".
                nodesStr = nodesStr.TrimEnd(',');

                // Only declare the xsi and xsd prefixes on the root element; no element below uses
                // them.
                XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
                XNamespace xsd = "http://www.w3.org/2001/XMLSchema";

                var doc = new XDocument(new XDeclaration("1.0", "utf-8", ""));

                var root = new XElement("configuration");
                root.Add(new XAttribute(XNamespace.Xmlns + "xsi", xsi));
                root.Add(new XAttribute(XNamespace.Xmlns + "xsd", xsd));
                doc.Add(root);

                var sec = new XElement("asmSettings");
                root.Add(sec);

                // Rules whose value equals DoNotSelected, compared without case, are left out;
                // each kept rule becomes one add element that carries the same node list. Example:
                // key "K", value "V" and nodes "5,7" give key="K" value="V" nodes="5,7".
                var setts = from element in _nodeSettings.ScheduleRules.Where(element => !element.Value.Equals(ScheduleSettingsRulesForm.DoNotSelected, StringComparison.OrdinalIgnoreCase))
                            select new XElement("add",
                                                new XAttribute("key", element.Key),
                                                new XAttribute("value", element.Value),
                                                new XAttribute("nodes", nodesStr));

                foreach (var element in setts)
                {
                    sec.Add(element);
                }

                // Not wrapped in try/catch, so a missing folder or write error propagates to the
                // caller, unlike the schedule-file write above.
                doc.Save(Path.Combine(_wizard.BasePath, "Synchronization", "Config", "SheduleSettings.config"));
            }

            if (_nodeSettings.AutoExportDocs)
            {
                // The whitelist holds the Ids of the nodes checked right now, replacing any
                // earlier list.
                SheduleSettings.Instance.DistributorsWhiteList = _nodes.Where(node => node.Checked).Select(node => node.Id).ToList();
                SheduleSettings.Instance.Save();
            }

        }

        /// <summary>
        /// Refills _nodes from the database with every node unchecked, so earlier selections are
        /// lost on each reload. On an empty result or any exception the grid is left empty, a red
        /// message is shown and manual configuration is disabled.
        /// </summary>
        private void LoadDistributors()
        {
            (_wizard as SetupWizard).Cursor = Cursors.WaitCursor;
            lblMessage.Hide();
            // Re-enabled first so that a successful load after an earlier failure makes manual
            // setup available again.
            rbtnСonfigureSetting.Enabled = true;

            _nodes.Clear();

            SqlConnection cnn = new SqlConnection(MSSQLTransportSettings.Instance.ConnectionStr);
            try
            {
                cnn.Open();
                // Takes only rows with a positive id that are not marked deleted.
                SqlCommand cmd = new SqlCommand("SELECT * FROM [dbo].[refDistributors] WHERE [id] > 0 AND [deleted] = 0", cnn);
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // The node Id comes from the NodeId column, not from the id column filtered
                    // above.
                    _nodes.Add(new NodeDistr { Checked = false, Id = Convert.ToInt64(dr["NodeId"]), Name = dr["Name"].ToString() });
                }
                cnn.Close();
                // A successful query with no rows is reported differently from a connection
                // failure.
                if (_nodes.Count == 0)
                {
                    lblMessage.Text = " В базе данных нет ни одного дистрибьютора";
                    lblMessage.Show();
                    rbtnСonfigureSetting.Enabled = false;
                }
            }
            catch
            {
                // Drops any rows added before the failure so a partly read list is never shown.
                _nodes.Clear();
                lblMessage.Text = "Ошибка подключения к базе данных";
                lblMessage.Show();
                rbtnСonfigureSetting.Enabled = false;
            }
            // Runs in both outcomes so the grid matches _nodes after the clear.
            bindingSourceNodes.ResetBindings(false);
            (_wizard as SetupWizard).Cursor = Cursors.Default;
        }

        /// <summary>
        /// Both EndEdit calls commit a pending checkbox edit into the bound items, so Any reads the
        /// Checked values the user sees.
        /// </summary>
        private void EnableBtnSyncTable()
        {
            bindingSourceNodes.EndEdit();
            clbNodes.EndEdit();
            btnSyncSettings.Enabled = _nodes.Any(c => c.Checked.Equals(true));
        }

        private void NodeListControl_Load(object sender, EventArgs e)
        {
            LoadDistributors();
        }

        private void NodeListControl_Paint(object sender, PaintEventArgs e)
        {
            // Reload happens on the first paint and after each Back click; the flag is cleared so
            // later repaints do not query again.
            if (_reloadNodes)
            {
                LoadDistributors();
                _reloadNodes = false;

                _wizard.BackClick += BackOnClick;
            }

            // Set on every paint so the Next button shows this text while the page is visible.
            _wizard.Next.Text = "Далее";
        }

        private void clbNodes_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the checkbox column affects whether the sync button is enabled.
            if (e.ColumnIndex != 0)
                return;

            EnableBtnSyncTable();
        }

        private void clbNodes_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A fast double click toggles the checkbox too, so the button state is recomputed here
            // as well.
            if (e.ColumnIndex != 0)
                return;

            EnableBtnSyncTable();
        }

        #region Nested type: NodeDistr

        /// <summary>
        /// Row item for the grid: Checked, Id and Name are bound to the first three columns by
        /// DataPropertyName, while Path is filled only after the dialog is confirmed.
        /// </summary>
        private class NodeDistr
        {
            #region Properties

            public bool Checked { get; set; }

            public long Id { get; set; }

            public string Name { get; set; }

            public string Path { get; set; }

            /// <summary>
            /// Returns Path unchanged.
            /// </summary>
            public string CutedPath
            {
                get { return Path; }
            }

            #endregion
        }

        #endregion
    }
}
