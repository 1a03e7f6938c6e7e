/*
 * Exercises shared realization classes: localized resources under the locale set in the INI, the
 * log adapter, per-node transport and FTP settings, task periods and command lines, and the
 * password-protected archiver. Most tests give TestHost.Run a fresh folder from
 * TestHost.NewProgramFolder, together with a lambda that does the work. The period and
 * command-line tests run directly in the test process. The transport settings test runs two
 * lambdas on one folder, so the second can see only what the first saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;
using Xunit;
using LogAdapter = SharedInterfaces.Realization.LogAdapter;

namespace Tests
{
    public class Part008Tests
    {
        /// <summary>
        /// The current domain's base directory; the tests inside TestHost.Run create their files
        /// under it.
        /// </summary>
        private static string Folder { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        [Fact]
        public void LocalizedTextComesInTheCultureTheIniNamesAndUnknownKeysSaySo()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                // The locale is written before the resources manager is fetched, so the lookups
                // below are made with it already in place.
                INI.IniWriteValue("General", "currentLocale", "ru");
                var resources = ResourcesManager.Instance();
                string text = resources.GetMember("cyroBex", "NoScheduleFile", true);
                // A known key must give non-empty text that does not contain the key name, that
                // is, an actual entry rather than the key echoed back.
                Assert.False(string.IsNullOrEmpty(text));
                Assert.DoesNotContain("NoScheduleFile", text);
                string missing = resources.GetMember("cyroBex", "NoSuchKeyAnywhere", true);
                Assert.Contains("NoSuchKeyAnywhere", missing);
                Assert.Equal("ru", INI.IniReadValue("General", "currentLocale"));
            });
        }

        [Fact]
        public void LogAdapterWritesTheLogFile()
        {
            string folder = TestHost.NewProgramFolder();
            TestHost.Run(folder, () =>
            {
                LogAdapter.Log(LogLevel.Error, "Tests", "log line from the test");
                // The second call passes an extra true argument; the log files are checked only
                // after TestHost.Run has returned.
                LogAdapter.Log(LogLevel.Error, "Tests", "flush", true);
            });
            string[] logs = Directory.GetFiles(Path.Combine(folder, "Logs"), "*.log");
            Assert.Contains(logs, f => File.ReadAllText(f).Contains("log line from the test"));
        }

        [Fact]
        public void TransportSettingsAreCreatedWithDefaultsAndSavedPerNode()
        {
            string folder = TestHost.NewProgramFolder();
            TestHost.Run(folder, () =>
            {
                var settings = Settings.Instance<SyncTransportSettings>(7);
                // In a fresh folder, node 7 starts with the default of 30.
                Assert.Equal(30, settings.ShuttleAdditionsClean);
                settings.Path = Folder;
                settings.ShuttleAdditionsClean = 12;
                Assert.True(settings.Save());
            });
            // This is a second run on the same folder. Node 7 gets back the 12 it saved while node
            // 8 still gets 30, so saved values are kept per node id.
            TestHost.Run(folder, () =>
            {
                Assert.Equal(12, Settings.Instance<SyncTransportSettings>(7).ShuttleAdditionsClean);
                Assert.Equal(30, Settings.Instance<SyncTransportSettings>(8).ShuttleAdditionsClean);
            });
        }

        [Fact]
        public void FtpSettingsImportAGroupFromAnotherNodesFile()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                // Each FTP test first writes a minimal config with an empty asmSettings element
                // into the Replication folder, before any FTPTransportSettings object is built.
                Directory.CreateDirectory(Path.Combine(Folder, "Replication"));
                File.WriteAllText(Path.Combine(Folder, "Replication", "obmetro_FTPTransport.dll.config"), "<configuration><asmSettings /></configuration>");
                var source = new FTPTransportSettings("5");
                source.Add("office");
                // Index 1 is made current right after "office" is added, so the port and password
                // below are set while that index is selected.
                source.CurrentSettingGroupIndex = 1;
                source.ControlPort = 2121;
                source.Password = "secret";
                Assert.True(source.Save());

                var target = new FTPTransportSettings("0");
                // Node 0 imports from the file under the source's current settings path, and must
                // then report the port and password set on the source.
                target.SaveSettingsFromFile(Path.Combine(source.GetCurrentSettingsPath(), "obmetro_FTPTransport.dll.config"));
                Assert.Equal(2121, target.ControlPort);
                Assert.Equal("secret", target.Password);
                Assert.True(target.Save());
            });
        }

        [Fact]
        public void FtpSettingsSavedToTheReplicationFolderAreSharedWithEveryNode()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                Directory.CreateDirectory(Path.Combine(Folder, "Replication"));
                File.WriteAllText(Path.Combine(Folder, "Replication", "obmetro_FTPTransport.dll.config"), "<configuration><asmSettings /></configuration>");
                var node = new FTPTransportSettings("5");
                node.ControlPort = 2121;
                // Save(true) on node 5 is followed by a new object for node 6, which must read the
                // same port.
                Assert.True(node.Save(true));
                Assert.Equal(2121, new FTPTransportSettings("6").ControlPort);
            });
        }

        [Fact]
        public void DailyAndOncePeriodsGiveTheirRunTimes()
        {
            var daily = new Task { period = new Period { periodicity = Periodicity.daily } };
            // As the checks below read it, this is minute 30 and hour 10 on all seven days: 10:30
            // falls in the 10:00–11:00 window and not in 11:00–12:00.
            daily.period.writeDailyTime(30, 10, new ArrayList { 1, 2, 3, 4, 5, 6, 7 });
            DateTime today = DateTime.Today;
            Assert.True(daily.HitInPeriod(today.AddHours(10), today.AddHours(11), false));
            Assert.False(daily.HitInPeriod(today.AddHours(11), today.AddHours(12), false));
            Assert.True(daily.GetIsTaskForTime(today.AddHours(10).AddMinutes(30)));

            var moment = new DateTime(2030, 5, 17, 14, 45, 0);
            var once = new Task { period = new Period { periodicity = Periodicity.once } };
            // The once period matches its exact moment, not the same time a day later, and a
            // window from one minute before to one minute after is a hit.
            once.period.writeOnceTime(moment);
            Assert.True(once.GetIsTaskForTime(moment));
            Assert.False(once.GetIsTaskForTime(moment.AddDays(1)));
            Assert.True(once.HitInPeriod(moment.AddMinutes(-1), moment.AddMinutes(1), false));
            // 61 is outside the 0–59 range of a cron mask's minute field, so reading the mask
            // fails with FormatException.
            Assert.Throws<FormatException>(() => once.period.readCronTimeMask("61 * * * *"));
        }

        [Fact]
        public void WithTheStartCheckedAPeriodBeforeTheNextRunIsNoHit()
        {
            var daily = new Task { period = new Period { periodicity = Periodicity.daily } };
            daily.period.writeDailyTime(30, 10, new ArrayList { 1, 2, 3, 4, 5, 6, 7 });
            DateTime today = DateTime.Today;
            // The same 11:00–12:00 window, now with the last argument true, must also be no hit
            // for the 10:30 run.
            Assert.False(daily.HitInPeriod(today.AddHours(11), today.AddHours(12), true));
        }

        [Fact]
        public void TaskGivesTheClientsCommandLine()
        {
            var task = new Task
            {
                groupType = "SynchronizationMT",
                action = ActionType.send,
                outpath = "/tmp/out dir",
                ContextNodeID = new List<ContextNode> { new ContextNode("42", "") }
            };
            // The expected string fixes the switch order (-det, -action, -contextID, -outpath) and
            // shows outpath written in double quotes.
            Assert.Equal("-det=SynchronizationMT -action=send -contextID=42 -outpath=\"/tmp/out dir\"", task.ToString("42"));
            // A clone starts with the same command line, extra parameters included.
            task.AddParams = "-debug";
            Assert.Equal(task.ToString("42"), ((Task)task.Clone()).ToString("42"));
        }

        [Fact]
        public void ArchiverUnpacksWhatItPackedAndRefusesAWrongPassword()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                string source = Path.Combine(Folder, "source");
                Directory.CreateDirectory(Path.Combine(source, "sub"));
                File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "данные");
                var packer = new Archiver("secret") { arcFullName = Path.Combine(Folder, "pack.zip") };
                Assert.True(packer.CompressDirectory(source));

                string unpacked;
                // A separate Archiver with the same password does the unpacking, so only the
                // password links packing and unpacking; the returned path is the folder the
                // archive was unpacked into.
                using (var zip = File.OpenRead(Path.Combine(Folder, "pack.zip")))
                    unpacked = new Archiver("secret").DecompressToDirectory(zip);
                Assert.Equal("данные", File.ReadAllText(Path.Combine(unpacked, "sub", "a.txt")));

                var wrong = new Archiver("wrong");
                // With the wrong password the call returns an empty string instead of a path, and
                // the error code is kept on the archiver object.
                using (var zip = File.OpenRead(Path.Combine(Folder, "pack.zip")))
                    Assert.Equal(string.Empty, wrong.DecompressToDirectory(zip));
                Assert.Equal(ObmetroErrorCode.DecompressError, wrong.ObmetroError);
            });
        }
    }
}
