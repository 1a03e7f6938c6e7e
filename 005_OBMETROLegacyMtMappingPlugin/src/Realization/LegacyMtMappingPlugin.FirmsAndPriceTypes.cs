/*
 * Converts reference data from an Mt2 source dataset into Mt3 target tables: sellers become own
 * juridical persons and firms, and the converter also builds buypoint types, buyer–contragent
 * links, per-client price types, price lists, price types and pay types. Each converter takes the
 * source and the target, appends rows to one target table, and returns the same target instance. A
 * row that fails to build or add is skipped alone: the exception is swallowed and a localized
 * error is logged, sometimes with a description of the source row. ConvertRefPayTypes joins
 * against res.Enums, so if Enums is still empty every pay type gets idPayKind 0.
 */
using System;
using LegacyMtMappingPlugin;
using System.Linq;
using System.Linq.Expressions;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.LegacyMtMappingPlugin.Realization
{
    public partial class LegacyMtMappingPlugin : MarshalByRefObject, IMappingPlugin
    {
        #region Конвертирующие функции 

        private Mt3 ConvertRefOwnJuridicalPersons(Mt2 mt2db, Mt3 res)
        {
            // Saler rows are grouped by idSaler so repeated sellers collapse into one target row,
            // and the first row of each group supplies every copied field.
            var grp = from j in mt2db.Saler group j by j.idSaler;

            foreach (var r in grp)
            {
                try
                {
                    var row = res.refOwnJuridicalPersons.NewrefOwnJuridicalPersonsRow();
                    // A group produced by group-by always has at least one element, so
                    // ElementAt(0) cannot run past the end here.
                    var rr = r.ElementAt(0);

                    row.id = r.Key;
                    row.Name = rr.Name;
                    row.INN = rr.IsINNNull() ? "" : rr.INN;
                    row.idManager = 0;
                    row.idAccountant = 0;
                    row.Code = "";
                    row.Street = rr.IsAddressNull() ? "" : rr.Address;
                    row.City = "";
                    row.CityIndex = "";
                    row.Region = "";
                    row.RegionIndex = "";
                    row.TelNumber = "";
                    // The source KPP value is stored in the target INNNumber column.
                    row.INNNumber = rr.IsKPPNull() ? "" : rr.KPP;
                    row.EGRPOY = "";
                    row.MFO = "";
                    row.BankAcount = "";
                    row.UrName = rr.IsFullNameNull() ? "" : rr.FullName;
                    // NDSPayer equal to 1 maps to status 1, and any other value, for example 0,
                    // maps to status 2.
                    row.idNDSStatus = rr.NDSPayer == 1 ? 1 : 2;
                    row.ContactPerson = "";
                    row.idCashier = 0;
                    row.deleted = false;
                    row.outercode = "";
                    row.idAddress = 0;
                    row.PostIndex = "";
                    row.OKPO = rr.IsOKPONull() ? "" : rr.OKPO;
                    row.Bank = rr.IsBankNameNull() ? "" : rr.BankName;
                    // MT212 sources carry a distributor on each seller row; for other versions the
                    // plugin-wide idDistributor is used.
                    row.idDistributor = _srcMtVersion == MtVersion.MT212 ? rr.idDistributor : idDistributor;
                    row.idvOJPView = r.Key;
                    row.verstamp = 0;

                    res.refOwnJuridicalPersons.AddrefOwnJuridicalPersonsRow(row);
                }
                catch
                {
                    // The catch skips just this seller and the loop goes on; the message text is
                    // looked up by resource key.
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefOwnJuridicalPersonsError", true));
                }
            }

            return res;
        }

        private Mt3 ConvertRefFirms(Mt2 mt2db, Mt3 res)
        {
            // Sellers are grouped the same way as in ConvertRefOwnJuridicalPersons, and id,
            // idOwnJuridicalPerson, MTCode and idRow all take idSaler, so each firm points to the
            // juridical person that has the same id.
            var grp = from j in mt2db.Saler group j by j.idSaler;

            foreach (var r in grp)
            {
                try
                {
                    var row = res.refFirms.NewrefFirmsRow();
                    var rr = r.ElementAt(0);

                    row.id = r.Key;
                    row.Name = rr.Name;
                    row.deleted = false;
                    row.BankAccount = "";
                    row.idOwnJuridicalPerson = r.Key;
                    row.outercode = "";
                    row.MTCode = r.Key;
                    row.idDistributor = _srcMtVersion == MtVersion.MT212 ? rr.idDistributor : idDistributor;
                    row.verstamp = 0;
                    row.idRow = r.Key;

                    res.refFirms.AddrefFirmsRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefFirmsError", true));
                }
            }

            return res;
        }

        private Mt3 ConvertRefBuypoyintTypes(Mt2 mt2db, Mt3 res)
        {
            // Every Type row becomes one buypoint type keyed by idType, with no grouping, and the
            // distributor always comes from the plugin field whatever the source version.
            foreach (var t in mt2db.Type)
            {
                try
                {
                    var row = res.refBuypointTypes.NewrefBuypointTypesRow();

                    row.Code = "";
                    row.deleted = false;
                    row.id = t.idType;
                    row.idDistributor = idDistributor;
                    row.idRow = t.idType;
                    row.MTCode = t.idType;
                    row.Name = t.Name;
                    row.outercode = "";
                    row.verstamp = 0;

                    res.refBuypointTypes.AddrefBuypointTypesRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefBuypoyintTypesError", true));
                    // The failing source row is described in a second log entry so the bad data
                    // can be found.
                    Log(LogLevel.Error, GetErrorDataDescription(t));
                }
            }

            return res;
        }

        private Mt3 ConvertRefBuyerCAgents(Mt2 mt2db, Mt3 res)
        {
            int id = 1;
            // Grouping by the pair (idBuyer, idFormBuyer) yields one link row per distinct pair,
            // even when FormBuyer repeats that pair.
            var grp = from fb in mt2db.FormBuyer group fb by new { idB = fb.idBuyer, idFB = fb.idFormBuyer };

            foreach (var r in grp)
            {
                try
                {
                    var row = res.refBuyerCAgents.NewrefBuyerCAgentsRow();

                    row.deleted = false;
                    // The post-increment gives the first link id 1, and the counter advances
                    // before ConvertBuyerId runs, so a row that later fails leaves a gap in the
                    // numbering.
                    row.id = id++;
                    row.idBuyer = ConvertBuyerId(r.Key.idB);
                    // The form buyer id is stored as an unsigned contragent id through an explicit
                    // cast.
                    row.idContrAgent = (uint)r.Key.idFB;
                    row.isDupAdd = false;
                    row.outercode = "";
                    row.verstamp = 0;

                    res.refBuyerCAgents.AddrefBuyerCAgentsRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefBuyerCAgentsError", true));
                }
            }

            return res;
        }

        private Mt3 ConvertRefPriceTypesClients(Mt2 mt2db, Mt3 res)
        {
            int id = 1;

            foreach (var p in mt2db.IndPrice)
            {
                try
                {
                    var row = res.refPriceTypesClients.NewrefPriceTypesClientsRow();

                    row.deleted = false;
                    // The counter is advanced only at the later id++ step, so a failure before
                    // that step lets the next row reuse this id, while a failed add leaves a gap.
                    row.id = id;
                    row.idClassifier = 0;
                    row.idGoods = p.idGoods;
                    // A zero idBuyer means the individual price is tied to a buy point; otherwise
                    // it is tied to the buyer, and ObjectType below is set from the same test.
                    row.idItem = p.idBuyer == 0 ? ConvertBuypointId(p.idBuyPoint) : ConvertBuyerId(p.idBuyer);
                    row.ObjectType = p.idBuyer == 0 ? 206 : 205;
                    row.idPriceType = p.idPriceType;
                    row.verstamp = 0;

                    id++;

                    res.refPriceTypesClients.AddrefPriceTypesClientsRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefPriceTypesClientsError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(p));
                }
            }

            return res;
        }

        private Mt3 ConvertChGetId(Mt2 _mt2db, Mt3 _mt3db)
        {
            // A single fixed row is added whatever the source contains.
            _mt3db.chGetId.AddchGetIdRow(1, 1, 1, true);
            return _mt3db;
        }

        /// <summary>
        /// The query joins Goods to QuantLimit by goods and then to PriceList by goods and zone,
        /// and groups the PriceR values by goods, price type and sale condition. Each group is
        /// joined to that goods' Units and left-joined to WeightGoods. A unit is kept only when its
        /// Convert equals the weight coefficient, or equals 1 when there is no weight record. The
        /// kept units are then grouped under their price group.
        /// </summary>
        private Mt3 ConvertRefPricelist(Mt2 mt2db, Mt3 res)
        {
            //Выборка
            var groupUnits = from g in mt2db.Goods
                             join ql in mt2db.QuantLimit on g.idGoods equals ql.idGoods
                             join pl in mt2db.PriceList on new { ql.idGoods, ql.idZone } equals new { pl.idGoods, pl.idZone }
                             group new { pl.PriceR } by new { g.idGoods, ql.idPriceType, ql.idSaleCond } into price
                             join u in mt2db.Unit on price.Key.idGoods equals u.idGoods
                             join w in mt2db.WeightGoods on u.idGoods equals w.idGoods into lj
                             from g in lj.DefaultIfEmpty()
                             where u.Convert == (g == null ? 1 : g.WeightCoeff)
                             group new { u.idUnit, u.Convert } by price;

            // The counter is pre-incremented, so the first price-list row gets 1, and that number
            // is reused for id, idRow and MTCode.
            int rId = 0;

            foreach (var item in groupUnits)
            {
                try
                {
                    var row = res.refPriceList.NewrefPriceListRow();


                    row.id = ++rId;
                    row.deleted = false;
                    row.idDistributor = idDistributor;
                    row.idGoods = item.Key.Key.idGoods;
                    row.idPayType = item.Key.Key.idSaleCond;
                    row.idPriceType = item.Key.Key.idPriceType;
                    row.idRow = rId;
                    // When several units pass the Convert filter, only the first one is used.
                    row.idUnit = item.ElementAt(0).idUnit;
                    row.MTCode = rId;
                    row.outercode = "";
                    // The price is the group's first PriceR scaled by the unit's Convert; for
                    // example, PriceR 10 with Convert 1 gives 10, and PriceR 10 for a weight good
                    // with coefficient 0.5 gives 5. If several zones give different prices, only
                    // the first one counts.
                    row.Price = (decimal)item.Key.ElementAt(0).PriceR * (decimal)item.ElementAt(0).Convert;
                    row.verstamp = 0;

                    res.refPriceList.AddrefPriceListRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefPriceTypesClientsError", true));
                }
            }

            return res;
        }

        private Mt3 ConvertRefPriceTypes(Mt2 mt2db, Mt3 res)
        {
            // Price types are grouped by idPriceType, and only the first row of each group is
            // converted.
            var grp = from pt in mt2db.PriceType group pt by pt.idPriceType;
            Mt2.PriceTypeRow r;

            foreach (var t in grp)
            {
                // The row is taken outside the try block and declared outside the loop so that the
                // catch can pass it to GetErrorDataDescription.
                r = t.ElementAt(0);
                
                try
                {
                    var row = res.refPriceTypes.NewrefPriceTypesRow();

                    row.deleted = false;
                    row.Extra = 0;
                    row.id = r.idPriceType;
                    row.idBasePriceType = 0;
                    // Currency comes from the plugin field; base price type and extra are fixed at
                    // 0.
                    row.idCurrency = idCurrency;
                    row.idDistributor = idDistributor;
                    row.idRow = r.idPriceType;
                    row.MTCode = r.idPriceType;
                    row.Name = r.Name;
                    row.outercode = "";
                    row.verstamp = 0;

                    res.refPriceTypes.AddrefPriceTypesRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefPriceTypesError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(r));
                }
            }

            return res;
        }

        private Mt3 ConvertRefPayTypes(Mt2 mt2db, Mt3 res)
        {
            // Sale conditions are left-joined to the target enums on OperationType = MTCode, with
            // a null OperationType turned into the key -1. A condition with no matching enum is
            // kept with t null. A match is kept only when its CodeKey contains ConstType_PayKind,
            // so a condition whose matches are all other enums is dropped entirely, and a
            // condition matching several pay-kind enums yields one row for each of them.
            var grpResult = from sc in mt2db.SaleCond
                            join tmp in res.Enums on sc.IsOperationTypeNull() ? -1 : sc.OperationType equals tmp.MTCode into ntmp
                            from t in ntmp.DefaultIfEmpty()
                            where t == null || t.CodeKey.Contains("ConstType_PayKind")
                            select new { sc, t };

            foreach (var r in grpResult)
            {
                try
                {
                    var row = res.refPayTypes.NewrefPayTypesRow();

                    row.deleted = false;
                    row.id = r.sc.idSaleCond;
                    row.idDistributor = idDistributor;
                    // With no matching pay-kind enum, the pay kind is 0.
                    row.idPayKind = r.t == null ? 0 : r.t.id;
                    row.idRow = r.sc.idSaleCond;
                    row.MTCode = r.sc.idSaleCond;
                    row.Name = r.sc.Name;
                    row.outercode = "";
                    row.verstamp = 0;

                    res.refPayTypes.AddrefPayTypesRow(row);
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefPayTypesError", true));
                }
            }

            return res;
        }

        /// <summary>
        /// Returns a weight factor in kilograms from a unit name. The name is lower-cased, dots are
        /// turned into spaces and the result is trimmed, so "Кг." becomes "кг" and gives 1, and
        /// "г." gives 0.001. Any other name gives 0, and a null name throws.
        /// </summary>
        private double GetWeightFromUnitName(string unitName)
        {
            double res = 0;

            switch (unitName.ToLower().Replace('.', ' ').Trim())
            {
                case "кг": res = 1; break;
                case "г": res = 0.001; break;
            }

            return res;
        }

        #endregion
    }
}
