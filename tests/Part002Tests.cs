using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Burn;
using Microsoft.Win32;
using UI;
using UI.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The installer UI (002) run by the Burn stand-in: each test's bundle runs in a copy of bin/,
    /// in a domain configured by Burn.exe.config, with its own Mono registry.
    /// </summary>
    public class Part002Tests
    {
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string MT3Sync64 = "{3A1C0B8E-6F0D-4B9A-8E1C-5D2F7A9B0C12}";

        [Fact]
        public void WizardInstallsThroughItsPagesFindsTheCopyAgainAndUninstallsItStartedFromAnotherFolder()
        {
            string folder = TestHost.NewProgramFolder();
            string install = folder + "-installed";
            RunInBundleDomain(folder, InstallThroughThePages);
            string directory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Directory.CreateDirectory(folder + "-elsewhere").FullName;
            try
            {
                RunInBundleDomain(folder, FindAndUninstall);
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }
            Assert.False(Directory.Exists(install));
        }

        [Fact]
        public void DemoProfilesCompanyPageShowsTheDemoIdAndLetsNextOn()
        {
            RunInBundleDomain(TestHost.NewProgramFolder(), () =>
            {
                var bundle = new Bundle("/install", "InstallFolder=" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + "-installed");
                bundle.Next();
                bundle.Next();
                bundle.WaitFor(() => bundle.Wizard.InstallComponentsResult && bundle.NextButton.Enabled);
                bundle.Next();
                Assert.IsType<ReplicationControl>(bundle.Page);
                // The settings wizard's demo id (MtSyncForm.DemoCompanyId).
                Assert.Equal("bdd5cd1a-6353-4cdd-bb28-882f14513f82", bundle.Find("tbCompanyID").Text);
                Assert.True(bundle.Ui(() => bundle.NextButton.Enabled));
                bundle.Ui(() => bundle.Wizard.Close());
                bundle.ExitCode();
            });
        }

        [Fact]
        public void UpdateMergeKeepsTheUsersSettingAndTakesTheNewKey()
        {
            RunInBundleDomain(TestHost.NewProgramFolder(), MergeConfigs);
        }

        private static void MergeConfigs()
        {
            string copy = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + "-copy";
            WriteConfig(Path.Combine(copy, "Previous_Data_Template"), "<add key=\"Timeout\" value=\"30\" />");
            WriteConfig(Path.Combine(copy, "Data_Templates"), "<add key=\"Timeout\" value=\"30\" /><add key=\"Retries\" value=\"3\" />");
            WriteConfig(copy, "<add key=\"Timeout\" value=\"90\" />");
            var bundle = new Bundle("/modify");
            string directory = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = copy;
                bundle.Ui(() =>
                {
                    bundle.Wizard.BasePath = copy;
                    typeof(InstallProgressControl).GetMethod("SoftwareUpdateProcess", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(new InstallProgressControl(bundle.Wizard), null);
                    bundle.Wizard.Close();
                });
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }
            bundle.ExitCode();
            string merged = Path.Combine(copy, "obmetro_Client.exe.config");
            Assert.Equal("90", ConfigValue(merged, "Timeout"));
            Assert.Equal("3", ConfigValue(merged, "Retries"));
        }

        private static void WriteConfig(string folder, string settings)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "obmetro_Client.exe.config"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" + settings + "</appSettings></configuration>");
        }

        private static void InstallThroughThePages()
        {
            string install = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + "-installed";
            string exchange = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "exchange");
            Directory.CreateDirectory(exchange);
            var bundle = new Bundle("/install", "InstallFolder=" + install);
            Assert.IsType<ProfileControl>(bundle.Page);
            bundle.Ui(() => ((CheckBox)bundle.Find("checkDirectDemo")).Checked = false);
            bundle.Next();
            Assert.IsType<ComponentsControl>(bundle.Page);
            bundle.Next();
            Assert.IsType<InstallProgressControl>(bundle.Page);
            bundle.WaitFor(() => bundle.Wizard.InstallComponentsResult && bundle.NextButton.Enabled);
            Assert.True(File.Exists(Path.Combine(install, "UI.dll")));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Uninstall + "MT3Sync_" + MT3Sync64))
                Assert.Equal(install, key.GetValue("UninstallPath"));

            bundle.Next();
            Assert.IsType<ReplicationControl>(bundle.Page);
            string companyId = Guid.NewGuid().ToString();
            bundle.Ui(() => bundle.Find("tbCompanyID").Text = companyId);
            bundle.Next();
            Assert.IsType<AccountSystemControl>(bundle.Page);
            bundle.Next();
            Assert.IsType<ExchangeFolderControl>(bundle.Page);
            bundle.Ui(() =>
            {
                bundle.Find("tbExchangeFolder").Text = exchange;
                bundle.Find("txtServiceName").Text = "obmetro_test";
            });
            bundle.Next();
            Assert.IsType<FinishControl>(bundle.Page);
            bundle.Next();
            Assert.False(bundle.Wizard.Visible);
            Assert.Equal(0, bundle.ExitCode());

            Assert.Equal(companyId, ConfigValue(Path.Combine(install, "MT", "obmetro_SQLiteTransport.dll.config"), "CompanyID"));
            Assert.Equal("obmetro_test", ConfigValue(Path.Combine(install, "obmetro_Sheduler.exe.config"), "serviceName"));
            Assert.Equal(exchange, ConfigValue(Path.Combine(install, "obmetro_Sheduler.exe.config"), "MtTaskShedulePath"));
        }

        private static void FindAndUninstall()
        {
            string install = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + "-installed";
            var bundle = new Bundle("/uninstall");
            Assert.IsType<RepairControl>(bundle.Page);
            Assert.Contains(bundle.Wizard.FoundProduct.OldMsis.Keys, p => p.InstallLocation.TrimEnd('\\') == install);
            bundle.Next();
            Assert.IsType<InstallProgressControl>(bundle.Page);
            bundle.Next();
            bundle.WaitFor(() => bundle.Wizard.InstallComponentsResult && bundle.NextButton.Enabled);
            bundle.Next();
            Assert.Equal(0, bundle.ExitCode());
            Assert.Null(Registry.LocalMachine.OpenSubKey(Uninstall + MT3Sync64));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Uninstall + "MT3Sync_" + MT3Sync64));
        }

        private static string ConfigValue(string file, string key)
        {
            var document = new XmlDocument();
            document.Load(file);
            var node = (XmlElement)document.SelectSingleNode("//add[@key='" + key + "']");
            return node == null ? null : node.GetAttribute("value");
        }

        /// <summary>
        /// Runs the static action in a new domain based in folder and configured as the stand-in
        /// is (Burn.exe.config), with the Mono registry in folder too.
        /// </summary>
        private static void RunInBundleDomain(string folder, CrossAppDomainDelegate action)
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(folder, "registry"));
            TestHost.Run(folder, action, Path.Combine(folder, "Burn.exe.config"));
        }

        /// <summary>
        /// The stand-in engine running a bundle on its own thread, and the wizard it shows.
        /// </summary>
        private class Bundle
        {
            private readonly Thread _engine;
            private int _exitCode = -1;

            public Bundle(params string[] args)
            {
                _engine = new Thread(() => _exitCode = new StandInEngine(args).Run());
                _engine.Start();
                WaitFor(() => Application.OpenForms.OfType<SetupWizard>().Any(f => f.Visible), false);
                Wizard = Application.OpenForms.OfType<SetupWizard>().First();
            }

            public SetupWizard Wizard { get; private set; }

            public Button NextButton
            {
                get { return (Button)Field("_next"); }
            }

            public Control Page
            {
                get { return Ui(() => ((Panel)Field("_pagePanel")).Controls[0]); }
            }

            public Control Find(string name)
            {
                return Ui(() => Page.Controls.Find(name, true).First());
            }

            public void Next()
            {
                Ui(() => NextButton.PerformClick());
            }

            public int ExitCode()
            {
                Assert.True(_engine.Join(30000), "the engine did not quit");
                return _exitCode;
            }

            public void Ui(Action action)
            {
                Ui(() => { action(); return 0; });
            }

            public T Ui<T>(Func<T> func)
            {
                if (!Wizard.InvokeRequired)
                    return func();
                IAsyncResult result = Wizard.BeginInvoke(func);
                Assert.True(result.AsyncWaitHandle.WaitOne(30000), "the wizard's thread is held (a message box?)");
                return (T)Wizard.EndInvoke(result);
            }

            public void WaitFor(Func<bool> condition, bool onUi = true)
            {
                DateTime end = DateTime.Now.AddSeconds(60);
                while (!(onUi ? Ui(condition) : condition()))
                {
                    Assert.True(DateTime.Now < end, "timed out");
                    Thread.Sleep(200);
                }
            }

            private object Field(string name)
            {
                return typeof(SetupWizard).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Wizard);
            }
        }
    }
}
