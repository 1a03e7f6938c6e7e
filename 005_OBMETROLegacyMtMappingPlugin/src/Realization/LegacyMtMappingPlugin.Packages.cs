/*
 * Converts data between two dataset formats, Mt2 and Mt3, which are held in the shared fields
 * _mt2db and _mt3db. In the Mt2-to-Mt3 direction, journal, stock-rest, settings and message tables
 * are filled from _mt2db, and then every other removable table is dropped from _mt3db. In the
 * Mt3-to-Mt2 direction, posted documents, weight goods and a DDR row are written into _mt2db.
 * Every step takes the dataset, adds rows to it, and returns the same object, which the caller
 * assigns back to the field. Order matters because some steps read tables that a later step
 * removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBMETRO.SharedInterfaces.Specification;
using System.Data;
using OBMETRO.SharedInterfaces.Realization;
namespace OBMETRO.LegacyMtMappingPlugin.Realization
{
    public partial class LegacyMtMappingPlugin : MarshalByRefObject, IMappingPlugin
    {
        #region Spec_Constants
        /// <summary>
        /// Maps template codes 1 to 10 to an Enums CodeKey and returns the id of the first Enums
        /// row with that key, or 0 when no row matches. Any other code leaves the key empty, and
        /// the result is whatever the lookup returns for it.
        /// </summary>
        private long GetBuypointNameTemplateEnumID(Mt3 _mt3db, int Mt2BuypointNameTemplateId)
        {
            string codeKey = "";
            switch (Mt2BuypointNameTemplateId)
            {
                case 1: codeKey = "ConstType_BypointName_BuyPoint"; break;
                case 2: codeKey = "ConstType_BypointName_BuyPoint(Buyer)"; break;
                case 3: codeKey = "ConstType_BypointName_Buyer(Buypoint)"; break;
                case 4: codeKey = "ConstType_BypointName_BuyPoint(Address)"; break;
                case 5: codeKey = "ConstType_BypointName_BuyPointCode"; break;
                case 6: codeKey = "ConstType_BypointName_BuyPointCode(Address)"; break;
                case 7: codeKey = "ConstType_BypointName_BuyPointName(Address)"; break;
                case 8: codeKey = "ConstType_BypointName_Buyer(Address)BuyPointName"; break;
                case 9: codeKey = "ConstType_BypointName_BuyPointName(Address)Buyer"; break;
                case 10: codeKey = "ConstType_BypointName_BuyPointName(Name)"; break;
                default: codeKey = ""; break;
            }
            var res = _mt3db.Enums.FirstOrDefault(i => i.CodeKey == codeKey);

            return res != null ? res.id : 0;
        }
        /// <summary>
        /// Builds one Consts row from the given key, description, type and id. The numeric value is
        /// stored as its string form, and distributor, group and verstamp are zeroed. Returns the
        /// same dataset so that calls can be chained.
        /// </summary>
        private Mt3 AddMt3ConstsRow(Mt3 res, long id, int mtCode, string codeKey, string desc, string type, long value)
        {
            var resconst = res.Consts.NewConstsRow();
            resconst.CodeKey = codeKey;
            resconst.Description = desc;
            resconst.Value = value.ToString();
            resconst.Type = type;
            resconst.idDistr = 0;
            resconst.MTCode = mtCode;
            resconst.id = id;
            resconst.idGroup = 0;
            resconst.IsLocal = false;
            resconst.Details = "";
            resconst.Deleted = false;
            resconst.verstamp = 0;
            res.Consts.AddConstsRow(resconst);
            return res;
        }
        #endregion
        #region ConvertMt2ToMt3
        /// <summary>
        /// ConvertRefMessages reads res.Enums, and the drop step removes every table not on its
        /// keep list. The drop step must therefore stay last, or the enum lookups would find
        /// nothing.
        /// </summary>
        private void ConvertPackageMt2ToMt3()
        {
            _mt3db = ConvertPackageDocJournal(_mt2db, _mt3db);
            _mt3db = ConvertPackageRgRests(_mt2db, _mt3db);
            _mt3db = ConvertPackageSettings(_mt3db);
            _mt3db = ConvertRefMessages(_mt2db, _mt3db);

            _mt3db = ConvertPackageMt2ToMt3_DropTables(_mt3db);
        }

        /// <summary>
        /// Produces one journal row per distinct idCommand. Info rows whose GUID contains the
        /// nil-GUID literal are skipped; that is the same literal ConvertPackageMt3ToMt2 passes to
        /// PrepareMt2Info.
        /// </summary>
        private Mt3 ConvertPackageDocJournal(Mt2 mt2db, Mt3 res)
        {
            Log(LogLevel.Debug, string.Format(
                    ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogBegin"),
                    res.DocJournal.TableName));
            var mt2docs = from info in mt2db.Info.Where(inf => !inf.GUID.Contains("{00000000-0000-0000-0000-000000000000}"))
                          group new { info } by info.idCommand;

            foreach (var gr in mt2docs)
            {
                // Only the first Info row of each group is used, so other answers for the same
                // command do not affect the journal row.
                var info = gr.FirstOrDefault().info;
                var newrow = res.DocJournal.NewDocJournalRow();
                newrow.id = GetMt3DocId(info.idCommand);
                // A command with no answer gets state 4 and any other gets state 1. For example,
                // idAnswer 0 gives 4 and idAnswer 17 gives 1.
                newrow.idState = info.idAnswer == 0 ? 4 : 1;

                newrow.PrintDocNum = "";
                // Dates get a fixed placeholder and ids get 0, because Info carries no business
                // data for these columns.
                newrow.OpDate = new DateTime(1900, 1, 1);
                newrow.DateTimeStamp = new DateTime(1900, 1, 1);
                newrow.idStatus = 0;
                newrow.idCreator = 0;
                newrow.idClient = 0;
                newrow.idBuyPoint = 0;
                newrow.Amount = 0;
                newrow.idOperation = 0;
                newrow.idBaseDoc = 0;
                newrow.idFirstVersion = 0;
                newrow.idPreviousVersion = 0;
                newrow.PDADocNum = 0;
                newrow.idRoute = 0;
                newrow.deleted = false;
                newrow.PrnDocNum = "";
                newrow.CrDate = new DateTime(1900, 1, 1);
                newrow.idPhysicalPerson = 0;
                newrow.idVisit = 0;
                newrow.idAction = 0;
                newrow.idPosition = 0;
                newrow.Comment = "";
                newrow.isEditOut = true;
                newrow.verstamp = 0;

                res.DocJournal.AddDocJournalRow(newrow);
            }

            // Count() runs the grouped query again and reports the number of groups, not the
            // number of Info rows read.
            Log(LogLevel.Debug, string.Format(
                    ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_SelectRowsFromMt3Table"),
                    mt2docs.Count(), mt2db.Info.TableName));

            return res;
        }

        /// <summary>
        /// Each StorageRests row yields up to two rgRests rows: free stock (PSReserved false) when
        /// RestsQuant is positive, and reserve (PSReserved true) when ReserveQuant is positive.
        /// Zero or negative quantities produce nothing.
        /// </summary>
        private Mt3 ConvertPackageRgRests(Mt2 mt2db, Mt3 res)
        {
            Log(LogLevel.Debug, string.Format(
                    ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogBegin"),
                    res.rgRests.TableName));
            // The counter advances only when a row is added, so ids are dense from 1. For example,
            // a source row with rests 5 and reserve 2 gives ids 1 and 2, and a following row with
            // rests 0 and reserve 3 gives id 3.
            int i = 1;
            foreach (Mt2.StorageRestsRow sr in mt2db.StorageRests.Rows)
            {
                try
                {
                    if (sr.RestsQuant > 0)
                    {
                        Mt3.rgRestsRow rrrow = res.rgRests.NewrgRestsRow();
                        rrrow.id = i;
                        rrrow.Period = new DateTime(1900, 1, 1);
                        rrrow.Quantity = sr.RestsQuant;
                        rrrow.idGoods = sr.idGoods;
                        // A null store falls back to idDefaultStore, so every rest row has a
                        // store.
                        rrrow.idStore = sr.IsidStoreNull() ? idDefaultStore : sr.idStore;
                        rrrow.idFirm = 0;
                        rrrow.PSReserved = false;
                        rrrow.deleted = false;
                        rrrow.idDistributor = this.idDistributor;
                        rrrow.verstamp = 0;
                        res.rgRests.AddrgRestsRow(rrrow);
                        i++;
                    }
                    if (sr.ReserveQuant > 0)
                    {
                        Mt3.rgRestsRow rrrow = res.rgRests.NewrgRestsRow();
                        rrrow.id = i;
                        rrrow.Period = new DateTime(1900, 1, 1);
                        rrrow.Quantity = sr.ReserveQuant;
                        rrrow.idGoods = sr.idGoods;
                        rrrow.idStore = sr.IsidStoreNull() ? idDefaultStore : sr.idStore;
                        rrrow.idFirm = 0;
                        rrrow.PSReserved = true;
                        rrrow.deleted = false;
                        rrrow.idDistributor = this.idDistributor;
                        rrrow.verstamp = 0;
                        res.rgRests.AddrgRestsRow(rrrow);
                        i++;
                    }
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember(
                        "caldeVex", "RgRestsError"));
                 }
            }

            // The logged count is the number of source rows, not the number of rest rows created.
            Log(LogLevel.Debug, string.Format(
                    ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_SelectRowsFromMt3Table"),
                    mt2db.StorageRests.Count, mt2db.StorageRests.TableName));

            return res;
        }

        /// <summary>
        /// Writes one Settings row with id 1 that marks the build version as "2.0".
        /// </summary>
        private Mt3 ConvertPackageSettings(Mt3 res)
        {
            var newrow = res.Settings.NewSettingsRow();
            newrow.id = 1;
            newrow.CodeKey = "BuildVersion";
            newrow.Value = "2.0";
            res.Settings.AddSettingsRow(newrow);
            return res;
        }

        /// <summary>
        /// Walks the tables by index. After a removal the index is not advanced, because the next
        /// table shifts into the current slot; advancing would skip it.
        /// </summary>
        private Mt3 ConvertPackageMt2ToMt3_DropTables(Mt3 res)
        {
            int index = 0;
            while (index < res.Tables.Count)
            {
                DataTable t = res.Tables[index];
                string tLower = t.TableName.ToLower();
                // A table survives either because it is one of the six named below (compared in
                // lower case) or because CanRemove refuses its removal.
                if (res.Tables.CanRemove(t) &&
                    // здесь перечисляются таблицы,которые нужно не дропать
                    tLower != "rgrests" && tLower != "docjournal" &&
                    tLower != "refmessages" && tLower != "refmessageagents" &&
                    tLower != "refmessagebuypoints" && tLower != "settings")
                {
                    res.Tables.Remove(t);
                }
                else { index++; }
            }
            return res;
        }

        /// <summary>
        /// Each Messages row yields one refMessages row with the same id and one refMessageAgents
        /// row bound to idRoute. When the message names a buy point, a refMessageBuyPoints row is
        /// added as well.
        /// </summary>
        private Mt3 ConvertRefMessages(Mt2 mt2db, Mt3 res)
        {
            Log(LogLevel.Debug, string.Format(
                    ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogBegin"),
                    res.refMessages.TableName));

            // The two link tables keep separate counters, and pre-increment makes their ids start
            // at 1.
            int rmbpid = 0, rmapid = 0;
            foreach (Mt2.MessagesRow mr in mt2db.Messages.Rows)
            {
                try
                {
                    Mt3.refMessagesRow rmrow = res.refMessages.NewrefMessagesRow();
                    rmrow.id = mr.idMsg;
                    rmrow.Text = mr.msgText;

                    // If no Enums row has this key, the .id access throws. The catch below then
                    // logs the error, and that message is skipped before any row for it is added.
                    rmrow.idScheduleType = res.Enums.FirstOrDefault(
                        i => i.CodeKey == "ScheduleObjects_ScheduleType_Once").id;

                    rmrow.idPosition = 0;

                    rmrow.idDistributor = this.idDistributor;
                    // The flag is true only when no buy point is set and numShow is above 1. For
                    // example, idBuyPoint 0 with numShow 3 gives true, numShow 1 gives false, and
                    // idBuyPoint 7 gives false and adds a buy-point link.
                    rmrow.UseForAllBuypoints = !(mr.idBuyPoint > 0 || mr.numShow <= 1);
                    rmrow.UseForAllRoutes = true;
                    rmrow.isUrgent = true;

                    rmrow.Date = new DateTime(1900, 1, 1);
                    rmrow.DateTimeStamp = new DateTime(1900, 1, 1);

                    rmrow.Deleted = false;
                    rmrow.verstamp = 0;

                    res.refMessages.AddrefMessagesRow(rmrow);

                    Mt3.refMessageAgentsRow rmarow = res.refMessageAgents.NewrefMessageAgentsRow();
                    rmarow.ID = ++rmapid;
                    rmarow.idMessage = rmrow.id;
                    rmarow.idPosition = 0;
                    rmarow.idRoute = idRoute;
                    rmarow.deleted = false;
                    rmarow.verstamp = 0;
                    res.refMessageAgents.AddrefMessageAgentsRow(rmarow);

                    if (mr.idBuyPoint > 0)
                    {
                        Mt3.refMessageBuyPointsRow rmrow1 = res.refMessageBuyPoints.NewrefMessageBuyPointsRow();
                        rmrow1.ID = ++rmbpid;
                        rmrow1.idMessage = rmrow.id;

                        rmrow1.idBuyPoint = ConvertBuypointId(mr.idBuyPoint);

                        rmrow1.deleted = false;
                        rmrow1.verstamp = 0;
                        res.refMessageBuyPoints.AddrefMessageBuyPointsRow(rmrow1);
                    }
                }
                catch
                {
                    Log(LogLevel.Error, ResourcesManager.Instance().GetMember(
                        "caldeVex", "RefMessagesError"));
                }
            }

            Log(LogLevel.Debug, string.Format(
                    ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_SelectRowsFromMt3Table"),
                    mt2db.Messages.Count, mt2db.Messages.TableName));
            return res;
        }
        #endregion
        #region ConvertMt3ToMt2
        private void ConvertFullMt3ToMt2()
        {
            // The package converters run first, then the DDR row is appended from _mt3db.
            ConvertPackageMt3ToMt2();
            ConvertMt2Ddr(_mt3db, ref _mt2db);
        }

        /// <summary>
        /// Adds one DDR row. The row takes its id from the Code of the first non-deleted route when
        /// that Code parses as an int, and idRoute otherwise. For example, Code "125" gives 125 and
        /// "R-12" gives idRoute. Name is set only when such a route exists.
        /// </summary>
        private void ConvertMt2Ddr(Mt3 db3, ref Mt2 res)
        {
            var ddrRow = res.DDR.NewDDRRow();

            int ddrId = idRoute;

            Mt3.refRoutesRow refRouteRow = db3.refRoutes.FirstOrDefault(i => i.deleted == false);

            if (refRouteRow != null)
            {
                if (!Int32.TryParse(refRouteRow.Code, out ddrId))
                  ddrId = idRoute;

                ddrRow.Name = refRouteRow.Name;
            }

            ddrRow.idDDR = ddrId;
            res.DDR.AddDDRRow(ddrRow);
        }

        /// <summary>
        /// Info is seeded with one row before the document converters run, and ConvertMt2PCO adds
        /// one Info row per document.
        /// </summary>
        private void ConvertPackageMt3ToMt2()
        {
            _mt2db = PrepareMt2Info(_mt2db, 1, "{00000000-0000-0000-0000-000000000000}");
            _mt2db = ConvertMt2WeightGoods(_mt3db, _mt2db);
            _mt2db = ConvertMt2Orders(_mt3db, _mt2db);
            _mt2db = ConvertMt2Invoices(_mt3db, _mt2db);
            _mt2db = ConvertMt2Surveys(_mt3db, _mt2db);
            _mt2db = ConvertMt2Merch(_mt3db, _mt2db);
            _mt2db = ConvertMt2Returns(_mt3db, _mt2db);
            _mt2db = ConvertMt2PCO(_mt3db, _mt2db);
            _mt2db = ConvertMt2ActionLog(_mt3db, _mt2db);
            _mt2db = ConvertMt2GpsLog(_mt3db, _mt2db);
            // When Info ends with exactly one row, it is cleared and rebuilt by PrepareMt2Info
            // with 4 and the same type key.
            if (_mt2db.Info.Count() == 1)
            {
                _mt2db.Info.Clear();
                _mt2db = PrepareMt2Info(_mt2db, 4, "{00000000-0000-0000-0000-000000000000}");
            }
        }

        /// <summary>
        /// For every goods item with unit factors below 1, takes the smallest factor. The
        /// coefficient is 1 divided by that factor, truncated to an int. For example, factors 0.5
        /// and 0.001 give 1000, and a factor of 0.3 gives 3.
        /// </summary>
        private Mt2 ConvertMt2WeightGoods(Mt3 db3, Mt2 res)
        {
            var r = from gu in db3.refGoodsUnits.Where(gu => gu.Factor < 1)
                    group gu by gu.idGoods into g
                    let mf = g.Min(i => i.Factor)
                    select new { g.Key, mf };

            foreach (var wa in r)
            {
                var rr = res.WeightGoods.NewWeightGoodsRow();
                rr.idGoods = (int)wa.Key;
                rr.WeightCoeff = (int)(1 / wa.mf);
                res.WeightGoods.AddWeightGoodsRow(rr);
            }

            return res;
        }

        /// <summary>
        /// Adds a Comment row keyed by the document id, with the text cut to the column's
        /// MaxLength. Returns that id as the document's comment reference, or 0 when the text is
        /// null or empty and no row is added.
        /// </summary>
        private int ConvertMt2AddDocComment(int idDoc, string commentText, Mt2 res)
        {
            int res_id = 0;
            if (!string.IsNullOrEmpty(commentText))
            {
                Mt2.CommentRow cr = res.Comment.NewCommentRow();
                cr.idComment = idDoc;
                cr.Text = commentText.Substring(0, Math.Min(res.Comment.TextColumn.MaxLength, commentText.Length));
                res.Comment.AddCommentRow(cr);
                res_id = idDoc;
            }

            return res_id;
        }

        /// <summary>
        /// Converts posted receipt cash orders into Doc, PkoHead and Info rows, producing one set
        /// per detail row of each document.
        /// </summary>
        private Mt2 ConvertMt2PCO(Mt3 db3, Mt2 res)
        {
            Log(LogLevel.Debug, string.Format(
                    ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogBegin"),
                    res.PkoHead.TableName));

            // The inner joins drop any journal entry that lacks a header or at least one detail
            // row. Grouping by the journal row keeps a document's detail rows together. Only
            // status 1 entries that are not deleted pass the filter.
            var pco = from dj in db3.DocJournal
                      join dh in db3.dhReceiptCashOrder
                        on dj.id equals dh.id
                      join dr in db3.drReceiptCashOrder
                        on dj.id equals dr.idDoc
                      where dj.idStatus == 1  // провед
                         && dj.deleted == false
                      group new { dj, dh, dr }
                            by dj;
            // Count() evaluates the query separately from the foreach that follows.
            Log(LogLevel.Debug, string.Format(
                    ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_SelectRowsFromMt3Table"),
                    pco.Count(), db3.dhReceiptCashOrder.TableName));

            foreach (var tg in pco)
            {
                var dh = tg.FirstOrDefault().dh;

                foreach (var tr in tg)
                {
                    // A document with several detail rows gives each output its own detail-row id,
                    // so the Mt2 ids stay distinct. A single-row document uses the header id.
                    // Either id is then mapped through GetMt2DocId.
                    int pco_idDoc = GetMt2DocId(tg.Count() > 1 ? tr.dr.id : dh.id);

                    // таблицы Doc
                    var drow = res.Doc.NewDocRow();
                    drow.idDoc = pco_idDoc;
                    drow.Type = "{48572D70-E7AF-47D4-BABA-1C5A14CD3849}";
                    drow.idParentDoc = 0;
                    drow.idBaseDoc = 0;
                    drow.NumPrintRN =
                        drow.NumPrintCheck =
                        drow.NumPrintPKO =
                        drow.NumPrintPTO =
                        drow.NumPrintRPTO =
                        drow.NumPrintInvoice = 0;
                    drow.SaveTime = tg.Key.DateTimeStamp;
                    drow.IsValidate = 1;
                    // The comment comes from the journal entry, so every row of one document
                    // repeats the same comment text under its own id.
                    drow.idComment = ConvertMt2AddDocComment(pco_idDoc, tg.FirstOrDefault().dj.Comment, res);
                    long prn = 0;
                    // NumDoc is set only when PrintDocNum parses as a 64-bit number; otherwise the
                    // column keeps its default.
                    if (Int64.TryParse(tg.FirstOrDefault().dj.PrintDocNum, out prn))
                        drow.NumDoc = prn;
                    res.Doc.AddDocRow(drow);

                    // таблицы PkoHead
                    var phrow = res.PkoHead.NewPkoHeadRow();
                    phrow.idDoc = pco_idDoc;
                    phrow.DatTimDoc = dh.OpDate;
                    phrow.idDistributor = ConvertDistributorId(dh.id);
                    phrow.idBuyer = ConvertBuyerId(dh.idBuyer);

                    // The counterparty id is narrowed to int by an unchecked cast.
                    phrow.idFormBuyer = (int)dh.idCounterAgent;

                    phrow.IsDuty = 1;

                    prn = 0;
                    if (Int64.TryParse(tg.FirstOrDefault().dj.PrintDocNum, out prn))
                        phrow.NumDoc = (int)prn;

                    // The reference text is cut to the MaxLength of the Num1CNakl column of the
                    // PKORow table, not of PkoHead.
                    int len1c = res.PKORow.Num1CNaklColumn.MaxLength < tr.dr.RefDocInfo.Length ?
                                res.PKORow.Num1CNaklColumn.MaxLength : tr.dr.RefDocInfo.Length;
                    phrow.Num1CNakl = tr.dr.RefDocInfo.Substring(0, len1c);
                    phrow.NumKKM = 0;
                    phrow.NumPrintPKO = 0;
                    phrow.idBuyPoint = ConvertBuypointId(tr.dr.idBuypoint);
                    phrow.idSaler = (int)tr.dr.idFirm;
                    phrow.SummD = 0;
                    // The whole amount goes to SummR, SummA and GetR, while the other sums and
                    // change stay 0.
                    phrow.SummR = (double)tr.dr.Amount;
                    phrow.SummA = (double)tr.dr.Amount;
                    phrow.GetR = (double)tr.dr.Amount;
                    phrow.GetD = 0;
                    phrow.ChngR = 0;
                    phrow.ChngD = 0;
                    phrow.Validate = 1;

                    res.PkoHead.AddPkoHeadRow(phrow);

                    // таблицы Info
                    res = PrepareMt2Info(res, phrow.idDoc, drow.Type);
                }
            }
            // The end log records the PkoHead table name only, with no row count.
            Log(LogLevel.Debug, string.Format(
                    ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogEnd"),
                    res.PkoHead.TableName));
            return res;
        }
        #endregion
    }
}
