/*
 * Edits the tasks in Sheduler.xml that send data to mobile terminals, one grid row per route with
 * its time mask, and the folder stored as MtTaskShedulePath. Loading lists each context node of
 * every such task, from all filials, as its own row. Saving first builds a daily task from every
 * row, then rereads the file. It removes the matching tasks from every filial, appends the new
 * ones to filial 0 and rewrites the file. After that it stores the folder in the settings. Any
 * error is shown and the form stays open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Editor of the schedule on which data for the mobile terminals is prepared ahead (-mtshedule):
    /// the folder the prepared data is kept in (MtTaskShedulePath) and, per route, the time mask
    /// of its send task in Sheduler.xml. Saving rewrites those tasks and keeps all others.
    /// </summary>
    public class MtSheduleForm : Form
    {
        private const string SheduleFileName = "Sheduler.xml";
        private readonly TextBox _path = new TextBox();
        private readonly DataGridView _grid = new DataGridView();
        private readonly XmlSerializer _serializer = new XmlSerializer(typeof(Filials));

        public MtSheduleForm()
        {
            Text = ResourcesManager.Instance().GetMember("MtSheduleForm", null);
            Width = 600;
            Height = 450;
            StartPosition = FormStartPosition.CenterScreen;
            var top = new Panel { Dock = DockStyle.Top, Height = 30 };
            var browse = new Button { Text = "...", Dock = DockStyle.Right, Width = 30 };
            browse.Click += browse_Click;
            _path.Dock = DockStyle.Fill;
            top.Controls.Add(_path);
            top.Controls.Add(browse);
            // Controls are added in this order because the one added last is docked first. The
            // button and label take their widths at the right and left, and the text box fills the
            // middle.
            top.Controls.Add(new Label { Text = "Папка данных", Dock = DockStyle.Left, Width = 100 });
            _grid.Dock = DockStyle.Fill;
            _grid.Columns.Add("Route", "Маршрут");
            _grid.Columns.Add("TimeMask", "Время (мин час день месяц дни недели)");
            _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            var save = new Button { Text = "Сохранить", Dock = DockStyle.Bottom };
            save.Click += save_Click;
            Controls.Add(_grid);
            Controls.Add(top);
            Controls.Add(save);

            _path.Text = SheduleSettings.Instance.MtTaskShedulePath;
            // A task with several context nodes gives several rows. Saving writes one task per
            // row, so such a task comes back split into one task per route. The mask shown is the
            // stored timeMask text.
            foreach (Task task in ReadShedule().SelectMany(f => f.tasks ?? new Task[0]).Where(IsMtTask))
                foreach (ContextNode node in task.ContextNodeID)
                    _grid.Rows.Add(node.ContextNodeID, task.period.timeMask);
        }

        /// <summary>
        /// Loading and saving use this same test, so the tasks replaced on save are exactly the
        /// kind that were listed. Send tasks with a null ContextNodeID are neither shown nor
        /// removed.
        /// </summary>
        private static bool IsMtTask(Task task)
        {
            return task.DET == DEMode.SynchronizationMT && task.action == ActionType.send && task.ContextNodeID != null;
        }

        /// <summary>
        /// A missing file gives an empty Filials, so the first save creates Sheduler.xml.
        /// </summary>
        private Filials ReadShedule()
        {
            string path = ObmetroHelper.GetConfigPath(SheduleFileName);
            if (!File.Exists(path))
                return new Filials();
            using (var reader = new StreamReader(path))
                return (Filials)_serializer.Deserialize(reader);
        }

        private void browse_Click(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = _path.Text })
                if (dialog.ShowDialog() == DialogResult.OK)
                    _path.Text = dialog.SelectedPath;
        }

        private void save_Click(object sender, EventArgs e)
        {
            try
            {
                // All rows are turned into tasks before the file is touched. A bad mask therefore
                // throws here, and Sheduler.xml stays as it was.
                var tasks = new List<Task>();
                foreach (DataGridViewRow row in _grid.Rows)
                {
                    if (row.IsNewRow)
                        continue;
                    var task = Task.Once("SynchronizationMT", null, Convert.ToString(row.Cells[0].Value), null, ActionType.send);
                    task.period.periodicity = Periodicity.daily;
                    // A mask that can't be read stops the save with its error.
                    task.period.readCronTimeMask(Convert.ToString(row.Cells[1].Value));
                    task.FromDate = task.ToDate = DateTime.MinValue;
                    tasks.Add(task);
                }
                // The file is read again at save time. The non-matching tasks written back are the
                // ones on disk now, not the ones seen when the form opened.
                Filials filials = ReadShedule();
                foreach (Filial filial in filials)
                    filial.tasks = (filial.tasks ?? new Task[0]).Where(t => !IsMtTask(t)).ToArray();
                Filial own = filials.GetFilialById(0);
                if (own == null)
                    filials.Add(own = new Filial { id = 0, tasks = new Task[0] });
                // own.tasks is never null here, because the loop above replaced every null with an
                // empty array.
                own.tasks = own.tasks.Concat(tasks).ToArray();
                using (var writer = new StreamWriter(ObmetroHelper.GetConfigPath(SheduleFileName)))
                    _serializer.Serialize(writer, filials);
                // The folder is stored only after Sheduler.xml has been written. If writing the
                // file throws, the settings keep their old path.
                SheduleSettings.Instance.MtTaskShedulePath = _path.Text;
                SheduleSettings.Instance.Save();
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
