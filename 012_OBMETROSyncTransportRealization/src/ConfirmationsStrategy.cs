/*
 * Filters confirmation data so that only rows with a usable code remain. Incoming, rows of the doc
 * table that lack a chicagocode get their route code mapped to a route id, then get a chicagocode
 * looked up in DocJournal by route, creation date and PDA document number. Rows with a zero code
 * or no match are removed. Every other incoming table drops rows whose confirm column is empty,
 * non-numeric or zero. Outgoing non-doc tables of two columns drop rows with an empty outer code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using OBMETRO.SharedInterfaces.Realization;

using Wintellect.PowerCollections;


namespace OBMETRO.SyncTransport.Realization
{
    class ConfirmationsStrategy : DataProcessingStrategy
    {
        public ConfirmationsStrategy(SyncTransport transport) : base(transport) { }

        /// <summary>
        /// Обработка входящего xml документа.
        /// </summary>
        /// <param name="obj">Входящий xml документ.</param>
        /// <returns>Результат обработки входящего документа.</returns>
        internal override object ProcessingFromXml(object obj)
        {
            DataSet data = (DataSet)obj;

            foreach (DataTable table in data.Tables)
            {
                if (table.TableName == "doc")
                {
                    // First pass: rows still lacking a chicagocode have pdaroutecode replaced by
                    // the route id found by code in refRoutes. A missing or zero id leaves the
                    // code in place.
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow row = table.Rows[i];
                        if (row["chicagocode"] == null || row["chicagocode"] == DBNull.Value || row["chicagocode"].ToString() == string.Empty)
                        {
                            object routeid = this.GetFieldValue("refRoutes", "code", "id", row["pdaroutecode"]);
                            if (routeid != null && routeid != DBNull.Value && Convert.ToInt64(routeid) != 0)
                            {
                                row["pdaroutecode"] = routeid;
                            }
                        }
                    }

                    // The second pass uses a manual index because rows are removed in place; j is
                    // not advanced after a removal, since the next row moves into position j.
                    int j = 0;
                    while (j < table.Rows.Count)
                    {
                        DataRow rowdoc = table.Rows[j];

                        #region Если chicagocode = 0 - пропускаем
                        if (rowdoc["chicagocode"].ToString() == "0") // Пришел нулевой chicagocode - пропускаем
                        {
                            _transport.Log(LogLevel.Warn,
                                    string.Format(ResourcesManager.Instance().GetMember("solriTor", "ConfirmEmptyChicagoCode", true),
                                        rowdoc["chicagocode"],
                                        rowdoc["outercode"]));
                            // The zero-code row is logged with its outer code before it is
                            // removed.
                            table.Rows.Remove(rowdoc);
                        }
                        #endregion
                        else
                        {
                            #region Если chicagocode не определен (null или пустая строка)

                            if (rowdoc["chicagocode"] == null || rowdoc["chicagocode"] == DBNull.Value || rowdoc["chicagocode"].ToString() == string.Empty)
                            {
                                List<Triple<string, string, object>> list = new List<Triple<string, string, object>>();

                               
                                // Each condition pairs a search column name, a document column
                                // name and this row's value.
                                list.Add(new Triple<string, string, object>("idRoute", "pdaroutecode", rowdoc["pdaroutecode"]));

                                // A present creation date that does not parse aborts the whole
                                // document with an exception; an empty one is simply left out of
                                // the search.
                                if (rowdoc["crdate"] != null && rowdoc["crdate"] != DBNull.Value && !string.IsNullOrEmpty(rowdoc["crdate"].ToString()))
                                {
                                    DateTime result;
                                    if (DateTime.TryParse(rowdoc["crdate"].ToString(), out result))
                                    {
                                        list.Add(new Triple<string, string, object>("CrDate", "crdate", rowdoc["crdate"]));
                                    }
                                    else
                                    {
                                        throw new Exception(ResourcesManager.Instance().GetMember("solriTor", "ActoryCrdateIsNotDate", true) + rowdoc["crdate"]);
                                    }
                                }

                                // The PDA document number is added to the search only when it is
                                // non-empty.
                                if (rowdoc["pdadocnum"] != null && rowdoc["pdadocnum"] != DBNull.Value && !string.IsNullOrEmpty(rowdoc["pdadocnum"].ToString()))
                                {
                                    list.Add(new Triple<string, string, object>("PDADocNum", "pdadocnum", rowdoc["pdadocnum"]));
                                }

                                if (list.Count == 0)
                                {
                                    string log = ResourcesManager.Instance().GetMember("solriTor", "AbsentChicagocode", true) + rowdoc["outercode"];
                                    _transport.Log(LogLevel.Warn, log);
                                    _transport.SendLogDataExchangeAuditFail(System.DateTime.Now, log);                                   
                                    table.Rows.Remove(rowdoc); // В документе нет полей для поиска chicagocode - пропускаем
                                    continue;
                                }

                                // The DocJournal id that matches the collected conditions becomes
                                // the row's chicagocode.
                                object chicagocode = this.GetFieldValue("DocJournal", "id", table, list);

                                // A zero long, null or DBNull result drops the row without a log
                                // entry, unlike the zero-code case above.
                                if ((chicagocode is long && (long)chicagocode == 0) || chicagocode == null || chicagocode == DBNull.Value)
                                {
                                    // Не получили chicagocode
                                    table.Rows.Remove(rowdoc);
                                    continue;
                                }

                                rowdoc["chicagocode"] = chicagocode;
                            }

                            #endregion

                            // j advances only here, after a row has been kept.
                            j++;
                        }
                    }
                }
                else
                {
                    // Non-doc tables name their code column through the
                    // XmlConfirmChicagoCodeElementName extended property.
                    DataColumn dataColumn = table.Columns[(string)table.ExtendedProperties["XmlConfirmChicagoCodeElementName"]];
                    long parsed;
                    int k = 0;
                    while (k < table.Rows.Count)
                    {
                        // The cast expects the column to hold text. Example: "15" is kept, while
                        // DBNull, "", "abc" and "0" are removed.
                        if ((table.Rows[k][dataColumn] == DBNull.Value || !long.TryParse((string)table.Rows[k][dataColumn], out parsed) || (table.Rows[k][dataColumn]
                             .ToString() == "0")))
                        {
                            table.Rows.Remove(table.Rows[k]);
                        }
                        else
                        {   
                            k++;
                        }

                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Обработка исходящих xml документов.
        /// </summary>
        /// <param name="obj">Исходящий xml документ.</param>
        /// <returns>Результат обработки исходящего документа.</returns>
        internal override object ProcessingToXml(object obj)
        {
            DataSet data = (DataSet)obj;

            foreach (DataTable table in data.Tables)
            {
                // Only non-doc tables with exactly two columns and at least one row are filtered;
                // their outer code column is named by XmlConfirmOuterCodeElementName.
                if ((table.TableName != "doc") && (table.Columns.Count == 2) && (table.Rows.Count > 0))
                {
                    DataColumn columnOuter = table.Columns[(string)table.ExtendedProperties["XmlConfirmOuterCodeElementName"]];
                    int i = 0;
                    while (i < table.Rows.Count)
                    {
                        // Null, DBNull or empty outer codes are removed, and i stays put after
                        // each removal.
                        if (table.Rows[i][columnOuter] == null || table.Rows[i][columnOuter] == DBNull.Value || table.Rows[i][columnOuter].ToString() == string.Empty)
                        {
                            table.Rows.Remove(table.Rows[i]);
                        }
                        else
                        {
                            i++;
                        }

                    }
                }
            }
            return data;
        }
    }
}
