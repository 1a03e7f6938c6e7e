using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using LegacyMtMappingPlugin;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace LegacyMtMappingPlugin
{
    /// <summary>
    /// Version of the legacy MT a data set comes from. MT 2.12 keeps its own distributors (the
    /// Distributor table), MT 2.11 has a single one.
    /// </summary>
    public enum MtVersion
    {
        MT211,
        MT212
    }
}

namespace OBMETRO.LegacyMtMappingPlugin.Realization
{
    public partial class LegacyMtMappingPlugin
    {
        #region IPlugin, IObserver

        public object Configure(object owner)
        {
            return null;
        }

        public void Init(IHostEnviroment host)
        {
            _hostEnviroment = host;
            if (host != null)
            {
                host.publisher.Attach(this);
            }
        }

        public string Name
        {
            get
            {
                return Assembly.GetAssembly(typeof(LegacyMtMappingPlugin)).GetName().Name;
            }
        }

        public string Type
        {
            get
            {
                return GetType().ToString();
            }
        }

        public object Version
        {
            get
            {
                return Assembly.GetAssembly(GetType()).GetName().Version;
            }
        }

        public void UnLoad()
        {
        }

        /// <summary>
        /// Takes the package mode and the context (the route of the MT) sent to this plugin.
        /// </summary>
        public void Update()
        {
            if (_hostEnviroment == null)
            {
                return;
            }

            ISubjectState state = _hostEnviroment.publisher.GetState();
            if (!Name.Equals(state.GetAttribute("DstName")))
            {
                return;
            }

            if (state.GetAttribute("SetPackageMode") != null)
            {
                isPackageMode = (bool)state.GetAttribute("SetPackageMode");
            }

            int route;
            if (state.GetAttribute("SetContextNodeId") != null && int.TryParse(state.GetAttribute("SetContextNodeId").ToString(), out route))
            {
                idRoute = route;
            }
        }

        #endregion

        #region IMappingPlugin

        /// <summary>
        /// The legacy conversion takes every table at once, so the data is returned in its order.
        /// </summary>
        public object SortData(object Data, object Rules, MappingMode MapMode)
        {
            return Data;
        }

        /// <summary>
        /// The converted tables are built in new typed sets, so the destination set is not kept.
        /// </summary>
        public void SetDstDataSet(object Data)
        {
        }

        /// <summary>
        /// ExternalToInternal (the engine's MT to destination) converts MT3 data (Mt3) to the legacy
        /// MT2 (Mt2), any other mode MT2 to MT3; in package mode only the documents, otherwise the
        /// whole database. Returns null when the conversion fails.
        /// </summary>
        public object TransformData(object Data, MappingMode MapMode)
        {
            _mapMode = MapMode;
            _isDistributorDefined = false;
            _idDistributor = 0;
            idDefaultStore = 0;
            try
            {
                if (_mapMode == MappingMode.ExternalToInternal)
                {
                    _mt3db = LoadTyped((DataSet)Data, new Mt3());
                    _mt2db = new Mt2();
                    if (isPackageMode)
                        ConvertPackageMt3ToMt2();
                    else
                        ConvertFullMt3ToMt2();
                    return _mt2db;
                }

                _mt2db = LoadTyped((DataSet)Data, new Mt2());
                _srcMtVersion = ((DataSet)Data).Tables.Contains("Distributor") ? MtVersion.MT212 : MtVersion.MT211;
                _mt3db = new Mt3();
                if (isPackageMode)
                    ConvertPackageMt2ToMt3();
                else
                    ConvertFullMt2toMt3();
                return _mt3db;
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, ex.ToString());
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Copies the rows of the tables the typed set knows into it, column by column by name; the
        /// values take the types of the typed columns. A row with the key of a row already there
        /// (the Enums of Mt3) replaces it.
        /// </summary>
        private static T LoadTyped<T>(DataSet src, T res) where T : DataSet
        {
            foreach (DataTable table in src.Tables)
            {
                DataTable typed = res.Tables[table.TableName];
                if (typed == null || typed.Columns.Count == 0)
                    continue;
                foreach (DataRow row in table.Rows)
                {
                    var values = new object[typed.Columns.Count];
                    for (int i = 0; i < values.Length; i++)
                    {
                        string name = typed.Columns[i].ColumnName;
                        values[i] = table.Columns.Contains(name) ? row[name] : DBNull.Value;
                    }
                    typed.LoadDataRow(values, LoadOption.OverwriteChanges);
                }
            }
            return res;
        }

        private void Log(LogLevel level, string message)
        {
            if (_hostEnviroment == null)
                return;
            var msg = new SubjectState();
            msg.SetAttribute("SrcName", Name);
            msg.SetAttribute("DstName", "Log");
            msg.SetAttribute("Level", level);
            msg.SetAttribute("Message", message);
            _hostEnviroment.publisher.SetState(msg);
        }

        /// <summary>
        /// The table and the values of a row, for the log: "Store: idStore = 1; Name = Main".
        /// </summary>
        private string GetErrorDataDescription(DataRow row)
        {
            var sb = new StringBuilder(row.Table.TableName + ":");
            foreach (DataColumn col in row.Table.Columns)
            {
                sb.AppendFormat(" {0} = {1};", col.ColumnName, row[col]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds the Info row that announces a document to the legacy MT: its id as the command and
        /// its type GUID; the all-zero GUID marks the rows this plugin writes for itself.
        /// </summary>
        private Mt2 PrepareMt2Info(Mt2 res, int idCommand, string guid)
        {
            Mt2.InfoRow row = res.Info.NewInfoRow();
            row.idCommand = idCommand;
            row.GUID = guid;
            row.idAnswer = 0;
            res.Info.AddInfoRow(row);
            return res;
        }

        /// <summary>
        /// Adds one visit of the route to a buy point (a legacy buy point id, converted here): the
        /// cycle day and the order of the visit, its date and planned time.
        /// </summary>
        private Mt3 addRouteVisit(int id, long idBuyPoint, DateTime date, DateTime planned, int dayNo, int orderNo, Mt3 res)
        {
            Mt3.refRouteVisitsRow row = res.refRouteVisits.NewrefRouteVisitsRow();
            row.id = id;
            row.idRoute = idRoute;
            row.idBuyPoint = ConvertBuypointId(idBuyPoint);
            row.Visit = dayNo;
            row.VisitOrder = orderNo;
            row.VisitDate = date;
            row.VisitPlanned = planned;
            row.deleted = false;
            row.verstamp = 0;
            res.refRouteVisits.AddrefRouteVisitsRow(row);
            return res;
        }

        #region Conversions of the references MT2 to MT3

        /// <summary>
        /// Buyer to refBuyers; ids are moved to the 64-bit range by ConvertBuyerId.
        /// </summary>
        private Mt3 ConvertRefBuyers(Mt2 mt2db, Mt3 res)
        {
            foreach (var grp in from b in mt2db.Buyer group b by b.idBuyer)
            {
                Mt2.BuyerRow b = grp.First();
                try
                {
                    var row = res.refBuyers.NewrefBuyersRow();
                    row.id = ConvertBuyerId(b.idBuyer);
                    row.idRow = row.id;
                    row.MTCode = b.idBuyer;
                    row.Name = b.Name;
                    row.Address = b.IsAddressNull() ? "" : b.Address;
                    row.INN = b.IsINNNull() ? "" : b.INN;
                    row.idDistributor = idDistributor;
                    row.outercode = "";
                    row.deleted = false;
                    row.verstamp = 0;
                    res.refBuyers.AddrefBuyersRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefBuyersError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(b));
                }
            }
            return res;
        }

        /// <summary>
        /// FormBuyer (the counteragents of the buyers) to refCounteragentsEx, one row per
        /// idFormBuyer; the links to the buyers are made by ConvertRefBuyerCAgents.
        /// </summary>
        private Mt3 ConvertRefCounteragentsEx(Mt2 mt2db, Mt3 res)
        {
            foreach (var grp in from fb in mt2db.FormBuyer group fb by fb.idFormBuyer)
            {
                Mt2.FormBuyerRow fb = grp.First();
                try
                {
                    var row = res.refCounteragentsEx.NewrefCounteragentsExRow();
                    row.id = (uint)fb.idFormBuyer;
                    row.idRow = row.id;
                    row.MTCode = fb.idFormBuyer;
                    row.Name = fb.IsNameNull() ? "" : fb.Name;
                    row.INN = fb.IsINNNull() ? "" : fb.INN;
                    row.Address = fb.IsAddressNull() ? "" : fb.Address;
                    row.idDistributor = idDistributor;
                    row.outercode = "";
                    row.deleted = false;
                    row.verstamp = 0;
                    res.refCounteragentsEx.AddrefCounteragentsExRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefCounteragentsExError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(fb));
                }
            }
            return res;
        }

        /// <summary>
        /// Country to refCountries; the country id is kept.
        /// </summary>
        private Mt3 ConvertRefCountries(Mt2 mt2db, Mt3 res)
        {
            foreach (Mt2.CountryRow c in mt2db.Country)
            {
                try
                {
                    var row = res.refCountries.NewrefCountriesRow();
                    row.id = c.idCountry;
                    row.idRow = c.idCountry;
                    row.MTCode = c.idCountry;
                    row.Name = c.Name;
                    row.outercode = "";
                    row.deleted = false;
                    row.verstamp = 0;
                    res.refCountries.AddrefCountriesRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefCountriesError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(c));
                }
            }
            return res;
        }

        /// <summary>
        /// GroupGoods to refGoodsGroups; group ids and the parent links are kept.
        /// </summary>
        private Mt3 ConvertRefGoodsGroups(Mt2 mt2db, Mt3 res)
        {
            foreach (Mt2.GroupGoodsRow g in mt2db.GroupGoods)
            {
                try
                {
                    var row = res.refGoodsGroups.NewrefGoodsGroupsRow();
                    row.id = g.idGroup;
                    row.idRow = g.idGroup;
                    row.MTCode = g.idGroup;
                    row.idParent = g.idParent;
                    row.Name = g.Name;
                    row.idDistributor = idDistributor;
                    row.outercode = "";
                    row.deleted = false;
                    row.verstamp = 0;
                    res.refGoodsGroups.AddrefGoodsGroupsRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefGoodsGroupsError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(g));
                }
            }
            return res;
        }

        /// <summary>
        /// Unit (the units of each goods) to refGoodsUnits. MT2 counts weight goods in their
        /// smallest unit (WeightGoods.WeightCoeff of them make the base unit), MT3 in the base unit,
        /// so the factor is Convert / WeightCoeff: with WeightCoeff 1000 the unit of Convert 1 gets
        /// 0.001, the one of Convert 1000 gets 1. Goods without WeightGoods keep Convert.
        /// </summary>
        private Mt3 ConvertRefGoodsUnits(Mt2 mt2db, Mt3 res)
        {
            var units = from u in mt2db.Unit
                        join w in mt2db.WeightGoods on u.idGoods equals w.idGoods into lj
                        from w in lj.DefaultIfEmpty()
                        select new { u, coeff = w == null ? 1 : w.WeightCoeff };
            int id = 0;
            foreach (var item in units)
            {
                try
                {
                    var row = res.refGoodsUnits.NewrefGoodsUnitsRow();
                    row.id = ++id;
                    row.idGoods = item.u.idGoods;
                    row.idUnit = item.u.idUnit;
                    row.Factor = (decimal)item.u.Convert / item.coeff;
                    row.deleted = false;
                    row.verstamp = 0;
                    res.refGoodsUnits.AddrefGoodsUnitsRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefGoodsUnitsError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(item.u));
                }
            }
            return res;
        }

        /// <summary>
        /// UnitName to refUnits; the weight in kilograms comes from the unit name ("кг", "г").
        /// </summary>
        private Mt3 ConvertRefUnits(Mt2 mt2db, Mt3 res)
        {
            foreach (Mt2.UnitNameRow u in mt2db.UnitName)
            {
                try
                {
                    var row = res.refUnits.NewrefUnitsRow();
                    row.id = u.idUnit;
                    row.idRow = u.idUnit;
                    row.MTCode = u.idUnit;
                    row.Name = u.Name;
                    row.Weight = GetWeightFromUnitName(u.Name);
                    row.idDistributor = idDistributor;
                    row.outercode = "";
                    row.deleted = false;
                    row.verstamp = 0;
                    res.refUnits.AddrefUnitsRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefUnitsError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(u));
                }
            }
            return res;
        }

        /// <summary>
        /// The VAT rates of the goods (Goods.Stake, in percent) to refVATRates, one row per rate, ids
        /// from 1.
        /// </summary>
        private Mt3 ConvertRefVatRates(Mt2 mt2db, Mt3 res)
        {
            int id = 0;
            foreach (double stake in mt2db.Goods.Select(g => g.Stake).Distinct().OrderBy(s => s))
            {
                var row = res.refVATRates.NewrefVATRatesRow();
                row.id = ++id;
                row.Rate = (decimal)stake;
                row.Name = stake + "%";
                row.deleted = false;
                row.verstamp = 0;
                res.refVATRates.AddrefVATRatesRow(row);
            }
            return res;
        }

        /// <summary>
        /// Goods to refGoods; the goods id is kept, the VAT rate is the refVATRates row of its stake,
        /// the base unit the unit with factor 1 (refGoodsUnits must be converted before).
        /// </summary>
        private Mt3 ConvertRefGoods(Mt2 mt2db, Mt3 res)
        {
            foreach (Mt2.GoodsRow g in mt2db.Goods)
            {
                try
                {
                    var row = res.refGoods.NewrefGoodsRow();
                    row.id = g.idGoods;
                    row.idRow = g.idGoods;
                    row.MTCode = g.idGoods;
                    row.Name = g.Name;
                    row.Code = g.IsCodeNull() ? "" : g.Code;
                    row.idGroup = g.idGroup;
                    row.idCountry = g.idCountry;
                    var vat = res.refVATRates.FirstOrDefault(v => v.Rate == (decimal)g.Stake);
                    row.idVATRate = vat != null ? vat.id : 0;
                    var unit = res.refGoodsUnits.FirstOrDefault(u => u.idGoods == g.idGoods && u.Factor == 1);
                    row.idBaseUnit = unit != null ? unit.idUnit : 0;
                    row.idDistributor = idDistributor;
                    row.outercode = "";
                    row.deleted = false;
                    row.verstamp = 0;
                    res.refGoods.AddrefGoodsRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefGoodsError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(g));
                }
            }
            return res;
        }

        /// <summary>
        /// MT 2.12: Buypoint to refBuyPoints, the distributor of a buy point from its DistribNet row.
        /// </summary>
        private Mt3 ConvertRefBuypoyintsMT212(Mt2 mt2db, Mt3 res)
        {
            foreach (var grp in from bp in mt2db.Buypoint group bp by bp.idBuyPoint)
            {
                var dn = mt2db.DistribNet.FirstOrDefault(d => d.idBuypoint == grp.Key);
                res = AddRefBuyPoint(grp.First(), dn != null ? dn.idDistributor : idDistributor, res);
            }
            return res;
        }

        /// <summary>
        /// MT 2.11: Buypoint to refBuyPoints, all buy points of the one distributor.
        /// </summary>
        private Mt3 ConvertRefBuypoyintsMT211(Mt2 mt2db, Mt3 res)
        {
            foreach (var grp in from bp in mt2db.Buypoint group bp by bp.idBuyPoint)
            {
                res = AddRefBuyPoint(grp.First(), idDistributor, res);
            }
            return res;
        }

        /// <summary>
        /// One refBuyPoints row of a Buypoint row; ids are moved to the 64-bit range.
        /// </summary>
        private Mt3 AddRefBuyPoint(Mt2.BuypointRow bp, long distributor, Mt3 res)
        {
            try
            {
                var row = res.refBuyPoints.NewrefBuyPointsRow();
                row.id = ConvertBuypointId(bp.idBuyPoint);
                row.idRow = row.id;
                row.MTCode = bp.idBuyPoint;
                row.idBuyer = ConvertBuyerId(bp.idBuyer);
                row.Name = bp.Name;
                row.Address = bp.IsAddressNull() ? "" : bp.Address;
                row.idType = bp.idType;
                row.idDistributor = distributor;
                row.outercode = "";
                row.deleted = false;
                row.verstamp = 0;
                res.refBuyPoints.AddrefBuyPointsRow(row);
            }
            catch
            {
                Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefBuypointsError", true));
                Log(LogLevel.Error, GetErrorDataDescription(bp));
            }
            return res;
        }

        #endregion

        #region Conversions of the documents MT3 to MT2

        /// <summary>
        /// Held orders (DocJournal, dhPreOrder, drPreOrder) to Doc, OrderHead and OrderRow, as the
        /// invoices: quantities per line unit (divided by UnitFactor), prices multiplied by it.
        /// </summary>
        private Mt2 ConvertMt2Orders(Mt3 db3, Mt2 res)
        {
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogBegin"),
                    res.OrderHead.TableName));
            var q = from dj in db3.DocJournal
                    join dh in db3.dhPreOrder on dj.id equals dh.id
                    join dr in db3.drPreOrder on dj.id equals dr.idDoc
                    where dj.idStatus == 1 && dj.deleted == false
                    group new { dj, dh, dr } by dj;
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_SelectRowsFromMt3Table"),
                    q.Count(), db3.dhPreOrder.TableName));
            foreach (var res3 in q)
            {
                var h3 = res3.First().dh;
                int idDoc2 = GetMt2DocId(h3.id);
                Mt2.DocRow docrow = AddMt2Doc(idDoc2, "{5A78E315-C47A-47A9-89CA-4B1540AA2777}", res3.Key, res); //Order

                Mt2.OrderHeadRow head = res.OrderHead.NewOrderHeadRow();
                head.idDoc = idDoc2;
                head.DatTimDoc = res3.Key.OpDate;
                head.DatTimDelivery = h3.DeliveryDate;
                head.idBuyer = ConvertBuyerId(h3.idBuyer);
                head.idBuyPoint = ConvertBuypointId(res3.Key.idBuyPoint);
                head.idDistributor = ConvertDistributorId(h3.id);
                head.idFormBuyer = (int)h3.idCounteragent;
                head.idSaleCond = (int)h3.idPayType;
                head.idSaler = (int)h3.idFirm;
                head.idStore = (int)h3.idStore;
                head.NumDoc = 0;
                head.SummR = (double)h3.Amount;
                head.Validate = 1;
                res.OrderHead.AddOrderHeadRow(head);

                foreach (var dr3 in res3)
                {
                    Mt2.OrderRowRow row = res.OrderRow.NewOrderRowRow();
                    row.idDoc = idDoc2;
                    row.idGoods = (int)dr3.dr.idGoods;
                    row.idUnit = (int)dr3.dr.idUnit;
                    row.idPriceType = (int)dr3.dr.idPriceType;
                    row.Quant = (int)(dr3.dr.Quantity / dr3.dr.UnitFactor);
                    row.PriceR = (double)(dr3.dr.Price * dr3.dr.UnitFactor);
                    row.SumR = (double)dr3.dr.Amount;
                    res.OrderRow.AddOrderRowRow(row);
                }

                res = PrepareMt2Info(res, idDoc2, docrow.Type);
            }
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogEnd"),
                    res.OrderHead.TableName));
            return res;
        }

        /// <summary>
        /// Held returns of goods (DocJournal, dhGoodsReturn, drGoodsReturn) to Doc, RPTOHead and
        /// RPTORow, with the quantities and prices as the orders.
        /// </summary>
        private Mt2 ConvertMt2Returns(Mt3 db3, Mt2 res)
        {
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogBegin"),
                    res.RPTOHead.TableName));
            var q = from dj in db3.DocJournal
                    join dh in db3.dhGoodsReturn on dj.id equals dh.id
                    join dr in db3.drGoodsReturn on dj.id equals dr.idDoc
                    where dj.idStatus == 1 && dj.deleted == false
                    group new { dj, dh, dr } by dj;
            foreach (var res3 in q)
            {
                var h3 = res3.First().dh;
                int idDoc2 = GetMt2DocId(h3.id);
                Mt2.DocRow docrow = AddMt2Doc(idDoc2, "{85C81234-B943-43C7-AF09-85A40B6E6EAD}", res3.Key, res); //Return

                Mt2.RPTOHeadRow head = res.RPTOHead.NewRPTOHeadRow();
                head.idDoc = idDoc2;
                head.DatTimDoc = res3.Key.OpDate;
                head.idBuyer = ConvertBuyerId(h3.idBuyer);
                head.idBuyPoint = ConvertBuypointId(res3.Key.idBuyPoint);
                head.idDistributor = ConvertDistributorId(h3.id);
                head.idFormBuyer = (int)h3.idCounteragent;
                head.NumDoc = 0;
                head.Validate = 1;
                res.RPTOHead.AddRPTOHeadRow(head);

                foreach (var dr3 in res3)
                {
                    Mt2.RPTORowRow row = res.RPTORow.NewRPTORowRow();
                    row.idDoc = idDoc2;
                    row.idGoods = (int)dr3.dr.idGoods;
                    row.idUnit = (int)dr3.dr.idUnit;
                    row.Quant = (int)(dr3.dr.Quantity / dr3.dr.UnitFactor);
                    row.PriceR = (double)(dr3.dr.Price * dr3.dr.UnitFactor);
                    row.SumR = (double)dr3.dr.Amount;
                    res.RPTORow.AddRPTORowRow(row);
                }

                res = PrepareMt2Info(res, idDoc2, docrow.Type);
            }
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogEnd"),
                    res.RPTOHead.TableName));
            return res;
        }

        /// <summary>
        /// The Doc row of a converted document, filled as by the merchandising and invoice
        /// conversions.
        /// </summary>
        private Mt2.DocRow AddMt2Doc(int idDoc2, string type, Mt3.DocJournalRow dj, Mt2 res)
        {
            Mt2.DocRow docrow = res.Doc.NewDocRow();
            docrow.idDoc = idDoc2;
            docrow.Type = type;
            docrow.idParentDoc = 0L;
            docrow.idBaseDoc = 0L;
            docrow.NumPrintRN = docrow.NumPrintCheck = docrow.NumPrintPKO = docrow.NumPrintPTO
                = docrow.NumPrintRPTO = docrow.NumPrintInvoice = 0;
            docrow.SaveTime = dj.DateTimeStamp;
            docrow.IsValidate = 1;
            docrow.idComment = ConvertMt2AddDocComment(idDoc2, dj.Comment, res);
            long num;
            if (long.TryParse(dj.PrintDocNum, out num))
                docrow.NumDoc = num;
            res.Doc.AddDocRow(docrow);
            return docrow;
        }

        /// <summary>
        /// The agent's events (jrnAgentEvents) to ActionLog.
        /// </summary>
        private Mt2 ConvertMt2ActionLog(Mt3 db3, Mt2 res)
        {
            foreach (Mt3.jrnAgentEventsRow ev in db3.jrnAgentEvents)
            {
                Mt2.ActionLogRow row = res.ActionLog.NewActionLogRow();
                row.idAction = (int)ev.idEvent;
                row.DatTim = ev.EventDate;
                row.idBuyPoint = ConvertBuypointId(ev.idBuyPoint);
                row.Comment = ev.Comment;
                res.ActionLog.AddActionLogRow(row);
            }
            return res;
        }

        /// <summary>
        /// The GPS journal (JrnAgentGPS) to GPSLog.
        /// </summary>
        private Mt2 ConvertMt2GpsLog(Mt3 db3, Mt2 res)
        {
            foreach (Mt3.JrnAgentGPSRow gps in db3.JrnAgentGPS)
            {
                Mt2.GPSLogRow row = res.GPSLog.NewGPSLogRow();
                row.DatTim = gps.Date;
                row.Latitude = (double)gps.Latitude;
                row.Longitude = (double)gps.Longitude;
                res.GPSLog.AddGPSLogRow(row);
            }
            return res;
        }

        #endregion

        /// <summary>
        /// Removes the tables no conversion filled, as far as the set allows.
        /// </summary>
        private Mt3 DropEmptyTables(Mt3 res)
        {
            foreach (DataTable t in res.Tables.Cast<DataTable>().ToList())
            {
                if (t.Rows.Count == 0 && res.Tables.CanRemove(t))
                    res.Tables.Remove(t);
            }
            return res;
        }
    }

    /// <summary>
    /// One cycle day on which a buy point is visited, with the order and the planned time of the
    /// visit (1900-01-01 when none is planned).
    /// </summary>
    internal class BuypointVisitDay
    {
        public int dayNo;
        public int orderNo;
        public DateTime planned = new DateTime(1900, 1, 1);

        public BuypointVisitDay(int dayNo)
        {
            this.dayNo = dayNo;
        }
    }

    /// <summary>
    /// The visit days of one buy point, by cycle day.
    /// </summary>
    internal class BuypointVisitDayList : SortedList<int, BuypointVisitDay>
    {
        public long idBuyPoint;

        public BuypointVisitDayList(long idBuyPoint)
        {
            this.idBuyPoint = idBuyPoint;
        }
    }

    /// <summary>
    /// Holds a BuyPointOrder row in the grouping of the route visit conversion.
    /// </summary>
    internal class BuyPointOrderItem<T>
    {
        public T bpo;

        public BuyPointOrderItem(T bpo)
        {
            this.bpo = bpo;
        }
    }
}
