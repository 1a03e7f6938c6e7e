/*
 * Drives the command-line client, the engine facade and the STDBase transport inside the test
 * process, most tests inside TestHost.Run over a fresh program folder. The client is run through
 * its own Main with the console captured, and its reasons for failing are read back from the log
 * files. The engine tests write their own cyroBex.dll.config into the folder before making the
 * facade. Observers and transports attached to ObmetroPublisher reach process-wide state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using OBMETRO.CyroBex.Realization;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.STDBaseTransport.Realization;
using SharedInterfaces.Realization;
using Xunit;

namespace Tests
{
    // The command-line client (003), the engine (004) and the STDBase transport (011).
    public class Part004Tests
    {
        /// <summary>
        /// Messages come from the obmetro_Client resources, so the asserts follow whatever text
        /// those resources hold.
        /// </summary>
        private static string Text(string key)
        {
            return ResourcesManager.Instance().GetMember("obmetro_Client", key);
        }

        // Runs the client's Main in the test domain; returns the exit code and what it printed.
        private static int RunClient(out string output, params string[] args)
        {
            var writer = new StringWriter();
            TextWriter oldOut = Console.Out;
            string oldCwd = Environment.CurrentDirectory;
            Console.SetOut(writer);
            try
            {
                // ExecuteAssembly runs the client's entry point in this domain and hands back its
                // exit code.
                return AppDomain.CurrentDomain.ExecuteAssembly(ObmetroHelper.GetConfigPath("obmetro_Client.exe"), args);
            }
            finally
            {
                // Console.Out and the current directory belong to the whole process, so both are
                // restored even when Main throws. Output is set here too, so it holds whatever was
                // printed before a failure.
                Console.SetOut(oldOut);
                Environment.CurrentDirectory = oldCwd;
                output = writer.ToString();
            }
        }

        private static string LogText()
        {
            // The log worker writes queued lines on its own thread; Dispose aborts it, so it gets
            // a moment to write what is queued first.
            System.Threading.Thread.Sleep(1000);
            LogAdapter.Instance.Dispose();
            // Every .log file in the Logs folder is joined; the asserts only search it with
            // Contains, so file order does not matter.
            return string.Concat(Directory.GetFiles(ObmetroHelper.GetConfigPath() + "Logs", "*.log").Select(File.ReadAllText));
        }

        [Fact]
        public void ClientMainRejectsBadArgumentsWithTheirMessageAndExitCode()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                string output;
                Assert.Equal((int)ObmetroErrorCode.ConsoleArgsError, RunClient(out output));
                Assert.Contains(Text("UseObmetro_Client1"), output);

                Assert.Equal((int)ObmetroErrorCode.ConsoleArgsError, RunClient(out output, "-?"));
                Assert.Contains(Text("UseObmetro_Client49"), output);

                // Output keeps only the last run's text, so the empty check covers the
                // missing-context case alone. The reasons for both failures are looked for in the
                // log instead.
                Assert.Equal((int)ObmetroErrorCode.ConsoleArgsError, RunClient(out output, "-action=bogus"));
                Assert.Equal((int)ObmetroErrorCode.ConsoleArgsError, RunClient(out output, "-det=synchronizationmt", "-action=send"));
                Assert.Equal("", output);

                // LogText disposes the log adapter, so it comes after every client run.
                string log = LogText();
                Assert.Contains(string.Format(Text("IncorrectValueOfParam"), "action", "bogus"), log);
                Assert.Contains(Text("NotSpecifiedArgumentContextID"), log);
            });
        }

        [Fact]
        public void ClientMainStopsWithFacadeInitErrorWhenTheEngineCannotBeMade()
        {
            string folder = TestHost.NewProgramFolder();
            // The asmSettings section holds no keys, unlike Config below, which sets
            // ObmetroNodeId.
            File.WriteAllText(Path.Combine(folder, "cyroBex.dll.config"), "<configuration><asmSettings /></configuration>");
            TestHost.Run(folder, () =>
            {
                string output;
                Assert.Equal((int)ObmetroErrorCode.FacadeInitError, RunClient(out output, "-action=update_mt_local_storage"));
                Assert.Contains(Text("ErrorCreationStaticVariable"), LogText());
            });
        }

        // Records the transports the messages of the engine are addressed to.
        private class Recorder : IObserver
        {
            public readonly List<string> DstNames = new List<string>();

            public void Update()
            {
                // Each notification reads the publisher's current state, so the DstName recorded
                // is that of the message being published at that moment.
                DstNames.Add(Convert.ToString(ObmetroPublisher.Instance.GetState().GetAttribute("DstName")));
            }
        }

        /// <summary>
        /// Declares two plugins, the second naming an assembly the test expects not to load.
        /// MakeAndSend lists the working transport twice, and GetAndUpdate lists the missing one
        /// ahead of a working one.
        /// </summary>
        private const string Config =
            "<configuration><asmSettings><add key='ObmetroNodeId' value='1' /></asmSettings>" +
            "<DataLayer><plugins>" +
            "<plugin Name='STDBase transport' type='OBMETRO.STDBaseTransport.Realization.STDBaseTransport, obmetro_STDBaseTransport' />" +
            "<plugin Name='Missing transport' type='OBMETRO.NoSuchTransport, obmetro_NoSuchTransport' />" +
            "</plugins></DataLayer>" +
            "<SynchronizationSTDB><DataLayer>" +
            "<Mode Value='MakeAndSend'><UsePlugin Name='STDBase transport' /><UsePlugin Name='STDBase transport' /></Mode>" +
            "<Mode Value='GetAndUpdate'><UsePlugin Name='Missing transport' /><UsePlugin Name='STDBase transport' /></Mode>" +
            "</DataLayer></SynchronizationSTDB></configuration>";

        [Fact]
        public void FacadeLoadsThePluginsTheConfigNamesAndReportsOneThatFailsToLoad()
        {
            string folder = TestHost.NewProgramFolder();
            File.WriteAllText(Path.Combine(folder, "cyroBex.dll.config"), Config);
            TestHost.Run(folder, () =>
            {
                var facade = new CyroBexFacade(DateTime.Now, false);
                // Naming the same plugin twice does not stop MakeAndSend. The loaded plugin is
                // kept under the Name given in the config.
                Assert.True(facade.InitPlugin(CyroBexActionMode.MakeAndSend, DEMode.SynchronizationSTDB));
                Assert.IsType<STDBaseTransport>(facade.Plugins["STDBase transport"]);

                // The data layer addresses its source transport by the plugin's name.
                var recorder = new Recorder();
                facade.Publisher.Attach(recorder);
                facade.GetSyncProtocolPath();
                Assert.Contains("obmetro_STDBaseTransport", recorder.DstNames);

                // The log line is the PluginNotFound text followed directly by the config Name and
                // a full stop.
                Assert.False(facade.InitPlugin(CyroBexActionMode.GetAndUpdate, DEMode.SynchronizationSTDB));
                Assert.Contains(ResourcesManager.Instance().GetMember("cyroBex", "PluginNotFound") + "Missing transport.", LogText());
            });
        }

        private class FailingPlugin : IPlugin
        {
            public object Configure(object owner) { return null; }
            public void Init(IHostEnviroment host) { }
            public string Name { get { return "Failing"; } }
            public string Type { get { return "Failing"; } }
            public void UnLoad() { throw new InvalidOperationException(); }
            public object Version { get { return null; } }
        }

        [Fact]
        public void TaskEndsWhenAPluginFailsToUnload()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                var facade = new CyroBexFacade(DateTime.Now, false);
                facade.Plugins["Failing"] = new FailingPlugin();
                // The thread is a background one, so if the task hung it would not keep the test
                // process alive. Join returns false if the task has not ended within 10000 ms.
                var run = new Thread(() => facade.StartReplication(new ReplicationTask(DEMode.None, false), "", "", "", false)) { IsBackground = true };
                run.Start();
                Assert.True(run.Join(10000));
            });
        }

        [Fact]
        public void BusinessTaskLeavesTheSettingsSessionBusy()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                var facade = new CyroBexFacade(DateTime.Now, false);
                // The replication that follows does not end the settings session opened here, so
                // Busy still reads true afterwards.
                Assert.True(facade.BeginChangeSettings());
                facade.StartReplication(new ReplicationTask(DEMode.None, false), "", "", "", false);
                Assert.True(facade.Busy);
            });
        }

        [Fact]
        public void StdBaseTransportReadsBackTheTablesItWroteWithCyrillicText()
        {
            // Runs outside TestHost, in a temporary folder whose name includes a fresh Guid so
            // that runs share no files.
            string dir = Path.Combine(Path.GetTempPath(), "p011_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var transport = new STDBaseTransport();
            transport.Init(new HostEnviroment());
            var state = new SubjectState();
            // The transport takes this state as addressed to it because DstName is its own Name.
            // SetWorkDirectory points it at the folder where SendData writes.
            state.SetAttribute("DstName", transport.Name);
            state.SetAttribute("SetWorkDirectory", dir);
            ObmetroPublisher.Instance.SetState(state);

            var data = new DataSet();
            DataTable clients = data.Tables.Add("clients");
            clients.Columns.Add("id", typeof(int));
            clients.Columns.Add("name", typeof(string)).MaxLength = 40;
            clients.Rows.Add(1, "Иванов Пётр");
            clients.Rows.Add(2, "ООО «Ромашка»");
            Assert.True(transport.SendData(data));
            Assert.True(File.Exists(Path.Combine(dir, "clients.db")));

            // Rows are flattened in order, so ids and Cyrillic names must come back intact and in
            // the order they were written.
            DataTable back = ((DataSet)transport.GetData(null)).Tables["clients"];
            Assert.Equal(new object[] { 1, "Иванов Пётр", 2, "ООО «Ромашка»" },
                         back.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
            // Detaching keeps later published states from reaching this transport through the
            // process-wide publisher.
            ObmetroPublisher.Instance.Detach(transport);
            Directory.Delete(dir, true);
        }
    }
}
