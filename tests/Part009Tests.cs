/*
 * Runs the scheduler's SheduleWorker in its own application domain over a prepared program folder,
 * and checks it through its log files, its WCF endpoint and its remoting channel.
 * NewSchedulerFolder rewrites that folder's config with free loopback ports. Each test calls
 * StopWorker in a finally block after StartWorker, and LogMatches polls the Logs folder for a
 * regex. Lambdas given to DoCallBack run inside the scheduler domain, so values cross in both
 * directions only through SetData and GetData. DonePattern builds the expected completion line
 * from the resources as that domain loads them. Two tests first run the client once directly to
 * learn which exit code the line should report.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using OBMETRO.Sheduler;
using OBMETRO.SharedInterfaces.Realization;
using Xunit;
using Task = OBMETRO.SharedInterfaces.Realization.Task;

namespace Tests
{
    // The scheduler (009) as the service runs it: its SheduleWorker in an application domain
    // based in a copy of bin/ (the current directory, its obmetro_Sheduler.exe.config there with
    // free ports on 127.0.0.1), starting that copy's obmetro_Client.exe.
    public class Part009Tests
    {
        /// <summary>
        /// One command line serves both to run the client directly for a reference exit code and to
        /// match the worker's log line.
        /// </summary>
        private const string TaskArgs = "-det=Synchronization -action=get -group=ExportRefs -contextNodeID=5";
        /// <summary>
        /// It is assigned inside DoCallBack, so the instance lives in the scheduler domain's copy
        /// of this static field, not in the test domain's.
        /// </summary>
        private static SheduleWorker _worker;

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so the
            // scheduler can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // A copy of bin/ whose scheduler listens on free ports; the MT exchange folder is in it.
        private static string NewSchedulerFolder(out string address, out int remotingPort)
        {
            string folder = TestHost.NewProgramFolder();
            // Old logs are removed so LogText and LogMatches read only what is written from here
            // on.
            if (Directory.Exists(Path.Combine(folder, "Logs")))
                Directory.Delete(Path.Combine(folder, "Logs"), true);
            address = string.Format("http://127.0.0.1:{0}/obmetro_Sheduler/", FreePort());
            remotingPort = FreePort();
            string config = Path.Combine(folder, "obmetro_Sheduler.exe.config");
            var doc = new XmlDocument();
            doc.Load(config);
            // The WCF base address and the remoting channel port in the config are replaced, and
            // both are handed back so tests can reach the worker.
            doc.SelectSingleNode("//baseAddresses/add/@baseAddress").Value = address;
            doc.SelectSingleNode("//system.runtime.remoting//channel/@port").Value = remotingPort.ToString();
            doc.Save(config);
            Part011Tests.ShippedSyncSettings(folder, Path.Combine(folder, "sync"));
            return folder;
        }

        private static AppDomain StartWorker(string folder)
        {
            // The domain's base and configuration file are those of the copy, so code in it reads
            // the copy's scheduler config.
            var domain = AppDomain.CreateDomain("sheduler", null, new AppDomainSetup
            {
                ApplicationBase = folder,
                ConfigurationFile = Path.Combine(folder, "obmetro_Sheduler.exe.config")
            });
            // The current directory belongs to the whole process, so the test's own directory is
            // saved in the new domain for StopWorker to restore.
            domain.SetData("cwd", Environment.CurrentDirectory);
            domain.DoCallBack(() =>
            {
                // As the service does: the program's folder is the current directory.
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                _worker = new SheduleWorker();
                _worker.StartWork();
            });
            return domain;
        }

        // The domain is left loaded: Mono now and then crashes unloading a domain whose WCF host
        // and Remoting channel had sockets open.
        private static void StopWorker(AppDomain domain)
        {
            domain.DoCallBack(() =>
            {
                _worker.StopWork();
                Environment.CurrentDirectory = (string)AppDomain.CurrentDomain.GetData("cwd");
            });
        }

        private static int RunClient(string folder, string args)
        {
            using (var process = Process.Start(new ProcessStartInfo(Path.Combine(folder, "obmetro_Client.exe"), args) { UseShellExecute = false }))
            {
                Assert.True(process.WaitForExit(120000));
                return process.ExitCode;
            }
        }

        private static string LogText(string folder)
        {
            string text = string.Empty;
            // Files are opened with FileShare.ReadWrite so that logs the worker still holds open
            // can be read; a missing Logs folder gives empty text.
            foreach (string file in Directory.Exists(Path.Combine(folder, "Logs")) ? Directory.GetFiles(Path.Combine(folder, "Logs")) : new string[0])
                using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    text += reader.ReadToEnd();
            return text;
        }

        private static bool LogMatches(string folder, string pattern)
        {
            // Reads all logs every 200 ms for up to 60 seconds and stops at the first match.
            for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end; Thread.Sleep(200))
                if (Regex.IsMatch(LogText(folder), pattern))
                    return true;
            return false;
        }

        // The worker's line for a finished task: the text of the exit code the client returns
        // when run with args, as the scheduler's resources give it.
        private static string DonePattern(AppDomain domain, string args, int exitCode)
        {
            // The exit code goes in as domain data and the text comes out the same way, since the
            // callback runs in the scheduler domain and captures no locals.
            domain.SetData("code", exitCode);
            // OperationDone is filled with the markers ARGS, PID and NUM and with the resource
            // text for the exit code.
            domain.DoCallBack(() => AppDomain.CurrentDomain.SetData("text", string.Format(
                ResourcesManager.Instance().GetMember("obmetro_Sheduler", "OperationDone", true), "ARGS", "PID",
                ResourcesManager.Instance().GetMember((ObmetroErrorCode)(int)AppDomain.CurrentDomain.GetData("code")), "NUM")));
            // Regex.Escape leaves letters alone, so the markers survive escaping. They are then
            // swapped for the escaped args and for \d+ in place of PID and NUM.
            return Regex.Escape((string)domain.GetData("text")).Replace("ARGS", Regex.Escape(args)).Replace("PID", @"\d+").Replace("NUM", @"\d+");
        }

        [Fact]
        public void TaskDueNowInTheScheduleStartsTheClientAndItsResultIsLogged()
        {
            string address;
            int remotingPort;
            string folder = NewSchedulerFolder(out address, out remotingPort);
            // A minutely task with the mask "* * * * *" is due in every minute, whatever time the
            // test starts.
            var task = new Task
            {
                groupType = "Synchronization",
                groupName = "ExportRefs",
                action = ActionType.get,
                period = new Period { periodicity = Periodicity.minutely, timeMask = "* * * * *" },
                ContextNodeID = new List<ContextNode> { new ContextNode("5", "") }
            };
            using (var writer = new StreamWriter(Path.Combine(folder, "Sheduler.xml")))
                new XmlSerializer(typeof(Filials)).Serialize(writer, new Filials { new Filial { id = 5, tasks = new[] { task } } });
            // The client is run directly before the worker starts, to learn the exit code that the
            // worker's run of the same arguments should report.
            int exitCode = RunClient(folder, TaskArgs);

            AppDomain domain = StartWorker(folder);
            try
            {
                Assert.True(LogMatches(folder, DonePattern(domain, TaskArgs, exitCode)));
            }
            finally
            {
                StopWorker(domain);
            }
        }

        // Daily MT sends as /mtshedule writes them, in the sample set's copy: route R1's is due
        // every minute, R2's only at 03:00 on January 1. The package goes to the prepared data's
        // folder.
        [SqliteFact]
        public void DueMtSendTaskPreparesTheRoutesPackageAndATaskNotDueDoesNotRun()
        {
            string address;
            int remotingPort;
            string folder = Part011Tests.Sample(NewSchedulerFolder(out address, out remotingPort));
            Directory.CreateDirectory(Path.Combine(folder, "MT", "MT_Protocols", "R1"));
            // Route R1 gets its own local storage, copied from the sample's LocalStorage.db3.
            File.Copy(Path.Combine(folder, "MT", "MT_Protocols", "LocalStorage.db3"), Path.Combine(folder, "MT", "MT_Protocols", "R1", "LocalStorage.db3"));
            string config = Path.Combine(folder, "obmetro_Sheduler.exe.config");
            var doc = new XmlDocument();
            doc.Load(config);
            doc.SelectSingleNode("//appSettings/add[@key='MtTaskShedulePath']/@value").Value = Directory.CreateDirectory(Path.Combine(folder, "prepared")).FullName;
            doc.Save(config);
            // The route keeps its case, as Sheduler.xml is read (ContextNode's constructor lowercases).
            var tasks = new[] { "R1 * * * * *", "R2 0 3 1 1 *" }.Select(line => new Task
            {
                groupType = "SynchronizationMT",
                action = ActionType.send,
                period = new Period { periodicity = Periodicity.daily, timeMask = line.Substring(3) },
                ContextNodeID = new List<ContextNode> { new ContextNode { ContextNodeID = line.Substring(0, 2), settingsName = "" } }
            }).ToArray();
            // Both tasks go to filial 0. Each line was split into a route and a mask, so "R2 0 3 1
            // 1 *" gives route R2 and mask "0 3 1 1 *".
            using (var writer = new StreamWriter(Path.Combine(folder, "Sheduler.xml")))
                new XmlSerializer(typeof(Filials)).Serialize(writer, new Filials { new Filial { id = 0, tasks = tasks } });

            AppDomain domain = StartWorker(folder);
            try
            {
                // DonePattern is given "ARGS" as its args, so the marker is still in the pattern.
                // It is then replaced by the fixed start of R1's command line plus .+ for the
                // outpath; exit code 0 is expected.
                Assert.True(LogMatches(folder, DonePattern(domain, "ARGS", 0).Replace("ARGS", Regex.Escape("-det=SynchronizationMT -action=send -contextID=R1 -outpath=") + ".+")));
                // This is checked once the R1 line has appeared: no command line for R2 may be in
                // the logs.
                Assert.DoesNotContain("-contextID=R2", LogText(folder));
                domain.SetData("db", Path.Combine(folder, "prepared", "Preliminary", "R1", "stmobile.db3"));
                // The package database is opened inside the scheduler domain, and the result is
                // handed back as domain data.
                domain.DoCallBack(() =>
                {
                    using (var conn = new SQLiteConnection("Data Source=" + AppDomain.CurrentDomain.GetData("db") + ";FailIfMissing=True"))
                    {
                        conn.Open();
                        // group_concat over names sorted first gives one string, so order and
                        // content are checked together.
                        AppDomain.CurrentDomain.SetData("goods", new SQLiteCommand("SELECT group_concat(Name, ', ') FROM (SELECT Name FROM refGoods ORDER BY Name)", conn).ExecuteScalar());
                    }
                });
                Assert.Equal("Кофе, Чай", domain.GetData("goods"));
            }
            finally
            {
                StopWorker(domain);
            }
        }

        [Fact]
        public void DexOnlineStartsTheExchangeForTheLoginAndRefusesASecondCallForItWhileItRuns()
        {
            string address;
            int remotingPort;
            string folder = NewSchedulerFolder(out address, out remotingPort);
            string folderIn = Directory.CreateDirectory(Path.Combine(folder, "in")).FullName;
            AppDomain domain = StartWorker(folder);
            try
            {
                var factory = new ChannelFactory<IWebService>(new WSHttpBinding(SecurityMode.None), address);
                // The first call runs on its own thread and may stay busy. A FaultException from
                // it is ignored, since its effect is checked in the log at the end.
                var first = new Thread(() =>
                {
                    try
                    {
                        factory.CreateChannel().dexOnline(new OnlineDExParams { LoginID = "agent7", FolderIn = folderIn, FolderOut = folderIn, Status = "TRANSACTION_BEGIN" });
                    }
                    catch (FaultException)
                    {
                    }
                });
                first.Start();
                domain.DoCallBack(() =>
                {
                    // Mono's WCF host answers the calls of an endpoint one after another, so the
                    // second request, made while the first one holds the login, goes to the
                    // service object here.
                    for (DateTime end = DateTime.Now.AddSeconds(60); !MTRequests.Contains("agent7") && DateTime.Now < end; )
                        Thread.Sleep(1);
                    // Reached once MTRequests holds the first request's login, or after 60 seconds
                    // of waiting.
                    try
                    {
                        new WebService().dexOnline(new OnlineDExParams { LoginID = "agent7", FolderIn = "missing", FolderOut = "missing", Status = "TRANSACTION_BEGIN" });
                        // Reached only if the second call is not refused; "accepted" then fails
                        // the match below.
                        AppDomain.CurrentDomain.SetData("refusal", "accepted");
                    }
                    catch (FaultException ex)
                    {
                        AppDomain.CurrentDomain.SetData("refusal", ex.Message);
                    }
                    AppDomain.CurrentDomain.SetData("template", ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorCantRunMoreThanOneRequestWithSameContext", true));
                });
                Assert.True(first.Join(180000));
                // Regex.Escape escapes "{" but not "}", so the template's {0} becomes \{0}, which
                // is then replaced by \d+.
                string refusal = Regex.Escape((string)domain.GetData("template")).Replace(@"\{0}", @"\d+");
                Assert.Matches(refusal, (string)domain.GetData("refusal"));
                // The first request must have started the client for agent7 as an MT get, with
                // folderIn as its input path.
                Assert.True(LogMatches(folder, Regex.Escape("-det=SynchronizationMT -action=get -contextID=agent7 -inpath=" + folderIn)));
            }
            finally
            {
                StopWorker(domain);
            }
        }

        // The Chicago exchange of version 3.0: the import, started first, fails only after the
        // route's export has finished well, and the request fails with the import's code. A shell
        // stands in for the import: it waits until the export has come and gone, then exits 1.
        [SqliteFact]
        public void ChicagoExchangeFailsWhenTheImportFailsAfterTheExportSucceeded()
        {
            string address;
            int remotingPort;
            string folder = Part011Tests.Sample(NewSchedulerFolder(out address, out remotingPort));
            Directory.CreateDirectory(Path.Combine(folder, "MT", "MT_Protocols", "R1"));
            File.Copy(Path.Combine(folder, "MT", "MT_Protocols", "LocalStorage.db3"), Path.Combine(folder, "MT", "MT_Protocols", "R1", "LocalStorage.db3"));
            AppDomain domain = StartWorker(folder);
            try
            {
                domain.SetData("out", Path.Combine(folder, "out"));
                domain.DoCallBack(() =>
                {
                    ObmetroHelper.MtExchangeType = ObmetroHelper.MTExchangeType.Chicago;
                    // In pgrep's pattern, [a] matches a plain "a". The shell's own command line
                    // holds the text "[a]ction" literally, so the shell does not find itself.
                    string export = "[a]ction=send -contextID=R1 -outpath=" + AppDomain.CurrentDomain.GetData("out");
                    var procGet = new ObmetroProcess();
                    procGet.StartInfo = new ProcessStartInfo("/bin/sh", string.Format("-c \"until pgrep -f '{0}' >/dev/null; do sleep 0.1; done; while pgrep -f '{0}' >/dev/null; do sleep 0.1; done; exit 1\"", export)) { UseShellExecute = false };
                    procGet.Start();
                    var task = new Task { outpath = (string)AppDomain.CurrentDomain.GetData("out"), ContextNodeID = new List<ContextNode> { new ContextNode { ContextNodeID = "R1", settingsName = "" } } };
                    try
                    {
                        // The private static method is called by reflection with the shell process
                        // as its last argument. Exceptions it throws arrive wrapped in
                        // TargetInvocationException, whose inner message is kept.
                        typeof(MT3).GetMethod("exchangeHandler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { null, task, 1UL, procGet });
                        AppDomain.CurrentDomain.SetData("fault", "none");
                    }
                    catch (System.Reflection.TargetInvocationException ex)
                    {
                        AppDomain.CurrentDomain.SetData("fault", ex.InnerException.Message);
                    }
                    finally
                    {
                        // The shell is killed if the call returned while it was still running, so
                        // it does not outlive the test.
                        if (!procGet.HasExited)
                            procGet.Kill();
                    }
                    // The fault message must equal the resource text for code 1, which is the
                    // shell's exit code.
                    AppDomain.CurrentDomain.SetData("code", ResourcesManager.Instance().GetMember((ObmetroErrorCode)1));
                });
                Assert.Equal((string)domain.GetData("code"), (string)domain.GetData("fault"));
            }
            finally
            {
                StopWorker(domain);
            }
        }

        [Fact]
        public void ClientHandsItsTaskToTheRunningSchedulerAndReturnsTheTaskResult()
        {
            string address;
            int remotingPort;
            string folder = NewSchedulerFolder(out address, out remotingPort);
            string clientFolder = TestHost.NewProgramFolder();
            string clientConfig = Path.Combine(clientFolder, "obmetro_Client.exe.config");
            var doc = new XmlDocument();
            doc.Load(clientConfig);
            // Any remoting section of the client copy's config is removed and replaced by one
            // pointing over tcp at the scheduler's remoting port.
            foreach (XmlNode old in doc.DocumentElement.SelectNodes("system.runtime.remoting"))
                doc.DocumentElement.RemoveChild(old);
            var remoting = doc.CreateDocumentFragment();
            remoting.InnerXml = string.Format(
                "<system.runtime.remoting><application><client>" +
                "<wellknown type=\"OBMETRO.SharedInterfaces.Specification.IRemoteSheduler, obmetro_SharedInterfaces\" url=\"tcp://127.0.0.1:{0}/RemoteSheduler.rem\" />" +
                "</client><channels><channel ref=\"tcp\" /></channels></application></system.runtime.remoting>", remotingPort);
            doc.DocumentElement.AppendChild(remoting);
            doc.Save(clientConfig);
            // Run directly in the scheduler folder before the worker starts, to get the reference
            // exit code.
            int exitCode = RunClient(folder, TaskArgs);

            AppDomain domain = StartWorker(folder);
            try
            {
                // The client copy, run while the worker is up, hands its task to the scheduler.
                // The worker's log must show the same completion line as the direct run.
                int handedOver = RunClient(clientFolder, TaskArgs);
                Assert.True(LogMatches(folder, DonePattern(domain, TaskArgs, exitCode)));
                // Success gives 0. Otherwise RemoteTaskError is expected, masked to its low eight
                // bits, since a process exit status carries only one byte on Unix.
                Assert.Equal(exitCode == 0 ? 0 : (int)ObmetroErrorCode.RemoteTaskError & 0xFF, handedOver);
            }
            finally
            {
                StopWorker(domain);
            }
        }
    }
}
