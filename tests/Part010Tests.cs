/*
 * Drives the SQLite transport as the engine does. LoadTransport makes the program folder the
 * current directory, creates the plugin named "SQLite transport" from the data-layer plugin list,
 * and inits it with a new host environment kept in _host. Send addresses a SubjectState from
 * BusinessLayer to obmetro_SQLiteTransport, adds the given name/value pairs and returns what the
 * host's publisher gives back. Most requests therefore go by attribute name rather than by method
 * call. SetVersionProtocol requests choose the direction and the paths before data moves, and
 * every test is marked SqliteFact.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OBMETRO.CyroBex.Realization;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SQLiteTransport.Realization;
using SharedInterfaces.Realization;
using Xunit;

namespace Tests
{
    /// <summary>A test that needs System.Data.SQLite's native library, which has no arm64 build.</summary>
    public sealed class SqliteFactAttribute : FactAttribute
    {
        /// <summary>
        /// Skip is set only on arm64; elsewhere the attribute acts as a plain Fact.
        /// </summary>
        public SqliteFactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture == Architecture.Arm64)
                Skip = "Skipped on arm64: System.Data.SQLite 1.0.111 ships no arm64 native SQLite.Interop.dll.";
        }
    }

    // The SQLite transport (010) as the engine (004) loads and drives it: each test runs in its
    // own copy of bin/ (the program folder, which holds MT/MT_Protocols) as the current directory.
    public class Part010Tests
    {
        /// <summary>
        /// Set by LoadTransport and used by Send, so LoadTransport must run first in each test.
        /// </summary>
        private static IHostEnviroment _host;

        private static SQLiteTransport LoadTransport()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // First throws if no plugin has that name.
            PluginElement plugin = CyroBexDllConfig.Instance(null).DataLayerPlugins.First(p => p.Name == "SQLite transport");
            var transport = (SQLiteTransport)PluginFactory.GetUniqueInstance().CreatePlugin(plugin.Type, plugin.Path);
            _host = new HostEnviroment();
            transport.Init(_host);
            return transport;
        }

        private static object Send(params object[] attributes)
        {
            var state = new SubjectState();
            state.SetAttribute("SrcName", "BusinessLayer");
            state.SetAttribute("DstName", "obmetro_SQLiteTransport");
            // The arguments must come in name/value pairs. For example, Send("RequestNewIdsForMT",
            // true, "Count", 5) sets RequestNewIdsForMT to true and Count to 5.
            for (int i = 0; i < attributes.Length; i += 2)
                state.SetAttribute((string)attributes[i], attributes[i + 1]);
            return _host.publisher.GetResult(state);
        }

        private static string Dir(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        [SqliteFact]
        public void SendDataBuildsAnMtDatabaseFromTheTemplateAndGetDataReadsItBack()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                SQLiteTransport transport = LoadTransport();
                // Chicago_To_Mt3Client with OutPath sets this first half up to write an MT
                // database into the out folder, with package mode off.
                Send("SetVersionProtocol", "3.0.40", "OutPath", Dir("out"), "IsPackageMode", false,
                    "DataMode", SqliteTransferMode.Chicago_To_Mt3Client);
                var data = new DataSet();
                // Clone copies only refGoods' columns, so the two rows added below have the
                // template's shape.
                DataTable goods = ((DataSet)Send("RequestAllTables", true)).Tables["refGoods"].Clone();
                data.Tables.Add(goods);
                foreach (var pair in new[] { new object[] { 2L, "Tea" }, new object[] { 3L, "Coffee" } })
                {
                    DataRow row = goods.NewRow();
                    row["id"] = pair[0];
                    row["Name"] = pair[1];
                    row["deleted"] = false;
                    goods.Rows.Add(row);
                }
                Assert.True(transport.SendData(data));
                // The database file is expected only after the data is saved and the connections
                // are closed.
                Send("SaveDataAndCloseConnnections", true);
                Assert.True(File.Exists(Path.Combine(Dir("out"), "stmobile.db3")));

                // The reverse mode reads the same folder back through InPath.
                Send("SetVersionProtocol", "3.0.40", "InPath", Dir("out"), "IsPackageMode", false,
                    "DataMode", SqliteTransferMode.Mt3Client_To_Chicago);
                var bo = new BusinessObject { Name = "goods", Objects = new ObmetroObjects() };
                bo.Objects.Add(new ObmetroObject { TableName = "refGoods" });
                object read;
                // GetData is called again for as long as it returns a string; the first result of
                // another type is taken as the DataSet.
                while ((read = transport.GetData(new ArrayList { bo })) is string) { }
                DataTable back = ((DataSet)read).Tables["refGoods"];
                Assert.Equal(new[] { "2 Tea", "3 Coffee" }, back.Rows.Cast<DataRow>().Select(r => r["id"] + " " + r["Name"]).OrderBy(s => s));
            });
        }

        // The engine's exchange with a route's local storage (AS to MT), where the mapping and
        // sync plugins ask the transport for ids and the schema.
        private static SQLiteTransport StartLocalStorageExchange()
        {
            // The context string is set before the transport loads; the route's storage then
            // appears under MT/MT_Protocols/route1.
            ObmetroHelper.ContextString = "route1";
            SQLiteTransport transport = LoadTransport();
            Send("SetVersionProtocol", "3.0.40", "OutPath", Dir("out"), "IsPackageMode", false,
                "DataMode", SqliteTransferMode.AccountSystem_To_LocalStorage);
            return transport;
        }

        [SqliteFact]
        public void NewIdsForTheMtDoNotRepeat()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                StartLocalStorageExchange();
                var ids = new List<long>();
                for (int i = 0; i < 2; i++)
                    ids.AddRange(((DataTable)Send("RequestNewIdsForMT", true, "Count", 5)).Rows.Cast<DataRow>().Select(r => (long)r["id"]));
                // Two requests of five ids each must give ten distinct values.
                Assert.Equal(10, ids.Distinct().Count());
                Assert.True(File.Exists(Path.Combine(Dir("MT"), "MT_Protocols", "route1", "LocalStorage.db3")));
            });
        }

        [SqliteFact]
        public void TellsWhetherAnMtTableHasAColumn()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                StartLocalStorageExchange();
                Assert.Equal(true, Send("RequestIfTableHasColumn", true, "TableName", "refOutercodes", "ColumnName", "hash"));
                Assert.Equal(false, Send("RequestIfTableHasColumn", true, "TableName", "refOutercodes", "ColumnName", "nosuch"));
                // A missing table answers false, as a missing column does.
                Assert.Equal(false, Send("RequestIfTableHasColumn", true, "TableName", "nosuch", "ColumnName", "id"));
            });
        }

        [SqliteFact]
        public void DocumentIdByOutercodeIsTheOpenDocumentWhenOneSharesTheOutercode()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                SQLiteTransport transport = StartLocalStorageExchange();
                // Documents 10 and 11 share outercode D1, with idStatus 1 and 3; only 10 is
                // expected back.
                new SQLiteCommand("INSERT INTO DocJournal (id, idStatus, idOperation) VALUES (10, 1, 5), (11, 3, 5);" +
                    "INSERT INTO refOutercodes (id, idItem, outercode, TableName) VALUES (1, 10, 'D1', 'DocJournal'), (2, 11, 'D1', 'DocJournal')",
                    ((SqliteCommands)transport.DataBase.DbCommands).ConnectionToLocal).ExecuteNonQuery();
                // The search values go in as a one-column table named after SearchCol.
                var search = new DataTable();
                search.Columns.Add("outercode", typeof(string));
                search.Rows.Add("D1");
                var found = (DataTable)Send("RequestSQLValue", true, "TableName", "DocJournal", "SearchCol", "outercode",
                    "ResCol", "id", "SearchValue", search);
                Assert.Equal(new[] { "10" }, found.Rows.Cast<DataRow>().Select(r => r["id"].ToString()));
            });
        }

        [SqliteFact]
        public void CompositeKeyWriteWithoutAGivenKeyUpdatesTheRowOfTheSchemesKey()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                SQLiteTransport transport = StartLocalStorageExchange();
                var db = (DataBase)transport.DataBase;
                new SQLiteCommand("INSERT INTO rgLastPrintDocNum (CodeKey, idFirm, idRoute, ReplicationVerstamp) VALUES ('Invoice', 1, 5, 1)",
                    db.DbCommands.ConnectionToLocal).ExecuteNonQuery();
                DataTable scheme = db.DbSchema.Tables["rgLastPrintDocNum"];
                // Both tables are empty clones of the scheme, so Rows.Add fills their values in
                // the scheme's column order.
                DataTable existing = scheme.Clone(), rows = scheme.Clone();
                existing.Rows.Add("Invoice", 1L, 5L, 1L);
                rows.Rows.Add("Invoice", 1L, 5L, 2L);
                // The view of the existing row is sorted by the scheme's primary key columns,
                // joined with commas.
                Assert.True(db.DbCommands.UpdateDataForCompositeKey(rows, new DataView(existing, null, string.Join(",", scheme.PrimaryKey.Select(c => c.ColumnName)), DataViewRowState.CurrentRows), scheme, false));
                // A single "2" shows the row was updated in place; an added row would give two
                // values.
                Assert.Equal("2", new SQLiteCommand("SELECT group_concat(ReplicationVerstamp) FROM rgLastPrintDocNum", db.DbCommands.ConnectionToLocal).ExecuteScalar());
            });
        }

        private static void Execute(string db, string sql)
        {
            // Each call opens and closes its own connection to the given file.
            using (var conn = new SQLiteConnection("Data Source=" + db))
            {
                conn.Open();
                new SQLiteCommand(sql, conn).ExecuteNonQuery();
            }
        }

        private static string LogText()
        {
            LogAdapter.Instance.Dispose();
            return string.Concat(Directory.GetFiles(Dir("Logs"), "*.log").Select(File.ReadAllText));
        }

        [SqliteFact]
        public void MtLicenceRefusesADatabaseWithoutCompanyIdAndANewClientWithoutRouteKey()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                LoadTransport();
                string mt = Directory.CreateDirectory(Dir("client")).FullName, db = Path.Combine(mt, "stmobile.db3");
                File.Copy(Path.Combine(Dir("MT"), "MT_Protocols", "template_FullSend.db3"), db);
                // A copy of the full-send template, still without a CompanyID constant, is
                // refused.
                Assert.Equal(false, Send("RequestCheckMtLicense", mt));

                // With CompanyID and a runCoreVersion setting added, it is still refused; by the
                // test's name, this is the case of a new client without a route key.
                Execute(db, "INSERT INTO Consts (id, CodeKey, Value) VALUES (1, 'CompanyID', 'ACME');" +
                            "INSERT INTO Settings (id, CodeKey, Value) VALUES (2, 'runCoreVersion', 'core-3.0.20')");
                Assert.Equal(false, Send("RequestCheckMtLicense", mt));

                string log = LogText();
                // Both refusals must have left their resource texts in the log.
                Assert.Contains(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorCompanyIdMiss"), log);
                Assert.Contains(ResourcesManager.Instance().GetMember("obmetro_SQLiteTransport", "ErrorLicenseKeyMiss"), log);
            });
        }

        [SqliteFact]
        public void ConfigFormShowsTheSettingsAndSavesThemToTheMtConfigFile()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                SQLiteTransport transport = LoadTransport();
                // Configure(null) returns the form's type, which is created with the transport as
                // its constructor argument.
                using (var form = (Form)Activator.CreateInstance((Type)transport.Configure(null), transport))
                {
                    form.Show();
                    // Lets the shown form handle its pending messages before its controls are
                    // inspected.
                    Application.DoEvents();
                    // Single requires exactly one PropertyGrid among the children of the form's
                    // top-level controls, and that grid must have an object selected.
                    Assert.NotNull(form.Controls.OfType<Control>().SelectMany(c => c.Controls.OfType<PropertyGrid>()).Single().SelectedObject);
                    var settings = (IFormUpdate)form;
                    // Changes are flagged first; then SaveChanges must succeed and the MT config
                    // file must exist.
                    settings.ChangedSettings = true;
                    Assert.True(settings.SaveChanges());
                }
                Assert.True(File.Exists(Path.Combine(Dir("MT"), "obmetro_SQLiteTransport.dll.config")));
            });
        }
    }
}
