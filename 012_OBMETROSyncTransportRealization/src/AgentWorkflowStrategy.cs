/*
 * Normalises the agent-workflow route and buypoint sets read from XML, then moves task object
 * codes into type-specific columns. Each route or buypoint row is first cut down to its
 * highest-priority filled column. Rows with nothing filled are dropped, and a set that loses its
 * only row is queued for removal with an error logged. GroupTypedSetsByColumns then splits a set
 * whose rows use several columns into one set per column. CreateSetsForEmptyReferencesOnSet gives
 * each workflow a set of each kind and stamps set outercodes, and DeleteSetsMarkedAsDeleted
 * finally removes the queued sets with their rows, so the step order matters.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    class AgentWorkflowStrategy : DataProcessingStrategy
    {
        public AgentWorkflowStrategy(SyncTransport transport) : base(transport)
        {
        }

        /// <summary>
        /// Works on obj as a DataSet, edits it in place and returns the same object. The set
        /// tables, AgentWorkflows_AgentWorkflow and AgentWorkflows_task are used without null
        /// checks, so they must be present.
        /// </summary>
        internal override object ProcessingFromXml(object obj)
        {
            DataTable routes = ((DataSet)obj).Tables["AgentWorkflows_route"];
            DataTable setsByRoute = ((DataSet)obj).Tables["AgentWorkflows_routes"];
            DataTable buypoints = ((DataSet)obj).Tables["AgentWorkflows_buypoint"];
            DataTable setsByBp = ((DataSet)obj).Tables["AgentWorkflows_buypoints"];
            // deleted collects typed rows to drop and is reused later for the set-removal pass.
            // setsToDelete holds set rows that lost their only typed row. Those sets stay in place
            // through grouping, which adds an empty placeholder typed row under each of their ids,
            // and they are removed together with that placeholder at the end.
            List<DataRow> deleted = new List<DataRow>();
            List<DataRow> setsToDelete = new List<DataRow>();

            //Проерка на то, чтобы у строки констрейнта на реквизание строки был заполнен ровно 1 
            //столбец из заполненных столбцов, поадающих в констрейнт, остальные удалить
            CheckTypedSetsColumnData(obj, routes, setsByRoute, buypoints, setsByBp, deleted, setsToDelete);
            //Удалить строки
            foreach (var row in deleted)
            {
                // Deleted rows are only marked until AcceptChanges removes them. Without that
                // commit, later loops that read fields of these rows (such as typedSet[column] in
                // grouping) would throw on a deleted row.
                row.Delete();
            }
            ((DataSet)obj).AcceptChanges();
            // Emptied so DeleteSetsMarkedAsDeleted can fill it with the typed rows of removed
            // sets.
            deleted.Clear();

            //Обработка классификаторов
            {
                List<string> typedRoutesConstraintsColumns = new List<string>();
                typedRoutesConstraintsColumns.Add("routeclassifier");
                typedRoutesConstraintsColumns.Add("routecode");
                // Routes can be keyed by routeclassifier or routecode, so a route set holding rows
                // of both kinds is split in two.
                GroupTypedSetsByColumns(routes, setsByRoute, typedRoutesConstraintsColumns, "routes_Id", true); ;

                List<string> typedBuypointsConstraintsColumns = new List<string>();
                typedBuypointsConstraintsColumns.Add("buypointclassifier");
                typedBuypointsConstraintsColumns.Add("buypointtypecode");
                typedBuypointsConstraintsColumns.Add("buypointcode");
                // Buypoints have three possible key columns, so one buypoint set can split into up
                // to three sets.
                GroupTypedSetsByColumns(buypoints, setsByBp, typedBuypointsConstraintsColumns, "buypoints_Id", true);

                // Создание наборов сетов для тех пустых сетов, которые остались непокрытыми
                CreateSetsForEmptyReferencesOnSet(obj, routes, setsByRoute, buypoints, setsByBp);

                // Удаление наборов
                DeleteSetsMarkedAsDeleted(obj, routes, buypoints, deleted, setsToDelete);

                #region удаление лишних заданий

                DataTable tasks = ((DataSet)obj).Tables["AgentWorkflows_task"];
                foreach (DataRow dr in tasks.Rows)
                {
                    // Only tasks with both objectcode and objecttype filled are considered; the
                    // rest are left as they are.
                    if (dr["objectcode"] != DBNull.Value && !string.IsNullOrEmpty(dr["objectcode"].ToString()) &&
                        dr["objecttype"] != DBNull.Value && !string.IsNullOrEmpty(dr["objecttype"].ToString()))
                    {
                        // Tasks whose objecttype is not one of these three values keep their
                        // objectcode unchanged.
                        if (dr["objecttype"].ToString().Equals("5261") || dr["objecttype"].ToString().Equals("5263") || dr["objecttype"].ToString().Equals("5266"))
                        {
                            if (dr["objecttype"].ToString().Equals("5261"))
                            {
                                // Target columns are added to the tasks table as strings on first
                                // need, so the table gains at most three columns.
                                if (!tasks.Columns.Contains("taskcode"))
                                {
                                    tasks.Columns.Add("taskcode", typeof(string));
                                }

                                // Builds a one-row lookup table that pairs the objectcode with the
                                // table name refAgentTasks and passes it to
                                // _transport.GetFieldValue against refOutercodes. A null or empty
                                // result means no matching task was found.
                                DataTable typeSets = new DataTable();
                                typeSets.Columns.Add("outercode");
                                typeSets.Columns.Add("TableName");
                                typeSets.Rows.Add(dr["objectcode"], "refAgentTasks");
                                DataTable types = (DataTable)_transport.GetFieldValue("refOutercodes", "outercode", "idItem", typeSets, false);

                                // The task row is kept but flagged deleted, and a warning naming
                                // its code and objectcode is logged; taskcode stays unset.
                                if (types == null || types.Rows.Count == 0)
                                {
                                    //это задание не может быть создано по причине того,
                                    //что оно ссыается на существующее задание, которое просто
                                    //удалено
                                    dr["deleted"] = true;
                                    _transport.Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember
                                        ("solriTor", "WarnAgentWorkflowTaskCreatedAsDeleted", true),
                                        dr["code"], dr["objectcode"]));
                                }
                                else
                                {
                                    dr["taskcode"] = dr["objectcode"];
                                }
                            }
                            else if (dr["objecttype"].ToString().Equals("5263"))
                            {
                                if (!tasks.Columns.Contains("questtemplatecode"))
                                {
                                    tasks.Columns.Add("questtemplatecode", typeof(string));
                                }

                                dr["questtemplatecode"] = dr["objectcode"];
                            }
                            else if (dr["objecttype"].ToString().Equals("5266"))
                            {
                                if (!tasks.Columns.Contains("extensioncode"))
                                {
                                    tasks.Columns.Add("extensioncode", typeof(string));
                                }

                                dr["extensioncode"] = dr["objectcode"];
                            }
                            // Blanked for all three handled types, including a 5261 task that was
                            // flagged deleted above.
                            dr["objectcode"] = string.Empty;
                        }
                    }
                }

                #endregion

                return obj;
            }
        }

        /// <summary>
        /// Removes each queued set row together with every typed row that shares its id, then
        /// commits the deletions with AcceptChanges. The kind of set is read from its table's
        /// columns: a table with buypoints_Id is matched against buypoints, otherwise one with
        /// routes_Id is matched against routes.
        /// </summary>
        private static void DeleteSetsMarkedAsDeleted(object obj, DataTable routes, DataTable buypoints, List<DataRow> deleted, List<DataRow> setsToDelete)
        {
            foreach (var set in setsToDelete)
            {
                if (set.Table.Columns.Contains("buypoints_Id"))
                {
                    // The id is concatenated into a filter expression such as "buypoints_Id = 3",
                    // so it must render as a plain number.
                    var rows = buypoints.Select("buypoints_Id = " + set["buypoints_Id"]);
                    if (rows != null)
                    {
                        deleted.AddRange(rows);
                    }
                }
                else if (set.Table.Columns.Contains("routes_Id"))
                {
                    var rows = routes.Select("routes_Id = " + set["routes_Id"]);
                    if (rows != null)
                    {
                        deleted.AddRange(rows);
                    }
                }
                set.Delete();
            }

            foreach (var row in deleted)
            {
                row.Delete();
            }

            ((DataSet)obj).AcceptChanges();
        }

        /// <summary>
        /// For each workflow with no set of a kind, adds an empty set plus one empty typed row
        /// under a new id equal to the set table's current row count. For example, with 5 buypoint
        /// set rows, both new rows get buypoints_Id 5. The outercode pass then rewrites
        /// route_&lt;id&gt; or buypoint_&lt;id&gt; (for example route_4) on every set row. It sits
        /// inside the workflow loop, so it repeats per workflow, and with no workflows no outercode
        /// is written.
        /// </summary>
        private static void CreateSetsForEmptyReferencesOnSet(object obj, DataTable routes, DataTable setsByRoute, DataTable buypoints, DataTable setsByBp)
        {
            foreach (DataRow workflow in ((DataSet)obj).Tables["AgentWorkflows_AgentWorkflow"].Rows)
            {
                var bpSet = setsByBp.Select("AgentWorkflow_Id = " + workflow["AgentWorkflow_Id"]);
                if (bpSet == null || bpSet.Count() == 0)
                {
                    int id = setsByBp.Rows.Count;
                    var row = setsByBp.NewRow();
                    row["buypoints_Id"] = id;
                    row["AgentWorkflow_Id"] = workflow["AgentWorkflow_Id"];
                    setsByBp.Rows.Add(row);
                    var bpRow = buypoints.NewRow();
                    bpRow["buypoints_Id"] = id;
                    buypoints.Rows.Add(bpRow);
                }
                var routeSet = setsByRoute.Select("AgentWorkflow_Id = " + workflow["AgentWorkflow_Id"]);
                if (routeSet == null || routeSet.Count() == 0)
                {
                    int id = setsByRoute.Rows.Count;
                    var row = setsByRoute.NewRow();
                    row["routes_Id"] = id;
                    row["AgentWorkflow_Id"] = workflow["AgentWorkflow_Id"];
                    setsByRoute.Rows.Add(row);
                    var rRow = routes.NewRow();
                    rRow["routes_Id"] = id;
                    routes.Rows.Add(rRow);
                }
                foreach (var set in setsByRoute.Rows)
                {
                    if (!setsByRoute.Columns.Contains("outercode"))
                    {
                        setsByRoute.Columns.Add("outercode");
                    }
                    ((DataRow)set)["outercode"] = "route_" + ((DataRow)set)["routes_Id"];
                }
                foreach (var set in setsByBp.Rows)
                {
                    if (!setsByBp.Columns.Contains("outercode"))
                    {
                        setsByBp.Columns.Add("outercode");
                    }
                    ((DataRow)set)["outercode"] = "buypoint_" + ((DataRow)set)["buypoints_Id"];
                }
            }
        }

        /// <summary>
        /// Keeps one column per row by priority, nulling the lower ones: routeclassifier over
        /// routecode, and buypointclassifier over buypointtypecode over buypointcode. For example,
        /// a buypoint with typecode T and code C ends with only T. A row with none of its columns
        /// filled goes into deleted. If it is the only row with its set id, its set row goes into
        /// setsToDelete and an error naming the workflow code is logged.
        /// </summary>
        private void CheckTypedSetsColumnData(object obj, DataTable routes, DataTable setsByRoute, DataTable buypoints, DataTable setsByBp, List<DataRow> deleted, List<DataRow> setsToDelete)
        {
            if (routes != null && routes.Rows.Count > 0)
            {
                foreach (DataRow route in routes.Rows)
                {
                    if (route["routeclassifier"] != DBNull.Value)
                    {
                        route["routecode"] = DBNull.Value;
                    }
                    else if (route["routecode"] == DBNull.Value)
                    {
                        deleted.Add(route);
                        // Counts rows in the table with this routes_Id, including this one and
                        // rows already queued, so the set is queued only when this was its sole
                        // row. Indexing [0] then requires a matching set row and workflow row to
                        // exist.
                        if (routes.Select("routes_Id = " + route["routes_Id"]).Count() == 1)
                        {
                            var setRow = setsByRoute.Select("routes_Id = " + route["routes_Id"])[0];
                            setsToDelete.Add(setRow);
                            var code = ((DataSet)obj).Tables["AgentWorkflows_AgentWorkflow"].Select("AgentWorkflow_Id = " + setRow["AgentWorkflow_Id"])[0]["code"].ToString();
                            _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember
                                ("solriTor", "ErrorCreatingAgentWorkflowRoutes", true), code));
                        }
                    }
                }
            }
            if (buypoints != null && buypoints.Rows.Count > 0)
            {
                foreach (DataRow bp in buypoints.Rows)
                {
                    if (bp["buypointclassifier"] != DBNull.Value)
                    {
                        bp["buypointtypecode"] = DBNull.Value;
                        bp["buypointcode"] = DBNull.Value;
                    }
                    else if (bp["buypointtypecode"] != DBNull.Value)
                    {
                        bp["buypointcode"] = DBNull.Value;
                    }
                    else if (bp["buypointcode"] == DBNull.Value)
                    {
                        deleted.Add(bp);
                        if (buypoints.Select("buypoints_Id = " + bp["buypoints_Id"]).Count() == 1)
                        {
                            var setRow = setsByBp.Select("buypoints_Id = " + bp["buypoints_Id"])[0];
                            setsToDelete.Add(setRow);
                            var code = ((DataSet)obj).Tables["AgentWorkflows_AgentWorkflow"].Select("AgentWorkflow_Id = " + setRow["AgentWorkflow_Id"])[0]["code"].ToString();
                            _transport.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember
                                ("solriTor", "ErrorCreatingAgentWorkflowBuypoints", true), code));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits each abstract set whose typed rows fill different columns into one set per
        /// column. When createAllColumnsTypedSet is true, a set with no filled typed row gets one
        /// empty placeholder typed row. Each typed row must have exactly one filled column, as
        /// CheckTypedSetsColumnData leaves them. Otherwise a row would fall into several groups and
        /// end up re-pointed to the last one.
        /// </summary>
        private static void GroupTypedSetsByColumns(DataTable typedSets, DataTable abstractSets, List<string> typedSetsColums, string setIdColumn, bool createAllColumnsTypedSet)
        {
            // A single column leaves nothing to split, and without sets there is nothing to group.
            if (typedSets == null || abstractSets == null || abstractSets.Rows.Count == 0 || typedSetsColums.Count == 1)
            {
                return;
            }

            Dictionary<string, List<DataRow>> typedSetsForSet = new Dictionary<string, List<DataRow>>();

            List<DataRow> newSets = new List<DataRow>();

            // Off while typed rows point at set ids whose set rows are only added after the loop.
            // Turning it back on at the end validates the result and throws if a constraint is
            // broken.
            typedSets.DataSet.EnforceConstraints = false;
            foreach (DataRow abstractSet in abstractSets.Rows)
            {
                string setId = abstractSet[setIdColumn].ToString();

                typedSetsForSet.Clear();

                foreach (var column in typedSetsColums)
                {
                    var sets = new List<DataRow>(
                        from DataRow typedSet in typedSets.Rows
                        where typedSet[column] != DBNull.Value &&
                        typedSet[setIdColumn].ToString() == setId
                        select typedSet);

                    if (sets != null && sets.Count() != 0)
                    {
                        typedSetsForSet.Add(column, sets);
                    }
                }

                // Sets whose rows use zero or one column are left as they are.
                if (typedSetsForSet.Count < 2)
                {
                    if (typedSetsForSet.Count == 0)
                    {
                        if (createAllColumnsTypedSet)
                        {
                            var typedSet = typedSets.NewRow();
                            typedSet[setIdColumn] = setId;
                            typedSets.Rows.Add(typedSet);
                        }
                    }
                    continue;
                }
                else
                {
                    //Создаем наборы
                    foreach (var tSetsForSet in typedSetsForSet)
                    {
                        // The group that First() yields stays on the original set; every other
                        // group gets its own copy of that set row.
                        if (typedSetsForSet.First().Key != tSetsForSet.Key)
                        {
                            var newSet = abstractSets.NewRow();
                            newSet.ItemArray = (object[])abstractSet.ItemArray.Clone();
                            // The new id follows the existing rows and the copies already queued.
                            // With 3 set rows and one queued copy, the next copy gets id 4.
                            newSet[setIdColumn] = abstractSets.Rows.Count + newSets.Count;
                            newSets.Add(newSet);
                            tSetsForSet.Value.ForEach(type => type[setIdColumn] = newSet[setIdColumn]);
                        }
                    }
                }
            }

            // Added only after the loop, because adding to abstractSets.Rows while enumerating it
            // would throw.
            foreach (var set in newSets)
            {
                abstractSets.Rows.Add(set);
            };
            abstractSets.AcceptChanges();
            typedSets.DataSet.EnforceConstraints = true;
        }

        /// <summary>
        /// Outbound data passes through unchanged.
        /// </summary>
        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }
    }
}
