/*
 * Reconciles incoming buy-point activity events with the buy-point status history already stored
 * in the reference data. Buy points are matched from their incoming code through refBuyPoints
 * outercodes, and status values come from refAttributesValues, filtered to the attribute id the
 * transport reports. For each buy point whose activity has exactly one event, the event is dropped
 * when the latest stored status already corresponds to it; otherwise one event per stored status
 * is added. DirectSytavio mode and outgoing data pass through unchanged.
 */
using System;
using System.Data;
using System.Linq;

using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;
using Wintellect.PowerCollections;

namespace OBMETRO.SyncTransport.Realization
{
    class BuypointsStrategy : DataProcessingStrategy
    {
        public BuypointsStrategy(SyncTransport transport) : base(transport) { }

        /// <summary>
        /// Обработка входящего xml документа.
        /// </summary>
        /// <param name="obj">Входящий xml документ.</param>
        /// <returns>Результат обработки входящего документа.</returns>
        internal override object ProcessingFromXml(object obj)
        {
            if (_transport.CurrentDeMode == DEMode.DirectSytavioDeMode) // Историю мероприятий не надо обрабатывать в ME
            {
                return obj;
            }

            // Only the event table is checked here; the buy point and activity tables are read
            // from the same set.
            if (((DataSet)obj).Tables["Buypoints_event"] != null)
            {
                DataTable eventTable = ((DataSet)obj).Tables["Buypoints_event"];
                DataTable buyPointTable = ((DataSet)obj).Tables["Buypoints_buypoint"];
                DataTable activityTable = ((DataSet)obj).Tables["Buypoints_activityhistory"];

                // Соберем все outercode для поиска в ChicagoPlus - ProcessOutercode
                DataTable idsTable = new DataTable();
                DataColumn originalColumn = new DataColumn("outercode");
                idsTable.Columns.Add(originalColumn);

                // Both views are keyed by Buypoint_id; detailsView is searched with the
                // Buypoint_id of the activity that each event refers to.
                DataView detailsView = new DataView(buyPointTable, null, "Buypoint_id", DataViewRowState.CurrentRows);
                DataView activityView = new DataView(activityTable, null, "Buypoint_id", DataViewRowState.CurrentRows);
                DataView activityByIdView = new DataView(activityTable, null, "activityhistory_Id", DataViewRowState.CurrentRows);
                // Each event leads to its activity by activityhistory_Id, then to that activity's
                // Buypoint_id, then to the buy point row, whose code becomes an outercode to look
                // up. An event that reaches no buy point adds no row.
                foreach (DataRow eventRow in eventTable.Rows)
                {
                    DataRow idRow = idsTable.NewRow();
                    DataRowView[] activityIdRows = activityByIdView.FindRows(eventRow["activityhistory_Id"]);
                    DataRowView[] detailRows = activityIdRows.Length > 0 ? detailsView.FindRows(activityIdRows[0]["Buypoint_id"]) : new DataRowView[0];
                    if (detailRows.Length > 0)
                    {
                        idRow["outercode"] = detailRows[0]["code"];
                        idsTable.Rows.Add(idRow);
                    }
                }

                // ProcessOutercode точек торговли
                DataTable buypointTable = (DataTable)this.GetFieldValue("refBuyPoints", "outercode", "id", idsTable);
                DataColumn idElementColumn = new DataColumn("idElement");
                buypointTable.Columns.Add(idElementColumn);
                foreach (DataRow buypointRow in buypointTable.Rows)
                {
                    // idElement copies id so this table can serve as the key table for the
                    // refAttributesValues lookup by idElement.
                    buypointRow["idElement"] = buypointRow["id"];
                }
                DataTable attributeValuesTable = (DataTable)this.GetFieldValue("refAttributesValues", "idElement", "id", buypointTable);

                // Fetches the columns needed for the status filter, the date ordering and the
                // deleted check.
                DataTable searchTable = _transport.GetSearchTable("refAttributesValues", "idAttribute, idValue, StartDate, ObjectType, idElement, deleted", attributeValuesTable);

                // Only non-deleted values of the buy-point status attribute are kept, indexed by
                // the stored buy point id.
                DataView attributesView = new DataView(searchTable, @"deleted = 0 AND idAttribute = " + _transport.RequestIdBPStatusAttribute(), "idElement", DataViewRowState.CurrentRows);
                DataView eventView = new DataView(eventTable, null, "activityhistory_Id", DataViewRowState.CurrentRows);
                DataView buypointView = new DataView(buypointTable, null, "outercode", DataViewRowState.CurrentRows);

                // This pass walks incoming buy points, not events, and each buy point is handled
                // only through the first activity that names it.
                foreach (DataRow buyPointRow in buyPointTable.Rows)
                {
                    DataRowView[] activityRows = activityView.FindRows(buyPointRow["Buypoint_id"]);
                    if (activityRows.Any())
                    {
                        DataRowView[] eventRows = eventView.FindRows(activityRows[0]["activityhistory_Id"]);
                        // Only an activity with exactly one event is reconciled; with no event or
                        // several, the events are left untouched.
                        if (eventRows.Length == 1)
                        {
                            DataRowView[] buypointRows = buypointView.FindRows(buyPointRow["code"]);
                            // The count is taken on the unfiltered search table, so a buy point
                            // with no status rows of its own still enters this branch and gets a
                            // null lastState.
                            if (buypointRows.Length > 0 && attributesView.Table.Rows.Count > 0)
                            {
                                // Picks the status with the newest StartDate among this buy
                                // point's rows.
                                DataRowView lastState = attributesView.FindRows(buypointRows[0]["id"]).AsEnumerable().OrderByDescending(r => r["StartDate"]).FirstOrDefault();

                                if (lastState != null)
                                {
                                    // Status 1 pairs with event type 133 and status 2 with 134.
                                    // Example: latest idValue 2 and incoming eventtype 134 deletes
                                    // the event. The casts require idValue to hold a long and
                                    // eventtype to parse as a number.
                                    if (((long)lastState.Row["idValue"] == 1 &&
                                         long.Parse(eventRows[0].Row["eventtype"].ToString()) == 133) ||
                                        ((long)lastState.Row["idValue"] == 2 &&
                                         long.Parse(eventRows[0].Row["eventtype"].ToString()) == 134))
                                    {
                                        // ProcessOutercode уже есть компенсация этого состояния - не реагируем на него
                                        eventRows[0].Row.Delete();
                                    }
                                    else
                                    {
                                        // Otherwise the buy point's whole stored status history is
                                        // replayed as new events, one per row, all attached to the
                                        // same activity.
                                        foreach (DataRowView stateRow in attributesView.FindRows(buypointRows[0]["id"]))
                                        {
                                            if (Convert.ToInt16(stateRow["deleted"]) != 1)
                                            {
                                                DataRow eventRow = eventTable.NewRow();

                                                long idState = (long)stateRow.Row["idValue"];
                                                // A value outside 1..2 still produces an event row,
                                                // but with no eventtype set.
                                                if (idState <= 2 && idState >= 1)
                                                {
                                                    // Example: idState 1 gives case 0 and type 133;
                                                    // idState 2 gives case 1 and type 134.
                                                    switch (idState - 1)
                                                    {
                                                        case 0:
                                                            eventRow["eventtype"] = 133;
                                                            break;
                                                        case 1:
                                                            eventRow["eventtype"] = 134;
                                                            break;
                                                    }

                                                }
                                                eventRow["eventdate"] = stateRow.Row["StartDate"];
                                                eventRow["activityhistory_Id"] = activityRows[0]["activityhistory_Id"];

                                                eventTable.Rows.Add(eventRow);
                                            }
                                        }

                                        // An activity date that does not parse is replaced by
                                        // today's date without a time part.
                                        DateTime result;
                                        if (!DateTime.TryParse(activityRows[0]["eventdate"].ToString(), out result))
                                        {
                                            activityRows[0]["eventdate"] = DateTime.Now.Date;
                                        }
                                    }
                                }
                            }
                            else if (activityRows[0]["eventdate"] == null || activityRows[0]["eventdate"] == DBNull.Value)
                            {
                                // Reached when no stored buy point matches the code or the status
                                // search returned nothing; a missing activity date then gets the
                                // current date and time.
                                activityRows[0]["eventdate"] = DateTime.Now;
                            }
                        }
                    }
                }

                // AcceptChanges commits the added events and removes rows marked by Delete, so
                // dropped events are gone from the returned set.
                eventTable.AcceptChanges();
            }

            return obj;
        }

        /// <summary>
        /// Обработка исходящих xml документов.
        /// </summary>
        /// <param name="obj">Исходящий xml документ.</param>
        /// <returns>Результат обработки исходящего документа.</returns>
        internal override object ProcessingToXml(object obj)
        {
            // Outgoing data is returned unchanged.
            return obj;
        }
    }
}
