/*
 * Drives the installer wizard from tests: each test runs its steps in a separate application
 * domain based in a fresh program folder, with the registry path pointed into that folder. Bundle
 * starts StandInEngine on its own thread, reaches into the SetupWizard through its private fields,
 * and marshals every control access onto the wizard's thread. WaitFor polls until the asynchronous
 * install work ends. Runs share state only through the folder and its registry: one domain
 * installs into the folder plus "-installed" and writes uninstall keys, which a later domain,
 * started from another current directory, must find. ConfigValue reads results back from the
 * written config files.
 */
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
        /// <summary>
        /// Uninstall keys are found under this path plus either the product code alone or
        /// "MT3Sync_" plus the code.
        /// </summary>
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string MT3Sync64 = "{3A1C0B8E-6F0D-4B9A-8E1C-5D2F7A9B0C12}";

        [Fact]
        public void WizardInstallsThroughItsPagesFindsTheCopyAgainAndUninstallsItStartedFromAnotherFolder()
        {
            string folder = TestHost.NewProgramFolder();
            // Inside the bundle domain, BaseDirectory is this folder, so the helpers derive this
            // same path by trimming the separator and appending "-installed".
            string install = folder + "-installed";
            RunInBundleDomain(folder, InstallThroughThePages);
            string directory = Environment.CurrentDirectory;
            // The second run starts from a different current directory. The current directory is
            // process-wide, so the finally block restores it; otherwise it would carry into later
            // tests.
            Environment.CurrentDirectory = Directory.CreateDirectory(folder + "-elsewhere").FullName;
            try
            {
                RunInBundleDomain(folder, FindAndUninstall);
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }
            // Uninstalling must also remove the installed folder.
            Assert.False(Directory.Exists(install));
        }

        [Fact]
        public void DemoProfilesCompanyPageShowsTheDemoIdAndLetsNextOn()
        {
            RunInBundleDomain(TestHost.NewProgramFolder(), () =>
            {
                var bundle = new Bundle("/install", "InstallFolder=" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + "-installed");
                // The first Next leaves the profile page with the demo box as shown; the second
                // starts the install, which must finish before Next leads on to the replication
                // page.
                bundle.Next();
                bundle.Next();
                bundle.WaitFor(() => bundle.Wizard.InstallComponentsResult && bundle.NextButton.Enabled);
                bundle.Next();
                Assert.IsType<ReplicationControl>(bundle.Page);
                // The settings wizard's demo id (MtSyncForm.DemoCompanyId).
                Assert.Equal("bdd5cd1a-6353-4cdd-bb28-882f14513f82", bundle.Find("tbCompanyID").Text);
                // With the demo id filled in, the page lets the user go on.
                Assert.True(bundle.Ui(() => bundle.NextButton.Enabled));
                // Closing the wizard lets the engine thread end; ExitCode joins that thread so it
                // is not left running, and the code itself is not checked here.
                bundle.Ui(() => bundle.Wizard.Close());
                bundle.ExitCode();
            });
        }

        [Fact]
        public void ProfilePageKeepsTheUsersChoiceOnRepaintAfterBack()
        {
            RunInBundleDomain(TestHost.NewProgramFolder(), () =>
            {
                var bundle = new Bundle("/install", "InstallFolder=" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + "-installed");
                bundle.Next();
                // Back is reached through the private _back field, since Bundle only wraps Next.
                bundle.Ui(() => ((Button)bundle.Field("_back")).PerformClick());
                Assert.IsType<ProfileControl>(bundle.Page);
                var demo = (CheckBox)bundle.Find("checkDirectDemo");
                bundle.Ui(() => bundle.Page.Refresh());
                // Unchecking and repainting happen in one call on the wizard's thread; the repaint
                // must not restore the box.
                bundle.Ui(() => { demo.Checked = false; bundle.Page.Refresh(); });
                Assert.False(bundle.Ui(() => demo.Checked));
                bundle.Ui(() => bundle.Wizard.Close());
                bundle.ExitCode();
            });
        }

        [SqliteFact]
        public void UpdateOfAnOlderCopyKeepsTheUsersSettingTakesTheNewKeyAndUpdatesTheLocalStores()
        {
            RunInBundleDomain(TestHost.NewProgramFolder(), UpdateAnOlderCopy);
        }

        /// <summary>
        /// First installs a fresh copy, then alters it to look like an older version, then runs the
        /// wizard in /modify mode to update it.
        /// </summary>
        private static void UpdateAnOlderCopy()
        {
            string copy = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + "-installed";
            var bundle = new Bundle("/install", "InstallFolder=" + copy);
            bundle.Next();
            bundle.Next();
            bundle.WaitFor(() => bundle.Wizard.InstallComponentsResult && bundle.NextButton.Enabled);
            // The settings pages are skipped: the wizard closes as soon as the install is done.
            bundle.Ui(() => bundle.Wizard.Close());
            bundle.ExitCode();

            // The older copy: version 3.1, whose scheduler settings and their template lack the new
            // key SMTPPort, with the user's service name and a route without its local store. Mono
            // has no service manager, so the copy's scheduler, which the update asks to stop, goes.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Uninstall + "MT3Sync_" + MT3Sync64, true))
                key.SetValue("Version", "3.1.0.0");
            string config = Path.Combine(copy, "obmetro_Sheduler.exe.config"), template = Path.Combine(copy, "Data_Templates", "obmetro_Sheduler.exe.config");
            DateTime installed = File.GetLastWriteTimeUtc(template);
            // The template loses SMTPPort while its last-write time is set back to the installed
            // one.
            File.WriteAllText(template, File.ReadAllText(template).Replace("<add key=\"SMTPPort\" value=\"25\" />", ""));
            File.SetLastWriteTimeUtc(template, installed);
            // The config is built from the edited template, so it also lacks SMTPPort and carries
            // the custom service name.
            File.WriteAllText(config, File.ReadAllText(template).Replace("\"obmetro_Sheduler\"", "\"obmetro_test\""));
            File.Delete(Path.Combine(copy, "obmetro_Sheduler.exe"));
            // Route R1 gets a folder but no LocalStorage.db3, which the update must create.
            Directory.CreateDirectory(Path.Combine(copy, "MT", "MT_Protocols", "R1"));
            Directory.CreateDirectory(Path.Combine(copy, "MT", "Extensions"));

            string directory = Environment.CurrentDirectory;
            // The backup and the merged file are written in the current folder.
            Environment.CurrentDirectory = Directory.CreateDirectory(copy + "-work").FullName;
            try
            {
                // /modify takes no InstallFolder; the wizard has to find the copy itself.
                bundle = new Bundle("/modify");
                bundle.Ui(() =>
                {
                    // The service name that WMI's Win32_Service gives on Windows.
                    bundle.Wizard.FoundProduct.OldMsis.Keys.Single().ServiceName = "obmetro_test";
                    // The third cell of the first row gets the service name, and that row is
                    // selected as the copy to update.
                    var grid = (DataGridView)bundle.Find("gridInstaledVersions");
                    grid.Rows[0].Cells[2].Value = "obmetro_test";
                    grid.ClearSelection();
                    grid.Rows[0].Selected = true;
                });
                bundle.Next();
                // With an older version found, Next must choose the Update action.
                Assert.Equal(SetupActions.Update, bundle.Wizard.CurrentAction);
                // The click is posted rather than run through Ui because it opens a modal
                // confirmation; that would hold the wizard's thread and make Ui's 30-second wait
                // fail.
                bundle.Wizard.BeginInvoke((Action)(() => bundle.NextButton.PerformClick()));
                // Yes to "При обновлении будет удалена старая версия продукта, хотите продолжить?"
                bundle.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.Text == "Обновление"));
                // Setting DialogResult on a form shown modally closes it, so this answers the
                // confirmation.
                bundle.Ui(() => Application.OpenForms.Cast<Form>().First(f => f.Text == "Обновление").DialogResult = DialogResult.Yes);
                bundle.WaitFor(() => bundle.Wizard.InstallComponentsResult && bundle.NextButton.Enabled);
                bundle.Ui(() => bundle.Wizard.Close());
                bundle.ExitCode();
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }
            // The update keeps the user's service name, merges SMTPPort from the new template with
            // its value 25, and creates the missing local store.
            Assert.Equal("obmetro_test", ConfigValue(config, "serviceName"));
            Assert.Equal("25", ConfigValue(config, "SMTPPort"));
            Assert.True(File.Exists(Path.Combine(copy, "MT", "MT_Protocols", "R1", "LocalStorage.db3")));
        }

        private static void InstallThroughThePages()
        {
            string install = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + "-installed";
            // The exchange folder exists before it is typed on the exchange page and is checked in
            // the scheduler config at the end.
            string exchange = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "exchange");
            Directory.CreateDirectory(exchange);
            var bundle = new Bundle("/install", "InstallFolder=" + install);
            Assert.IsType<ProfileControl>(bundle.Page);
            // Unchecking the demo box replaces the demo company id with one the test types on the
            // replication page.
            bundle.Ui(() => ((CheckBox)bundle.Find("checkDirectDemo")).Checked = false);
            bundle.Next();
            Assert.IsType<ComponentsControl>(bundle.Page);
            bundle.Next();
            Assert.IsType<InstallProgressControl>(bundle.Page);
            // Once the install step ends, the files and the uninstall key with UninstallPath exist
            // before any settings page is seen.
            bundle.WaitFor(() => bundle.Wizard.InstallComponentsResult && bundle.NextButton.Enabled);
            Assert.True(File.Exists(Path.Combine(install, "UI.dll")));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Uninstall + "MT3Sync_" + MT3Sync64))
                Assert.Equal(install, key.GetValue("UninstallPath"));

            bundle.Next();
            Assert.IsType<ReplicationControl>(bundle.Page);
            // A fresh GUID means the CompanyID check at the end can only pass if this value was
            // written.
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
            // Next on the finish page hides the wizard, and the engine then ends with code 0.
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
            // In /uninstall mode the wizard opens on the repair page, with the installed copy
            // among the products it found; the copy is matched by InstallLocation with trailing
            // backslashes trimmed.
            Assert.IsType<RepairControl>(bundle.Page);
            Assert.Contains(bundle.Wizard.FoundProduct.OldMsis.Keys, p => p.InstallLocation.TrimEnd('\\') == install);
            bundle.Next();
            Assert.IsType<InstallProgressControl>(bundle.Page);
            bundle.Next();
            bundle.WaitFor(() => bundle.Wizard.InstallComponentsResult && bundle.NextButton.Enabled);
            bundle.Next();
            Assert.Equal(0, bundle.ExitCode());
            // Both forms of the uninstall key must be gone.
            Assert.Null(Registry.LocalMachine.OpenSubKey(Uninstall + MT3Sync64));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Uninstall + "MT3Sync_" + MT3Sync64));
        }

        private static string ConfigValue(string file, string key)
        {
            var document = new XmlDocument();
            document.Load(file);
            // Takes the first add element anywhere in the document whose key attribute matches,
            // and returns null when there is none.
            var node = (XmlElement)document.SelectSingleNode("//add[@key='" + key + "']");
            return node == null ? null : node.GetAttribute("value");
        }

        /// <summary>
        /// Runs the static action in a new domain based in folder and configured as the stand-in
        /// is (Burn.exe.config), with the Mono registry in folder too.
        /// </summary>
        private static void RunInBundleDomain(string folder, CrossAppDomainDelegate action)
        {
            // The variable is process-wide and is set before the domain starts, so each run reads
            // and writes the registry inside its own folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(folder, "registry"));
            TestHost.Run(folder, action, Path.Combine(folder, "Burn.exe.config"));
        }

        /// <summary>
        /// The stand-in engine running a bundle on its own thread, and the wizard it shows.
        /// </summary>
        private class Bundle
        {
            private readonly Thread _engine;
            /// <summary>
            /// Stays -1 if Run never returns a value, for example when it throws.
            /// </summary>
            private int _exitCode = -1;

            public Bundle(params string[] args)
            {
                _engine = new Thread(() => _exitCode = new StandInEngine(args).Run());
                _engine.Start();
                // Polls off the UI thread: Wizard is not yet set, so Ui cannot be used until a
                // visible SetupWizard appears among the open forms.
                WaitFor(() => Application.OpenForms.OfType<SetupWizard>().Any(f => f.Visible), false);
                Wizard = Application.OpenForms.OfType<SetupWizard>().First();
            }

            public SetupWizard Wizard { get; private set; }

            public Button NextButton
            {
                // Both buttons and the page panel are private fields of SetupWizard, read by name
                // through Field.
                get { return (Button)Field("_next"); }
            }

            public Control Page
            {
                // The current page is the first control in the page panel, read on the wizard's
                // thread.
                get { return Ui(() => ((Panel)Field("_pagePanel")).Controls[0]); }
            }

            public Control Find(string name)
            {
                // Searches child controls recursively; First throws when no control has that name.
                return Ui(() => Page.Controls.Find(name, true).First());
            }

            public void Next()
            {
                Ui(() => NextButton.PerformClick());
            }

            public int ExitCode()
            {
                // Waits up to 30 seconds for the engine thread to end and fails the test if it is
                // still running.
                Assert.True(_engine.Join(30000), "the engine did not quit");
                return _exitCode;
            }

            public void Ui(Action action)
            {
                // Wraps the action as a function returning 0, so all marshalling goes through one
                // path.
                Ui(() => { action(); return 0; });
            }

            public T Ui<T>(Func<T> func)
            {
                // Already on the wizard's thread, the function runs directly; posting to the
                // thread's own queue and waiting would never finish.
                if (!Wizard.InvokeRequired)
                    return func();
                // BeginInvoke with a bounded wait is used instead of Invoke, so a held thread
                // fails the test instead of hanging it. EndInvoke returns the function's result or
                // rethrows its exception.
                IAsyncResult result = Wizard.BeginInvoke(func);
                Assert.True(result.AsyncWaitHandle.WaitOne(30000), "the wizard's thread is held (a message box?)");
                return (T)Wizard.EndInvoke(result);
            }

            public void WaitFor(Func<bool> condition, bool onUi = true)
            {
                // Polls every 200 ms for up to 60 seconds. Only when polling on the wizard's
                // thread does a timeout close all other open forms before the assertion fails.
                DateTime end = DateTime.Now.AddSeconds(60);
                while (!(onUi ? Ui(condition) : condition()))
                {
                    // A message box left open would hold the wizard's thread and the domain's unload.
                    if (DateTime.Now >= end && onUi)
                        Ui(() => Application.OpenForms.Cast<Form>().Where(f => f != Wizard).ToList().ForEach(f => f.Close()));
                    Assert.True(DateTime.Now < end, "timed out");
                    Thread.Sleep(200);
                }
            }

            public object Field(string name)
            {
                // An unknown name gives a null FieldInfo, so GetValue throws
                // NullReferenceException.
                return typeof(SetupWizard).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Wizard);
            }
        }
    }
}
