using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Skins;
using DevExpress.UserSkins;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using OBMETRO.CyroBex.Realization;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using SharedInterfaces.Realization;
using Xunit;

namespace Tests
{
    // The MT sync settings wizard (007) and the skin part (001).
    public class Part007Tests
    {
        /// <summary>
        /// Throws unless exactly one control of that name exists anywhere in the form's nested
        /// controls, so a renamed or duplicated control fails the step.
        /// </summary>
        private static Control Find(Form form, string name)
        {
            return form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Captions are matched exactly, including the '&amp;' mnemonic marker, and must belong to
        /// exactly one button in the whole control tree.
        /// </summary>
        private static void Press(Form form, string text)
        {
            All(form).OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        /// <summary>
        /// Depth first, with each parent yielded before its children.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        private static string Page(Form form)
        {
            return ((WizardControl)Find(form, "wizard")).SelectedPage.Name;
        }

        // Loads the wizard plugin as the engine does and sends it the business layer's message
        // (BusinessLayer.ShowMTSyncWizard); while the wizard's dialog is open, runs one step per
        // timer tick on it. Returns when the dialog has closed.
        private static void RunWizard(params Action<Form>[] steps)
        {
            // The working directory is process-wide state; it is restored in the finally block
            // even if the wizard throws.
            string oldCwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = ObmetroHelper.GetConfigPath();
            // The MT folder must exist before the wizard runs.
            Directory.CreateDirectory(ObmetroHelper.GetConfigPath("MT"));
            var plugin = (IPlugin)PluginFactory.GetUniqueInstance().CreatePlugin("OBMETRO.SettingsWizard.Realization.SettingsWizardPlugin, obmetro_SettingsWizard", "");
            plugin.Init(new HostEnviroment());

            Exception failure = null;
            int next = 0;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // Ticks before the dialog is shown, or while it is hidden, consume no step.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "MtSyncForm" && f.Visible);
                if (form == null)
                {
                    return;
                }
                try
                {
                    // A tick after the last step means the steps did not close the wizard; failing
                    // here keeps the test from waiting forever.
                    if (next == steps.Length)
                    {
                        throw new InvalidOperationException("The wizard stayed open after its last step.");
                    }
                    steps[next++](form);
                }
                catch (Exception ex)
                {
                    // An exception thrown in a Tick handler would not reach the test method, so it
                    // is kept and checked after the dialog returns.
                    failure = ex;
                    timer.Stop();
                    // Closing the dialog lets SetState return so the finally block and the checks
                    // run.
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                // The business layer logs the user's action first, which attaches the log observer.
                LogAdapter.Log(LogLevel.Info, "BusinessLayer", "ShowMTSettings");
                var state = new SubjectState();
                state.SetAttribute("ShowMTSyncWizard", true);
                state.SetAttribute("SrcName", "BusinessLayer");
                state.SetAttribute("DstName", "obmetro_SettingsWizard");
                // Blocks while the wizard's dialog is open; the timer's ticks run inside that
                // dialog's message loop.
                ObmetroPublisher.Instance.SetState(state);
            }
            finally
            {
                timer.Dispose();
                Environment.CurrentDirectory = oldCwd;
            }
            // Both checks are needed: a wizard that closed early records no failure but leaves
            // next below steps.Length.
            Assert.Null(failure);
            Assert.Equal(steps.Length, next);
        }

        private static readonly string SyncConfig = Path.Combine("Synchronization", "Config", "obmetro_SyncTransport.dll.config");

        private static string Setting(string file, string key)
        {
            // Gives null when the key is absent and throws when it appears more than once.
            return XDocument.Load(Path.Combine(ObmetroHelper.GetConfigPath(), file)).Descendants("add")
                .Where(a => (string)a.Attribute("key") == key).Select(a => (string)a.Attribute("value")).SingleOrDefault();
        }

        [Fact]
        public void WizardSavesTheCompanyIdAndSeparatorEnteredOnItsPagesOnFinish()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                // An installed scheduler config without the schedule folder key (the wizard saves it too).
                string shedulerConfig = ObmetroHelper.GetConfigPath("obmetro_Sheduler.exe.config");
                XDocument doc = XDocument.Load(shedulerConfig);
                doc.Descendants("add").Where(a => (string)a.Attribute("key") == "MtTaskShedulePath").Remove();
                doc.Save(shedulerConfig);
                string syncFolder = Directory.CreateDirectory(ObmetroHelper.GetConfigPath("exchange")).FullName;

                // Six steps: the company page, the data page, three pages passed with their
                // defaults, then the connection page, where Finish closes the wizard.
                RunWizard(
                    form => { ((TextBox)Find(form, "txtCompanyId")).Text = "company-42"; Press(form, "&Далее >"); },
                    form => { Assert.Equal("pageDataSettings", Page(form)); ((ComboBox)Find(form, "cmbDataSeperator")).SelectedIndex = 1; Press(form, "&Далее >"); },
                    form => Press(form, "&Далее >"),
                    form => Press(form, "&Далее >"),
                    form => Press(form, "&Далее >"),
                    form =>
                    {
                        Assert.Equal("pageASConnectionSettings", Page(form));
                        ((TextBox)Find(form, "btnSyncFolderPath")).Text = syncFolder;
                        ((TextBox)Find(form, "txtQueuePath")).Text = "queue";
                        Press(form, "&Готово");
                    });

                Assert.Equal("company-42", Setting(Path.Combine("MT", "obmetro_SQLiteTransport.dll.config"), "CompanyID"));
                // Index 1 of the separator list is saved as "Point".
                Assert.Equal("Point", Setting(SyncConfig, "DecimalSeparator"));
                Assert.Equal(syncFolder, Setting(SyncConfig, "Path"));
                // No step sets the protocol version; the wizard writes this value by itself.
                Assert.Equal("Version_3_0_1", Setting(SyncConfig, "ProtocolVersion"));
                Assert.Equal("queue", Setting("obmetro_Sheduler.exe.config", "queuePath"));
            });
        }

        [Fact]
        public void CompanyPageRefusesAnEmptyCompanyId()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                RunWizard(form =>
                {
                    ((TextBox)Find(form, "txtCompanyId")).Text = "";
                    Press(form, "&Далее >");
                    // Still on the first page: the empty id stopped navigation and set the error
                    // text below.
                    Assert.Equal("pageCompanyInfo", Page(form));
                    Assert.Equal(ResourcesManager.Instance().GetMember("wizard_MtSyncForm", "FieldCompanyIdIsMandatory"), ((TextEdit)Find(form, "txtCompanyId")).ErrorText);
                    // Cancel closes the wizard, so this single step is also the last.
                    Press(form, "Отмена");
                });
            });
        }

        [Fact]
        public void WithAn82BaseListTheConnectionPageListsTheBases()
        {
            string folder = TestHost.NewProgramFolder();
            // The 1C 8.2 base list of the user (ApplicationData is XDG_CONFIG_HOME, set by the host);
            // the wizard then writes its Windows Script Host key into the folder's own registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(folder, "registry"));
            Directory.CreateDirectory(Path.Combine(folder, "home", "1C", "1CEStart"));
            // Base names come from the section headers in file order; both the "8.2" and the
            // "8.2.19" entries must be listed.
            File.WriteAllText(Path.Combine(folder, "home", "1C", "1CEStart", "ibases.v8i"),
                "[Trade]\r\nConnect=File=\"C:\\bases\\trade\";\r\nVersion=8.2\r\n[Stock]\r\nConnect=File=\"C:\\bases\\stock\";\r\nVersion=8.2.19\r\n");
            TestHost.Run(folder, () => RunWizard(
                form => Press(form, "&Далее >"),
                form => Press(form, "&Далее >"),
                form => Press(form, "&Далее >"),
                form => Press(form, "&Далее >"),
                form => Press(form, "&Далее >"),
                form =>
                {
                    Assert.Equal("pageASConnectionSettings", Page(form));
                    var bases = (ComboBox)Find(form, "cmbDbSettings");
                    // GetItemText gives the text the combo box shows, whatever the item type.
                    Assert.Equal(new[] { "Trade", "Stock" }, bases.Items.Cast<object>().Select(bases.GetItemText));
                    Press(form, "Отмена");
                }));
        }

        [Fact]
        public void XmasSkinsRegisterMakesTheSkinKnownByName()
        {
            // Registration adds the skins to SkinManager.Default, where they are looked up by
            // display name.
            XmasSkins.Register();
            Assert.True(SkinManager.Default.Skins.ContainsKey("Xmas 2008 Blue"));
        }
    }
}
