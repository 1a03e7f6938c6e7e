/*
 * Модуль конвертации документом из БД MT3 в БД MT2
 */
using System;
using System.Data.SqlClient;
using System.Linq;

using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.LegacyMtMappingPlugin.Realization
{
    public partial class LegacyMtMappingPlugin : MarshalByRefObject, IMappingPlugin
    {
        #region IMappingPlugin impl

        #region MT2

        /// <summary>
        /// Builds the MT2 merchandising documents from MT3. Each posted, non-deleted journal entry
        /// that has a merchandise header and at least one merchandise line becomes one Doc row, one
        /// MerchHead row and one MerchRow per line. All of them are written into res, which is then
        /// returned.
        /// </summary>
        private Mt2 ConvertMt2Merch(Mt3 db3, Mt2 res)
        {
            // The begin and end messages both use the target table name. Their texts come from the
            // resource manager, so the log lines frame this one table's conversion.
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogBegin"),
                    res.MerchHead.TableName));
            // Inner joins DocJournal to the merchandise header on the shared id, then to the lines
            // on idDoc. Only entries with idStatus 1 and deleted false are kept, and the result is
            // grouped by the journal row. Because every join is inner, an entry with no line rows
            // forms no group and produces no MT2 document. Each group therefore has at least one
            // element, so FirstOrDefault below never yields null.
            var q = from rus in
                        from rus in
                            db3.DocJournal.Join(
                               db3.dhMerchandise,
                               dj => dj.id,
                               dh => dh.id,
                               (dj, dh) => new { dj, dh }
                           )
                        join dr in db3.drMerchandise
                            on rus.dj.id equals //вроде хитро
                            dr.idDoc
                        where (rus.dj.idStatus == 1 && rus.dj.deleted == false)
                        select new { rus.dj, rus.dh, dr }
                    group rus by rus.dj into g
                    select g;
            // The query is deferred. Count evaluates the joins and grouping once for the log
            // message, and the foreach below evaluates them again.
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_SelectRowsFromMt3Table"),
                    q.Count(), db3.dhMerchandise.TableName));
            foreach (var res3 in q)
            {
                // Every element of a group carries the same journal row, and its header was joined
                // on that row's id, so the first element gives the document header.
                var h3 = res3.FirstOrDefault().dh;
                // The one mapped id is written to Doc, MerchHead and every MerchRow, which is what
                // ties these rows together in MT2.
                int idDoc2 = GetMt2DocId(h3.id); //для Doc.idDoc и MerchHead.idDoc

                #region Doc

                Mt2.DocRow docrow = res.Doc.NewDocRow();
                docrow.idDoc = idDoc2;
                docrow.Type = "{FB3CFB9B-D2C8-4A4F-82F7-A1B578D5FF9C}"; //Merch
                docrow.idParentDoc = 0L;
                docrow.idBaseDoc = 0L;
                // The chained assignment sets all six print counters to zero in one statement.
                docrow.NumPrintRN = docrow.NumPrintCheck = docrow.NumPrintPKO = docrow.NumPrintPTO
                    = docrow.NumPrintRPTO = docrow.NumPrintInvoice = 0;
                docrow.SaveTime = res3.Key.DateTimeStamp;
                // The where clause has already removed deleted entries, so this always evaluates
                // to 1 here.
                docrow.IsValidate = (byte)(res3.FirstOrDefault().dj.deleted ? 0 : 1);
                // The comment is handed over with the new document id and the target dataset, and
                // the returned id links the Doc row to it.
                docrow.idComment = ConvertMt2AddDocComment(idDoc2, res3.FirstOrDefault().dj.Comment, res);

                long docrownumtemp;
                // NumDoc is set only when PrintDocNum parses as a whole number. For example,
                // "00123" gives 123, while "A-12", an empty string or null leaves NumDoc
                // unassigned.
                if (long.TryParse(res3.FirstOrDefault().dj.PrintDocNum, out docrownumtemp))
                {
                    docrow.NumDoc = docrownumtemp;
                }

                res.Doc.AddDocRow(docrow);

                #endregion

                #region MerchHead

                Mt2.MerchHeadRow merchheadrow = res.MerchHead.NewMerchHeadRow();
                // DatTimDoc takes the journal's operation date, whereas SaveTime above takes its
                // timestamp.
                merchheadrow.DatTimDoc = res3.Key.OpDate;
                merchheadrow.idBuyPoint = ConvertBuypointId(res3.Key.idBuyPoint);

                merchheadrow.idDistributor = ConvertDistributorId(h3.id);
                merchheadrow.idDoc = idDoc2;
                merchheadrow.NumDoc = 0;
                merchheadrow.Validate = 1;
                res.MerchHead.AddMerchHeadRow(merchheadrow);

                #endregion

                #region MerchRow

                foreach (var dr3 in res3)
                {
                    Mt2.MerchRowRow merchrowrow = res.MerchRow.NewMerchRowRow();
                    merchrowrow.idDoc = idDoc2;
                    merchrowrow.idGoods = (int)dr3.dr.idGoods;
                    merchrowrow.idUnit = (int)dr3.dr.idUnit;
                    // Base-unit values are converted to the line's unit by dividing by UnitFactor,
                    // and the int cast truncates the result. For example, Facing 10 with
                    // UnitFactor 4 gives 2.5, which becomes 2.
                    merchrowrow.Facing = (int)(dr3.dr.Facing / dr3.dr.UnitFactor);
                    merchrowrow.OrderQuant = 0;
                    // Price goes the other way and is multiplied by UnitFactor. For example, 1.5
                    // per base unit with UnitFactor 4 gives 6.0.
                    merchrowrow.PriceR = (double)(dr3.dr.Price * dr3.dr.UnitFactor);
                    merchrowrow.Quant = (int)(dr3.dr.Quantity / dr3.dr.UnitFactor);
                    res.MerchRow.AddMerchRowRow(merchrowrow);
                }

                #endregion

                // This runs once per converted document, after its rows are added. It receives
                // that document's id and type, and its returned dataset replaces res for the
                // following iterations.
                res = PrepareMt2Info(res, merchheadrow.idDoc, docrow.Type);
            }

            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogEnd"),
                                         res.MerchHead.TableName));
            return res;
        }

        private Mt2 ConvertMt2Surveys(Mt3 db3, Mt2 res)
        {
            return res;
        }

        /// <summary>
        /// Follows the same pattern as the merchandise conversion but for sales. Each qualifying
        /// journal entry with a sales header and lines becomes one Doc row, one RNBPHead row and
        /// one RNBProw per line.
        /// </summary>
        private Mt2 ConvertMt2Invoices(Mt3 db3, Mt2 res)
        {
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogBegin"),
                    res.RNBPHead.TableName));
            // Uses the same inner joins, status filter and grouping as the merchandise query.
            // Sales entries without line rows are skipped.
            var q = from rus in
                        from rus in
                            db3.DocJournal.Join(
                               db3.dhSales,
                               dj => dj.id,
                               dh => dh.id,
                               (dj, dh) => new { dj, dh }
                           )
                        join dr in db3.drSales
                            on rus.dj.id equals //вроде хитро
                            dr.idDoc
                        where (rus.dj.idStatus == 1 && rus.dj.deleted == false)
                        select new { rus.dj, rus.dh, dr }
                    group rus by rus.dj into g
                    select g;
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_SelectRowsFromMt3Table"),
                    q.Count(), db3.dhSales.TableName));
            foreach (var res3 in q)
            {
                // The first element's header serves the whole group, since all elements share the
                // journal row.
                var h3 = res3.FirstOrDefault().dh;
                int idDoc2 = GetMt2DocId(h3.id); //для Doc.idDoc и MerchHead.idDoc

                #region Doc

                Mt2.DocRow docrow = res.Doc.NewDocRow();
                docrow.idDoc = idDoc2;
                docrow.Type = "{68E926D2-A34D-4AF1-ADEE-B0F3F7297225}"; //RNBP
                docrow.idParentDoc = 0L;
                docrow.idBaseDoc = 0L;
                docrow.NumPrintRN = docrow.NumPrintCheck = docrow.NumPrintPKO = docrow.NumPrintPTO
                    = docrow.NumPrintRPTO = docrow.NumPrintInvoice = 0;
                docrow.SaveTime = res3.Key.DateTimeStamp;
                docrow.IsValidate = (byte)(res3.FirstOrDefault().dj.deleted ? 0 : 1);
                docrow.idComment = ConvertMt2AddDocComment(idDoc2, res3.FirstOrDefault().dj.Comment, res);

                long docrownumtemp;
                if (long.TryParse(res3.FirstOrDefault().dj.PrintDocNum, out docrownumtemp))
                {
                    docrow.NumDoc = docrownumtemp;
                }

                res.Doc.AddDocRow(docrow);

                #endregion

                #region RNBPHead

                // The head row is created here but added only after the line loop, so UseNDS can
                // still be set from the lines.
                Mt2.RNBPHeadRow rnbpheadrow = res.RNBPHead.NewRNBPHeadRow();
                rnbpheadrow.BuyerGivenD = 0;
                rnbpheadrow.BuyerGivenR = 0;
                rnbpheadrow.ChngD = 0;
                rnbpheadrow.ChngR = 0;
                rnbpheadrow.ComissSale = 1;
                rnbpheadrow.DatTimDoc = res3.Key.OpDate;
                rnbpheadrow.Discount = (double)h3.Discount;
                rnbpheadrow.DiscountSum = (double)h3.DiscountAmount;
                rnbpheadrow.idBuyer = ConvertBuyerId(h3.idBuyer); //link
                rnbpheadrow.idBuyPoint = ConvertBuypointId(res3.Key.idBuyPoint);
                rnbpheadrow.idDistributor = ConvertDistributorId(h3.id);
                rnbpheadrow.idDoc = idDoc2;
                rnbpheadrow.idFormBuyer = (int)h3.idCounteragent;
                rnbpheadrow.idSaleCond = (int)h3.idPayType;
                // The firm id goes to exactly one of the two seller fields. For example, with
                // isRetail true and idFirm 7, idSaler becomes 7 and idSalerWhite becomes 0. With
                // isRetail false the values are swapped.
                rnbpheadrow.idSaler = h3.isRetail ? (int)h3.idFirm : 0;
                rnbpheadrow.idSalerWhite = h3.isRetail ? 0 : (int)h3.idFirm;
                rnbpheadrow.idTreaty = (int)h3.idAgreement; //суть - это id в таблице Treaty тоже
                rnbpheadrow.NumDoc = 0;
                rnbpheadrow.NumKKM = 0;
                rnbpheadrow.NumKKMRozn = 0;
                rnbpheadrow.NumPrintCheck = 0;
                rnbpheadrow.NumPrintInvoice = 0;
                rnbpheadrow.NumPrintPKO = 0;
                rnbpheadrow.NumPrintRN = 0;
                rnbpheadrow.TFSAEnable = 0;
                rnbpheadrow.TFSOEnable = 0;
                rnbpheadrow.Validate = 1;
                //Stake - ставка НДС - запись в следующую таблицу
                foreach (var dr3 in res3)
                {
                    Mt2.RNBProwRow rnbprowrow = res.RNBProw.NewRNBProwRow();
                    rnbprowrow.AgentDiscount = (double)dr3.dr.DiscountRate;
                    // Like the other quantities, the recommended quantity is divided by UnitFactor
                    // and truncated to int.
                    rnbprowrow.CalcQuant = (int)(dr3.dr.RecommendedQuantity / dr3.dr.UnitFactor);
                    rnbprowrow.GroupDiscount = 0;
                    rnbprowrow.idDoc = idDoc2;
                    rnbprowrow.idGoods = (int)dr3.dr.idGoods;
                    rnbprowrow.idPriceType = (int)dr3.dr.idPriceType; //суть - id в таблице PriceType тоже
                    rnbprowrow.idUnit = (int)dr3.dr.idUnit;
                    rnbprowrow.idZone = 0;
                    // PriceA is the only price taken from PriceFact. The O, R and NoDiscount
                    // prices all use Price. Both are scaled by UnitFactor into the line's unit.
                    rnbprowrow.PriceA = (double)dr3.dr.PriceFact * (double)dr3.dr.UnitFactor;
                    rnbprowrow.PriceANoDiscount = (double)dr3.dr.Price * (double)dr3.dr.UnitFactor;
                    rnbprowrow.PriceD = 0;
                    rnbprowrow.PriceDNoDiscount = 0;
                    rnbprowrow.PriceO = (double)dr3.dr.Price * (double)dr3.dr.UnitFactor;
                    rnbprowrow.PriceONoDiscount = (double)dr3.dr.Price * (double)dr3.dr.UnitFactor;
                    rnbprowrow.PriceR = (double)dr3.dr.Price * (double)dr3.dr.UnitFactor;
                    rnbprowrow.PriceRNoDiscount = (double)dr3.dr.Price * (double)dr3.dr.UnitFactor;
                    // QuantF always holds the full converted quantity. Retail puts it in QuantO
                    // and zeroes QuantA, and non-retail does the reverse. For example, Quantity 24
                    // with UnitFactor 6 gives 4.
                    rnbprowrow.QuantA = h3.isRetail ? 0 : (int)(dr3.dr.Quantity / dr3.dr.UnitFactor);
                    rnbprowrow.QuantF = (int)(dr3.dr.Quantity / dr3.dr.UnitFactor);
                    rnbprowrow.QuantO = h3.isRetail ? (int)(dr3.dr.Quantity / dr3.dr.UnitFactor) : 0;
                    rnbprowrow.QuantBlack = 0;
                    rnbprowrow.QuantWhite = 0;
                    rnbprowrow.RealDiscount = (double)dr3.dr.DiscountRateFact;
                    rnbprowrow.Stake = (double)dr3.dr.VATRate;
                    rnbprowrow.StakeNP = 0;
                    // All A and FR sums, with or without discount, are the line Amount. The O sums
                    // are filled only for retail.
                    rnbprowrow.SumA = (double)dr3.dr.Amount;
                    rnbprowrow.SumANoDiscount = (double)dr3.dr.Amount;
                    rnbprowrow.SumFD = 0;
                    rnbprowrow.SumFDNoDiscount = 0;
                    rnbprowrow.SumFR = (double)dr3.dr.Amount;
                    rnbprowrow.SumFRNoDiscount = (double)dr3.dr.Amount;
                    rnbprowrow.SumO = h3.isRetail ? (double)dr3.dr.Amount : 0;
                    rnbprowrow.SumONoDiscount = h3.isRetail ? (double)dr3.dr.Amount : 0;
                    rnbprowrow.TFSA = 0;
                    rnbprowrow.TFSANoDiscount = 0;
                    rnbprowrow.TFSFD = 0;
                    rnbprowrow.TFSFDNoDiscount = 0;
                    rnbprowrow.TFSFR = 0;
                    rnbprowrow.TFSFRNoDiscount = 0;
                    rnbprowrow.TFSO = 0;
                    rnbprowrow.TFSONoDiscount = 0;
                    // VAT is computed as Amount times VATRate. For example, Amount 100 with
                    // VATRate 0.18 gives 18. The O variants are filled only for retail.
                    rnbprowrow.VATA = (double)dr3.dr.Amount * (double)dr3.dr.VATRate;
                    rnbprowrow.VATANoDiscount = (double)dr3.dr.Amount * (double)dr3.dr.VATRate;
                    rnbprowrow.VATO = h3.isRetail ? (double)dr3.dr.Amount * (double)dr3.dr.VATRate : 0;
                    rnbprowrow.VATONoDiscount = h3.isRetail ? (double)dr3.dr.Amount * (double)dr3.dr.VATRate : 0;
                    res.RNBProw.AddRNBProwRow(rnbprowrow);

                    // UseNDS is set to 1 at the first line whose VATAmount is nonzero. The null
                    // check makes this happen once. If no line has VAT, UseNDS stays null.
                    if (rnbpheadrow.IsUseNDSNull() && dr3.dr.VATAmount != 0)
                    {
                        rnbpheadrow.UseNDS = 1;
                    }
                }
                res.RNBPHead.AddRNBPHeadRow(rnbpheadrow);

                #endregion

                // As with merchandise, PrepareMt2Info gets this invoice's id and type, and its
                // returned dataset carries over to the next invoice.
                res = PrepareMt2Info(res, rnbpheadrow.idDoc, docrow.Type);
            }
            // The closing message names the RNBPHead table, matching the opening message of this
            // conversion.
            Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember("caldeVex", "ConvertMt2Table_LogEnd"),
                                    res.RNBPHead.TableName));
            return res;
        }

        #endregion

        #endregion
    }
}
