/*
 * Loads the sync transport as the engine does, drives it with SubjectState messages on the host's
 * publisher, and checks the DataSets it returns and the files and file logs it writes. Open fills
 * in a node's transport settings, creates the plugin listed in cyroBex.dll.config, gives it a new
 * host and sends the context messages. Send, Schema and Import all use the host that Open stored
 * last. Objects' DataSets come from the transport's schema, data or confirmations are exchanged
 * after a SetSyncMode, and SyncReset closes the session. DataLayer answers the transport's table
 * questions on the shared publisher from in-memory tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using OBMETRO.CyroBex.Realization;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SyncTransport.Realization;
using SharedInterfaces.Realization;
using Xunit;

namespace Tests
{
    // The sync transport (012) as the engine (004) loads and drives it: created by the engine's
    // PluginFactory from cyroBex.dll.config, hosted on the engine's publisher and told what to do
    // by messages. Each test runs in its own copy of bin/ (which holds Synchronization/Config) as
    // the current directory, with the exchange folder inside it.
    public class Part012Tests
    {
        /// <summary>
        /// Set by each Open and used by every Send, so messages go to the transport opened last;
        /// opening a second node sends all later messages to it.
        /// </summary>
        private static IHostEnviroment _host;

        private static string Dir(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        private static object Send(params object[] attributes)
        {
            // Source and destination name the message's sender and the transport plugin it is for.
            var state = new SubjectState();
            state.SetAttribute("SrcName", "BusinessLayer");
            state.SetAttribute("DstName", "obmetro_SyncTransport");
            // Arguments come in name/value pairs, e.g. ("GroupName", "references") sets GroupName;
            // an odd count throws on the missing value, and a name that is not a string throws on
            // the cast.
            for (int i = 0; i < attributes.Length; i += 2)
                state.SetAttribute((string)attributes[i], attributes[i + 1]);
            // GetResult gives the answer to the message; for RequestDSCollection it is an
            // ArrayList of DataSets, and for the other messages the tests ignore it.
            return _host.publisher.GetResult(state);
        }

        // Loads the transport and points it at node's exchange folder; returns that folder.
        private static string Open(out ITransport transport, string node, SyncProtocolVersion version, SyncDataFormat format,
            DEMode mode = DEMode.Synchronization)
        {
            // The working directory becomes the base directory, which holds
            // Synchronization/Config, before any settings are read.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Each node gets its own exchange folder, e.g. node "7" uses exchange7.
            string exchange = Dir("exchange" + node);
            Directory.CreateDirectory(exchange);
            // The node's settings for the mode are filled in before the plugin is created and
            // given its context.
            var settings = Settings.Instance<SyncTransportSettings>(node, mode);
            settings.Path = exchange;
            settings.ProtocolVersion = version;
            settings.DataFormat = format;
            settings.SyncOutputMode = SyncOutputMode.TransportMode;
            // First throws unless cyroBex.dll.config lists a data-layer plugin named Sync
            // transport.
            PluginElement plugin = CyroBexDllConfig.Instance(null).DataLayerPlugins.First(p => p.Name == "Sync transport");
            transport = (ITransport)PluginFactory.GetUniqueInstance().CreatePlugin(plugin.Type, plugin.Path);
            _host = new HostEnviroment();
            ((IPlugin)transport).Init(_host);
            // Context messages in one state: node id, empty node settings, the directory check and
            // the mode.
            Send("SetContextNodeId", node, "SetContextNodeSettings", "", "CheckSyncDirectory", true, "DEMode", mode);
            return exchange;
        }

        // The business object's DataSet from the transport's schema, as the engine asks for it.
        private static DataSet Schema(string name)
        {
            // Schema mode is set first; RequestDSCollection then returns every object's DataSet,
            // and First throws if name is not among them.
            Send("SetSyncMode", SyncMode.Schema);
            var schema = (ArrayList)Send("RequestDSCollection", true);
            DataSet data = schema.Cast<DataSet>().First(ds => ds.DataSetName == name);
            // Each fetched DataSet gets a new Group under GroupReplRule before it is used.
            data.ExtendedProperties["GroupReplRule"] = new Group();
            return data;
        }

        private static DataSet Import(ITransport transport, string objectName)
        {
            DataSet data = Schema(objectName);
            // The group name comes from the SyncGroup the transport attached to the DataSet in its
            // schema; a data session is opened for that group.
            Send("SetSyncMode", SyncMode.Data, "DataSession", true, "GroupName", ((SyncGroup)data.ExtendedProperties["SyncGroup"]).Name);
            // The first GetData returns the whole object, the second must return null because
            // nothing is left to read, and SyncReset then ends the session before callers check
            // the file log.
            var read = (DataSet)transport.GetData(new ArrayList { data });
            Assert.Null(transport.GetData(new ArrayList { data }));
            Send("SyncReset", true);
            return read;
        }

        private static string[] Column(DataTable table, string column)
        {
            // Values are turned into text, so DBNull gives an empty string.
            return table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        private static XmlDocument Load(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        [Fact]
        public void ImportReadsAGroupsXmlFileAndTxtFileIntoDataSets()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                // A client's document file, registered in the file log as the scheduler does.
                ITransport transport;
                // Node 7 reads XML in InitialImport mode.
                string xml = Open(out transport, "7", SyncProtocolVersion.Version_1_2_1, SyncDataFormat.XML, DEMode.InitialImport);
                // The file name is documents plus the current time to the second, and the log
                // entry inserted below uses the same name.
                string name = "documents" + DateTime.Now.ToString("yyyyMMddHHmmss");
                Directory.CreateDirectory(Path.Combine(xml, "client"));
                File.WriteAllText(Path.Combine(xml, "client", name + ".xml"),
                    "<documents><audit><audit><outercode>AUD-1</outercode><date>01.02.2024</date></audit>" +
                    "<audit><outercode>AUD-2</outercode><date>02.02.2024</date></audit></audit></documents>");
                // The file log gets its sections first, then an entry for the file under client.
                FilelogHelper.Touch(xml, "filelog.xml", "fileslog", "chicago", "client");
                FilelogHelper.Insert(xml, "filelog.xml", name, "client");
                DataSet read = Import(transport, "audit");
                // The nested audit elements become the audit_audit table, with both codes in file
                // order.
                Assert.Equal(new[] { "AUD-1", "AUD-2" }, Column(read.Tables["audit_audit"], "outercode"));
                // After the read, the file's log entry has status true.
                Assert.Equal("true", Load(Path.Combine(xml, "filelog.xml")).SelectSingleNode("/fileslog/client/" + name).Attributes["status"].Value);

                // Node 8 reads TXT in the default Synchronization mode; this Open replaces _host,
                // so later messages go to this transport.
                string txt = Open(out transport, "8", SyncProtocolVersion.Version_1_2_1, SyncDataFormat.TXT);
                Directory.CreateDirectory(Path.Combine(txt, "client"));
                // A header line naming the fields, then one semicolon-separated row.
                File.WriteAllLines(Path.Combine(txt, "client", "reservedrests.txt"),
                    new[] { "storecode;skucode;quantity", "S2;C;3" });
                read = Import(transport, "reservedrests");
                Assert.Equal(new[] { "3" }, Column(read.Tables["reservedrests_SKU"], "quantity"));
            });
        }

        // The destination's tables, answering the transport's questions about them as the data
        // layer does.
        private class DataLayer : IObserver
        {
            /// <summary>
            /// Keyed by the table names the transport asks about; a name missing from it throws in
            /// Update.
            /// </summary>
            public readonly Dictionary<string, DataTable> Tables = new Dictionary<string, DataTable>();

            public void Update()
            {
                // Reads the publisher's current message and answers only the first request
                // attribute found, checked in this order; any other message gets no answer.
                ISubjectState state = ObmetroPublisher.Instance.GetState();
                var name = state.GetAttribute("TableName") as string;
                if (state.GetAttribute("RequestIfTableHasColumn") != null)
                    ObmetroPublisher.Instance.ResponseMessage(Tables[name].Columns.Contains((string)state.GetAttribute("ColumnName")));
                else if (state.GetAttribute("RequestTable") != null)
                    ObmetroPublisher.Instance.ResponseMessage(Tables[name].DefaultView.ToTable(false, (string[])state.GetAttribute("Columns")));
                else if (state.GetAttribute("RequestTableSearch") != null)
                    ObmetroPublisher.Instance.ResponseMessage(Tables[name]);
                else if (state.GetAttribute("PDARouteCode") != null)
                    ObmetroPublisher.Instance.ResponseMessage(new DataTable());
                else if (state.GetAttribute("RequestOutercodeLength") != null)
                    ObmetroPublisher.Instance.ResponseMessage(20);
            }
        }

        // Imports the client's classifiers as new objects of a main table already holding table's
        // rows; returns the codes of each package read.
        private static List<string[]> ImportNewClassifiers(DataTable table, params string[] codes)
        {
            ITransport transport;
            // The same node 7 InitialImport setup as the XML import test.
            string xml = Open(out transport, "7", SyncProtocolVersion.Version_1_2_1, SyncDataFormat.XML, DEMode.InitialImport);
            // The existing rows are offered as refClassifiers; the observer stays attached to the
            // shared publisher.
            ObmetroPublisher.Instance.Attach(new DataLayer { Tables = { { "refClassifiers", table } } });
            // Each code becomes a classifier whose name is the code itself, e.g. C1 gives
            // <code>C1</code><name>C1</name>.
            File.WriteAllText(Path.Combine(xml, "references.xml"), "<references><classifiers>" +
                string.Concat(codes.Select(c => "<classifier><code>" + c + "</code><name>" + c + "</name></classifier>")) + "</classifiers></references>");
            DataSet data = Schema("classifiers");
            // Create together with MainTable asks for new objects only, checked against
            // refClassifiers.
            data.ExtendedProperties["Action"] = ObmetroObjectAction.Create;
            data.ExtendedProperties["MainTable"] = "refClassifiers";
            Send("SetSyncMode", SyncMode.Data, "DataSession", true, "GroupName", "references");
            var packages = new List<string[]>();
            DataSet read;
            // GetData is called until it returns null; each non-null DataSet is one package, and
            // its classifier codes are kept in order.
            while ((read = (DataSet)transport.GetData(new ArrayList { data })) != null)
                packages.Add(Column(read.Tables["classifiers_classifier"], "code"));
            return packages;
        }

        [Fact]
        public void NewObjectsSkipTheCodesOfAMainTableWithoutNames()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                var table = new DataTable();
                table.Columns.Add("outercode");
                table.Rows.Add("C1");
                // C1 is already in the main table, so the only package holds C2, even though the
                // table has no name column.
                Assert.Equal(new[] { "C2" }, ImportNewClassifiers(table, "C1", "C2").Single());
            });
        }

        [Fact]
        public void LaterPackagesOfNewObjectsSkipTheCodesReadBeforeAndKeepPlaceholders()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                var table = new DataTable();
                table.Columns.Add("outercode");
                table.Columns.Add("name");
                // W's row has WaitNameRow as its name.
                table.Rows.Add("W", ObmetroDataHelper.WaitNameRow);
                string[] first = Enumerable.Range(0, 10).Select(i => "N" + i).ToArray();
                // Twelve codes: N0 to N9, then W and a second N0.
                List<string[]> packages = ImportNewClassifiers(table, first.Concat(new[] { "W", "N0" }).ToArray());
                // The expected split: N0 to N9 in the first package, then only W, because the
                // repeated N0 was read before and W's row has only the WaitNameRow name.
                Assert.Equal(new[] { first, new[] { "W" } }, packages);
            });
        }

        [Fact]
        public void BonusExportKeepsAMechanicsIdWithoutAReferenceRow()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                string rules = Dir(Path.Combine("Synchronization", "Config", "SyncProtocolRules_1_2_1.xml"));
                // A bonuses object with six 20-character fields is added to the rules just before
                // the audit object.
                File.WriteAllText(rules, File.ReadAllText(rules).Replace("<SyncObject Name=\"audit\"",
                    "<SyncObject Name=\"bonuses\"><SyncTable XMLName=\"bonus\" TXTName=\"bonuses\"><Fields>" +
                    string.Concat(new[] { "outercode", "innercode", "promocode", "promoname", "promodescription", "promomechanicsname" }
                        .Select(f => "<Field XMLName=\"" + f + "\" TXTName=\"" + f + "\" TXTLength=\"20\" />")) +
                    "</Fields><SyncTables /></SyncTable></SyncObject><SyncObject Name=\"audit\""));
                ITransport transport;
                string exchange = Open(out transport, "7", SyncProtocolVersion.Version_1_2_1, SyncDataFormat.XML);
                var layer = new DataLayer();
                layer.Tables["refPromo"] = new DataTable();
                // Promo 1 has the code P1; refPromoMechanics has columns but no rows.
                layer.Tables["refPromo"].Columns.AddRange(new[] { new DataColumn("id"), new DataColumn("name"), new DataColumn("description"), new DataColumn("code") });
                layer.Tables["refPromo"].Rows.Add("1", "Spring", "Two for one", "P1");
                layer.Tables["refPromoMechanics"] = new DataTable();
                layer.Tables["refPromoMechanics"].Columns.AddRange(new[] { new DataColumn("id"), new DataColumn("name") });
                ObmetroPublisher.Instance.Attach(layer);

                DataSet bonuses = Schema("bonuses");
                // Promo id 1 and mechanics id 9, with promoname and promodescription left null.
                bonuses.Tables[0].Rows.Add("B1", "10", "1", null, null, "9");
                Send("SetSyncMode", SyncMode.Data);
                Assert.True(transport.SendData(bonuses));
                Send("SyncReset", true);
                XmlDocument file = Load(Directory.GetFiles(Path.Combine(exchange, "chicago"), "documents*.xml").Single());
                // Promo 1 is written as its code P1, while mechanics 9, which has no
                // refPromoMechanics row, is written as 9.
                Assert.Equal("P1 9", file.SelectSingleNode("//bonus/promocode").InnerText + " " + file.SelectSingleNode("//bonus/promomechanicsname").InnerText);
            });
        }

        [Fact]
        public void SkusOfAProtocolWithoutPricesAreReadWithTheirCodedUnits()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                string rules = Dir(Path.Combine("Synchronization", "Config", "SyncProtocolRules_1_2_1.xml"));
                XmlDocument doc = Load(rules);
                // The prices table is removed from the SKUs object, and the rules are saved before
                // the transport loads them.
                XmlNode prices = doc.SelectSingleNode("//SyncObject[@Name='SKUs']//SyncTable[@XMLName='prices']");
                prices.ParentNode.RemoveChild(prices);
                doc.Save(rules);
                ITransport transport;
                string xml = Open(out transport, "7", SyncProtocolVersion.Version_1_2_1, SyncDataFormat.XML, DEMode.InitialImport);
                // The outercode table starts empty.
                ObmetroPublisher.Instance.Attach(new DataLayer { Tables = { { "refOutercodes", new DataTable() } } });
                File.WriteAllText(Path.Combine(xml, "references.xml"), "<references><SKUs><SKU><code>S1</code><name>Tea</name><baseunitcode>pc</baseunitcode>" +
                    "<units><unit><code>pc</code><rate>1</rate></unit><unit><code></code><rate>6</rate></unit></units></SKU></SKUs></references>");
                DataSet read = Import(transport, "SKUs");
                // Of the two units, only the one with a code comes back.
                Assert.Equal(new[] { "pc" }, Column(read.Tables["SKUs_unit"], "code"));
            });
        }

        [Fact]
        public void SyncResetSavesTheGroupsLastDateAndDbts()
        {
            // Two steps share the folder; the second reads the settings the first one wrote.
            string folder = TestHost.NewProgramFolder();
            TestHost.Run(folder, () =>
            {
                ITransport transport;
                Open(out transport, "7", SyncProtocolVersion.Version_1_2_1, SyncDataFormat.XML);
                // SyncReset carries the registers group's last date and its new DBTS.
                Send("SyncReset", true, "LastDate", new Dictionary<string, DateTime> { { "registers", new DateTime(2024, 1, 2) } },
                    "NewLastDBTS", "0x1F", "GroupName", "registers");
            });
            TestHost.Run(folder, () =>
            {
                var settings = Settings.Instance<SyncTransportSettings>("7");
                // The node 7 settings read in the new step hold both values.
                Assert.Equal(new DateTime(2024, 1, 2), settings.LastToDateTime["registers"]);
                Assert.Equal("0x1F", settings.LastDBTS["registers"]);
            });
        }

        [Fact]
        public void ExportWritesTheGroupsXmlAndTxtFilesAndTheirFileLogEntries()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                // XML on node 7 and TXT on node 8, each with its own exchange folder.
                foreach (SyncDataFormat format in new[] { SyncDataFormat.XML, SyncDataFormat.TXT })
                {
                    ITransport transport;
                    string exchange = Open(out transport, format == SyncDataFormat.XML ? "7" : "8", SyncProtocolVersion.Version_1_2_1, format);
                    DataSet audit = Schema("audit");
                    // Four audit values, in the table's column order.
                    audit.Tables["audit_audit"].Rows.Add("AUD-1", "01.02.2024", "BP1", "checked");
                    Send("SetSyncMode", SyncMode.Data);
                    Assert.True(transport.SendData(audit));
                    Send("SyncReset", true);

                    string chicago = Path.Combine(exchange, "chicago");
                    if (format == SyncDataFormat.XML)
                    {
                        string file = Directory.GetFiles(chicago, "documents*.xml").Single();
                        Assert.Equal("AUD-1", Load(file).SelectSingleNode("/documents/audit/audit/outercode").InnerText);
                        XmlNode entry = Load(Path.Combine(exchange, "filelog.xml")).SelectSingleNode("/fileslog/chicago/" + Path.GetFileNameWithoutExtension(file));
                        // A newly written export is logged with status false.
                        Assert.Equal("false", entry.Attributes["status"].Value);
                    }
                    else
                    {
                        // The TXT export writes a documents* folder of per-table txt files.
                        string folder = Directory.GetDirectories(chicago, "documents*").Single();
                        Assert.Contains("AUD-1", File.ReadAllText(Path.Combine(folder, "audit.txt")));
                        // FileLog.txt gets a line of the form CHICAGO;<folder name>;False.
                        Assert.Contains("CHICAGO;" + Path.GetFileName(folder) + ";False", File.ReadAllLines(Path.Combine(exchange, "FileLog.txt")));
                    }
                }
            });
        }

        [Fact]
        public void TxtExportKeepsEveryRowWhenAnotherObjectOfTheGroupComesBetween()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                ITransport transport;
                string exchange = Open(out transport, "8", SyncProtocolVersion.Version_1_2_1, SyncDataFormat.TXT);
                // photoreports comes between AUD-2 and AUD-3 in one session, and there is no
                // SyncReset until all four have been sent.
                foreach (string code in new[] { "AUD-1", "AUD-2", "PH-1", "AUD-3" })
                {
                    DataSet data = Schema(code.StartsWith("PH") ? "photoreports" : "audit");
                    data.Tables[0].Rows.Add(code, "01.02.2024");
                    Send("SetSyncMode", SyncMode.Data);
                    Assert.True(transport.SendData(data));
                }
                Send("SyncReset", true);

                string folder = Directory.GetDirectories(Path.Combine(exchange, "chicago"), "documents*").Single();
                // Only lines starting with AUD are compared, by their first field, so audit.txt
                // must hold all three codes in order.
                Assert.Equal(new[] { "AUD-1", "AUD-2", "AUD-3" }, File.ReadAllLines(Path.Combine(folder, "audit.txt"))
                    .Where(l => l.StartsWith("AUD")).Select(l => l.Split(';')[0]));
            });
        }

        [Fact]
        public void ConfirmationIsWrittenAndReadBackWhileItIsPending()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                ITransport transport;
                string exchange = Open(out transport, "7", SyncProtocolVersion.Version_1_2_1, SyncDataFormat.XML);
                Send("SetSyncMode", SyncMode.Schema);
                // The last DataSet of the collection is taken as the confirmations set.
                var confirmations = ((ArrayList)Send("RequestDSCollection", true)).Cast<DataSet>().Last();
                // A row with the values 12 and AUD-1 in the set's audit table.
                confirmations.Tables["audit"].Rows.Add("12", "AUD-1");
                Send("SetSyncMode", SyncMode.Confirmation);
                // Sent in Confirmation mode, it is written to the confirmation folder.
                Assert.True(transport.SendData(confirmations));
                Send("SyncReset", true);

                // The client side hands the confirmation back as the scheduler does.
                string name = Path.GetFileNameWithoutExtension(Directory.GetFiles(Path.Combine(exchange, "confirmation")).Single());
                // The written file's name is logged under confirmations in confirmationslog.xml.
                FilelogHelper.Insert(exchange, "confirmationslog.xml", name, "confirmations");
                // GetData with null reads the pending confirmation back; chicagocode 12 shows that
                // it is the one that was sent.
                var read = (DataSet)transport.GetData(null);
                Assert.Equal(new[] { "12" }, Column(read.Tables["audit"], "chicagocode"));
                // UpdateConfirmationLog with no exception closes the confirmation: GetData then
                // returns null, and the log entry reads status true.
                Send("UpdateConfirmationLog", true, "Exception", null);
                Assert.Null(transport.GetData(null));
                Assert.Equal("true", Load(Path.Combine(exchange, "confirmationslog.xml"))
                    .SelectSingleNode("/confirmationslog/confirmations/" + name).Attributes["status"].Value);
            });
        }

        [Fact]
        public void Protocol301ReadsAToMtPackageAndWritesAFromMtPackage()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                ITransport transport;
                // Node 5 uses protocol 3.0.1 in SynchronizationMT mode, with its files in a
                // subfolder named after the node.
                string exchange = Open(out transport, "5", SyncProtocolVersion.Version_3_0_1, SyncDataFormat.XML, DEMode.SynchronizationMT);
                string node = Path.Combine(exchange, "5");
                string package = Path.Combine(node, "ToMT", "Data20240101120000");
                Directory.CreateDirectory(package);
                File.WriteAllText(Path.Combine(package, "registers.xml"),
                    "<registers><reservedrests><SKU><storecode>S1</storecode><skucode>A</skucode><quantity>5</quantity></SKU></reservedrests></registers>");
                // The log lists the ToMT package as not completed and has an empty FromMT section.
                File.WriteAllText(Path.Combine(node, "filelog.xml"),
                    "<fileslog><FromMT /><ToMT><Data20240101120000 completed=\"false\" /></ToMT></fileslog>");

                DataSet read = Import(transport, "reservedrests");
                Assert.Equal(new[] { "A" }, Column(read.Tables["reservedrests_SKU"], "skucode"));
                // UpdateFileLog names the file just read; after it, ToMT's entry reads completed
                // true.
                Send("UpdateFileLog", "registers.xml");

                DataSet rests = Schema("reservedrests");
                rests.Tables["reservedrests_SKU"].Rows.Add("S9", "Z", "1");
                Send("SetSyncMode", SyncMode.Data);
                Assert.True(transport.SendData(rests));
                Send("SyncReset", true);

                // The send creates exactly one Data* package under FromMT, and it is logged as
                // completed false.
                string sent = Directory.GetDirectories(Path.Combine(node, "FromMT"), "Data*").Single();
                Assert.Equal("Z", Load(Path.Combine(sent, "registers.xml")).SelectSingleNode("/registers/reservedrests/SKU/skucode").InnerText);
                XmlDocument log = Load(Path.Combine(node, "filelog.xml"));
                Assert.Equal("false", log.SelectSingleNode("/fileslog/FromMT/" + Path.GetFileName(sent)).Attributes["completed"].Value);
                Assert.Equal("true", log.SelectSingleNode("/fileslog/ToMT/Data20240101120000").Attributes["completed"].Value);
            });
        }

        [Fact]
        public void ConfigFormOpensForANodesSettingsAndSavesThem()
        {
            string folder = TestHost.NewProgramFolder();
            TestHost.Run(folder, () =>
            {
                ITransport transport;
                Open(out transport, "7", SyncProtocolVersion.Version_1_2_1, SyncDataFormat.XML);
                // Configure returns the form's type, not a form; the form is created with the
                // transport as its argument.
                var formType = (Type)((IPlugin)transport).Configure(null);
                using (var form = (ConfigForm)Activator.CreateInstance(formType, transport))
                {
                    // One distributor, id 7, as the form's data source.
                    form.LEDistrDataSource = new List<SyncDistributor> { new SyncDistributor(7, "Node 7") };
                    form.Show();
                    // DoEvents lets the shown form handle its pending messages before saving.
                    Application.DoEvents();
                    // FileMask is set on the node's settings, and SaveChanges must report success.
                    Settings.Instance<SyncTransportSettings>("7").FileMask = "*.zip";
                    Assert.True(form.SaveChanges());
                    form.Close();
                }
            });
            // A new step reads *.zip back, so SaveChanges stored the change.
            TestHost.Run(folder, () => Assert.Equal("*.zip", Settings.Instance<SyncTransportSettings>("7").FileMask));
        }
    }
}
