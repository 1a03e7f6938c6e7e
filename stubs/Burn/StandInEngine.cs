// Stands in for the WiX v3 Burn engine (the bundle host, a native Windows program that can't be
// had here). It loads the bootstrapper application named in its .config through the real
// BootstrapperApplicationFactory of BootstrapperCore.dll, serves the IBootstrapperEngine calls,
// and plays the Detect, Plan and Apply callbacks in Burn's order on its own (engine) thread. Its
// "packages" are the MSIs listed in BootstrapperApplicationData.xml; applying one copies the
// payload (the folder this program runs from, the built bin/) into the InstallFolder variable's
// folder and registers it in the uninstall registry as Windows Installer and the MSI would (a
// modify keeps the settings files changed since the install); removing one deletes both.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;

namespace Burn
{
    public class StandInEngine : MarshalByRefObject, IBootstrapperEngine
    {
        private const int E_NOTFOUND = unchecked((int)0x80070490);
        private const int E_MOREDATA = unchecked((int)0x800700EA);
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string FoldersKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders";
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        private readonly BlockingCollection<Action> _messages = new BlockingCollection<Action>();
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, long> _numbers = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, long> _versions = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, RequestState> _plan = new Dictionary<string, RequestState>();
        private readonly List<XElement> _packages;
        private readonly string _bundleId, _bundleUpgradeCode, _bundleName, _payloadFolder;
        private readonly LaunchAction _action = LaunchAction.Install;
        private readonly List<string> _commandLine = new List<string>();
        private LaunchAction _plannedAction;
        private IBootstrapperApplication _application;
        private int _exitCode;
        private bool _quit;

        /// <summary>
        /// Reads Burn's command line: the action (/install, /uninstall, /modify, /repair; install
        /// when none is given) and Name=Value pairs that set string variables.
        /// </summary>
        public StandInEngine(string[] args)
        {
            _payloadFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            XElement data = XDocument.Load(Path.Combine(_payloadFolder, "BootstrapperApplicationData.xml")).Root;
            XElement bundle = data.Element(Ns + "WixBundleProperties");
            _bundleId = (string)bundle.Attribute("Id");
            _bundleUpgradeCode = (string)bundle.Attribute("UpgradeCode");
            _bundleName = (string)bundle.Attribute("DisplayName");
            _packages = data.Elements(Ns + "WixPackageProperties").ToList();
            // Burn predefines many built-in variables, such as the system folder paths; this stub
            // knows only these three until the application or the command line sets more.
            _versions["WixBundleVersion"] = Engine.VersionToLong(new Version((string)bundle.Attribute("Version")));
            _strings["WixBundleName"] = _bundleName;
            _strings["InstallFolder"] = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ST-Replication");

            foreach (string arg in args)
            {
                switch (arg.ToLowerInvariant())
                {
                    case "/install": case "-install": _action = LaunchAction.Install; break;
                    case "/uninstall": case "-uninstall": _action = LaunchAction.Uninstall; break;
                    case "/modify": case "-modify": _action = LaunchAction.Modify; break;
                    case "/repair": case "-repair": _action = LaunchAction.Repair; break;
                    default:
                        int eq = arg.IndexOf('=');
                        if (eq > 0)
                            _strings[arg.Substring(0, eq)] = arg.Substring(eq + 1);
                        else
                            _commandLine.Add(arg);
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the bootstrapper application, starts it, and serves the engine thread until the
        /// application quits; returns the exit code it quit with.
        /// </summary>
        public int Run()
        {
            object command = new Command();
            SetField(command, "action", _action);
            SetField(command, "display", Display.Full);
            SetField(command, "restart", Restart.Prompt);
            SetField(command, "wzCommandLine", string.Join(" ", _commandLine));
            SetField(command, "nCmdShow", 1);
            SetField(command, "relation", RelationType.None);
            Command cmd = (Command)command;
            _application = new BootstrapperApplicationFactory().Create(this, ref cmd);
            // Windows always has the Uninstall key; the UI reads it while detection still runs.
            Registry.LocalMachine.CreateSubKey(UninstallKey).Close();
            _application.OnStartup();
            while (!_quit)
                _messages.Take()();
            _application.OnShutdown();
            return _exitCode;
        }

        private static void SetField(object command, string name, object value)
        {
            typeof(Command).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, value);
        }

        #region Detect, Plan, Apply

        private void DoDetect()
        {
            using (RegistryKey uninstall = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                _application.OnDetectBegin(uninstall.OpenSubKey(_bundleId) != null, _packages.Count);
                foreach (string name in uninstall.GetSubKeyNames().Where(n => n != _bundleId))
                {
                    using (RegistryKey key = uninstall.OpenSubKey(name))
                    {
                        if (_bundleUpgradeCode.Equals(key.GetValue("BundleUpgradeCode") as string, StringComparison.OrdinalIgnoreCase))
                            _application.OnDetectRelatedBundle(name, RelationType.Upgrade, string.Empty, true,
                                Engine.VersionToLong(new Version((string)key.GetValue("BundleVersion"))), RelatedOperation.None);
                    }
                }
                foreach (XElement package in _packages)
                {
                    string id = (string)package.Attribute("Package");
                    _application.OnDetectPackageBegin(id);
                    bool present = uninstall.OpenSubKey((string)package.Attribute("ProductCode")) != null;
                    _application.OnDetectPackageComplete(id, 0, present ? PackageState.Present : PackageState.Absent);
                }
            }
            _application.OnDetectComplete(0);
        }

        private void DoPlan(LaunchAction action)
        {
            _plannedAction = action;
            _plan.Clear();
            _application.OnPlanBegin(_packages.Count);
            using (RegistryKey uninstall = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                foreach (string name in uninstall.GetSubKeyNames().Where(n => n != _bundleId))
                {
                    using (RegistryKey key = uninstall.OpenSubKey(name))
                    {
                        if (!_bundleUpgradeCode.Equals(key.GetValue("BundleUpgradeCode") as string, StringComparison.OrdinalIgnoreCase))
                            continue;
                    }
                    RequestState related = action == LaunchAction.Uninstall ? RequestState.None : RequestState.Absent;
                    _application.OnPlanRelatedBundle(name, ref related);
                }
            }
            foreach (XElement package in _packages)
            {
                string id = (string)package.Attribute("Package");
                RequestState state = action == LaunchAction.Uninstall ? RequestState.Absent
                    : action == LaunchAction.Repair ? RequestState.Repair : RequestState.Present;
                _application.OnPlanPackageBegin(id, ref state);
                _plan[id] = state;
                ActionState execute = state == RequestState.Present ? ActionState.Install : state == RequestState.Absent ? ActionState.Uninstall : ActionState.None;
                _application.OnPlanPackageComplete(id, 0, PackageState.Unknown, state, execute, ActionState.None);
            }
            _application.OnPlanComplete(0);
        }

        private void DoApply()
        {
            int status = 0;
            _application.OnApplyBegin();
            _application.OnRegisterBegin();
            _application.OnRegisterComplete(0);
            List<XElement> planned = _packages.Where(p => _plan.ContainsKey((string)p.Attribute("Package")) &&
                (_plan[(string)p.Attribute("Package")] == RequestState.Present || _plan[(string)p.Attribute("Package")] == RequestState.Absent)).ToList();
            _application.OnCacheBegin();
            foreach (XElement package in planned.Where(p => _plan[(string)p.Attribute("Package")] == RequestState.Present))
            {
                string id = (string)package.Attribute("Package");
                // Burn acquires and verifies each package into its package cache here; this stub
                // acquires nothing and only raises the cache callbacks with success.
                _application.OnCachePackageBegin(id, 1, 0);
                _application.OnCacheVerifyBegin(id, id);
                _application.OnCacheVerifyComplete(id, id, 0, 0);
                _application.OnCachePackageComplete(id, 0, 0);
            }
            _application.OnCacheComplete(0);
            _application.OnExecuteBegin(planned.Count);
            for (int i = 0; i < planned.Count; i++)
            {
                XElement package = planned[i];
                string id = (string)package.Attribute("Package");
                _application.OnExecutePackageBegin(id, true);
                try
                {
                    if (_plan[id] == RequestState.Present)
                        InstallPackage(package);
                    else
                        RemovePackage(package);
                }
                catch (Exception e)
                {
                    Log(LogLevel.Error, string.Format("Package {0} failed: {1}", id, e));
                    status = unchecked((int)0x80004005);
                }
                int percent = (i + 1) * 100 / planned.Count;
                _application.OnExecuteProgress(id, 100, percent);
                _application.OnProgress(100, percent);
                _application.OnExecutePackageComplete(id, status, ApplyRestart.None, 0);
                if (status < 0)
                    break;
            }
            _application.OnExecuteComplete(status);
            _application.OnUnregisterBegin();
            RegisterBundle(status >= 0 && _plannedAction != LaunchAction.Uninstall);
            _application.OnUnregisterComplete(0);
            _application.OnApplyComplete(status, ApplyRestart.None);
        }

        private void InstallPackage(XElement package)
        {
            string folder = _strings["InstallFolder"];
            string productCode = (string)package.Attribute("ProductCode");
            string version = (string)package.Attribute("Version");
            using (RegistryKey uninstall = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                using (RegistryKey key = uninstall.CreateSubKey(productCode))
                {
                    // The first install's time, which a later one (a modify) keeps.
                    if (key.GetValue("InstallTime") == null)
                        key.SetValue("InstallTime", DateTime.UtcNow.Ticks, RegistryValueKind.QWord);
                    CopyFolder(_payloadFolder, folder, new DateTime((long)key.GetValue("InstallTime"), DateTimeKind.Utc));
                    key.SetValue("DisplayName", (string)package.Attribute("DisplayName"));
                    key.SetValue("DisplayVersion", version);
                    key.SetValue("InstallLocation", folder);
                    key.SetValue("UninstallString", "MsiExec.exe /X" + productCode);
                }
                using (RegistryKey key = uninstall.CreateSubKey(LinePrefix(package) + "_" + productCode))
                {
                    key.SetValue("UninstallPath", folder);
                    key.SetValue("Version", version);
                    key.SetValue("UpgradeCode", (string)package.Attribute("UpgradeCode"));
                }
            }
            using (RegistryKey folders = Registry.LocalMachine.CreateSubKey(FoldersKey))
                folders.SetValue(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, string.Empty);
        }

        private void RemovePackage(XElement package)
        {
            string productCode = (string)package.Attribute("ProductCode");
            using (RegistryKey uninstall = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                string folder;
                using (RegistryKey key = uninstall.OpenSubKey(productCode))
                {
                    if (key == null)
                        return;
                    folder = (string)key.GetValue("InstallLocation");
                }
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                uninstall.DeleteSubKeyTree(productCode, false);
                uninstall.DeleteSubKeyTree(LinePrefix(package) + "_" + productCode, false);
                using (RegistryKey folders = Registry.LocalMachine.CreateSubKey(FoldersKey))
                    folders.DeleteValue(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, false);
            }
        }

        /// <summary>
        /// The bundle's own entry, which Burn writes on install and removes on uninstall.
        /// </summary>
        private void RegisterBundle(bool register)
        {
            using (RegistryKey uninstall = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                if (!register)
                {
                    uninstall.DeleteSubKeyTree(_bundleId, false);
                    return;
                }
                using (RegistryKey key = uninstall.CreateSubKey(_bundleId))
                {
                    key.SetValue("DisplayName", _bundleName);
                    key.SetValue("BundleUpgradeCode", _bundleUpgradeCode);
                    key.SetValue("BundleVersion", Engine.LongToVersion(_versions["WixBundleVersion"]).ToString());
                    key.SetValue("UninstallString", "\"" + Assembly.GetExecutingAssembly().Location + "\" /uninstall");
                }
            }
        }

        /// <summary>
        /// The product line of a package id without its bitness, e.g. MT3Sync64 gives MT3Sync.
        /// </summary>
        private static string LinePrefix(XElement package)
        {
            string id = (string)package.Attribute("Package");
            return id.EndsWith("32") || id.EndsWith("64") ? id.Substring(0, id.Length - 2) : id;
        }

        /// <summary>
        /// Copies the payload as Windows Installer would: each file copied gets the install's time,
        /// and an unversioned file changed after it (the user's settings) is left alone.
        /// </summary>
        private static void CopyFolder(string source, string destination, DateTime installed)
        {
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source))
            {
                string target = Path.Combine(destination, Path.GetFileName(file));
                if (File.Exists(target) && File.GetLastWriteTimeUtc(target) > installed && string.IsNullOrEmpty(FileVersionInfo.GetVersionInfo(target).FileVersion))
                    continue;
                File.Copy(file, target, true);
                File.SetLastWriteTimeUtc(target, installed);
            }
            foreach (string dir in Directory.GetDirectories(source))
                CopyFolder(dir, Path.Combine(destination, Path.GetFileName(dir)), installed);
        }

        #endregion

        #region IBootstrapperEngine

        public void GetPackageCount(out int pcPackages)
        {
            pcPackages = _packages.Count;
        }

        public int GetVariableNumeric(string wzVariable, out long pllValue)
        {
            return _numbers.TryGetValue(wzVariable, out pllValue) ? 0 : E_NOTFOUND;
        }

        /// <summary>
        /// Copies the value with its terminating zero into the caller's buffer of pcchValue
        /// characters; a missing or too small buffer gets E_MOREDATA and the length it needs.
        /// </summary>
        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            string value;
            if (!_strings.TryGetValue(wzVariable, out value))
                return E_NOTFOUND;
            if (wzValue == IntPtr.Zero || pcchValue <= value.Length)
            {
                pcchValue = value.Length + 1;
                return E_MOREDATA;
            }
            char[] chars = (value + "\0").ToCharArray();
            Marshal.Copy(chars, 0, wzValue, chars.Length);
            return 0;
        }

        public int GetVariableVersion(string wzVariable, out long pqwValue)
        {
            return _versions.TryGetValue(wzVariable, out pqwValue) ? 0 : E_NOTFOUND;
        }

        /// <summary>
        /// Burn replaces [Variable] references and other formatting in wzIn; this stub hands the
        /// text back unchanged.
        /// </summary>
        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            return CopyOut(wzIn, wzOut, ref pcchOut);
        }

        /// <summary>
        /// Burn escapes the bracket characters so the text passes a later formatting unchanged;
        /// this stub returns the input as it is.
        /// </summary>
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            return CopyOut(wzIn, wzOut, ref pcchOut);
        }

        private static int CopyOut(string value, StringBuilder output, ref int length)
        {
            if (length <= value.Length)
            {
                length = value.Length + 1;
                return E_MOREDATA;
            }
            output.Append(value);
            return 0;
        }

        /// <summary>
        /// Every condition comes out false here, whatever its text, while Burn evaluates the
        /// expression against its variables.
        /// </summary>
        public void EvaluateCondition(string wzCondition, out bool pf)
        {
            pf = false;
        }

        /// <summary>
        /// Burn writes these lines to the bundle's log file; this stub prints them to the console.
        /// </summary>
        public void Log(LogLevel level, string wzMessage)
        {
            Console.WriteLine("[{0}] {1}", level, wzMessage);
        }

        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult)
        {
            pnResult = 0;
        }

        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult)
        {
            pnResult = 0;
        }

        /// <summary>
        /// Burn records the given update source for the bundle; this stub ignores every argument.
        /// </summary>
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash)
        {
        }

        /// <summary>
        /// Burn stores the new local path for the payload; this stub ignores it.
        /// </summary>
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath)
        {
        }

        /// <summary>
        /// Burn stores the new download location and credentials for the payload; this stub ignores
        /// them.
        /// </summary>
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword)
        {
        }

        public void SetVariableNumeric(string wzVariable, long llValue)
        {
            _numbers[wzVariable] = llValue;
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            _strings[wzVariable] = Marshal.PtrToStringUni(wzValue);
        }

        public void SetVariableVersion(string wzVariable, long qwValue)
        {
            _versions[wzVariable] = qwValue;
        }

        public void CloseSplashScreen()
        {
        }

        public void Detect(IntPtr hwndParent)
        {
            _messages.Add(DoDetect);
        }

        public void Plan(LaunchAction action)
        {
            _messages.Add(() => DoPlan(action));
        }

        /// <summary>
        /// A per-machine bundle here runs with the rights it was started with.
        /// </summary>
        public int Elevate(IntPtr hwndParent)
        {
            return 0;
        }

        public void Apply(IntPtr hwndParent)
        {
            _messages.Add(DoApply);
        }

        public void Quit(int dwExitCode)
        {
            _messages.Add(() => { _exitCode = dwExitCode; _quit = true; });
        }

        /// <summary>
        /// Burn starts the approved executable, elevated when needed; this stub starts nothing.
        /// </summary>
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout)
        {
        }

        #endregion
    }
}
