using System;
using System.Windows.Forms;

#region

using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;
using OBMETRO.SharedInterfaces.Realization;
using UI.Controls;

#endregion

namespace UI.Controls
{
    /// <summary>
    /// элемент ввода параметров установки
    /// </summary>
    public partial class FinishControl : WizardPage
    {
        #region Constructors
        
        /// <summary>
        /// Only passes the wizard to WizardPage and builds the designer controls; the values are
        /// filled in later by FinishControl_Load and Init.
        /// </summary>
        public FinishControl(IWizardControl control)
            : base(control)
        {
            InitializeComponent();
        }

        #endregion

        #region BaseControl Members

        /// <summary>
        /// заголовок кнопки для перехода
        /// </summary>
        public override string NavigationName
        {
            get
            {
                return "Завершение установки";
            }
        }

        /// <summary>
        /// Visibility is settled first, so that later checks such as HTTPPort.Visible inside
        /// CheckAvailableServerPort and the ValueChanged handlers see the final layout. The casts
        /// to SetupWizard are reached only on the ReplicationCO step, because the &amp;&amp; before
        /// them short-circuits.
        /// </summary>
        private void FinishControl_Load(object sender, EventArgs e)
        {
            if (_wizard.CurrentStepType == StepType.DemoDirect)
            {
                finish_text1.Visible = true;   
            }

            //засветим настройки проксика на последнем классическом шаге - ExternalGate
            {
                // The HTTP and HTTPS host and port fields show only on the ReplicationCO step when
                // STTransport or MT2Chicago is set; the proxy row below needs MT2Chicago alone.
                labelHTTP.Visible = labelHTTPS.Visible = HTTP.Visible = HTTPS.Visible = HTTPPort.Visible = HTTPSPort.Visible =
                    (_wizard.CurrentStepType == StepType.ReplicationCO 
                    && ((_wizard as SetupWizard).STTransport == true || (_wizard as SetupWizard).MT2Chicago == true));
            }
            labelHTTPProxy.Visible = HTTPProxy.Visible = 
                (_wizard.CurrentStepType == StepType.ReplicationCO && (_wizard as SetupWizard).MT2Chicago == true);

            //дефолтные параметры для пункта настроек - параметры доступа к веб-серверу с репликацией 
            if ((_wizard.CurrentStepType == StepType.Direct || _wizard.CurrentStepType == StepType.DemoDirect) || 
                (_wizard.CurrentStepType == StepType.ReplicationCO && (_wizard as SetupWizard).MT2Chicago == true))
            {
                //получим параметры веб-сервера
                UriBuilder diam = new UriBuilder(SheduleSettings.Instance.BaseAddress);

                //одним запросом получим порт для AgentPort
                int af_port = 5060;

                try
                {
                    // A missing key gives a null regKey, and a missing value gives a null cast to
                    // int; both throw, and the empty catch then keeps the default 5060. A value
                    // that is not an int fails the cast the same way.
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\Data Exchange Service\Parameters");

                    af_port = (int)regKey.GetValue("AgentsPort");
                }
                catch { }

                //проверим порт на открытость и исправим при необходимости
                int webport = diam.Port;
                // Steps upward one port at a time until no TCP listener holds it; for example,
                // with 8081 taken and 8082 free the address gets 8082.
                while (!CheckAvailableServerPort(webport))
                {
                    webport++;
                }
                diam.Port = webport;

                //cкорректируем тексты
                finish_text1.Text = finish_text1.Text.Replace("%server%", diam.Host);
                finish_text1.Text = finish_text1.Text.Replace("%port%", af_port.ToString());

                // The URL shown is the rebuilt base address plus "/ws". port_ValueChanged later
                // rebuilds this exact string to find and replace it, so both places must compose
                // it the same way.
                string account_text = "Для создания и настройки учетных записей воспользуйтесь консолью управления «ST - СОД» и следующими данными:"
                    + Environment.NewLine + Environment.NewLine + "URL веб-службы: " + diam.ToString() + "/ws";

                // Keeps the URL as plain text instead of turning it into a link.
                richTB_AccountText.DetectUrls = false;

                switch (_wizard.CurrentStepType)
                {
                    case StepType.DemoDirect:
                        {
                            richTB_AccountText.Text = richTB_AccountText.Text.Replace("%account_text%", @"В качестве логина используйте 1, 2 или 3. Пароль соответствует логину." + Environment.NewLine + account_text);
                        }
                        break;

                    default:
                        {
                            richTB_AccountText.Text = richTB_AccountText.Text.Replace("%account_text%", account_text);
                        }
                        break;
                }

                // Stores the address with its possibly moved port back into the shared settings,
                // where Init and port_ValueChanged read it again.
                OBMETRO.SharedInterfaces.Realization.SheduleSettings.Instance.BaseAddress = diam.ToString();

                if (_wizard.CurrentStepType == StepType.Direct || _wizard.CurrentStepType == StepType.DemoDirect)
                {
                    finish_text2.Location = new System.Drawing.Point(
                        finish_text2.Location.X, 
                        HTTP.Location.Y);
                }
            }
            else if (_wizard.CurrentStepType == StepType.UpdateOrRestore)
            {
                if (_wizard.InstallComponentsResult)
                {
                    richTB_AccountText.Text = "Обновление подсистемы обмена данными успешно завершено";
                }
                else
                {
                    richTB_AccountText.Text = "Обновление репликации не было выполнено по инициативе пользователя.";
                }
                finish_text2.Visible = false;
            }
            else if (_wizard.CurrentStepType == StepType.ReplicationDistr)
            {
                // Every port field is hidden on this step, so the port validators return early and
                // never enable Next; the assignment at the end of this branch enables it directly.
                linkWiki.Visible = false;
                finish_text1.Visible = false;
                labelPort.Visible = port.Visible = false;
                port.Visible = HTTPPort.Visible = HTTPSPort.Visible = HTTPProxy.Visible = false;
                finish_text2.Visible = false;
                richTB_AccountText.Text = "Установка программного обеспечения выполнена." + Environment.NewLine + "Нажмите \"Готово\" для выхода из программы установки";
                _wizard.Next.Enabled = true;
            }

            if (_wizard.CurrentStepType == StepType.ReplicationCO)
            {
                // Clears the placeholder. When MT2Chicago is set, the Direct-style branch above
                // has already replaced it and this changes nothing.
                richTB_AccountText.Text = richTB_AccountText.Text.Replace("%account_text%", string.Empty);

                if ((_wizard as SetupWizard).MT2Chicago != true)
                {
                    linkWiki.Visible = false;
                    finish_text1.Visible = false;
                    labelPort.Visible = port.Visible = false;

                    richTB_AccountText.Visible = false;
                }

                //получим значения по-умолчанию для значений параметров External Gate
                Uri uri_http;
                if (!string.IsNullOrEmpty(SheduleSettings.Instance.HTTP))
                {
                    uri_http = new Uri(SheduleSettings.Instance.HTTP.Replace("*", "0.0.0.0"));
                }
                else
                {
                    uri_http = new Uri("http://0.0.0.0:8095/");
                }
                HTTP.Text = uri_http.Host;

                Uri uri_https;
                if (!string.IsNullOrEmpty(SheduleSettings.Instance.HTTPS))
                {
                    uri_https = new Uri(SheduleSettings.Instance.HTTPS.Replace("*", "0.0.0.0"));
                }
                else
                {
                    uri_https = new Uri("https://0.0.0.0:8100/");
                }
                HTTPS.Text = uri_https.Host;

                if (!string.IsNullOrEmpty(SheduleSettings.Instance.HTTP_Proxy))
                {
                    HTTPProxy.Text = SheduleSettings.Instance.HTTP_Proxy;
                }

                //проверим внешние порты на открытость и выставим инкремент
                int mobport = uri_http.Port;
                // The chosen value must stay within the designer's 1000–65535 range, or
                // NumericUpDown throws ArgumentOutOfRangeException. Setting it raises ValueChanged
                // and so runs Port_ValueChanged.
                while (!CheckAvailableServerPort(mobport))
                {
                    mobport++;
                }
                HTTPPort.Value = mobport;

                mobport = uri_https.Port;
                // The HTTPS port also skips the value just given to HTTPPort: if HTTPPort became
                // 8096 and the stored HTTPS port is 8096, it moves to 8097 if that port is free.
                while (!CheckAvailableServerPort(mobport) || HTTPPort.Value == mobport)
                {
                    mobport++;
                }
                HTTPSPort.Value = mobport;

                // Revalidates the service port and the gateway fields with the final values;
                // neither handler reads its sender or args.
                this.port_ValueChanged(null, null);

                if (HTTPPort.Visible)
                {
                    this.Port_ValueChanged(null, null);
                }
            }
            _wizard.Next.Focus();
        }

        public override void CollectSettings()
        {
            if (!string.IsNullOrEmpty(HTTP.Text))
            {
                OBMETRO.SharedInterfaces.Realization.SheduleSettings.Instance.HTTP =
                    "http://" + HTTP.Text.Replace("0.0.0.0", "*") + ":" + HTTPPort.Value + "/";
            }
            else
            {
                OBMETRO.SharedInterfaces.Realization.SheduleSettings.Instance.HTTP = string.Empty;
            }

            if (!string.IsNullOrEmpty(HTTPS.Text))
            {
                OBMETRO.SharedInterfaces.Realization.SheduleSettings.Instance.HTTPS =
                    "https://" + HTTPS.Text.Replace("0.0.0.0", "*") + ":" + HTTPSPort.Value + "/";
            }
            else
            {
                OBMETRO.SharedInterfaces.Realization.SheduleSettings.Instance.HTTPS = string.Empty;
            }

            OBMETRO.SharedInterfaces.Realization.SheduleSettings.Instance.HTTP_Proxy = HTTPProxy.Text;
        }

        /// <summary>
        /// A port counts as taken if any active TCP listener, on any local address, uses it. While
        /// the gateway fields are visible, it is also refused when it is the value shared by two of
        /// HTTPPort, HTTPSPort and the service port, compared by their current values. For example,
        /// HTTPPort 8095 and HTTPSPort 8095 with argument 8095 gives false.
        /// </summary>
        private bool CheckAvailableServerPort(int port)
        {
            bool isAvailable = true;

            // Evaluate current system tcp connections. This is the same information provided
            // by the netstat command line application, just in .Net strongly-typed object
            // form.  We will look through the list, and if our port we would like to use
            // in our TcpClient is occupied, we will set isAvailable to false.
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpListeners();

            foreach (IPEndPoint endpoint in tcpConnInfoArray)
            {
                if (endpoint.Port == port)
                {
                    isAvailable = false;
                    break;
                }
            }

            if (HTTPPort.Visible)
            {

                if ((HTTPPort.Value == HTTPSPort.Value && HTTPPort.Value == port) ||
                    (HTTPPort.Value == this.port.Value && HTTPPort.Value == port) ||
                    (HTTPSPort.Value == this.port.Value && HTTPSPort.Value == port))
                {
                    isAvailable = false;
                }
            }
            return isAvailable;
        }

        /// <summary>
        /// Sets the Next caption and loads the service port from BaseAddress. Assigning port.Value
        /// raises port_ValueChanged only when the value actually changes, so the explicit calls
        /// below run validation in any case.
        /// </summary>
        public override void Init()
        {
            base.Init();
            _wizard.Next.Text = "Готово";

            //получим параметры веб-сервера
            UriBuilder diam = new UriBuilder(SheduleSettings.Instance.BaseAddress);

            //cкорректируем тексты
            port.Value = diam.Port;

            if (HTTPPort.Visible)
            {
                this.Port_ValueChanged(HTTPPort, null);
            }

            if (port.Visible)
            {
                this.port_ValueChanged(null, null);
            }
        }

        /// <summary>
        /// An unavailable port turns red, disables Next and returns before the base address is
        /// touched, so a taken port is not written to the settings. For a free port, Next is
        /// enabled only if each visible gateway port is free with a valid host and the service port
        /// is free; because &amp;&amp; binds tighter than ||, a hidden HTTPPort skips both its port
        /// check and the HTTP host check.
        /// </summary>
        private void port_ValueChanged(object sender, EventArgs e)
        {
            if (port.Visible)
            {
                //проверка актуальности порта
                int val = Convert.ToInt32(port.Value);
                if (!CheckAvailableServerPort(val))
                {
                    port.ForeColor = Color.Red;
                    _wizard.Next.Enabled = false;
                    label_badPort.Visible = port.Visible;
                    return;
                }
                else
                {
                    _wizard.Next.Enabled = (!HTTPPort.Visible || CheckAvailableServerPort(Convert.ToInt32(HTTPPort.Value))
                                           && ValidHostname(HTTP.Text))
                                           && (!HTTPSPort.Visible || CheckAvailableServerPort(Convert.ToInt32(HTTPSPort.Value))
                                           && ValidHostname(HTTPS.Text))
                                           && CheckAvailableServerPort(Convert.ToInt32(port.Value));
                    label_badPort.Visible = false;
                    port.ForeColor = SystemColors.WindowText;
                }

                //получим параметры веб-сервера
                UriBuilder diam = new UriBuilder(SheduleSettings.Instance.BaseAddress);

                //скорректируем адрес
                string baseaddr = diam.ToString() + "/ws";

                diam.Port = val;

                //cкорректируем тексты
                richTB_AccountText.Text = richTB_AccountText.Text.Replace(baseaddr, diam.ToString() + "/ws");
                OBMETRO.SharedInterfaces.Realization.SheduleSettings.Instance.BaseAddress = diam.ToString();
                
                // Also rewrites the HTTP/HTTPS gateway settings, so each accepted service-port
                // change stores the gateway fields too.
                CollectSettings();
            }
        }

        #endregion

        private void linkWiki_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://wiki.vendor.example/index.php/ST_-_%D0%9C%D0%BE%D0%B1%D0%B8%D0%BB%D1%8C%D0%BD%D0%B0%D1%8F_%D0%A2%D0%BE%D1%80%D0%B3%D0%BE%D0%B2%D0%BB%D1%8F._%D0%9E%D0%B1%D0%BC%D0%B5%D0%BD_%D0%B4%D0%B0%D0%BD%D0%BD%D1%8B%D0%BC%D0%B8#.D0.9D.D0.B0.D1.81.D1.82.D1.80.D0.BE.D0.B9.D0.BA.D0.B8_.D0.BE.D0.B1.D0.BC.D0.B5.D0.BD.D0.B0_.D0.B4.D0.B0.D0.BD.D0.BD.D1.8B.D1.85");
        }

        private void port_KeyUp(object sender, KeyEventArgs e)
        {
            //бага NumericUpDown - не проверяются значения на диапазоне после проставления с клавиатуры. А то есть даже крешы бывают.

            if (port.Value > port.Maximum)
            {
                port.Value = port.Maximum;
            }
        }

        /// <summary>
        /// Shared by HTTPPort and HTTPSPort, but checks both boxes on each call, because changing
        /// one can make the other clash. An invalid box gets one tooltip, kept in Tag so it is not
        /// created twice and disposed once the port is valid again. The last visible box decides
        /// Next: if HTTPPort is taken and HTTPSPort is fine, the HTTPS pass recomputes Enabled
        /// including HTTPPort, so it stays false.
        /// </summary>
        private void Port_ValueChanged(object sender, EventArgs e)
        {
            foreach (NumericUpDown nud in new[]{HTTPPort, HTTPSPort,})
            {
                if (nud.Visible)
                {
                    int val = Convert.ToInt32(nud.Value);
                    if (!CheckAvailableServerPort(val))
                    {
                        nud.ForeColor = Color.Red;
                        _wizard.Next.Enabled = false;

                        if (nud.Tag == null)
                        {
                            ToolTip InfoTip = new ToolTip();
                            InfoTip.ToolTipTitle = "Неверный порт";
                            InfoTip.Show("Этот порт нельзя использовать", (IWin32Window) nud);
                            nud.Tag = InfoTip;
                        }
                    }
                    else
                    {
                        _wizard.Next.Enabled = CheckAvailableServerPort(Convert.ToInt32(HTTPPort.Value)) &&
                                               CheckAvailableServerPort(Convert.ToInt32(HTTPSPort.Value)) &&
                                               (!port.Visible || CheckAvailableServerPort(Convert.ToInt32(port.Value))) &&
                                               ValidHostname(HTTP.Text) && ValidHostname(HTTPS.Text);
                        nud.ForeColor = SystemColors.WindowText;

                        if (nud.Tag != null)
                        {
                            (nud.Tag as ToolTip).Dispose();
                            nud.Tag = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by the HTTP and HTTPS boxes. Hidden boxes are ignored, so text set while they are
        /// hidden does not change Next. A bad host disables Next at once; a good one re-runs every
        /// port and host check before enabling it.
        /// </summary>
        private void HTTP_TextChanged(object sender, EventArgs e)
        {
            if (!(sender as TextBox).Visible)
            {
                return;
            }

            if (!(this.ValidHostname((sender as TextBox).Text)))
            {
                (sender as TextBox).ForeColor = Color.Red;
                _wizard.Next.Enabled = false;
            }
            else
            {
                (sender as TextBox).ForeColor = Color.Black;
                _wizard.Next.Enabled = CheckAvailableServerPort(Convert.ToInt32(HTTPPort.Value)) &&
                                       CheckAvailableServerPort(Convert.ToInt32(HTTPSPort.Value)) &&
                                       CheckAvailableServerPort(Convert.ToInt32(port.Value)) &&
                                       ValidHostname(HTTP.Text) && ValidHostname(HTTPS.Text);
            }
        }

        private bool ValidHostname(string hostname)
        {
            return ((hostname == "*") || (Uri.CheckHostName(hostname) != UriHostNameType.Unknown));
        }
    }
}
