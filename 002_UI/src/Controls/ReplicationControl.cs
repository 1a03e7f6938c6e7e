/*
 * Wizard page that collects the company identifier and stores it in the shared
 * SQLiteTransportSettings instance. The Next button is enabled only while the text box holds a
 * parseable GUID, and an error icon is shown otherwise. In DemoDirect mode, Init fills the box
 * from the settings, locks it and shows the list of demo routes. CollectSettings writes the text
 * back to the settings.
 */
using System;
using System.Windows.Forms;
using OBMETRO.SharedInterfaces.Realization;

namespace UI.Controls
{
    /// <summary>
    /// Страница настроек параметров репликации
    /// </summary>
    public class ReplicationControl : WizardPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label label1;
        private TextBox tbCompanyID;
        private Label lbCompanyId;
        private ErrorProvider epEmptyCompanyId;
        private RichTextBox richTextBox1;

        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="control"></param>
        public ReplicationControl(IWizardControl control) :
            base(control)
        {
            InitializeComponent();
        }
        #endregion

        #region Интерфейс WizardPage

        /// <summary>
        /// Заголовок страницы, для вывода в навигации
        /// </summary>
        public override string NavigationName
        {
            get { return "Настройка «PS-Репликации»"; }
        }

        #endregion


        public override void Init()
        {
            base.Init();
            // In the demo step the identifier comes from the saved settings and cannot be edited.
            if (_wizard.CurrentStepType == StepType.DemoDirect)
            {
                tbCompanyID.Text = SQLiteTransportSettings.Instance.CompanyID;
                tbCompanyID.Enabled = false;
                richTextBox1.Visible = true;
            }
            // The validation runs once here so the Next button and the error icon match the
            // initial text even when no edit follows.
            tbCompanyID_TextChanged(null, null);
        }

        /// <summary>
        /// Заполняет экземпляр класса Transport данными из полей страницы
        /// </summary>
        public override void CollectSettings()
        {
            // The text is stored as entered, with no further checks at this point.
            SQLiteTransportSettings.Instance.CompanyID = tbCompanyID.Text;      
        }

        /// <summary>
        /// Для третьего ворда кнопка "Назад" должна быть Enabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReplicationControl_Paint(object sender, PaintEventArgs e)
        {
            // This runs on every repaint, so it re-enables Back whenever the page is drawn.
            _wizard.Back.Enabled = true;
        }

        private void tbCompanyID_TextChanged(object sender, EventArgs e)
        {
            // Both hyphenated and unhyphenated GUID forms are accepted, because Guid.TryParse
            // accepts several formats.
            if(!string.IsNullOrEmpty(tbCompanyID.Text) && Guid.TryParse(tbCompanyID.Text, out Guid g))
            {
                epEmptyCompanyId.Clear();
                _wizard.Next.Enabled = true;
            }
            else
            {
                epEmptyCompanyId.SetError(tbCompanyID,
                        "Укажите идентификатор компании. В формате GUID, пример: 6F9619FF-8B86-D011-B42D-00CF4FC964FF .");
                // Next stays disabled until the text parses as a GUID.
                _wizard.Next.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout code. The error provider is attached to this container, and the route
        /// list starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.tbCompanyID = new System.Windows.Forms.TextBox();
            this.lbCompanyId = new System.Windows.Forms.Label();
            this.epEmptyCompanyId = new System.Windows.Forms.ErrorProvider(this.components);
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.epEmptyCompanyId)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(3, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(382, 52);
            this.label1.TabIndex = 0;
            this.label1.Text = "Необходим для обмена данными между сервером и мобильным устройством. Идентификатор можно получить в компании «Примерсофт»";
            // 
            // tbCompanyID
            // 
            this.tbCompanyID.Location = new System.Drawing.Point(6, 93);
            this.tbCompanyID.Name = "tbCompanyID";
            this.tbCompanyID.Size = new System.Drawing.Size(367, 20);
            this.tbCompanyID.TabIndex = 1;
            this.tbCompanyID.TextChanged += new System.EventHandler(this.tbCompanyID_TextChanged);
            // 
            // lbCompanyId
            // 
            this.lbCompanyId.AutoSize = true;
            this.lbCompanyId.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbCompanyId.Location = new System.Drawing.Point(3, 11);
            this.lbCompanyId.Name = "lbCompanyId";
            this.lbCompanyId.Size = new System.Drawing.Size(214, 18);
            this.lbCompanyId.TabIndex = 8;
            this.lbCompanyId.Text = "Идентификатор компании";
            // 
            // epEmptyCompanyId
            // 
            this.epEmptyCompanyId.ContainerControl = this;
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Enabled = false;
            this.richTextBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.richTextBox1.Location = new System.Drawing.Point(3, 119);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.richTextBox1.Size = new System.Drawing.Size(382, 96);
            this.richTextBox1.TabIndex = 9;
            this.richTextBox1.Text = "Номера маршрутов демонстрационного режима и их конфигурации:\n\n1 - АРМ «PS-Торговый представитель». Чикаго.\n2 - АРМ «PS-Супервайзер». Стандарт.\n3 - АРМ «PS-Торговый представитель». Старт.\n";
            this.richTextBox1.Visible = false;
            // 
            // ReplicationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.lbCompanyId);
            this.Controls.Add(this.tbCompanyID);
            this.Controls.Add(this.label1);
            this.Name = "ReplicationControl";
            this.Size = new System.Drawing.Size(400, 380);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ReplicationControl_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.epEmptyCompanyId)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
