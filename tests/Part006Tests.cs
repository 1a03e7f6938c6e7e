/*
 * Tests the mapping plugin through the host's publisher: Start configures the sync transport for
 * node 5 and loads it, loads the mapping plugin, sends both their setup messages, then fetches the
 * protocol's schema as DataSets. Send addresses a SubjectState from BusinessLayer to a named
 * plugin, and Load creates plugins from the configured entries with PluginFactory and initialises
 * them with the shared host. Start sets _host, which Send and Load both use, so each test calls
 * Start first. One test checks the order SortData gives. The other maps protocol SKUs to MT goods,
 * using ids from the SQLite transport, and maps them back.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using OBMETRO.CyroBex.Realization;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The mapping plugin (006) as the engine (004) loads and drives it in an exchange of the
    /// accounting system with an MT (protocol 3.0.1): made by the plugin factory from
    /// cyroBex.dll.config beside the sync transport (012, the protocol's schema) and the SQLite
    /// transport (010, the MT's tables and ids), all on the engine's publisher.
    /// </summary>
    public class Part006Tests
    {
        /// <summary>
        /// Set by each Start and used by Send and Load.
        /// </summary>
        private static IHostEnviroment _host;

        private static string Dir(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        /// <summary>
        /// The attributes alternate between name and value: Send("x", "A", 1, "B", 2) sets A to 1
        /// and B to 2. An odd count reads past the end of the array and throws.
        /// </summary>
        private static object Send(string dst, params object[] attributes)
        {
            var state = new SubjectState();
            state.SetAttribute("SrcName", "BusinessLayer");
            state.SetAttribute("DstName", dst);
            for (int i = 0; i < attributes.Length; i += 2)
                state.SetAttribute((string)attributes[i], attributes[i + 1]);
            return _host.publisher.GetResult(state);
        }

        private static IPlugin Load(string name, bool dataLayer)
        {
            // Looks the plugin up by name in the data-layer or business-layer list of the config;
            // First throws when the name is absent.
            PluginElement element = (dataLayer ? CyroBexDllConfig.Instance(null).DataLayerPlugins : CyroBexDllConfig.Instance(null).BusinessLayerPlugins)
                .First(p => p.Name == name);
            var plugin = (IPlugin)PluginFactory.GetUniqueInstance().CreatePlugin(element.Type, element.Path);
            // Init with the shared host comes before any message is sent to the plugin.
            plugin.Init(_host);
            return plugin;
        }

        // The sync transport of node 5 on protocol 3.0.1 and the mapping plugin told the protocol;
        // returns the protocol's business objects (their DataSets) as the engine asks for them.
        private static ArrayList Start(out IMappingPlugin mapping)
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            _host = new HostEnviroment();
            // The settings for node "5" in SynchronizationMT mode, with the exchange path,
            // protocol and format, are filled in before the transport is loaded.
            var settings = Settings.Instance<SyncTransportSettings>("5", DEMode.SynchronizationMT);
            settings.Path = Directory.CreateDirectory(Dir("exchange")).FullName;
            settings.ProtocolVersion = SyncProtocolVersion.Version_3_0_1;
            settings.DataFormat = SyncDataFormat.XML;
            Load("Sync transport", true);
            Send("obmetro_SyncTransport", "SetContextNodeId", "5", "SetContextNodeSettings", "", "CheckSyncDirectory", true, "DEMode", DEMode.SynchronizationMT);
            mapping = (IMappingPlugin)Load("Mapping plugin", false);
            // The mapping plugin learns the protocol version before the transport switches to
            // schema mode and returns its DataSets.
            Send("obmetro_MappingPlugin", "ProtocolVersion", SyncProtocolVersion.Version_3_0_1);
            Send("obmetro_SyncTransport", "SetSyncMode", SyncMode.Schema);
            return (ArrayList)Send("obmetro_SyncTransport", "RequestDSCollection", true);
        }

        /// <summary>
        /// Rules are kept in the order of the names given, each with an empty ObmetroObjects.
        /// </summary>
        private static BusinessObjectCollection Rules(params string[] names)
        {
            var rules = new BusinessObjectCollection();
            foreach (string name in names)
                rules.Add(new BusinessObject { Name = name, Objects = new ObmetroObjects() });
            return rules;
        }

        /// <summary>
        /// Column names and values alternate as in Send, and the row is appended to the table.
        /// </summary>
        private static void Add(DataTable table, params object[] values)
        {
            DataRow row = table.NewRow();
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            table.Rows.Add(row);
        }

        [Fact]
        public void SortDataOrdersTheBusinessObjectsByTheRulesAndNamesTheirMainTable()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                IMappingPlugin mapping;
                ArrayList schema = Start(out mapping);

                var sorted = ((ArrayList)mapping.SortData(schema, Rules("SKUs", "currencies"), MappingMode.ExternalToInternal)).Cast<DataSet>().ToList();

                // SortData follows the rule order and marks each DataSet with its main table in
                // ExtendedProperties.
                Assert.Equal(new[] { "SKUs", "currencies" }, sorted.Select(d => d.DataSetName));
                Assert.Equal(new[] { "refgoods", "refcurrencies" }, sorted.Select(d => d.ExtendedProperties["MainTable"]));
            });
        }

        [SqliteFact]
        public void SkusOfTheProtocolBecomeMtGoodsWithIdsFromTheSqliteTransportAndGoBack()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                IMappingPlugin mapping;
                ArrayList schema = Start(out mapping);
                // Picks the route whose folder holds the LocalStorage.db3 written below.
                ObmetroHelper.ContextString = "route1";
                Load("SQLite transport", true);
                Send("obmetro_SQLiteTransport", "SetVersionProtocol", "3.0.40", "OutPath", Dir("out"), "IsPackageMode", false,
                    "DataMode", SqliteTransferMode.AccountSystem_To_LocalStorage);
                // The unit U1 came to the MT before, under id 77. The transport reads the route's
                // storage into memory when the exchange starts, so it is written in between two starts.
                using (var conn = new SQLiteConnection("Data Source=" + Path.Combine(Dir("MT"), "MT_Protocols", "route1", "LocalStorage.db3")))
                {
                    conn.Open();
                    new SQLiteCommand("INSERT INTO refOutercodes (id, idItem, outercode, TableName) VALUES (1, 77, 'U1', 'refUnits')", conn).ExecuteNonQuery();
                }
                Send("obmetro_SQLiteTransport", "SetVersionProtocol", "3.0.40", "OutPath", Dir("out"), "IsPackageMode", false,
                    "DataMode", SqliteTransferMode.AccountSystem_To_LocalStorage);
                // The application side's tables become the destination that TransformData fills.
                var app = (DataSet)Send("obmetro_SQLiteTransport", "RequestAllTables", true);
                DataSet skus = ((ArrayList)mapping.SortData(schema, Rules("SKUs"), MappingMode.ExternalToInternal)).Cast<DataSet>().Single();
                // SKU_Id 0 links the SKU to its units entry, and units_Id 0 links that entry to
                // unit U1.
                Add(skus.Tables["SKUs_SKU"], "code", "A1", "name", "Чай", "baseunitcode", "U1", "SKU_Id", 0L);
                Add(skus.Tables["SKUs_units"], "SKU_Id", 0L, "units_Id", 0L);
                Add(skus.Tables["SKUs_unit"], "code", "U1", "rate", "1", "units_Id", 0L);
                mapping.SetDstDataSet(app);

                var mt = (DataSet)mapping.TransformData(skus, MappingMode.ExternalToInternal);

                DataRow goods = mt.Tables["refGoods"].Rows.Cast<DataRow>().Single();
                Assert.Equal("A1", goods["outercode"]);
                Assert.Equal("Чай", goods["Name"]);
                // U1 maps to 77 through the refOutercodes row, giving both the base unit and the
                // unit row's idUnit.
                Assert.Equal(77L, goods["idBaseUnit"]);
                // The new goods row gets a positive id from the transport, and its unit row points
                // back at it.
                Assert.True((long)goods["id"] > 0);
                DataRow unit = mt.Tables["refGoodsUnits"].Rows.Cast<DataRow>().Single();
                Assert.Equal(goods["id"], unit["idGoods"]);
                Assert.Equal(77L, unit["idUnit"]);

                // The reverse mapping must turn idUnit 77 back into the code U1.
                var back = (DataSet)mapping.TransformData(mt, MappingMode.InternalToExternal);

                DataRow sku = back.Tables["SKUs_SKU"].Rows.Cast<DataRow>().Single();
                Assert.Equal("A1", sku["code"]);
                Assert.Equal("U1", sku["baseunitcode"]);
            });
        }
    }
}
