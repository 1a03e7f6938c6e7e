/*
 * Builds a wizard page that checks each stored procedure in Utils.Procedures against the database
 * and shows one checkbox per procedure, whose state is copied into that procedure's isUpdate flag.
 * Init rebuilds the page on each call. It opens a connection with a 20-second timeout, hashes each
 * procedure, then colours and preselects its checkbox before adding a colour legend. The
 * CheckedChanged handler keeps isUpdate in step with the user and asks for confirmation before a
 * non-serial procedure is selected. Next stays disabled while the check runs.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using OBMETRO.SharedInterfaces.Realization;

namespace UI.Controls
{
	public class DBUpdateControl : WizardPage
	{
		private Label labelHeader;				

		public override string NavigationName
		{
			get { return "Обновление БД"; }
		}

		public DBUpdateControl(IWizardControl control)
			: base(control)
		{
			InitializeComponent();
		}

		public override void Init()
		{
			//Удаляем контролы, добавленные ранее, кроме первого, который всегда LabelHeader
			Control label = Controls[0];
			// Clearing lets Init run again on a later visit; without it every checkbox and legend
			// would be added a second time.
			Controls.Clear();
			Controls.Add(label);

			this._wizard.Next.Text = "Далее";
			(this._wizard as SetupWizard).Cursor = Cursors.WaitCursor;
			labelHeader.Text = "Производится определение списка и статуса хранимых процедур БД.";
			labelHeader.Visible = true;
			(this._wizard as SetupWizard).Refresh();
			base.Init();
			_wizard.Next.Enabled = false;

			try
			{
				#region Проверка состояния хранимых процедур в БД

				// проверяем наличие и версии хранимых процедур

				string con = MSSQLTransportSettings.Instance.ConnectionStr;
				// For example, "...;Connection Timeout = 60" becomes "...;Connection Timeout =
				// 20". A string without the key has trailing semicolons trimmed and "; Connection
				// Timeout = 20" appended.
				Regex regTimeOut = new Regex(@"Connection Timeout\s+=\s+\d+");

				if (con.Contains("Connection Timeout"))
					con = regTimeOut.Replace(con, "Connection Timeout = 20");
				else
					con = con.TrimEnd(new[] { ';' }) + "; Connection Timeout = 20";

				SqlConnection conSql = new SqlConnection(con);
				conSql.Open();

				int checkboxCountr = 0;

				foreach (StoredProcedure proc in Utils.Procedures)
				{
					checkboxCountr++;
					string hash = string.Empty;
					bool hashFailed = false;

					// sp_helptext raises error 15009 for a missing procedure, which is shown as
					// missing. Any other failed hash lookup treats the procedure as existing but
					// unrecognised, so it is not preselected, instead of aborting the whole page.
					try
					{
						hash = Utils.GetSPHash(proc.Name, conSql);
					}
					catch (Exception ex)
					{
						hashFailed = !(ex is SqlException && ((SqlException)ex).Number == 15009);
					}

					// Three outcomes: an empty hash after error 15009 means missing, a known hash
					// means serial, and an unknown hash or any other failure means existing but
					// non-serial.
					bool isSerial = proc.Versions.ContainsKey(hash);
					bool exists = hashFailed || !string.IsNullOrEmpty(hash);

					CheckBox checkbox = new CheckBox();
					// The counter starts at 1 for the first procedure, so rows sit 30 pixels apart
					// below the header.
					checkbox.Location = new Point(labelHeader.Location.X, labelHeader.Location.Y + labelHeader.Height + (checkboxCountr * 30));
					// Only an existing non-serial procedure starts unchecked. Missing and serial
					// procedures start checked.
					proc.isUpdate = checkbox.Checked = !isSerial && exists ? false : true;
					checkbox.Text = (proc.Name + ": " +
						(!exists ? " отсутствует"
						: isSerial ? "серийная (" + proc.Versions[hash] + ")"
						: "несерийная"));

					if (!isSerial && exists)
						checkbox.ForeColor = Color.Red;
					else if (isSerial)
					{
						// The newest version is the entry with the largest Value. If the current
						// hash is that entry, the procedure is shown green and unchecked; an older
						// serial version stays black and checked.
						if (proc.Versions.OrderByDescending(p => p.Value).First().Key == hash)
						{
							checkbox.ForeColor = Color.Green;
							proc.isUpdate = checkbox.Checked = false;
						}
					}

					checkbox.Visible = true;
					checkbox.AutoSize = false;
					checkbox.Width = labelHeader.Width;
					checkbox.Height = labelHeader.Height * 2;
					// The " notserial" suffix is how the handler recognises non-serial procedures.
					checkbox.Name = proc.Name + (isSerial || !exists ? string.Empty : " notserial");
					// Attached after Checked is set, so the initial state does not raise the
					// confirmation dialog.
					checkbox.CheckedChanged += new EventHandler(StoredProcedure_CheckedChanged);
					Controls.Add(checkbox);
				}

				conSql.Close();

				Label labelColorRed = new Label() { ForeColor = Color.Red, Text = "Несерийная хранимая процедура, требуется ручное обновление", AutoSize = true, Location = new Point(10, 20) };
				Label labelColorGreen = new Label() { ForeColor = Color.Green, Text = "Хранимая процедура не требует обновления", AutoSize = true, Location = new Point(10, 40) };
				Label labelColorBlack = new Label() { Text = "Требуется обновление хранимой процедуры", AutoSize = true, Location = new Point(10, 60) };
				GroupBox groupBoxProcHints = new GroupBox() { AutoSize = true, Text = "Описание:", AutoSizeMode = AutoSizeMode.GrowAndShrink };
				// The legend sits one 40-pixel row beyond the procedure count, below the
				// checkboxes.
				groupBoxProcHints.Location = new Point(labelHeader.Location.X, labelHeader.Location.Y + labelHeader.Height + ((Utils.Procedures.Count + 1) * 40));
				groupBoxProcHints.Controls.Add(labelColorRed);
				groupBoxProcHints.Controls.Add(labelColorGreen);
				groupBoxProcHints.Controls.Add(labelColorBlack);
				Controls.Add(groupBoxProcHints);

				labelHeader.Text = "Следующие ХП, которые использует «Fabrikam - Репликация»," + Environment.NewLine +
					"могут быть обновлены в базе данных." + Environment.NewLine +
					"Выберите необходимые ХП:";

				#endregion
			}
			catch
			{
				labelHeader.Text = "Соединение с БД не настроено." + Environment.NewLine +
					"Настройка и обновление хранимых процедур будет пропущена.";
			}
			finally
			{
				(this._wizard as SetupWizard).Cursor = Cursors.Default;
			}

			// The catch above swallows every failure, so Next is re-enabled whether or not the
			// check succeeded.
			_wizard.Next.Enabled = true;
		}

		private void StoredProcedure_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox checkbox = sender as CheckBox;

			// Finds the first procedure whose name is a prefix of the checkbox name, which may
			// carry the " notserial" suffix.
			StoredProcedure proc = Utils.Procedures.Where(p => checkbox.Name.StartsWith(p.Name)).First();

			// Confirmation is asked only when a non-serial procedure is being checked, with No as
			// the default button.
			if (checkbox.Name.Contains("notserial") && checkbox.Checked)
			{
				if (MessageBox.Show("Несерийный статус хранимой процедуры обычно является признаком наличия в БД индивидуальных доработок." + Environment.NewLine +
					"Обновление несерийной хранимой процедуры может привести к их отказу." + Environment.NewLine + Environment.NewLine +
					"Вы действительно хотите обновить процедуру?", "Внимание!",
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
				{
					proc.isUpdate = checkbox.Checked;
				}
				else
				{
					// Unchecking here raises CheckedChanged again; that call takes the else branch
					// and also sets isUpdate to false.
					proc.isUpdate = checkbox.Checked = false;
				}
			}
			else
				proc.isUpdate = checkbox.Checked;
		}

		private void DBUpdateControl_Paint(object sender, PaintEventArgs e)
		{
			_wizard.NextClick += DBUpdateControl_Next_Click;
		}

		private void DBUpdateControl_Next_Click(object sender, EventArgs e)
		{
			_wizard.NextClick -= DBUpdateControl_Next_Click;			
		}

		private void DBUpdateControl_Load(object sender, EventArgs e)
		{

		}

		#region Component Designer generated code

		/// <summary>
		/// labelHeader is added as the first control, which Init depends on when it keeps
		/// Controls[0].
		/// </summary>
		private void InitializeComponent()
		{
			this.labelHeader = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelHeader
			// 
			this.labelHeader.AutoSize = true;
			this.labelHeader.Location = new System.Drawing.Point(22, 28);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(337, 65);
			this.labelHeader.TabIndex = 0;
			this.labelHeader.Text = "Проводится обновление хранимых процедур в базе данных.\r\n«Fabrikam - Репликация» исполь" +
				"зует следующие хранимые процедуры\r\nдля своей работы.\r\n\r\nВыберите ХП для обнов" +
				"ления:";
			// 
			// DBUpdateControl
			// 
			this.AutoSize = true;
			this.Controls.Add(this.labelHeader);
			this.MaximumSize = new System.Drawing.Size(400, 0);
			this.Name = "DBUpdateControl";
			this.Size = new System.Drawing.Size(400, 93);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
