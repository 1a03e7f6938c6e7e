/*
 * Turns agent workflow rows in a DataSet into flat set records and, separately, marks the
 * workflows' existing sets as deleted. ProcessASToMt walks refSets with their buypoint and
 * position set rows and calls ObmetroDataHelper.AddSet once per child row, picked by which id
 * column is filled. It then drops children whose classifier type is below 1, removes sets left
 * without children and adds one distributor set per workflow. RemoveOldRowsASToMt reads the live
 * sets of the same workflows from the database and merges them back flagged deleted = 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SharedInterfaces.Realization.DataProcessing
{
    public static class AgentWorkflowProcessing
    {
        /// <summary>
        /// Дистрибуция, раздаваемая агентом
        /// </summary>
        public static void ProcessASToMt(DataSet dataSet, ObmetroDataBase dataBase, IObmetroDbTransport transport)
        {
            var aWorkflowTable = dataSet.Tables["refAgentWorkflows"];
            if (aWorkflowTable.Rows.Count == 0) return;
            var setsTable = dataSet.Tables["refSets"];
            var buyPointSetsTable = dataSet.Tables["refBuypointSets"];
            var positionSetsTable = dataSet.Tables["refPositionSets"];
            // The loop below enumerates this snapshot, so rows AddSet may add to the data set
            // during the loop neither disturb the enumeration nor get processed themselves.
            var setsTableToMerge = setsTable.Copy();
            var rowsToDelete = new List<DataRow>();
            
            #region переходим от классификаторов к плоским наборам
            foreach (DataRow setRow in setsTableToMerge.Rows)
            { 
                // The filter is built by concatenation, e.g. set id 17 gives "idSet = 17". Each
                // child row is classified by the first filled column: idBuypoint, then
                // idBuypointType, then idClassifier1, with a plain BuyPoint set as fallback. A
                // column counts as unset when it is DBNull or its text is "0".
                var bpSetCollection = buyPointSetsTable.Select("idSet = " + setRow["id"]);
                if(bpSetCollection!=null)
                foreach(var bpSetRow in bpSetCollection)
                {
                    if (bpSetRow["idBuypoint"] != DBNull.Value && !bpSetRow["idBuypoint"].ToString().Equals("0"))
                    {
                        ObmetroDataHelper.AddSet(dataSet, setRow["idItem"], "refBuyPointSets", ObmetroDataHelper.SetNames["refbuypointsets"]["BuyPoint"], dataBase, 0, "BuyPoint", false, setId: (long)setRow["id"]);
                        continue;
                    }
                    if (bpSetRow["idBuypointType"] != DBNull.Value && !bpSetRow["idBuypointType"].ToString().Equals("0"))
                    {
                        ObmetroDataHelper.AddSet(dataSet, setRow["idItem"], "refBuyPointSets", ObmetroDataHelper.SetNames["refbuypointsets"]["BuyPointType"], dataBase, 0, "BuyPointType", false, setId: (long)setRow["id"]);
                        continue;                        
                    }
                    if (bpSetRow["idClassifier1"] != DBNull.Value && !bpSetRow["idClassifier1"].ToString().Equals("0"))
                    {
                        // A classifier type below 1 only queues the row for deletion, and no set
                        // is added for it.
                        var classifierType = ZoneProcessing.GetClassifierType(dataBase, (long)bpSetRow["idClassifier1"]);
                        if (classifierType < 1)
                        {
                            rowsToDelete.Add(bpSetRow);
                            continue;
                        }
                        ObmetroDataHelper.AddSet(dataSet, setRow["idItem"], "refBuyPointSets", ObmetroDataHelper.SetNames["refbuypointsets"]["Classifier"], dataBase, 0, "Classifier", false, setId: (long)setRow["id"]);
                        // Types above 1 move the id into the matching column, e.g. type 3 with
                        // idClassifier1 = 42 leaves idClassifier3 = 42 and idClassifier1 = 0.
                        if (classifierType > 1)
                        {
                            bpSetRow["idClassifier" + classifierType.ToString()] = bpSetRow["idClassifier1"];
                            bpSetRow["idClassifier1"] = 0;
                        }
                        continue;
                    }
                    ObmetroDataHelper.AddSet(dataSet, setRow["idItem"], "refBuyPointSets", ObmetroDataHelper.SetNames["refbuypointsets"]["BuyPoint"], dataBase, 0, "BuyPoint", false, setId: (long)setRow["id"]);
                }
                // Position set rows follow the same scheme with idPosition first, then
                // idClassifier1 with the same type check and column move.
                var pSetCollection = positionSetsTable.Select("idSet = " + setRow["id"]);
                if(pSetCollection!=null)
                foreach (var pSetRow in pSetCollection )
                {
                    if (pSetRow["idPosition"] != DBNull.Value && !pSetRow["idPosition"].ToString().Equals("0"))
                    {
                        ObmetroDataHelper.AddSet(dataSet, setRow["idItem"], "refPositionSets", ObmetroDataHelper.SetNames["refpositionsets"]["Position"], dataBase, 0, "Position", false, setId: (long)setRow["id"]);
                        continue;
                    }
                    if (pSetRow["idClassifier1"] != DBNull.Value && !pSetRow["idClassifier1"].ToString().Equals("0"))
                    {
                        var classifierType = ZoneProcessing.GetClassifierType(dataBase, (long)pSetRow["idClassifier1"]);
                        if (classifierType < 1)
                        {
                            rowsToDelete.Add(pSetRow);
                            continue;
                        }
                        ObmetroDataHelper.AddSet(dataSet, setRow["idItem"], "refPositionSets", ObmetroDataHelper.SetNames["refpositionsets"]["Classifier"], dataBase, 0, "Classifier", false, setId: (long)setRow["id"]);
                        if (classifierType > 1)
                        {
                            pSetRow["idClassifier" + classifierType.ToString()] = pSetRow["idClassifier1"];
                            pSetRow["idClassifier1"] = 0;
                        }
                        continue;
                    }
                    ObmetroDataHelper.AddSet(dataSet, setRow["idItem"], "refPositionSets", ObmetroDataHelper.SetNames["refpositionsets"]["Position"], dataBase, 0, "Position", false, setId: (long)setRow["id"]);
                }
            }
            #endregion
            // Deletions wait until every set is processed. AcceptChanges then removes the deleted
            // rows and also commits every other pending edit in the data set, including the
            // classifier column moves, so no row stays marked as modified.
            foreach(var rowToDel in rowsToDelete)
                rowToDel.Delete();
            dataSet.AcceptChanges();

            rowsToDelete.Clear();
            // A set with no buypoint or position set rows left, e.g. one whose only child had
            // classifier type 0, is queued for deletion. Every other set gets an empty outercode.
            foreach (DataRow setRow in setsTable.Rows)
            {
                var bpSetCollection = buyPointSetsTable.Select("idSet = " + setRow["id"]);
                var pSetCollection = positionSetsTable.Select("idSet = " + setRow["id"]);
                if(bpSetCollection==null || bpSetCollection.Count()==0)
                {
                    if(pSetCollection==null || pSetCollection.Count()== 0)
                    {
                        rowsToDelete.Add(setRow);
                        continue;
                    }
                }
                setRow["outercode"] = string.Empty;
            }
            foreach (var rowToDel in rowsToDelete)
                rowToDel.Delete();
                dataSet.AcceptChanges();
            // Each workflow row gets a distributor set keyed by its id, and the "id" of what
            // AddSet returns is passed on to AddDistrSet.
            foreach (DataRow distrRow in aWorkflowTable.Rows)
            {
                var distr = Convert.ToInt64(ObmetroDataHelper.AddSet(dataSet, distrRow["id"], "refDistributorSets", ObmetroDataHelper.SetNames["refdistributorsets"]["Distributor"], dataBase, 0, "Distributor")["id"]);
                ObmetroDataHelper.AddDistrSet(dataSet, distr, 0, dataBase);
            }
            ObmetroDataHelper.DeleteTempColumns(dataSet, "refAgentWorkflowTasks");
        }

        /// <summary>
        /// Returns early when there are no workflow rows. Otherwise it loads the undeleted
        /// non-distributor sets whose idItem is a workflow id, plus their buypoint and position set
        /// rows, flags them deleted = 1 and merges them into the data set.
        /// </summary>
        public static void RemoveOldRowsASToMt(DataSet dataSet, ObmetroDataBase dataBase, bool isPackageMode)
        {
            var wrkflow = dataSet.Tables["refAgentWorkflows"];
            if (wrkflow.Rows.Count == 0) return;
            var setsTable = dataSet.Tables["refSets"].Clone();
            var buyPointSetsTable = dataSet.Tables["refBuypointSets"].Clone();
            var positionSetsTable = dataSet.Tables["refPositionSets"].Clone();
            // Fills Temp_obmetroIDs, which the three queries below join on, so it must run before
            // them.
            dataBase.InsertIDsIntoTempTable(dataSet.Tables["refAgentWorkflows"]);
            setsTable = dataBase.DbCommands.GetTableForQuery(@"SELECT s.* FROM refSets AS s
    INNER JOIN Temp_obmetroIDs AS tmp ON s.idItem = tmp.id
WHERE s.deleted = 0 AND s.TableName != 'refDistributorSets' ", null, null, CommandType.Text);

            // Child rows are reached through their parent set, and this query has no TableName
            // condition, so children of any set of those items are included.
            buyPointSetsTable = dataBase.DbCommands.GetTableForQuery(@"SELECT bp.* FROM refBuypointSets AS bp
    INNER JOIN refSets AS s ON bp.idSet = s.id
    INNER JOIN Temp_obmetroIDs AS tmp ON s.idItem = tmp.id
WHERE bp.deleted = 0", null, null, CommandType.Text);
            positionSetsTable = dataBase.DbCommands.GetTableForQuery(@"SELECT pos.* FROM refPositionSets AS pos
    INNER JOIN refSets AS s ON pos.idSet = s.id
    INNER JOIN Temp_obmetroIDs AS tmp ON s.idItem = tmp.id
WHERE pos.deleted = 0", null, null, CommandType.Text);

        // Only the in-memory rows are flagged, and nothing is written to the database in this
        // method.
        foreach(DataRow r in setsTable.Rows)
        {
            r["deleted"] = 1;
        }
        foreach(DataRow r in buyPointSetsTable.Rows)
        {
            r["deleted"] = 1;
        }
        foreach (DataRow r in positionSetsTable.Rows)
        {
            r["deleted"] = 1;
        }
            // Where a table has a primary key, Merge overwrites the row with the same key;
            // otherwise the flagged rows are added.
            dataSet.Tables["refSets"].Merge(setsTable);
            dataSet.Tables["refBuypointSets"].Merge(buyPointSetsTable);
            dataSet.Tables["refPositionSets"].Merge(positionSetsTable);
        }
    }
}
