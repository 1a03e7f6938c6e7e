/*
 * Runs the client program in this process with command-line arguments and checks what each action
 * leaves on disk: SQLite package and store databases read through Column, XML file logs, log files
 * and STDBase tables. Sample builds a program folder from the example set. Multi-step tests pass
 * that same folder to several TestHost.Run calls, so the stores, packages and file logs one step
 * writes are the input of the next. Client puts the working directory back after every run, while
 * MtDatabase changes it before running its SQL. The last tests write STDBase files directly and
 * hold route R1's exchange mutex from another thread.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using ass_base;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The MT exchanges run as a user runs them: the client's Main in a copy of bin/ holding the
    /// sample exchange set of example/ (route R1 of company ACME), the engine loading the plugins
    /// that cyroBex.dll.config lists for the mode. Each step runs in its own application domain.
    /// </summary>
    public class Part011Tests
    {
        /// <summary>
        /// Resolves name against the current domain's base directory rather than the working
        /// directory, so results don't depend on what directory a client run left behind.
        /// </summary>
        private static string Dir(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        // A copy of bin/ (or the given one) with the sample set in it, as the README's first
        // commands make it.
        internal static string Sample(string folder = null)
        {
            // With no folder given, a fresh program folder comes from TestHost; a given folder
            // gets the sample files laid over what it already holds.
            folder = folder ?? TestHost.NewProgramFolder();
            string example = Path.Combine(TestHost.RootBin, "..", "example");
            foreach (string file in Directory.GetFiles(example, "*", SearchOption.AllDirectories))
            {
                // Every "bin" plus separator segment is removed from the path relative to
                // example/, so example/bin/Synchronization/Config/x.config lands at
                // folder/Synchronization/Config/x.config, beside the program's own files.
                string target = Path.Combine(folder, file.Substring(example.Length + 1).Replace("bin" + Path.DirectorySeparatorChar, ""));
                // File.Copy does not create missing directories, so each target's directory is
                // made first.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // Overwrite is on, so sample files replace same-named files already in the program
                // folder.
                File.Copy(file, target, true);
            }
            string config = Path.Combine(folder, "Synchronization", "Config", "obmetro_SyncTransport.dll.config");
            // Each EXCHANGE_FOLDER text in the copied transport config becomes the absolute
            // exchange subfolder of this program folder, so every test's exchange stays inside its
            // own copy.
            File.WriteAllText(config, File.ReadAllText(config).Replace("EXCHANGE_FOLDER", Path.Combine(folder, "exchange")));
            return folder;
        }

        // The sync settings that bin/ ships, with only the exchange folder's Path added (what the
        // installer and the MT wizard write into them).
        internal static void ShippedSyncSettings(string folder, string path)
        {
            // Relative path that is the same in the shipped bin/ and in the program folder.
            string config = Path.Combine("Synchronization", "Config", "obmetro_SyncTransport.dll.config");
            // The shipped config is read from RootBin and written over the folder's copy,
            // replacing what Sample wrote there, with one Path entry inserted before the closing
            // asmSettings tag; path goes in exactly as given.
            File.WriteAllText(Path.Combine(folder, config), File.ReadAllText(Path.Combine(TestHost.RootBin, config))
                .Replace("</asmSettings>", "<add key=\"Path\" value=\"" + path + "\" /></asmSettings>"));
        }

        private static int Client(params string[] args)
        {
            // ExecuteAssembly runs the client's Main on this thread in the current domain and
            // returns its exit code, which tests compare with 0 or an ObmetroErrorCode; the
            // working directory is put back in finally, even if Main throws.
            string cwd = Environment.CurrentDirectory;
            try
            {
                return AppDomain.CurrentDomain.ExecuteAssembly(Dir("obmetro_Client.exe"), args);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        // An MT database: a copy of the full MT schema, then the SQL (relative paths from the program folder).
        private static void MtDatabase(string folder, string sql)
        {
            // File.Copy without overwrite throws if the folder already holds stmobile.db3, so each
            // call needs a folder not used before in this program copy.
            Directory.CreateDirectory(Dir(folder));
            File.Copy(Dir("MT/MT_Protocols/template_FullSend.db3"), Dir(folder + "/stmobile.db3"));
            // The working directory is set before Execute and stays changed after it.
            Environment.CurrentDirectory = Dir("");
            Execute(Dir(folder + "/stmobile.db3"), sql);
        }

        private static void Execute(string db, string sql)
        {
            // Each call opens and disposes its own connection, so no handle stays open on a
            // database the client opens next.
            using (var conn = new SQLiteConnection("Data Source=" + db))
            {
                conn.Open();
                // The whole text goes to one command, so callers can pass several
                // semicolon-separated statements, as MtDatabase's callers do.
                new SQLiteCommand(sql, conn).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Loads the full result into a DataTable and returns the first column of every row in
        /// order; values keep the provider's types, so tests expect strings, longs or decimals per
        /// column, e.g. 25m and 40m for rgRests.Quantity.
        /// </summary>
        private static object[] Column(string db, string sql)
        {
            using (var conn = new SQLiteConnection("Data Source=" + db))
            {
                conn.Open();
                var table = new DataTable();
                table.Load(new SQLiteCommand(sql, conn).ExecuteReader());
                return table.Rows.Cast<DataRow>().Select(r => r[0]).ToArray();
            }
        }

        private static XmlDocument Xml(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        // The route's local store, as the README's update_mt_local_storage line makes it.
        private static void LocalStore()
        {
            // Uses the protocols' LocalStorage.db3 as the store of route R1; the copy has no
            // overwrite, so it throws if the route already has a store and runs once per program
            // folder.
            Directory.CreateDirectory(Dir("MT/MT_Protocols/R1"));
            File.Copy(Dir("MT/MT_Protocols/LocalStorage.db3"), Dir("MT/MT_Protocols/R1/LocalStorage.db3"));
        }

        private static void SendSample()
        {
            LocalStore();
            // Exit code 0 means success; the package's stmobile.db3 goes to mt-package, where
            // later steps read it through Dir.
            Assert.Equal(0, Client("-det=synchronizationmt", "-action=send", "-contextid=R1", "-outpath=" + Dir("mt-package")));
        }

        [SqliteFact]
        public void SendMakesTheRoutesMtPackageFromTheAccountingFiles()
        {
            string folder = Sample();
            // Replaces the sample's transport config with the shipped one plus a Path to this
            // folder's exchange, so the send finds the accounting files through the shipped
            // settings.
            ShippedSyncSettings(folder, Path.Combine(folder, "exchange"));
            TestHost.Run(folder, () =>
            {
                SendSample();
                string db = Dir("mt-package/stmobile.db3");
                // The package must hold route R1, the goods Кофе and Чай, and buyer ООО Ромашка,
                // reached from the buypoint Магазин у леса through idBuyer.
                Assert.Equal(new object[] { "R1" }, Column(db, "SELECT Code FROM refRoutes"));
                Assert.Equal(new object[] { "Кофе", "Чай" }, Column(db, "SELECT Name FROM refGoods ORDER BY Name"));
                Assert.Equal(new object[] { "ООО Ромашка" }, Column(db, "SELECT b.Name FROM refBuyPoints p JOIN refBuyers b ON b.id = p.idBuyer WHERE p.Name = 'Магазин у леса'"));
                // The send marks the ToMT package Data20240101120000 it read as completed in the
                // route's file log.
                Assert.Equal("true", Xml(Dir("exchange/R1/filelog.xml")).SelectSingleNode("/fileslog/ToMT/Data20240101120000/@completed").Value);
            });
        }

        [SqliteFact]
        public void FullSendGivesAPackageHoldingTheStoresRoutesGoodsBuyersAndBuypoints()
        {
            TestHost.Run(Sample(), () =>
            {
                LocalStore();
                Assert.Equal(0, Client("-det=synchronizationmt", "-action=full_send", "-contextid=R1", "-outpath=" + Dir("mt-full")));
                // The four counts are joined into one string, so "1 2 2 2" means one route, two
                // goods, two buyers and two buypoints in the full package.
                Assert.Equal(new object[] { "1 2 2 2" }, Column(Dir("mt-full/stmobile.db3"), "SELECT (SELECT COUNT(*) FROM refRoutes) || ' ' || " +
                    "(SELECT COUNT(*) FROM refGoods) || ' ' || (SELECT COUNT(*) FROM refBuyers) || ' ' || (SELECT COUNT(*) FROM refBuyPoints)"));
            });
        }

        [SqliteFact]
        public void MakeOnlyLeavesTheNewDataInTheStoreMarksTheFileLogAndWritesNoPackage()
        {
            TestHost.Run(Sample(), () =>
            {
                LocalStore();
                Assert.Equal(0, Client("-det=synchronizationmt", "-action=make_only", "-contextid=R1"));
                // make_only leaves the goods in the route's store itself.
                Assert.Equal(new object[] { "Кофе", "Чай" }, Column(Dir("MT/MT_Protocols/R1/LocalStorage.db3"), "SELECT Name FROM refGoods ORDER BY Name"));
                Assert.Equal("true", Xml(Dir("exchange/R1/filelog.xml")).SelectSingleNode("/fileslog/ToMT/Data20240101120000/@completed").Value);
                // Searches the whole program folder, so no stmobile.db3 may have been written
                // anywhere.
                Assert.Empty(Directory.GetFiles(Dir(""), "stmobile.db3", SearchOption.AllDirectories));
            });
        }

        [SqliteFact]
        public void SendFailLeavesCurrentVerstampSoTheNextSendCarriesTheSameRows()
        {
            string folder = Sample();
            // Each step is its own Run on the same folder, so the store and file log that one step
            // writes are read by the next.
            TestHost.Run(folder, SendSample);
            TestHost.Run(folder, () =>
            {
                Assert.Equal(0, Client("-det=synchronizationmt", "-action=send_fail", "-contextid=R1"));
                // After send_fail the store's CurrentVerstamp reads "0".
                Assert.Equal(new object[] { "0" }, Column(Dir("MT/MT_Protocols/R1/LocalStorage.db3"), "SELECT Value FROM Settings WHERE CodeKey = 'CurrentVerstamp'"));
            });
            TestHost.Run(folder, () =>
            {
                // A second send, to another outpath, must carry both goods rows again.
                Assert.Equal(0, Client("-det=synchronizationmt", "-action=send", "-contextid=R1", "-outpath=" + Dir("mt-package2")));
                Assert.Equal(new object[] { "Кофе", "Чай" }, Column(Dir("mt-package2/stmobile.db3"), "SELECT Name FROM refGoods ORDER BY Name"));
            });
        }

        // The routed get is the path the MT licence check doesn't guard: the client database is of a
        // 3.0.20 core without a route key, and its order still comes back.
        [SqliteFact]
        public void GetBringsTheOrderOfTheMtBackAsADocumentFileInTheFileLog()
        {
            string folder = Sample();
            TestHost.Run(folder, SendSample);
            // order.sql from the sample fills a fresh client database in mt-client, in its own
            // step before the get.
            TestHost.Run(folder, () => MtDatabase("mt-client", File.ReadAllText(Dir("order.sql"))));
            TestHost.Run(folder, () =>
            {
                Assert.Equal(0, Client("-det=synchronizationmt", "-action=get", "-contextid=R1", "-inpath=" + Dir("mt-client")));
                // Single requires the get to have written exactly one package folder under FromMT;
                // its name is then looked up in the file log.
                string package = Directory.GetDirectories(Dir("exchange/R1/FromMT")).Single();
                XmlNode order = Xml(Path.Combine(package, "documents.xml")).SelectSingleNode("/documents/preorders/preorder");
                Assert.Equal("BP1", order["buypointcode"].InnerText);
                // Item code and quantity are joined, so "G1 3" means SKU G1 with quantity 3.
                Assert.Equal("G1 3", order["item"]["SKUcode"].InnerText + " " + order["item"]["quantity"].InnerText);
                Assert.NotNull(Xml(Dir("exchange/R1/filelog.xml")).SelectSingleNode("/fileslog/FromMT/" + Path.GetFileName(package)));
            });
        }

        [SqliteFact]
        public void DirectGetFromA3020ClientWithoutRouteKeyIsRefusedByTheLicenceCheck()
        {
            TestHost.Run(Sample(), () =>
            {
                // A client database holding only the company id ACME and a runCoreVersion of
                // core-3.0.20, with no route key.
                MtDatabase("mt-client", "INSERT INTO Consts (id, CodeKey, Value) VALUES (1, 'CompanyID', 'ACME');" +
                                        "INSERT INTO Settings (id, CodeKey, Value) VALUES (2, 'runCoreVersion', 'core-3.0.20');");
                // No -contextid is given, which makes this the direct get; it must end with
                // FacadeInitError.
                Assert.Equal((int)ObmetroErrorCode.FacadeInitError, Client("-det=synchronizationmt", "-action=get", "-inpath=" + Dir("mt-client")));
                Thread.Sleep(1000);
                LogAdapter.Instance.Dispose();
                // The text of every .log file is joined, so the localized ErrorMtLicenseIncorrect
                // text of the cyroBex resources may sit in any of them.
                Assert.Contains(ResourcesManager.Instance().GetMember("cyroBex", "ErrorMtLicenseIncorrect"),
                    string.Concat(Directory.GetFiles(Dir("Logs"), "*.log").Select(File.ReadAllText)));
            });
        }

        // The legacy MT's files of the sample (mt2.xml), as the README's csharp line writes them.
        private static void Mt2Files()
        {
            // Each table read from mt2.xml becomes one STDBase file in mt2 named after the table,
            // TableName plus ".db".
            var mt2 = new DataSet();
            mt2.ReadXml(Dir("mt2.xml"));
            Directory.CreateDirectory(Dir("mt2"));
            foreach (DataTable table in mt2.Tables)
                new STDBase().PutTable(Dir("mt2/" + table.TableName + ".db"), table);
        }

        [SqliteFact]
        public void StdbSendMakesAnMt3DatabaseWithTheAnswersAndMessagesAndStdbGetWritesEachKindOfItsDocumentsAndJournalsAsStdbaseFiles()
        {
            TestHost.Run(Sample(), () =>
            {
                Mt2Files();
                // The stdb send reads the legacy files in mt2 and writes an MT3 database to mt3.
                Assert.Equal(0, Client("-det=synchronizationstdb", "-action=send", "-contextid=R1", "-inpath=" + Dir("mt2"), "-outpath=" + Dir("mt3")));
                Assert.Equal(new object[] { 25m, 40m }, Column(Dir("mt3/stmobile.db3"), "SELECT Quantity FROM rgRests ORDER BY Quantity"));
                Assert.Equal(new object[] { "1001 1" }, Column(Dir("mt3/stmobile.db3"), "SELECT id || ' ' || idState FROM DocJournal"));
                Assert.Equal(new object[] { "Акция на чай до пятницы" }, Column(Dir("mt3/stmobile.db3"), "SELECT Text FROM refMessages"));

                // One held document of each kind the get converts (some without a comment), two
                // agent events (one without a comment) and two GPS points.
                MtDatabase("mt3-client", "INSERT INTO DocJournal (id, idBuyPoint, OpDate, DateTimeStamp, PrintDocNum, Comment, idStatus, deleted) VALUES (11, 9 << 32, '2024-01-02', '2024-01-02', 15, '', 1, 0)," +
                    "(21, 9 << 32, '2024-01-02', '2024-01-02', 16, NULL, 1, 0), (31, 9 << 32, '2024-01-02', '2024-01-02', 17, NULL, 1, 0), (41, 9 << 32, '2024-01-02', '2024-01-02', 18, 'Сдача', 1, 0), (51, 9 << 32, '2024-01-02', '2024-01-02', 19, NULL, 1, 0);" +
                    "INSERT INTO dhPreOrder (id, DeliveryDate, idBuyer, idCounteragent, idPayType, idFirm, idStore, Amount) VALUES (11, '2024-01-03', 5 << 32, 0, 1, 1, 1, 360);" +
                    "INSERT INTO drPreOrder (id, idDoc, idGoods, idUnit, idPriceType, UnitFactor, Quantity, Price, Amount) VALUES (12, 11, 3, 1, 1, 1, 3, 120, 360);" +
                    "INSERT INTO dhGoodsReturn (id, idBuyer, idCounteragent) VALUES (21, 5 << 32, 0);" +
                    "INSERT INTO drGoodsReturn (id, idDoc, idGoods, idUnit, UnitFactor, Quantity, Price, Amount) VALUES (22, 21, 3, 1, 1, 1, 120, 120);" +
                    "INSERT INTO dhReceiptCashOrder (id, OpDate, idBuyer, idCounterAgent) VALUES (31, '2024-01-02', 5 << 32, 0);" +
                    "INSERT INTO drReceiptCashOrder (id, idDoc, idBuypoint, idFirm, Amount, RefDocInfo) VALUES (32, 31, 9 << 32, 1, 360, '15');" +
                    "INSERT INTO dhSales (id, idBuyer, idCounteragent, idPayType, idFirm, idAgreement, isRetail, Discount, DiscountAmount) VALUES (41, 5 << 32, 0, 1, 1, 0, 0, 0, 0);" +
                    "INSERT INTO drSales (id, idDoc, idGoods, idUnit, idPriceType, UnitFactor, Quantity, RecommendedQuantity, Price, PriceFact, DiscountRate, DiscountRateFact, VATRate, VATAmount, Amount) VALUES (42, 41, 3, 1, 1, 1, 2, 2, 120, 120, 0, 0, 0.2, 48, 240);" +
                    "INSERT INTO dhMerchandise (id) VALUES (51);" +
                    "INSERT INTO drMerchandise (id, idDoc, idGoods, idUnit, UnitFactor, Facing, Quantity, Price) VALUES (52, 51, 3, 1, 1, 4, 5, 120);" +
                    "INSERT INTO jrnAgentEvents (id, EventDate, idBuyPoint, idEvent, idRoute, Comment) VALUES (1, '2024-01-02 09:00', 41 << 32, 3, 7, NULL), (2, '2024-01-02 09:30', 9 << 32, 4, 7, 'Закрыто');" +
                    "INSERT INTO JrnAgentGPS (id, Date, Latitude, Longitude) VALUES (1, '2024-01-02 09:00', 55.75, 37.62), (2, '2024-01-02 09:30', 55.76, 37.63);");
                // Ids written as n << 32 carry n in the upper 32 bits, and the get writes them
                // back as plain n: buypoint 9 << 32 (38654705664) must show as idBuyPoint 9 in
                // OrderHead.
                Assert.Equal(0, Client("-det=synchronizationstdb", "-action=get", "-contextid=R1", "-inpath=" + Dir("mt3-client"), "-outpath=" + Dir("mt2-docs")));
                // The single preorder row comes back with idGoods 3 and Quant 3, taken from
                // drPreOrder's idGoods and Quantity.
                DataRow line = new STDBase().GetData(Dir("mt2-docs/OrderRow.db")).Rows.Cast<DataRow>().Single();
                Assert.Equal("3 3", line["idGoods"] + " " + line["Quant"]);
                Assert.Equal("9", new STDBase().GetData(Dir("mt2-docs/OrderHead.db")).Rows[0]["idBuyPoint"].ToString());
                // Row counts per written table: one head for each of the five document kinds, both
                // events in ActionLog, both points in GPSLog, and a single Comment row.
                Assert.Equal("OrderHead 1, RPTOHead 1, PkoHead 1, RNBPHead 1, MerchHead 1, ActionLog 2, GPSLog 2, Comment 1", string.Join(", ",
                    new[] { "OrderHead", "RPTOHead", "PkoHead", "RNBPHead", "MerchHead", "ActionLog", "GPSLog", "Comment" }.Select(t => t + " " + new STDBase().GetData(Dir("mt2-docs/" + t + ".db")).Rows.Count)));
            });
        }

        [SqliteFact]
        public void StdbGetWritesTheDocumentTypesAndTheOrderWithoutAComment()
        {
            string folder = Sample();
            TestHost.Run(folder, SendSample);
            TestHost.Run(folder, () => MtDatabase("mt-client", File.ReadAllText(Dir("order.sql"))));
            TestHost.Run(folder, () =>
            {
                // Runs after a send and the order.sql client database, writing to mt2-docs.
                Assert.Equal(0, Client("-det=synchronizationstdb", "-action=get", "-contextid=R1", "-inpath=" + Dir("mt-client"), "-outpath=" + Dir("mt2-docs")));
                // Doc.db lists documents 1001 and 1003 with the same Type; the document without a
                // comment has idComment 0, the other has comment id 1001.
                Assert.Equal(new[] { "1001 {5A78E315-C47A-47A9-89CA-4B1540AA2777} 1001", "1003 {5A78E315-C47A-47A9-89CA-4B1540AA2777} 0" },
                    new STDBase().GetData(Dir("mt2-docs/Doc.db")).Rows.Cast<DataRow>().Select(r => r["idDoc"] + " " + r["Type"] + " " + r["idComment"]));
                // Both orders get a head, the one without a comment included.
                Assert.Equal(2, new STDBase().GetData(Dir("mt2-docs/OrderHead.db")).Rows.Count);
            });
        }

        [SqliteFact]
        public void StdbFullSendWritesTheRouteGoodsBuyersAndTheCompanyId()
        {
            TestHost.Run(Sample(), () =>
            {
                Mt2Files();
                Assert.Equal(0, Client("-det=synchronizationstdb", "-action=full_send", "-contextid=R1", "-inpath=" + Dir("mt2"), "-outpath=" + Dir("mt3")));
                string db = Dir("mt3/stmobile.db3");
                // The full send from the legacy files gives the route code "7".
                Assert.Equal(new object[] { "7" }, Column(db, "SELECT Code FROM refRoutes"));
                Assert.Equal(new object[] { 3L, 4L }, Column(db, "SELECT id FROM refGoods ORDER BY id"));
                // Buyer ids are expected as 5 << 32 and 6 << 32 (21474836480 and 25769803776),
                // goods ids as plain 3 and 4.
                Assert.Equal(new object[] { 5L << 32, 6L << 32 }, Column(db, "SELECT id FROM refBuyers ORDER BY id"));
                Assert.Equal(new object[] { "ACME" }, Column(db, "SELECT Value FROM Consts WHERE CodeKey = 'CompanyID'"));
            });
        }

        [SqliteFact]
        public void UpdateMtLocalStorageRunsTheUpdateScriptsOnTheRoutesStore()
        {
            // Starts from a bare program folder, without the sample set.
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                Directory.CreateDirectory(Dir("MT/MT_Protocols/R1"));
                File.Copy(Dir("MT/MT_Protocols/LocalStorage.db3"), Dir("MT/MT_Protocols/R1/LocalStorage.db3"));
                Directory.CreateDirectory(Dir("MT/Updates"));
                // One update script named 3.0.41.sql, which creates refNotes and sets BuildVersion
                // to 3.0.41.0.
                File.WriteAllText(Dir("MT/Updates/3.0.41.sql"), "CREATE TABLE refNotes (id integer); UPDATE Settings SET Value = '3.0.41.0' WHERE CodeKey = 'BuildVersion';");
                Assert.Equal(0, Client("-action=update_mt_local_storage"));
                // Returns the version only when refNotes also exists, so a single value proves
                // that both statements ran.
                Assert.Equal(new object[] { "3.0.41.0" }, Column(Dir("MT/MT_Protocols/R1/LocalStorage.db3"),
                    "SELECT Value FROM Settings WHERE CodeKey = 'BuildVersion' AND EXISTS (SELECT * FROM sqlite_master WHERE name = 'refNotes')"));
            });
        }

        [SqliteFact]
        public void UpdateMtLocalStorageReplacesARouteStoreOlderThanTheProtocolsAndKeepsABackup()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                LocalStore();
                // Marks the route's store as build 3.0.39.0.
                Execute(Dir("MT/MT_Protocols/R1/LocalStorage.db3"), "UPDATE Settings SET Value = '3.0.39.0' WHERE CodeKey = 'BuildVersion'");
                Assert.Equal(0, Client("-action=update_mt_local_storage"));
                string version = "SELECT Value FROM Settings WHERE CodeKey = 'BuildVersion'";
                Assert.Equal(new object[] { "3.0.40.0" }, Column(Dir("MT/MT_Protocols/R1/LocalStorage.db3"), version));
                Assert.Equal(new object[] { "3.0.39.0" }, Column(Dir("MT/MT_Protocols/R1/LocalStorage.db3.bak"), version));
            });
        }

        [SqliteFact]
        public void UpdateMtExtensionsRunsTheExtensionScriptsOnTheProtocolDatabases()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                Directory.CreateDirectory(Dir("MT/Extensions"));
                // An extension script named after the GeneralScheme protocol database.
                File.WriteAllText(Dir("MT/Extensions/GeneralScheme.sql"), "CREATE TABLE refNotes (id integer); INSERT INTO refNotes VALUES (7);");
                Assert.Equal(0, Client("-action=update_mt_extensions"));
                // The inserted 7 comes back as a long from GeneralScheme.db3.
                Assert.Equal(new object[] { 7L }, Column(Dir("MT/MT_Protocols/GeneralScheme.db3"), "SELECT id FROM refNotes"));
            });
        }

        // The engine's ExchangeDSNMissmatch is 008's SynchronizationMTCompanyIdIsEmpty: the check
        // asks whether the settings hold a company id.
        [SqliteFact]
        public void SendWithoutTheCompanyIdOfTheSettingsIsRefused()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                // The shipped MT settings hold the demo company id; this copy's have none.
                File.Delete(Dir("MT/obmetro_SQLiteTransport.dll.config"));
                // The send's exit code must be the company-id error.
                Assert.Equal((int)ObmetroErrorCode.SynchronizationMTCompanyIdIsEmpty,
                    Client("-det=synchronizationmt", "-action=send", "-contextid=R1", "-outpath=" + Dir("mt-package")));
            });
        }

        // Text columns of a table read from a database carry no MaxLength; their text is written.
        [Fact]
        public void StdBaseKeepsTheTextOfAColumnWithoutMaxLength()
        {
            // A unique temp file for each run; it is deleted only if the asserts before it pass.
            string file = Path.Combine(Path.GetTempPath(), "p011_" + Guid.NewGuid().ToString("N") + ".db");
            var table = new DataTable("Comment");
            table.Columns.Add("Text", typeof(string));
            table.Rows.Add("Закрыто");
            new STDBase().PutTable(file, table);
            // Read back, the Cyrillic text must equal what was put.
            Assert.Equal("Закрыто", new STDBase().GetData(file).Rows[0]["Text"]);
            File.Delete(file);
        }

        // A negative short is kept; a number the 4-byte field cannot hold fails the write.
        [Fact]
        public void StdBaseKeepsANegativeShortAndRefusesANumberBeyondItsField()
        {
            string file = Path.Combine(Path.GetTempPath(), "p011_" + Guid.NewGuid().ToString("N") + ".db");
            var table = new DataTable("Doc");
            table.Columns.Add("Quant", typeof(short));
            table.Rows.Add((short)-5);
            new STDBase().PutTable(file, table);
            // -5 must come back as the short -5, not as its unsigned form 65531.
            Assert.Equal((short)-5, new STDBase().GetData(file).Rows[0]["Quant"]);
            table = new DataTable("Doc");
            table.Columns.Add("NumDoc", typeof(long));
            // 5000000000 is above 4294967295, the most any 4-byte field can hold, so writing it to
            // the same file must throw.
            table.Rows.Add(5000000000L);
            Assert.ThrowsAny<Exception>(() => new STDBase().PutTable(file, table));
            File.Delete(file);
        }

        // The engine's ExclusiveReplicationExecuting is 008's FacadeTimeOutError: the run waits a
        // minute for the route's exchange lock and gives up.
        [SqliteFact]
        public void RunWhileAnotherHoldsTheExchangeLockEndsAfterItsWait()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                // release lets the holder thread go; held tells the test that the mutex is owned.
                var release = new ManualResetEvent(false);
                var held = new ManualResetEvent(false);
                // The mutex is owned by a separate thread because a Mutex can be reacquired by the
                // thread that owns it: if it were held on the test thread, the client, which runs
                // on that thread through ExecuteAssembly, would take it at once.
                var holder = new Thread(() =>
                {
                    // Created already owned, under the name the locker makes for route R1's
                    // MakeAndSend.
                    using (var mutex = new Mutex(true, ObmetroLocker.CreateMutexString("SynchronizationMT/MakeAndSend/R1", false, true)))
                    {
                        held.Set();
                        release.WaitOne();
                        // ReleaseMutex must be called by the owning thread, so the holder releases
                        // it itself once release is set.
                        mutex.ReleaseMutex();
                    }
                });
                holder.Start();
                // The client starts only after the lock is held.
                held.WaitOne();
                // The client has to wait for the held lock and ends with FacadeTimeOutError.
                Assert.Equal((int)ObmetroErrorCode.FacadeTimeOutError,
                    Client("-det=synchronizationmt", "-action=send", "-contextid=R1", "-outpath=" + Dir("mt-package")));
                release.Set();
                // Join waits until the mutex has been released and disposed, so no abandoned lock
                // is left for later runs in this process.
                holder.Join();
            });
        }
    }
}
