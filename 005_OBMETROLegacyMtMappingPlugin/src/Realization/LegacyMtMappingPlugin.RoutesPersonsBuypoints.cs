/*
 * Builds the reference tables of the Mt3 result from the single-route data of an Mt2 source: route
 * visits, territories, positions and employee links, physical persons, route, currency,
 * distributors, classifiers and classifier names. Each converter takes the source and the result,
 * adds rows to res tables and returns res, so callers can chain them. They share instance fields
 * (idRoute, idDistributor, idPositionAgent, idPositionSv, idEmployeeAgent, idEmployeeSv,
 * idCurrency) and branch on _srcMtVersion and _mapMode. Several converters catch failures per row
 * and log a resource message, so one bad row does not stop the rest. The id helpers at the end
 * shift or split 64-bit ids to move between the two id ranges.
 */
using System;
using LegacyMtMappingPlugin;
using System.Collections.Generic;
using OBMETRO.LegacyMtMappingPlugin.Realization;
using System.Linq;
namespace OBMETRO.LegacyMtMappingPlugin.Realization
{
    #region Implements IPlugin

    public partial class LegacyMtMappingPlugin : MarshalByRefObject, OBMETRO.SharedInterfaces.Specification.IMappingPlugin, OBMETRO.SharedInterfaces.Specification.IPlugin, OBMETRO.SharedInterfaces.Specification.IObserver
    {
        #region Конвертация визитов супервизора

        /// <summary>
        /// Builds refRouteVisits in two passes. The first pass covers buypoints whose route bitmask
        /// marks cycle days, with order and planned time from BuyPointOrder. The second pass covers
        /// RouteDay rows whose date falls on a cycle day that the first pass did not produce. Visit
        /// ids are numbered from 1 across both passes.
        /// </summary>
        private Mt3 ConvertRefRouteVisits(Mt2 mt2db, Mt3 res)
        {
            int id = 0;
            // Length of the visit cycle in days: for example, MultyWeekCount 2 gives 14 days. Only
            // the first DDR row is read. A zero count makes the modulo in q3 throw
            // DivideByZeroException.
            int dayCount = 7 * mt2db.DDR[0].MultyWeekCount;
            SortedList<int, BuypointVisitDayList> dict = new SortedList<int, BuypointVisitDayList>();

            // Only buypoints with a non-zero route mask take part. Grouping by id leaves one entry
            // per buypoint even if the table repeats an id.
            var q1 = from bp in mt2db.Buypoint
                     where bp.MultyWeekRoute > 0
                     orderby bp.idBuyPoint
                     group bp by bp.idBuyPoint;

            foreach (var grp in q1)
            {
                // When an id is repeated, only the first row's mask is used.
                Mt2.BuypointRow bpr = grp.FirstOrDefault();

                BuypointVisitDayList list = new BuypointVisitDayList(bpr.idBuyPoint);
                for (int i = 1; i <= dayCount; i++)
                {
                    // Bit i-1 of the mask marks cycle day i. For example, a mask of 5 (binary 101)
                    // yields days 1 and 3.
                    if ((1 << (i - 1) & bpr.MultyWeekRoute) != 0)
                    {
                        list.Add(i, new BuypointVisitDay(i));
                    }
                }
                // Ids are unique after grouping, so Add cannot hit a duplicate key. Because
                // SortedList keeps its keys ordered, visits are later emitted in ascending
                // buypoint id.
                dict.Add(bpr.idBuyPoint, list);
            }
            // Order rows beyond the cycle length are dropped. The rest are grouped per buypoint so
            // they can be matched against the day lists built above.
            var q2 = from bpo in mt2db.BuyPointOrder
                     where bpo.NumDay <= dayCount
                     orderby bpo.idBuyPoint
                     group new BuyPointOrderItem<Mt2.BuyPointOrderRow>(bpo) by bpo.idBuyPoint;

            foreach (var grp in q2)
            {
                // Order rows for buypoints without a route mask are ignored.
                if (dict.ContainsKey(grp.Key))
                {
                    BuypointVisitDayList vdl = dict[grp.Key];
                    foreach (BuyPointOrderItem<Mt2.BuyPointOrderRow> item in grp)
                    {
                        // Only days set in the mask get order data. If several order rows name the
                        // same day, the last one enumerated wins.
                        if (vdl.ContainsKey(item.bpo.NumDay))
                        {
                            BuypointVisitDay vd = vdl[item.bpo.NumDay];
                            vd.orderNo = item.bpo.Order;
                            // A null planned time becomes 1900-01-01, the same placeholder date
                            // used for unset dates elsewhere in this file.
                            vd.planned = item.bpo.IsVisitPlannedNull() ? new DateTime(1900, 1, 1) : item.bpo.VisitPlanned;
                        }
                    }
                }
            }
            // Days without an order row keep whatever orderNo and planned values BuypointVisitDay
            // was constructed with.
            foreach (BuypointVisitDayList vdl in dict.Values)
            {
                foreach (BuypointVisitDay vd in vdl.Values)
                {
                    // Pre-increment numbers visits 1, 2, 3 and so on. The visit date is the
                    // placeholder 1900-01-01 and the cycle day number is passed as the day.
                    res = addRouteVisit(++id,
                        vdl.idBuyPoint,
                        new DateTime(1900, 1, 1),
                        vd.planned,
                        vd.dayNo,
                        vd.orderNo,
                        res);
                }
            }

            // The cycle start date; days counted from it map each RouteDay date onto a cycle day.
            DateTime YearsBeginDate = mt2db.DDR[0].BeginPoint;

            // Selects RouteDay rows with no existing visit for the same converted buypoint id on
            // the same cycle day. With dayCount 14, a date 20 days after BeginPoint gives 20 % 14
            // + 1 = 7. The query is deferred, so the inner check runs against res.refRouteVisits
            // as it stands when each RouteDay row is reached, including rows added earlier in the
            // loop below.
            var q3 = from rd in mt2db.RouteDay
                     where !(
                            from i in res.refRouteVisits
                            where i.idBuyPoint == ConvertBuypointId(rd.id)
                            where i.Visit == (((rd.DatTim.Subtract(YearsBeginDate)).Days) % dayCount + 1)
                            select i
                        ).Any()
                     select rd;

            foreach (Mt2.RouteDayRow rr in q3)
            {
                // These visits carry the actual date and planned time, with day number and order
                // both 0. This keeps them apart from the mask-based visits, which always have a
                // day number of 1 or more.
                res = addRouteVisit(++id,
                                rr.id,
                                rr.DatTim,
                                rr.VisitPlanned,
                                0,
                                0,
                                res);
            }

                     return res;
        }

        #endregion

        #region конвертация территорий из мест покупок

        /// <summary>
        /// Adds one territory row per distinct buypoint id, including buypoints with no route mask,
        /// all tied to the single route idRoute. The row id equals the converted buypoint id. A
        /// failing row is logged and skipped.
        /// </summary>
        private Mt3 ConvertRefRouteTerritory(Mt2 mt2db, Mt3 res)
        {
            var q = from bp in mt2db.Buypoint
                    group bp by bp.idBuyPoint;

            foreach (var grp in q)
            {
                // When an id is repeated, only its first row is used.
                Mt2.BuypointRow bpr = grp.FirstOrDefault();

                try
                {
                    Mt3.refRouteTerritoryRow newRrtr = res.refRouteTerritory.NewrefRouteTerritoryRow();
                    newRrtr.deleted = false;
                    newRrtr.idBuyPoint = ConvertBuypointId(bpr.idBuyPoint);
                    // Reuses the converted buypoint id as the row id, so two source ids that
                    // convert to the same value collide here, and that row goes to the catch.
                    newRrtr.id = newRrtr.idBuyPoint;
                    newRrtr.idRoute = idRoute;
                    newRrtr.idSegment = 0;
                    // Both range ends get the placeholder date 1900-01-01.
                    newRrtr.RangeFrom = new DateTime(1900, 1, 1);
                    newRrtr.RangeTo = new DateTime(1900, 1, 1);
                    newRrtr.verstamp = 0;
                    res.refRouteTerritory.AddrefRouteTerritoryRow(newRrtr);
                }
                catch
                {
                    Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("caldeVex", "RefRouteTerritoryError", true));
                }
            }

            return res;
        }

        #endregion

        #region Конвертация  справочника Место сотрудника(рабочее место)

        /// <summary>
        /// Writes two fixed links with ids 1 and 2: the agent employee to the agent position, and
        /// the supervisor employee to the supervisor position. The source is not read.
        /// </summary>
        Mt3 ConvertRefEmployeePositions(Mt2 mt2db, Mt3 res)
        {

            Mt3.refEmployeesPositionsRow rp = res.refEmployeesPositions.NewrefEmployeesPositionsRow();
            rp.deleted = false;
            rp.id = 1;
            rp.idEmployee = idEmployeeAgent;
            rp.idPosition = idPositionAgent;
            rp.outercode = "";
            rp.verstamp = 0;
            res.refEmployeesPositions.AddrefEmployeesPositionsRow(rp);

            Mt3.refEmployeesPositionsRow rp2 = res.refEmployeesPositions.NewrefEmployeesPositionsRow();
            rp2.deleted = false;
            rp2.id = 2;
            rp2.idEmployee = idEmployeeSv;
            rp2.idPosition = idPositionSv;
            rp2.outercode = "";
            rp2.verstamp = 0;
            res.refEmployeesPositions.AddrefEmployeesPositionsRow(rp2);


            return res;
        }
        #endregion
        #region Конвертация  справочника Должности (рабочее место)

        /// <summary>
        /// Adds two positions, one for the agent and one for the supervisor. Their names come from
        /// the first DDR row. All classifier slots are zeroed, and both positions belong to
        /// idDistributor.
        /// </summary>
        private Mt3 ConvertRefPositions(Mt2 mt2db, Mt3 res)
        {
            Mt3.refPositionsRow rp = res.refPositions.NewrefPositionsRow();
            rp.deleted = false;
            rp.id = idPositionAgent;
            // The agent position gets chief 1 and parent 2, while the supervisor row below gets
            // chief 2 and parent 0.
            rp.idChief = 1;
            rp.idClassifier1 = 0;
            rp.idClassifier2 = 0;
            rp.idClassifier3 = 0;
            rp.idClassifier4 = 0;
            rp.idClassifier5 = 0;
            rp.idClassifier6 = 0;
            rp.idClassifier7 = 0;
            rp.idClassifier8 = 0;
            rp.idClassifier9 = 0;
            rp.idClassifier10 = 0;
            rp.idDistributor = idDistributor;
            rp.idMTVersion = 0;
            rp.idParent = 2;
            rp.Name = mt2db.DDR[0].Name;
            rp.outercode = "";
            rp.Password = "";
            rp.verstamp = 0;
            res.refPositions.AddrefPositionsRow(rp);
            


            Mt3.refPositionsRow rp2 = res.refPositions.NewrefPositionsRow();
            rp2.deleted = false;
            rp2.id = idPositionSv;
            rp2.idChief = 2;
            rp2.idClassifier1 = 0;
            rp2.idClassifier2 = 0;
            rp2.idClassifier3 = 0;
            rp2.idClassifier4 = 0;
            rp2.idClassifier5 = 0;
            rp2.idClassifier6 = 0;
            rp2.idClassifier7 = 0;
            rp2.idClassifier8 = 0;
            rp2.idClassifier9 = 0;
            rp2.idClassifier10 = 0;
            rp2.idDistributor = idDistributor;
            rp2.idMTVersion = 0;
            rp2.idParent = 0;
            // A null supervisor name becomes an empty string. The agent name above is read without
            // a null check.
            rp2.Name = mt2db.DDR[0].IsNameSVNull() ? "" : mt2db.DDR[0].NameSV;
            rp2.outercode = "";
            rp2.Password = "";
            rp2.verstamp = 0;
            res.refPositions.AddrefPositionsRow(rp2);

            return res;
        }

        #endregion

        #region Конвертация  справочника Маршруты

        /// <summary>
        /// Adds the single route: its id is idRoute, its code is the DDR id as text, its name and
        /// store come from the first DDR row, and it is owned by the agent position. Any failure is
        /// logged and res is returned unchanged.
        /// </summary>
        private Mt3 ConvertRefRoutes(Mt2 mt2db, Mt3 res)
        {
            try
            {
                Mt3.refRoutesRow rr = res.refRoutes.NewrefRoutesRow();
                rr.RouteID = 0;
                rr.Code = mt2db.DDR[0].idDDR.ToString();
                rr.deleted = false;
                rr.id = idRoute;
                rr.idDistributor = idDistributor;
                rr.idGPSMapDefault = 0;
                rr.idLandStore = 0;
                rr.idPosition = idPositionAgent;
                rr.idStore = mt2db.DDR[0].idStore;
                rr.IsOffice = false;
                rr.Name = mt2db.DDR[0].Name;
                rr.outercode = "";
                rr.verstamp = 0;
                res.refRoutes.AddrefRoutesRow(rr);
            }
            catch
            {
                Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("caldeVex", "RefRoutesError", true));
            }
            return res;
        }

        #endregion

        #region Конвертация  справочника Валюты
        /// <summary>
        /// Adds one fixed currency row under idCurrency and idDistributor through the positional
        /// row-adding method, so the argument order must match that table's column order.
        /// </summary>
        private Mt3 ConvertRefCurrencies(Mt2 mt2db, Mt3 res)
        {
            res.refCurrencies.AddrefCurrenciesRow(idCurrency, "Рубль", 810, "руб", 1, false, "", "Р", 1, idDistributor, 0, 1);
            return res;
        }
        #endregion

        #region Конвертация  справочника Дистрибьюторы
        /// <summary>
        /// Used for sources other than MT212: adds one distributor built only from the
        /// idDistributor field. Its code, id, idRow and view id all equal that value, and it has no
        /// parent.
        /// </summary>
        Mt3 ConvertRefDistributorsMT2v11(Mt2 mt2db, Mt3 res)
        {
            int defDistibutor = idDistributor;
            try
            {
                Mt3.refDistributorsRow rd = res.refDistributors.NewrefDistributorsRow();
                rd.Address = "";
                rd.Code = defDistibutor.ToString();
                rd.deleted = false;
                rd.id = defDistibutor;
                rd.idParent = 0;
                rd.idRow = defDistibutor;
                rd.idvDistrView = defDistibutor;
                rd.isActive = true;
                rd.IsRoot = false;
                rd.IsReplicatable =true;
                rd.Name = "Дистрибьютор";
                rd.NodeID = 0;
                rd.ObjectType = 0;
                rd.outercode = "";
                rd.TelNumber = "";
                rd.verstamp = 0;
                res.refDistributors.AddrefDistributorsRow(rd);
            }
            catch
            {
                Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("caldeVex", "RefDistributorsError", true));
            }
            return res;
        }
        /// <summary>
        /// Used for MT212 sources: copies each Distributor row. Every copied distributor gets
        /// idDistributor as its parent, and IsRoot comes from the source isPrimary flag.
        /// </summary>
        Mt3 ConvertRefDistributorsMT2v12(Mt2 mt2db, Mt3 res)
        {
            foreach (Mt2.DistributorRow drow in mt2db.Distributor.Rows)
            {
                try
                {
                    Mt3.refDistributorsRow rd = res.refDistributors.NewrefDistributorsRow();
                    rd.Address = "";
                    rd.Code = "";
                    rd.deleted = false;
                    rd.id = drow.idDistributor;
                    rd.idParent = idDistributor;
                    // A distributor is never its own parent: the row whose id equals idDistributor
                    // gets parent 0 instead.
                    if (rd.idParent == rd.id) rd.idParent = 0;
                    rd.idRow = drow.idDistributor;
                    rd.idvDistrView = drow.idDistributor;
                    rd.isActive = true;
                    rd.IsRoot = drow.isPrimary;
                    rd.IsReplicatable = true;
                    rd.Name = drow.Name;
                    // The distributor id is cast to short for NodeID, so the value fits this field
                    // only when the id is within the short range.
                    rd.NodeID = (short)drow.idDistributor;
                    rd.ObjectType = 0;
                    rd.outercode = "";
                    rd.TelNumber = "";
                    rd.verstamp = 0;
                    res.refDistributors.AddrefDistributorsRow(rd);
                }
                catch
                {
                    Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("caldeVex", "RefDistributorsError", true));
                    // Logs a description of the failing source row after the generic message, so
                    // the bad row can be found.
                    Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, GetErrorDataDescription(drow));
                }
            }
            return res;
        }

        /// <summary>
        /// Chooses the distributor converter by source version: MT212 reads the Distributor table,
        /// and any other version writes a single distributor from idDistributor.
        /// </summary>
        private Mt3 ConvertRefDistributors(Mt2 mt2db, Mt3 res)
        {
            if (_srcMtVersion == MtVersion.MT212)
            {
                return ConvertRefDistributorsMT2v12(mt2db, res);
            }
            else
            {
                return ConvertRefDistributorsMT2v11(mt2db, res);
            }
        }

        #endregion

        #region Конвертация  справочника ФизЛица

        /// <summary>
        /// Adds the agent and the supervisor as physical persons built from the first DDR row.
        /// Nothing is added when DDR is empty. Their ids are idEmployeeAgent and idEmployeeSv, and
        /// their idRow, MTCode and view id are fixed at 1 and 2.
        /// </summary>
        private Mt3 ConvertRefPhysicalPersons(Mt2 mt2db, Mt3 res)
        {
            if (mt2db.DDR.Rows.Count > 0)
            {
                Mt2.DDRRow drow = mt2db.DDR[0];

                Mt3.refPhysicalPersonsRow pp = res.refPhysicalPersons.NewrefPhysicalPersonsRow();
                pp.Age = 0;
                // A null code becomes an empty string, and the same value fills both Code and
                // CodeDistr.
                pp.Code = (drow.IsCodeNull()) ? "" : drow.Code;
                pp.CodeDistr = (drow.IsCodeNull()) ? "" : drow.Code;
                pp.Comment = "";
                // The widest DateTime range marks the person as accepted from the earliest date
                // and never dismissed.
                pp.DateAcceptance = DateTime.MinValue;
                pp.DateDismissal = DateTime.MaxValue;
                pp.deleted = false;
                pp.FactAddress = "";
                pp.FirstName = "";
                pp.MiddleName = "";
                pp.LastName = "";
                pp.Name = drow.Name;
                pp.id = idEmployeeAgent;
                pp.idAddressLive = 0;
                pp.idAddressRegister = 0;
                pp.idDistributor = idDistributor;
                pp.MTCode = pp.idRow = 1;
                pp.idvEmplView = 1;
                pp.INN = "";
                pp.IsMOL = true;
                pp.JurAddress = "";
                pp.Limit = 0;
                pp.outercode = "";
                pp.Password = "";
                pp.PersonDocument = "";
                pp.Phone = "";
                pp.Post = "";
                pp.PostIndex1 = "";
                pp.PostIndex2 = "";
                pp.Rights = 0;
                // SID is set to a one-byte array rather than left null.
                pp.SID = new byte[1];
                pp.verstamp = 0;
                pp.webLogin = "";
                pp.webPassword = "";
                pp.WindowsLogin = "";
                res.refPhysicalPersons.AddrefPhysicalPersonsRow(pp);

                Mt3.refPhysicalPersonsRow pp2 = res.refPhysicalPersons.NewrefPhysicalPersonsRow();
                pp2.Age = 0;
                // The supervisor's code and name come from the SV columns of the same DDR row,
                // with nulls turned into empty strings.
                pp2.Code = (drow.IsCodeSVNull()) ? "" : drow.CodeSV;
                pp2.CodeDistr = (drow.IsCodeSVNull()) ? "" : drow.CodeSV;
                pp2.Comment = "";
                pp2.DateAcceptance = DateTime.MinValue;
                pp2.DateDismissal = DateTime.MaxValue;
                pp2.deleted = false;
                pp2.FactAddress = "";
                pp2.FirstName = "";
                pp2.MiddleName = "";
                pp2.LastName = "";
                pp2.Name = (drow.IsNameSVNull()) ? "" : drow.NameSV;
                pp2.id = idEmployeeSv;
                pp2.idAddressLive = 0;
                pp2.idAddressRegister = 0;
                pp2.idDistributor = idDistributor;
                pp2.MTCode = pp2.idRow = 2;
                pp2.idvEmplView = 2;
                pp2.INN = "";
                pp2.IsMOL = true;
                pp2.JurAddress = "";
                pp2.Limit = 0;
                pp2.outercode = "";
                pp2.Password = "";
                pp2.PersonDocument = "";
                pp2.Phone = "";
                pp2.Post = "";
                pp2.PostIndex1 = "";
                pp2.PostIndex2 = "";
                pp2.Rights = 0;
                pp2.SID = new byte[1];
                pp2.verstamp = 0;
                pp2.webLogin = "";
                pp2.webPassword = "";
                pp2.WindowsLogin = "";
                res.refPhysicalPersons.AddrefPhysicalPersonsRow(pp2);
            }
            return res;
        }

        #endregion

        #region Конвертация  справочника Классификаторы
        /// <summary>
        /// Copies each Classifier row, using its id as id, idRow and MTCode, and assigns it to
        /// idDistributor. A failing row is logged together with its description and skipped.
        /// </summary>
        private Mt3 ConvertRefClassifiers(Mt2 mt2db, Mt3 res)
        {
            foreach (Mt2.ClassifierRow crow in mt2db.Classifier.Rows)
            {
                try
                {
                    Mt3.refClassifiersRow cl = res.refClassifiers.NewrefClassifiersRow();

                    cl.id = crow.idClassifier;
                    cl.idRow = crow.idClassifier;
                    cl.MTCode = crow.idClassifier;
                    cl.Name = crow.Name;
                    cl.idType = crow.idType;
                    cl.idDistributor = idDistributor;

                    cl.deleted = false;
                    cl.verstamp = 0;
                    cl.outercode = "";

                    res.refClassifiers.AddrefClassifiersRow(cl);
                }
                catch
                {
                    Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("caldeVex", "RefClassifiersError", true));
                    Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, GetErrorDataDescription(crow));
                }
            }
            return res;
        }
        #endregion

        #region Конвертация  справочника Классификаторы
        /// <summary>
        /// Copies each ClassifierName row, using its id as id, idRow and MTCode, and derives the
        /// value type from its CodeKey. Failures, including a null CodeKey on which Contains
        /// throws, are logged with the row description and skipped.
        /// </summary>
        private Mt3 ConvertRefClassifierNames(Mt2 mt2db, Mt3 res)
        {
            foreach (Mt2.ClassifierNameRow crow in mt2db.ClassifierName.Rows)
            {
                try
                {
                    Mt3.refClassifierNamesRow cl = res.refClassifierNames.NewrefClassifierNamesRow();

                    cl.Value = crow.Name;

                    // A case-sensitive substring test: a key such as "ItemNumber" gives "int",
                    // while "itemnumber" or any other key gives "nvarchar".
                    if (crow.CodeKey.Contains("Number"))
                    {
                        cl.Type = "int";
                    }
                    else
                    {
                        cl.Type = "nvarchar";
                    }

                    cl.id = cl.idRow = cl.MTCode = crow.idClassifierName;

                    cl.CodeKey = crow.CodeKey;
                    cl.verstamp = 0;
                    cl.Description = "";
                    res.refClassifierNames.AddrefClassifierNamesRow(cl);
                }
                catch
                {
                    Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, OBMETRO.SharedInterfaces.Realization.ResourcesManager.Instance().GetMember("caldeVex", "RefClassifierNamesError", true));
                    Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Error, GetErrorDataDescription(crow));
                }
            }
            return res;
        }
        #endregion


        #region Conveter Methods

        #region Конвертация Места покупки
        /// <summary>
        /// Chooses the buypoint converter by source version, in the same way as
        /// ConvertRefDistributors.
        /// </summary>
        private Mt3 ConvertRefBuypoyints(Mt2 mt2db, Mt3 res)
        {
            if (_srcMtVersion == MtVersion.MT212)
            {
                return ConvertRefBuypoyintsMT212(mt2db, res);
            }
            else
            {
                return ConvertRefBuypoyintsMT211(mt2db, res);
            }
        }

        /// <summary>
        /// Maps buyer ids between the 32-bit and 64-bit forms by moving the value into the upper 32
        /// bits. Zero stays zero in both directions. The result is an int for ExternalToInternal (MT3
        /// to MT2) and a long otherwise, hence dynamic.
        /// </summary>
        private dynamic ConvertBuyerId(long idBuyer)
        {
            if (_mapMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal)
            {
                if (idBuyer != 0)
                {
                    // Keeps only the upper 32 bits: for example, 21474836480 (5 << 32) becomes 5.
                    // Any bits in the lower half are dropped.
                    return (Int32)(idBuyer >> 32); //сдвигаем в другой диапазон
                }
                else
                {
                    return 0;
                }  
            }
            
            else
            {
                if (idBuyer != 0)
                {
                    // For example, 5 becomes 21474836480. The id must fit in 32 bits, or its upper
                    // bits are lost in the shift.
                    return idBuyer << 32;   //для мтшек, которые содержат данные в int сдвигаем
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Uses the same shift scheme as ConvertBuyerId, with 0 kept as 0. It returns an int for
        /// ExternalToInternal and a long otherwise, so comparisons with its result, as in
        /// ConvertRefRouteVisits, are bound at run time.
        /// </summary>
        private dynamic ConvertBuypointId(long idBuypoint)
        {
            if (_mapMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal)
            {
                if (idBuypoint != 0)
                {
                    return (Int32)(idBuypoint >> 32);
                }
                else
                {
                    return 0;
                }
            }
            
            else
            {
                if (idBuypoint != 0)
                {
                    return idBuypoint << 32;   //для мтшек, которые содержат данные в int сдвигаем
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Packs a composite id into an int: the part above the low 48 bits is multiplied by 65536
        /// and the low 48-bit part is added. For example, 3 * 2^48 + 7 gives 3 * 65536 + 7 =
        /// 196615.
        /// </summary>
        private int GetMt2DocId(long idComposite)
        {
            return (int)(((idComposite / 0x1000000000000) * 0x10000) + (idComposite % 0x1000000000000));
        }
        /// <summary>
        /// The inverse of GetMt2DocId: 196615 splits into 3 and 7 and gives back 3 * 2^48 + 7. The
        /// round trip holds only while the low part is below 65536.
        /// </summary>
        private long GetMt3DocId(int idMt2Doc)
        {
            return ((idMt2Doc / 0x10000) * 0x1000000000000) + (idMt2Doc % 0x10000);
        }
        /// <summary>
        /// Returns the part of the composite id above the low 48 bits, the same quotient that
        /// GetMt2DocId scales by 65536. For example, 3 * 2^48 + 7 gives 3.
        /// </summary>
        private int ConvertDistributorId(long idComposite)
        {
            return (int)(idComposite / 0x1000000000000);
        }

        #endregion

        #endregion

    }
}
#endregion
