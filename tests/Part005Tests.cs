/*
 * Checks the legacy MT mapping plugin's conversions in both directions on small hand-built data
 * sets: two MT2 sets converted forward and one MT3 document package converted back. Each test
 * loads a fresh plugin and builds its input with Table. The asserts fix how ids, units, quantities
 * and prices are rewritten, as the numbers worked below show.
 */
using System;
using System.Data;
using System.Linq;
using OBMETRO.CyroBex.Realization;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using SharedInterfaces.Realization;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The legacy MT mapping plugin (005) as the engine (004) loads and drives it: made by the
    /// plugin factory from cyroBex.dll.config, given the host, told the package mode through the
    /// publisher, then TransformData in the engine's modes.
    /// </summary>
    public class Part005Tests
    {
        private static IMappingPlugin LoadPlugin(bool packageMode)
        {
            // The current directory is set to the test binaries' folder before the config and the
            // plugin are looked up. First throws if the config has no plugin of that name.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            PluginElement element = CyroBexDllConfig.Instance(null).BusinessLayerPlugins.First(p => p.Name == "Legacy MT mapping plugin");
            var plugin = (IPlugin)PluginFactory.GetUniqueInstance().CreatePlugin(element.Type, element.Path);
            plugin.Init(new HostEnviroment());
            // The publisher's state is addressed to the plugin by its own Name; only the document
            // package test sets SetPackageMode to true.
            var msg = new SubjectState();
            msg.SetAttribute("SrcName", "BusinessLayer");
            msg.SetAttribute("DstName", plugin.Name);
            msg.SetAttribute("SetPackageMode", packageMode);
            ObmetroPublisher.Instance.SetState(msg);
            return (IMappingPlugin)plugin;
        }

        /// <summary>
        /// The spec is space-separated name:code pairs, where s, d, t, b, l and m give string,
        /// double, DateTime, bool, long and decimal, and any other code gives int. For example
        /// "idGoods:i Stake:d" makes an int column and a double column. A pair without a colon
        /// throws on c[1], and each row array must match the columns in count and order.
        /// </summary>
        private static DataTable Table(DataSet ds, string name, string columns, params object[][] rows)
        {
            var table = ds.Tables.Add(name);
            foreach (string col in columns.Split(' '))
            {
                string[] c = col.Split(':');
                table.Columns.Add(c[0], c[1] == "s" ? typeof(string) : c[1] == "d" ? typeof(double) : c[1] == "t" ? typeof(DateTime) : c[1] == "b" ? typeof(bool) : c[1] == "l" ? typeof(long) : c[1] == "m" ? typeof(decimal) : typeof(int));
            }
            foreach (object[] row in rows)
                table.Rows.Add(row);
            return table;
        }

        [Fact]
        public void Mt212DataSetIsConvertedInFullToMt3Tables()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                var mt2 = new DataSet();
                Table(mt2, "DDR", "idDDR:i Name:s idStore:i idDistributor:i BeginPoint:t MultyWeekCount:i PrivatePers:i",
                    new object[] { 7, "Агент", 1, 1, new DateTime(2020, 1, 1), 1, 0 });
                Table(mt2, "Rights", "idRight:i Allow:i", new object[] { 65, 1 }, new object[] { 34, 2 });
                Table(mt2, "Distributor", "idDistributor:i Name:s isPrimary:b idStore:i", new object[] { 1, "Дистрибьютор", true, 1 });
                Table(mt2, "Store", "idStore:i Name:s FixedStore:i idDistributor:i", new object[] { 1, "Основной", 0, 1 });
                Table(mt2, "Buyer", "idBuyer:i Name:s", new object[] { 5, "Ромашка" });
                Table(mt2, "Buypoint", "idBuyPoint:i idBuyer:i Name:s idType:i DebtsR:d MultyWeekRoute:i",
                    new object[] { 9, 5, "Магазин", 1, 0.0, 1 });
                Table(mt2, "DistribNet", "idBuypoint:i idDistributor:i DebtsR:d", new object[] { 9, 1, 0.0 });
                Table(mt2, "Goods", "idGoods:i Name:s idGroup:i idCountry:i Stake:d", new object[] { 3, "Сыр", 1, 0, 18.0 });
                Table(mt2, "UnitName", "idUnit:i Name:s", new object[] { 1, "кг" }, new object[] { 2, "г" });
                // Unit 1 has Convert 1000 and unit 2 has Convert 1. The asserts expect unit 1 as
                // the base unit and unit 2 with Factor 0.001.
                Table(mt2, "Unit", "idUnit:i idGoods:i Convert:i", new object[] { 2, 3, 1 }, new object[] { 1, 3, 1000 });
                Table(mt2, "WeightGoods", "idGoods:i WeightCoeff:i", new object[] { 3, 1000 });
                // The stored 2500 and reserved 500 are expected back in rgRests as 2.5 and 0.5,
                // one thousandth of each. The reserved row has PSReserved set to true.
                Table(mt2, "StorageRests", "idGoods:i idStore:i RestsQuant:i ReserveQuant:i", new object[] { 3, 1, 2500, 500 });

                var mt3 = (DataSet)LoadPlugin(false).TransformData(mt2, MappingMode.InternalToExternal);

                Assert.NotNull(mt3);
                // Right 34 is the sale condition of new orders; sale conditions become refPayTypes.
                DataRow payType = mt3.Tables["Consts"].Select("CodeKey = 'DefaultPayType'").Single();
                Assert.Equal("refPayTypes 2", payType["Type"] + " " + payType["Value"]);
                DataRow buyer = mt3.Tables["refBuyers"].Rows.Cast<DataRow>().Single();
                // MT2 ids are expected to move into the upper 32 bits: buyer 5 becomes 5L << 32 =
                // 21474836480. The buy point's own id and its idBuyer are shifted the same way.
                Assert.Equal(5L << 32, buyer["id"]);
                DataRow buypoint = mt3.Tables["refBuyPoints"].Rows.Cast<DataRow>().Single();
                Assert.Equal(9L << 32, buypoint["id"]);
                Assert.Equal(5L << 32, buypoint["idBuyer"]);
                DataRow goods = mt3.Tables["refGoods"].Rows.Cast<DataRow>().Single();
                Assert.Equal("Сыр", goods["Name"]);
                Assert.Equal(1L, goods["idBaseUnit"]);
                // The Stake of 18 is expected as a refVATRates row reached through the goods'
                // idVATRate, turned from double into decimal 18.
                Assert.Equal(18m, mt3.Tables["refVATRates"].Select("id = " + goods["idVATRate"])[0]["Rate"]);
                Assert.Equal(0.001m, mt3.Tables["refGoodsUnits"].Select("idUnit = 2")[0]["Factor"]);
                var rests = mt3.Tables["rgRests"].Rows.Cast<DataRow>().ToDictionary(r => (bool)r["PSReserved"], r => r);
                Assert.Equal(2.5m, rests[false]["Quantity"]);
                Assert.Equal(0.5m, rests[true]["Quantity"]);
                Assert.Equal(1L, rests[false]["idStore"]);
                Assert.Equal(9L << 32, mt3.Tables["refRouteVisits"].Rows[0]["idBuyPoint"]);
                Assert.True(mt3.Tables["Consts"].Rows.Count > 0);
            });
        }

        [Fact]
        public void Mt211DataSetWithoutTheDebtsRightIsConvertedWithTheOwnersDebts()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                var mt2 = new DataSet();
                Table(mt2, "DDR", "idDDR:i Name:s idStore:i idDistributor:i BeginPoint:t MultyWeekCount:i PrivatePers:i",
                    new object[] { 7, "Агент", 1, 1, new DateTime(2020, 1, 1), 1, 0 });
                Table(mt2, "Rights", "idRight:i Allow:i", new object[] { 3, 1 });
                Table(mt2, "Buyer", "idBuyer:i Name:s", new object[] { 5, "Ромашка" });
                // The debt comes from a debts table keyed by buyer. Its SummFucR of 300.0 is
                // expected in rgBuyers as decimal 300, under the shifted buyer id.
                Table(mt2, "debts", "idBuyer:i SummFucR:d", new object[] { 5, 300.0 });

                var mt3 = (DataSet)LoadPlugin(false).TransformData(mt2, MappingMode.InternalToExternal);

                Assert.NotNull(mt3);
                DataRow debt = mt3.Tables["rgBuyers"].Rows.Cast<DataRow>().Single();
                Assert.Equal(300m, debt["Amount"]);
                Assert.Equal(5L << 32, debt["idBuyer"]);
            });
        }

        [Fact]
        public void Mt3DocumentPackageIsConvertedToMt2Documents()
        {
            TestHost.Run(TestHost.NewProgramFolder(), () =>
            {
                // Each document's id ties its header and rows to its DocJournal entry.
                long order = (2L << 48) + 11, receipt = (2L << 48) + 12;
                var mt3 = new DataSet();
                Table(mt3, "DocJournal", "id:l idStatus:l deleted:b idBuyPoint:l OpDate:t DateTimeStamp:t PrintDocNum:s Comment:s",
                    new object[] { order, 1L, false, 9L << 32, new DateTime(2021, 3, 1), new DateTime(2021, 3, 1), "15", "Срочно" },
                    new object[] { receipt, 1L, false, 9L << 32, new DateTime(2021, 3, 2), new DateTime(2021, 3, 2), "16", "" });
                Table(mt3, "dhPreOrder", "id:l OpDate:t DeliveryDate:t idBuyer:l idCounteragent:l idPayType:l idFirm:l idStore:l Amount:m",
                    new object[] { order, new DateTime(2021, 3, 1), new DateTime(2021, 3, 3), 5L << 32, 4L, 1L, 2L, 1L, 60m });
                // The row sells 24 in a unit of factor 12 at 2.5, for an amount of 60. The asserts
                // expect 24 / 12 = 2 at 2.5 × 12 = 30 in MT2, which still gives 60.
                Table(mt3, "drPreOrder", "id:l idDoc:l idGoods:l idUnit:l idPriceType:l UnitFactor:m Quantity:m Price:m Amount:m",
                    new object[] { 1L, order, 3L, 1L, 1L, 12m, 24m, 2.5m, 60m });
                Table(mt3, "dhReceiptCashOrder", "id:l OpDate:t idBuyer:l idCounterAgent:l", new object[] { receipt, new DateTime(2021, 3, 2), 5L << 32, 4L });
                Table(mt3, "drReceiptCashOrder", "id:l idDoc:l idBuypoint:l idFirm:l Amount:m RefDocInfo:s",
                    new object[] { 1L, receipt, 9L << 32, 2L, 100m, "РН-1" });

                var mt2 = (DataSet)LoadPlugin(true).TransformData(mt3, MappingMode.ExternalToInternal);

                Assert.NotNull(mt2);
                DataRow head = mt2.Tables["OrderHead"].Rows.Cast<DataRow>().Single();
                // Shifted ids come back down, so 5L << 32 gives buyer 5 and 9L << 32 gives buy
                // point 9. The header's idFirm 2 is expected as idDistributor 2.
                Assert.Equal(5, head["idBuyer"]);
                Assert.Equal(9, head["idBuyPoint"]);
                Assert.Equal(2, head["idDistributor"]);
                DataRow line = mt2.Tables["OrderRow"].Rows.Cast<DataRow>().Single();
                Assert.Equal(2, line["Quant"]);
                Assert.Equal(30.0, line["PriceR"]);
                DataRow pko = mt2.Tables["PkoHead"].Rows.Cast<DataRow>().Single();
                Assert.Equal(100.0, pko["SummR"]);
                // The receipt's PrintDocNum "16" is expected as the int NumDoc, and its row Amount
                // 100 as the double SummR.
                Assert.Equal(16, pko["NumDoc"]);
                // Both documents get a Doc row, but only the order's non-empty comment yields a
                // Comment row.
                Assert.Equal(2, mt2.Tables["Doc"].Rows.Count);
                Assert.Equal("Срочно", mt2.Tables["Comment"].Rows.Cast<DataRow>().Single()["Text"]);
                // Info rows are expected for command 1 and for each document's idDoc; sorting
                // makes their order in the table irrelevant.
                Assert.Equal(new[] { 1, (int)head["idDoc"], (int)pko["idDoc"] },
                    mt2.Tables["Info"].Rows.Cast<DataRow>().Select(r => (int)r["idCommand"]).OrderBy(i => i).ToArray());
            });
        }
    }
}
