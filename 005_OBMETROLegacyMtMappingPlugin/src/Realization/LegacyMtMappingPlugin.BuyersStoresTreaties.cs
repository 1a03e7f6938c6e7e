/*
 * Converts legacy MT2 data into rows of the Mt3 data set: buyer turnover history and opening
 * debts, stores, and customer treaties with their buypoint links. Each method appends to the Mt3
 * instance it is given and returns that same instance, so calls can be chained. Each source row is
 * handled inside its own try block, so an exception is logged through a resource-backed message
 * and the loop moves on to the next row. The methods rely on the ConvertBuyerId and
 * ConvertBuypointId helpers and the idCurrency field, and ConvertRefStores also updates the shared
 * idDefaultStore field.
 */
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using System;
using LegacyMtMappingPlugin;
using System.Linq;
using System.Reflection;

namespace OBMETRO.LegacyMtMappingPlugin.Realization
{
    public partial class LegacyMtMappingPlugin : MarshalByRefObject, IMappingPlugin
    {
        #region Convert[Ref/Rg]Table methods

        /// <summary>
        /// Fills rgBuyers in two passes that share the counter i. The first pass writes one row per
        /// QWHist entry, and the second writes opening-debt rows whose source depends on rights
        /// entry 65. Ids continue from the first pass: three history rows get ids 1 to 3, and the
        /// first debt row gets 4.
        /// </summary>
        Mt3 ConvertRgBuyersMT2v12(Mt2 mt2db, Mt3 res)
        {
            // i grows only after a row has been added, so a row that fails to convert leaves no
            // gap in the ids.
            int i = 1;

            foreach (Mt2.QWHistRow v in mt2db.QWHist.Rows)
            {
                try
                {
                    Mt3.rgBuyersRow rgbuy = res.rgBuyers.NewrgBuyersRow();
                    rgbuy.id = i; //pk не учитывается системой - записываем 1, затем подсчитываем
                    rgbuy.Amount = (decimal)v.SumR;
                    rgbuy.Period = v.DocDatTime;
                    rgbuy.idBuyer = ConvertBuyerId(v.idBuyer);
                    rgbuy.idBuyPoint = ConvertBuypointId(v.idBuyPoint);
                    rgbuy.idRoute = 0; //<в старой MT нет соответствующего справочника>
                    rgbuy.idCounteragent = 0; //<в старой MT нет соответствующего справочника>
                    // Unlike the buyer and buypoint ids above, the seller id is copied unchanged.
                    rgbuy.idFirm = v.idSaler;
                    rgbuy.idRefDoc = 0; //<в старой MT нет соответствующего справочника>
                    rgbuy.idCurrency = idCurrency;
                    rgbuy.deleted = false;
                    rgbuy.RefDocInfo = v.Num1CNakl;
                    rgbuy.idAgreement = 0; //<в старой MT нет соответствующего справочника>
                    rgbuy.verstamp = 0;

                    res.rgBuyers.AddrgBuyersRow(rgbuy);
                    i++;
                }
                catch
                {
                    // The row is skipped and i is not incremented, so the next history row takes
                    // this id.
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RgBuyersQwHistError",
                                                                              true));
                }
            }
            //Учитывать документы как задолженности? берем Права один раз
            bool rights = mt2db.Rights.FirstOrDefault(r => r.idRight == 65)?.Allow == 0;

            // This is true only when a Rights row with idRight 65 exists and its Allow is 0. If no
            // such row exists, the null-conditional yields null, which does not equal 0, so the
            // owner-debt branch below runs.
            if (rights)
            {
                // DistribNet is inner-joined to Buypoint, so entries without a matching buypoint
                // are dropped. The result is then group-joined to QWHist by outlet, and an outlet
                // with no history sums to 0 and keeps its full DebtsR. Example: DebtsR 500 with
                // history rows of 200 and 100 gives Debt 200.
                var result =
                    from dn in mt2db.DistribNet
                    join bp in mt2db.Buypoint on dn.idBuypoint equals bp.idBuyPoint
                    join qwh in mt2db.QWHist on dn.idBuypoint equals qwh.idBuyPoint
                    into qwhg
                    select new
                        {
                            dn,
                            bp,
                            DebtsR = dn.DebtsR,
                            Debt = dn.DebtsR - qwhg.Sum(h => h.SumR)
                        };


                foreach (var resultone in result)
                {
                    try
                    {
                        // Only outlets whose history has not yet covered DebtsR get a row. In the
                        // example above, history totalling 500 gives Debt 0, and nothing is
                        // written.
                        if (resultone.Debt > 0)
                        {
                            Mt3.rgBuyersRow newrgbuy = res.rgBuyers.NewrgBuyersRow();

                            newrgbuy.id = i; //pk не учитывается системой - записываем 1, затем подсчитываем
                            // Debt only decides whether this row is written; the amount stored is
                            // the outlet's full DebtsR.
                            newrgbuy.Amount = (decimal)resultone.DebtsR;
                            // Every debt row gets the same fixed date, while history rows carry
                            // their own DocDatTime.
                            newrgbuy.Period = new DateTime(1900, 01, 01);
                            newrgbuy.idBuyer = ConvertBuyerId(resultone.bp.idBuyer);
                            newrgbuy.idBuyPoint = ConvertBuypointId(resultone.bp.idBuyPoint);
                            newrgbuy.idRoute = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idCounteragent = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idFirm = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idRefDoc = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idCurrency = idCurrency;
                            newrgbuy.deleted = false;
                            newrgbuy.RefDocInfo = ""; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idAgreement = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.verstamp = 0;
                            res.rgBuyers.AddrgBuyersRow(newrgbuy);
                            i++;
                        }
                    }
                    catch
                    {
                        // A failure here skips only this outlet; ids already given out are kept.
                        Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RgBuyersDebtsByOutletsError",
                                                                                  true));
                    }
                }
            }
            else
            {
                // Debts are group-joined to QWHist by buyer, and Debt is SummFucR minus that
                // buyer's history sum. Example: SummFucR 300 with history of 120 gives Debt 180,
                // and that remainder becomes the Amount below.
                var result =
                    from d in mt2db.debts
                    join qwh in mt2db.QWHist on d.idBuyer equals qwh.idBuyer
                    into qwhg
                    select new
                        {
                            d,
                            Debt = d.SummFucR - qwhg.Sum(h => h.SumR)
                        };

                foreach (var resultone in result)
                {
                    try
                    {
                        if (resultone.Debt > 0)
                        {
                            Mt3.rgBuyersRow newrgbuy = res.rgBuyers.NewrgBuyersRow();

                            newrgbuy.id = i; //pk не учитывается системой - записываем 1, затем подсчитываем
                            newrgbuy.Amount = (decimal)resultone.Debt;
                            newrgbuy.Period = new DateTime(1900, 01, 01);
                            newrgbuy.idBuyer = ConvertBuyerId(resultone.d.idBuyer);
                            // These rows are per buyer, so no outlet is set.
                            newrgbuy.idBuyPoint = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idRoute = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idCounteragent = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idFirm = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idRefDoc = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idCurrency = idCurrency;
                            newrgbuy.deleted = false;
                            newrgbuy.RefDocInfo = ""; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idAgreement = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.verstamp = 0;
                            res.rgBuyers.AddrgBuyersRow(newrgbuy);
                            i++;
                        }
                    }
                    catch
                    {
                        Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RgBuyersDebtsByOwnersError",
                                                                                  true));
                    }
                }
            }
            // Returns the same Mt3 that was passed in, now holding both the history rows and the
            // debt rows.
            return res;
        }

        /// <summary>
        /// Same two-pass conversion as the v12 method, with the same id numbering and error
        /// handling. The difference is that outlet debts are read straight from Buypoint.DebtsR,
        /// without going through DistribNet.
        /// </summary>
        Mt3 ConvertRgBuyersMT2v11(Mt2 mt2db, Mt3 res)
        {
            int i = 1;

            foreach (Mt2.QWHistRow v in mt2db.QWHist.Rows)
            {
                try
                {
                    Mt3.rgBuyersRow rgbuy = res.rgBuyers.NewrgBuyersRow();
                    rgbuy.id = i; //pk не учитывается системой - записываем 1, затем подсчитываем
                    rgbuy.Amount = (decimal)v.SumR;
                    rgbuy.Period = v.DocDatTime;
                    rgbuy.idBuyer = ConvertBuyerId(v.idBuyer);
                    rgbuy.idBuyPoint = ConvertBuypointId(v.idBuyPoint);
                    rgbuy.idRoute = 0; //в MT2 нет соответствующего справочника
                    rgbuy.idCounteragent = 0; //в MT2 нет соответствующего справочника
                    rgbuy.idFirm = v.idSaler;
                    rgbuy.idRefDoc = 0; //в MT2 нет соответствующего справочника
                    rgbuy.idCurrency = idCurrency;
                    rgbuy.deleted = false;
                    rgbuy.RefDocInfo = v.Num1CNakl;
                    rgbuy.idAgreement = 0; //в MT2 нет соответствующего справочника
                    rgbuy.verstamp = 0;

                    res.rgBuyers.AddrgBuyersRow(rgbuy);
                    i++;
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RgBuyersQwHistError",
                                                                              true));
                }
            }


            // Same test as in the v12 method: a missing rights row 65 counts as false and selects
            // the owner-debt branch.
            bool rights = mt2db.Rights.FirstOrDefault(r => r.idRight == 65)?.Allow == 0;

            if (rights)
            {
                // Every Buypoint is group-joined to its QWHist rows by outlet id. An outlet with
                // no history has a sum of 0, so any positive DebtsR produces a row.
                var result =
                    from bp in mt2db.Buypoint
                    join qwh in mt2db.QWHist on bp.idBuyPoint equals qwh.idBuyPoint
                    into qwhg
                    select new
                        {
                            bp,
                            DebtsR = bp.DebtsR,
                            Debt = bp.DebtsR - qwhg.Sum(h => h.SumR)
                        };


                foreach (var resultone in result)
                {
                    try
                    {
                        if (resultone.Debt > 0)
                        {
                            Mt3.rgBuyersRow newrgbuy = res.rgBuyers.NewrgBuyersRow();

                            newrgbuy.id = i; //pk не учитывается системой - записываем 1, затем подсчитываем
                            // As in v12, the amount is the full DebtsR, and the computed remainder
                            // only filters.
                            newrgbuy.Amount = (decimal)resultone.DebtsR;
                            newrgbuy.Period = new DateTime(1900, 01, 01);
                            newrgbuy.idBuyer = ConvertBuyerId(resultone.bp.idBuyer);
                            newrgbuy.idBuyPoint = ConvertBuypointId(resultone.bp.idBuyPoint);
                            newrgbuy.idRoute = 0; //в MT2 нет соответствующего справочника
                            newrgbuy.idCounteragent = 0; //в MT2 нет соответствующего справочника
                            newrgbuy.idFirm = 0; //в MT2 нет соответствующего справочника
                            newrgbuy.idRefDoc = 0; //в MT2 нет соответствующего справочника
                            newrgbuy.idCurrency = idCurrency;
                            newrgbuy.deleted = false;
                            newrgbuy.RefDocInfo = ""; //в MT2 нет соответствующего справочника
                            newrgbuy.idAgreement = 0; //в MT2 нет соответствующего справочника
                            newrgbuy.verstamp = 0;
                            res.rgBuyers.AddrgBuyersRow(newrgbuy);
                            i++;
                        }
                    }
                    catch
                    {
                        Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RgBuyersDebtsByOutletsError",
                                                                                  true));
                    }
                }
            }
            else
            {
                // This owner-debt branch is identical to the v12 one: the remainder of SummFucR
                // after the buyer's history becomes the Amount.
                var result =
                    from d in mt2db.debts
                    join qwh in mt2db.QWHist on d.idBuyer equals qwh.idBuyer
                    into qwhg
                    select new
                        {
                            d,
                            Debt = d.SummFucR - qwhg.Sum(h => h.SumR)
                        };

                foreach (var resultone in result)
                {
                    try
                    {
                        if (resultone.Debt > 0)
                        {
                            Mt3.rgBuyersRow newrgbuy = res.rgBuyers.NewrgBuyersRow();

                            newrgbuy.id = i; //pk не учитывается системой - записываем 1, затем подсчитываем
                            newrgbuy.Amount = (decimal)resultone.Debt;
                            newrgbuy.Period = new DateTime(1900, 01, 01);
                            newrgbuy.idBuyer = ConvertBuyerId(resultone.d.idBuyer);
                            newrgbuy.idBuyPoint = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idRoute = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idCounteragent = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idFirm = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idRefDoc = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idCurrency = idCurrency;
                            newrgbuy.deleted = false;
                            newrgbuy.RefDocInfo = ""; //<в старой MT нет соответствующего справочника>
                            newrgbuy.idAgreement = 0; //<в старой MT нет соответствующего справочника>
                            newrgbuy.verstamp = 0;
                            res.rgBuyers.AddrgBuyersRow(newrgbuy);
                            i++;
                        }
                    }
                    catch
                    {
                        Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RgBuyersDebtsByOwnersError",
                                                                                  true));
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Copies each Store row into refStores, keeping the source store id. It also picks
        /// idDefaultStore from the non-fixed stores and, if none qualifies, falls back to the first
        /// store added.
        /// </summary>
        Mt3 ConvertRefStores(Mt2 mt2db, Mt3 res)
        {
            long firstidStore = 0;
            foreach (Mt2.StoreRow row in mt2db.Store)
            {
                try
                {
                    Mt3.refStoresRow newStoresRow = res.refStores.NewrefStoresRow();

                    newStoresRow.Code = "";
                    newStoresRow.CodeDistr = "";
                    newStoresRow.deleted = false;
                    newStoresRow.id = row.idStore;
                    // A source of version MT212 carries a distributor per store; for any other
                    // version the plugin-level idDistributor field is used.
                    newStoresRow.idDistributor = _srcMtVersion == MtVersion.MT212
                        ? row.idDistributor
                        : idDistributor;
                    newStoresRow.idRow = row.idStore;
                    newStoresRow.idStorekeeper = 0;
                    // Type 1 when FixedStore is missing or 0, otherwise type 2. The default-store
                    // choice below considers only type 1.
                    newStoresRow.idStoreType = row.IsFixedStoreNull() || row.FixedStore == 0 ? 1 : 2;
                    // The id, idRow and MTCode fields all take idStore, so other tables can refer
                    // to stores by their source ids.
                    newStoresRow.MTCode = row.idStore;
                    newStoresRow.Name = row.Name;
                    newStoresRow.outercode = "";
                    newStoresRow.verstamp = 0;

                    res.refStores.AddrefStoresRow(newStoresRow);

                    // Set only after a successful add. A store whose id is 0 leaves the value
                    // unset, so the next store fills it.
                    if (firstidStore == 0)
                        firstidStore = newStoresRow.id;

                    if (newStoresRow.idStoreType == 1)
                    {
                        // idDefaultStore may already be nonzero on entry. While it is 0, the first
                        // type-1 store takes it, and afterwards any type-1 store whose name
                        // contains the substring replaces it, so the last match wins. Example:
                        // stores 5 (fixed), 6 and 7 (not fixed), with only 7's name matching, give
                        // 6 and then 7.
                        if (idDefaultStore == 0 || newStoresRow.Name.Contains("сновной"))
                            idDefaultStore = newStoresRow.id;
                    }
                }
                catch
                {
                    // Two entries are logged: the generic message and a description of the failing
                    // source row.
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember("caldeVex", "RefStoresError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(row));
                }
            }

            // If no type-1 store was chosen, any stored type is accepted. The value stays 0 when
            // no store was added.
            if (idDefaultStore == 0)
                idDefaultStore = firstidStore;

            return res;
        }

        /// <summary>
        /// Adds one refBuypointAgreements row linking a converted buypoint id to an agreement id.
        /// The agreement id is passed through unchanged.
        /// </summary>
        Mt3 AddBuypointAgreement(long idBuypointAgreement, long idBuypoint, long idAgreement, Mt3 res)
        {
            Mt3.refBuypointAgreementsRow newBuypointAgreementsRow = res.refBuypointAgreements.NewrefBuypointAgreementsRow();

            // The row id is the argument plus one. The assignment back to the parameter changes
            // only the local copy, so the caller's counter is unaffected. With the caller passing
            // ++counter starting from 0, the ids come out as 2, 3, 4 and so on.
            newBuypointAgreementsRow.id = idBuypointAgreement = idBuypointAgreement + 1;
            newBuypointAgreementsRow.idBuypoint = ConvertBuypointId(idBuypoint);
            newBuypointAgreementsRow.idAgreement = idAgreement;
            newBuypointAgreementsRow.isBase = false;
            newBuypointAgreementsRow.deleted = false;
            newBuypointAgreementsRow.verstamp = 0;

            res.refBuypointAgreements.AddrefBuypointAgreementsRow(newBuypointAgreementsRow);

            return res;
        }

        /// <summary>
        /// Writes one refCATreaties row per Treates row, then links each treaty to buypoints
        /// through AddBuypointAgreement: to every buypoint of the buyer, or to a single buypoint
        /// when the treaty names one.
        /// </summary>
        Mt3 ConvertRefCATreaties(Mt2 mt2db, Mt3 res)
        {

            // This is a left outer join. Each treaty is paired with every buypoint of its buyer,
            // or with one null entry when the buyer has none. Grouping by the treaty row produces
            // one group per treaty.
            var ResultRows =
                from tr in mt2db.Treates
                join bp in mt2db.Buypoint on tr.idBuyer equals bp.idBuyer
                into trbpn
                from trbp in trbpn.DefaultIfEmpty()
                group new { trbp } by tr into g
                select new
                {
                    trdate = g.Key,
                    resROW = g
                };

            // One counter shared across all treaties. It is incremented before each
            // AddBuypointAgreement call, so link ids never repeat within a single run.
            long idBuypointAgreement = 0;

            foreach (var resultone in ResultRows)
            {
                Mt2.TreatesRow row = resultone.trdate;
                try
                {
                    Mt3.refCATreatiesRow newRefCATreatiesRow = res.refCATreaties.NewrefCATreatiesRow();

                    // The treaty keeps its source id as both id and idRow, and that same id is
                    // used as idAgreement in the buypoint links.
                    newRefCATreatiesRow.id = row.idTreaty;
                    newRefCATreatiesRow.idRow = row.idTreaty;
                    newRefCATreatiesRow.idCounterAgent = row.idFormBuyer;
                    newRefCATreatiesRow.Name = row.TreatyName;
                    newRefCATreatiesRow.StartDate = row.StartDate;
                    newRefCATreatiesRow.EndDate = row.EndDate;

                    //Ограничения по сумме кредита: -1 - не ограничен. На это указывает CanExceedLimit
                    newRefCATreatiesRow.TurnoverLimit = new decimal(0);
                    newRefCATreatiesRow.TurnoverLimitBalance = new decimal(0);
                    // Debt and its balance start at zero, like the turnover limits above.
                    newRefCATreatiesRow.Debt = new decimal(0);
                    newRefCATreatiesRow.DebtBalance = new decimal(0);


                    newRefCATreatiesRow.DebtPeriod = 0; //-1 - не ограничен
                    newRefCATreatiesRow.DebtPeriodRest = 0; //-1 - не ограничен
                    newRefCATreatiesRow.CanExceedLimit = false;

                    // Order and discount bounds are also written as zero; no Treates field feeds
                    // them.
                    newRefCATreatiesRow.MaxOrderAmount = new decimal(0);
                    newRefCATreatiesRow.MinOrderAmount = new decimal(0);
                    newRefCATreatiesRow.MaxDiscountRate = new decimal(0);
                    newRefCATreatiesRow.MinDiscountRate = new decimal(0);

                    newRefCATreatiesRow.idPriceType = 0; //<в старой MT нет соответствующего справочника>
                    // As in the rgBuyers history rows, the seller id is copied unchanged as the
                    // firm.
                    newRefCATreatiesRow.idFirm = row.idSaler;
                    newRefCATreatiesRow.deleted = false;
                    newRefCATreatiesRow.verstamp = 0;

                    res.refCATreaties.AddrefCATreatiesRow(newRefCATreatiesRow);

                    // When idBuyPoint is 0, one link is added per buypoint in the group. If the
                    // buyer has no buypoints, the group holds a null trbp, so reading idBuyPoint
                    // throws. The catch then logs the error, while the treaty row added above
                    // stays in the table.
                    if (row.idBuyPoint == 0) //договор для всей торговой сети
                    {
                        foreach (var v in resultone.resROW)
                            res = AddBuypointAgreement(++idBuypointAgreement, v.trbp.idBuyPoint, row.idTreaty, res);
                    }
                    else //договор для точки
                        res = AddBuypointAgreement(++idBuypointAgreement, row.idBuyPoint, row.idTreaty, res);
                }
                catch
                {
                    // Links added before the failure, and counter increments already made, are
                    // kept; only the rest of this treaty's links are skipped.
                    Log(LogLevel.Error,
                        ResourcesManager.Instance().GetMember("caldeVex", "BuypointAgreementsError", true));
                    Log(LogLevel.Error, GetErrorDataDescription(row));
                }
            }
            return res;
        }

        #endregion
    }
}
