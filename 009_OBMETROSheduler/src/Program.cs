/*
 * Runs the scheduler either as a Windows service or as a command-line tool that installs,
 * uninstalls, starts, stops or configures that service, or opens a scheduling form. Start is the
 * entry point. With no arguments it hands control to the service runtime. With arguments it first
 * reads the service name from the executable's config file, falling back to a backup copy, and
 * then dispatches on the first argument. The name and display name live in static fields that this
 * config step rewrites, so each later helper that queries the service control manager uses the
 * configured name. Helpers report results and errors through message boxes whose text comes from
 * ResourcesManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Holds the process-wide service identity and the command handlers; all members are static, so
    /// state set in Start is visible to every helper in the same run.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Default service name, used unchanged when no arguments are given because the config file
        /// is read only on the command-line path; otherwise it is replaced by the configured
        /// serviceName before any command runs.
        /// </summary>
        public static string SERVICENAME = @"obmetro_Sheduler";
        /// <summary>
        /// Display name shown in the service list; on the command-line path the configured name is
        /// appended in parentheses, e.g. serviceName abc gives the default text followed by (abc).
        /// </summary>
        public static string SERVICEDISPLAYNAME = @"ST - Репликация. Планировщик заданий";

        /// <summary>
        /// Account credentials parsed from /username= and /password= during install; both stay null
        /// when no user name argument is given, and the password is null when only the user name is
        /// given.
        /// </summary>
        public static string SERVICE_USER_NAME = null;
        public static string SERVICE_USER_PASSWORD = null;
        
        /// <summary>
        /// Takes the raw command-line arguments. Switches are matched case-insensitively and may
        /// start with /, \ or -, so /I, -i and \i select the same command.
        /// </summary>
        public static void Start(string[] args)
        {
            // No arguments means the service control manager launched the process, so control
            // passes to ServiceBase.Run, which blocks until the service stops.
            if (args.Length == 0)
            {
                ServiceBase[] ServicesToRun = new ServiceBase[] { new obmetro_Service() };
                ServiceBase.Run(ServicesToRun);

            }
            else
            {
                XmlDocument settings = new XmlDocument();
                try
                {
                    // The inner try lets a broken main config fall back to the .config.bak copy;
                    // if that load also throws, the outer catch reports it and no command is run.
                    try
                    {
                        settings.Load(ObmetroHelper.GetConfigPath(Assembly.GetExecutingAssembly().Location + ".config"));
                    }
                    catch (Exception e)
                    {
                        SheduleWorker.WriteToEventLog(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorLoadingMainConfig"), e.Message), EventLogEntryType.Error);
                        // Called before the backup file is read, so the worker is switched to its
                        // reserve configuration even if the backup load then fails.
                        SheduleWorker.UseReserveConfig();
                        settings.Load(ObmetroHelper.GetConfigPath(Assembly.GetExecutingAssembly().Location + ".config.bak"));
                    }
                    // If the serviceName entry is missing, SelectSingleNode returns null and the
                    // Attributes access throws, which lands in the outer catch and stops every
                    // command.
                    string address = (string)settings.DocumentElement.SelectSingleNode("/configuration/appSettings/add[@key='serviceName']").Attributes["value"].Value;
                    if (address != null)
                    {
                        SERVICENAME = address;
                        // Appends rather than replaces, so the display name keeps its default text
                        // and gains the configured name in parentheses.
                        SERVICEDISPLAYNAME += "(" + SERVICENAME + ")";
                    }
                }
                catch (Exception e)
                {
                    SheduleWorker.WriteToEventLog(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorLoadingConfig"), e.Message), EventLogEntryType.Error);
                    MessageBox.Show(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorReadingSettingsFile") + Environment.NewLine + e.Message,
                        ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationPlanner") ,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Returns without dispatching, so no command runs against the default name
                    // when the config cannot be read.
                    return;
                }
                // Only args[0] picks the command; install also scans all arguments for
                // credentials, and start and stop look at args[1] for the silent flag.
                switch (args[0].ToLower())
                {
                    case "/i":
                    case "\\i":
                    case "-i":
                        // The plain forms pass true to show result dialogs; the s-suffixed forms
                        // below run silently, though error dialogs still appear from each helper's
                        // catch.
                        InstallService(true, args);
                        return;
                    case "/is":
                    case "\\is":
                    case "-is":
                        InstallService(false, args);
                        return;
                    case "\\u":
                    case "-u":
                    case "/u":
                        UninstallService(true);
                        return;
                    case "\\us":
                    case "-us":
                    case "/us":
                        UninstallService(false);
                        return;
                    case "\\start":
                    case "-start":
                    case "/start":
                        // With exactly two arguments the second must be \s, -s or /s to start
                        // silently; any other second argument starts nothing. One argument, or
                        // three or more, starts with a result dialog.
                        if (args.Length == 2)
                        {
                            if (args[1].ToLower().Equals("\\s") || args[1].ToLower().Equals("-s") || args[1].ToLower().Equals("/s"))
                                StartService(false);
                            return;
                        }
                        else StartService(true);
                        return;
                    case "\\stop":
                    case "-stop":
                    case "/stop":
                        // Same argument rule as start: two arguments with a silent flag stop
                        // without a dialog, two with any other flag do nothing, and other counts
                        // stop with a dialog.
                        if (args.Length == 2)
                        {
                            if (args[1].ToLower().Equals("\\s") || args[1].ToLower().Equals("-s") || args[1].ToLower().Equals("/s"))
                                StopService(false);
                            return;
                        }
                        else StopService(true);
                        return;
                    case "\\?":
                    case "-?":
                    case "/?":
                    case "\\h":
                    case "-h":
                    case "/h":
                        ShowHelp();
                        return;
                    case "/c":
                    case "\\c":
                    case "-c":
                        Config();
                        return;
                    case "/mtshedule":
                    case "\\mtshedule":
                    case "-mtshedule":
                        StartMtSheduleForm();
                        return;
                    // An unrecognized switch only shows an error dialog; nothing is installed or
                    // changed.
                    default:
                        MessageBox.Show(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "UnknownOption"),
                            ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationPlanner"), 
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                }
            }
        }
        /// <summary>
        /// Opens the scheduling form with administrator rights, relaunching the executable elevated
        /// when the current user is not in the Administrators role.
        /// </summary>
        private static void StartMtSheduleForm()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            bool hasAdministrativeRight = principal.IsInRole(WindowsBuiltInRole.Administrator);
            if (principal.IsInRole(WindowsBuiltInRole.Administrator) == false)
            {
                // The runas verb asks Windows for elevation; the new process gets -mtshedule so it
                // lands back in this method, this time on the administrator branch.
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.Verb = "runas";
                startInfo.FileName = Application.ExecutablePath;
                startInfo.Arguments = "-mtshedule";
                try
                {
                    // Failures such as a declined elevation prompt are swallowed, and the current
                    // process exits either way.
                    Process.Start(startInfo);
                }
                catch
                {
                }
                Application.Exit();
                // Kill ends the process at once, so the return below is not reached and no further
                // code in Start runs.
                Process.GetCurrentProcess().Kill();
                return;
            }
            else
            {
                // The notice is modal, so the form thread is created only after the user dismisses
                // it.
                MessageBox.Show(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "OpeningMtSheduleFormPleaseWait"), ResourcesManager.Instance().GetMember("MtSheduleForm", null));
                Thread MtSheduleThread = new Thread(delegate()
                {
                    MtSheduleForm frmMtShedule = new MtSheduleForm();
                    frmMtShedule.TopMost = true;
                    frmMtShedule.ShowDialog();
                });
                // Windows Forms dialogs need a single-threaded apartment, so the thread is set to
                // STA before Start; setting it after Start throws.
                MtSheduleThread.SetApartmentState(ApartmentState.STA);
                // Copying the resource culture to both culture properties makes the form load its
                // text in the same language as the dialogs in this class.
                MtSheduleThread.CurrentCulture = ResourcesManager.Instance().CurrentCulture;
                MtSheduleThread.CurrentUICulture = ResourcesManager.Instance().CurrentCulture;
                MtSheduleThread.Start();
                // Join blocks the calling thread until the dialog closes, keeping the process
                // alive while the form is open.
                MtSheduleThread.Join();
            }
        }
        /// <summary>
        /// Registers the service through the installers in this assembly. bShowMessage controls
        /// only the success and already-installed dialogs; the error dialog in the catch always
        /// appears.
        /// </summary>
        private static void InstallService(bool bShowMessage, string[] args)
        {
            try
            {
                // An existing service with the same name is left untouched and the usage text is
                // shown as a warning, so running install twice changes nothing.
                if (IsServiceInstalled(SERVICENAME))
                {
                    StringBuilder szMessage = new StringBuilder(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ServiceAllreadyInstalled"), SERVICENAME));
                    szMessage.Append(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "UsingEXE"), SERVICENAME));
                    szMessage.Append(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "InstallationService"), "\""));
                    szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StartService"));
                    szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StopService"));
                    szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "UninstallService"));
                    szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DisplayWindowWithHint"));
                    if (bShowMessage)
                        MessageBox.Show(szMessage.ToString(), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationPlanner"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                List<string> listArgs = new List<string>(args);

                // Find returns the first matching argument or null, so when /username= is repeated
                // only the first one is used.
                string szUserNameArg = listArgs.Find((string arg) => arg.StartsWith("/username=") || arg.StartsWith("\\username=") || arg.StartsWith("-username="));
                if (!string.IsNullOrEmpty(szUserNameArg))
                {
                    szUserNameArg = szUserNameArg.Replace("/username=", "");
                    szUserNameArg = szUserNameArg.Replace("\\username=", "");
                    szUserNameArg = szUserNameArg.Replace("-username=", "");
                    
                    // All three prefixes and every double quote are removed anywhere in the value,
                    // e.g. -username="DOMAIN\svc" becomes DOMAIN\svc.
                    szUserNameArg = szUserNameArg.Replace("\"", ""); 

                    SERVICE_USER_NAME = szUserNameArg; 

                    // The password is looked up only when a user name was given; if no password
                    // argument is found, SERVICE_USER_PASSWORD is set to null below.
                    string szPasswordArg = listArgs.Find((string arg) => arg.StartsWith("/password=") || arg.StartsWith("\\password=") || arg.StartsWith("-password="));
                    if (!string.IsNullOrEmpty(szPasswordArg))
                    {
                        szPasswordArg = szPasswordArg.Replace("/password=", "");
                        szPasswordArg = szPasswordArg.Replace("\\password=", "");
                        szPasswordArg = szPasswordArg.Replace("-password=", "");

                        szPasswordArg = szPasswordArg.Replace("\"", "");
                    }

                    // Both values go into the public static fields; this method does not pass them
                    // to the installer itself.
                    SERVICE_USER_PASSWORD = szPasswordArg;
                }

                IDictionary myDictionary = new Hashtable();
                // The installer loads the assembly from this executable's full path, so the
                // current working directory does not matter. Commit is
                // called only if Install did not throw.
                AssemblyInstaller oAssemblyInstaller = new AssemblyInstaller(Assembly.GetExecutingAssembly().Location, new string[] { });
                // UseNewContext gives the installer a fresh install context, with its own log, for
                // this run.
                oAssemblyInstaller.UseNewContext = true;
                oAssemblyInstaller.Install(myDictionary);
                oAssemblyInstaller.Commit(myDictionary);
                if (bShowMessage)
                    MessageBox.Show(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ServiceInstalledSuccessfully"), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationPlanner"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                StringBuilder szMessage = new StringBuilder();
                szMessage.AppendFormat("{0}\n", ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorInstallingService"));
                szMessage.AppendFormat(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "Source"), e.Source);
                szMessage.AppendFormat(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "Messsage"), e.Message);
                MessageBox.Show(szMessage.ToString(), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationServiceScheduler"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Stops and unregisters the service. As with install, bShowMessage hides only the success
        /// and not-installed dialogs, never the error dialog.
        /// </summary>
        private static void UninstallService(bool bShowMessage)
        {
            try
            {
                // Uninstalling a service that is not registered only shows the usage text as a
                // warning.
                if (!IsServiceInstalled(SERVICENAME))
                {
                    StringBuilder szMessage = new StringBuilder(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ServiceNotInstalled"), SERVICENAME));
                    szMessage.Append(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "UsingEXE"), SERVICENAME));
                    szMessage.Append(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "InstallationService"), "\""));
                    szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StartService"));
                    szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StopService"));
                    szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "UninstallService"));
                    szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DisplayWindowWithHint"));
                    if (bShowMessage)
                        MessageBox.Show(szMessage.ToString(), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationPlanner"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The loop waits up to 30 one-second polls, about 30 seconds, for any pending
                // state to settle. It then continues with the uninstall whether or not the state
                // has settled. Status is a cached value, so it is refreshed on every poll.
                ServiceController ctrl = new ServiceController(SERVICENAME);
                int f = 0;
                while (ctrl.Status == ServiceControllerStatus.StartPending ||
                       ctrl.Status == ServiceControllerStatus.ContinuePending ||
                       ctrl.Status == ServiceControllerStatus.PausePending ||
                       ctrl.Status == ServiceControllerStatus.StopPending)
                {
                    Thread.Sleep(1000);
                    ctrl.Refresh();
                    f++;
                    if (f >= 30)
                        break;
                }
                // A service that cannot accept a stop, for instance one already stopped or still
                // pending after the wait, goes straight to the uninstall step.
                if (ctrl.CanStop == true)
                {
                    // Custom command 129 is delivered while the service is still running, before
                    // Stop; Stop only sends the request and does not wait for the Stopped state.
                    ctrl.ExecuteCommand(129);
                    ctrl.Stop();
                    ctrl.Close();
                }
                IDictionary myDictionary = new Hashtable();
                AssemblyInstaller oAssemblyInstaller = new AssemblyInstaller(Assembly.GetExecutingAssembly().Location, new string[] { });
                oAssemblyInstaller.UseNewContext = true;
                // The state dictionary is new and empty, so Uninstall gets no saved state from the
                // earlier install run.
                oAssemblyInstaller.Uninstall(myDictionary);
                if (bShowMessage)
                    MessageBox.Show(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ServiceRemovedSuccessfully"), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationPlanner"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                StringBuilder szMessage = new StringBuilder();
                szMessage.AppendFormat("{0}\n", ResourcesManager.Instance().GetMember("obmetro_Sheduler", "UninstallingServiceError"));
                szMessage.AppendFormat(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "Source"), e.Source);
                szMessage.AppendFormat(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "Messsage"), e.Message);
                MessageBox.Show(szMessage.ToString(), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationServiceScheduler"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Requests a start without waiting for the service to reach Running, so the success dialog
        /// means only that the request was handled.
        /// </summary>
        private static void StartService(bool bShowMessage)
        {
            try
            {
                ServiceController ctrl = new ServiceController(SERVICENAME);
                // A start is requested only from Stopped or StopPending; in any other state no
                // call is made, yet the success dialog is still shown. Reading Status for an
                // unregistered name throws and ends in the catch.
                if (ctrl.Status == ServiceControllerStatus.Stopped || ctrl.Status == ServiceControllerStatus.StopPending)
                    ctrl.Start();
                ctrl.Refresh();
                if (bShowMessage)
                    MessageBox.Show(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ServiceLaunched"), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationServiceScheduler"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                StringBuilder szMessage = new StringBuilder();
                szMessage.AppendFormat("{0}" + Environment.NewLine, ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorStartingService"));
                szMessage.AppendFormat(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "Source"), e.Source);
                szMessage.AppendFormat(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "Messsage"), e.Message);
                MessageBox.Show(szMessage.ToString(), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationServiceScheduler"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Requests a stop without waiting; it is sent only while the service is Running or
        /// StartPending and reports CanStop, and the success dialog is shown either way.
        /// </summary>
        private static void StopService(bool bShowMessage)
        {
            try
            {
                ServiceController ctrl = new ServiceController(SERVICENAME);
                if (ctrl.Status == ServiceControllerStatus.Running || ctrl.Status == ServiceControllerStatus.StartPending)
                    if (ctrl.CanStop == true)
                        ctrl.Stop();
                ctrl.Refresh();
                if (bShowMessage)
                    MessageBox.Show(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ServiceStopped"), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationServiceScheduler"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                StringBuilder szMessage = new StringBuilder();
                szMessage.AppendFormat("{0}" + Environment.NewLine, ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorStopService"));
                szMessage.AppendFormat(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "Source"), e.Source);
                szMessage.AppendFormat(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "Messsage"), e.Message);
                MessageBox.Show(szMessage.ToString(), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationServiceScheduler"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs the worker inside this process instead of under the service manager, showing any
        /// exception's source and message in a dialog.
        /// </summary>
        private static void DebugService()
        {
            try
            {
                SheduleWorker shWorker = new SheduleWorker();
                shWorker.StartWork();
            }
            catch (Exception e)
            {
                StringBuilder szMessage = new StringBuilder();
                szMessage.AppendFormat(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "Source"), e.Source);
                szMessage.AppendFormat(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "Messsage"), e.Message);
                MessageBox.Show(szMessage.ToString(), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorDebuggingService"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
        /// <summary>
        /// Edits the shared SheduleSettings instance in a modal form; ShowDialog blocks until the
        /// form closes, after which Start returns.
        /// </summary>
        private static void Config()
        {
            ConfigForm cfForm = new ConfigForm(SheduleSettings.Instance);
            cfForm.ShowInTaskbar = true;
            cfForm.ShowDialog();
        }
        /// <summary>
        /// Builds the same usage text as the install and uninstall warnings, plus the configure
        /// line, using the current SERVICENAME.
        /// </summary>
        private static void ShowHelp()
        {
            StringBuilder szMessage = new StringBuilder(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "UsingEXE"), SERVICENAME));
            szMessage.Append(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "InstallationService"), "\""));
            szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StartService"));
            szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StopService"));
            szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "UninstallService"));
            szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ConfigureService"));
            szMessage.Append(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "DisplayWindowWithHint"));
            MessageBox.Show(szMessage.ToString(), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicationServiceScheduler"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Compares against each service's service name, not its display name, ignoring case and
        /// surrounding spaces, so obmetro_Sheduler matches " OBMETRO_SHEDULER".
        /// </summary>
        private static bool IsServiceInstalled(string szServiceName)
        {
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController ctrl in services)
            {
                if (ctrl.ServiceName.ToLower().Trim().Equals(szServiceName.ToLower().Trim()))
                    return true;
            }
            return false;
        }
    }
}
