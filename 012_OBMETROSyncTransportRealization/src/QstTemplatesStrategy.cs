/*
 * Converts qsttemplate targeting between two shapes. One shape is per-template lists of buypoint
 * rows and route rows; the other is named sets in a shared sets table, with members in
 * buypointsets and positionsets. ProcessingFromXml builds sets from the lists, opening a new set
 * for each run of adjacent rows of the same kind and template. ProcessingToXml folds the sets back
 * into one list container per template and kind, then drops the three set tables. Both directions
 * read generated ids back from new rows rather than assigning them.
 */
using System;
using System.Data;
using System.Collections.Generic;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    class QstTemplatesStrategy : DataProcessingStrategy
    {
        public QstTemplatesStrategy(SyncTransport transport) : base(transport) { }

        internal override object ProcessingFromXml(object obj)
        {
            DataTable sets = ((DataSet)obj).Tables["qsttemplates_sets"];
            DataTable bpSets = ((DataSet)obj).Tables["qsttemplates_buypointsets"];
            DataTable positionSets = ((DataSet)obj).Tables["qsttemplates_positionsets"];
            // These track the previous row; MaxValue marks that none has been seen yet, so the
            // first row opens a set.
            TypeOfBuypointSet old = TypeOfBuypointSet.Empty;
            Int64 oldQstTemplateId = Int64.MaxValue;
            Int64 actualSetId = Int64.MaxValue;
            foreach (DataRow qstTemplateBp in ((DataSet)obj).Tables["qsttemplates_qsttemplatesbuypoint"].Rows)
            {
                // The kind is the last filled of buypointcode, buypointtypecode and
                // buypointclassifiercode, so classifier outranks type and type outranks code. With
                // none filled it stays Empty.
                TypeOfBuypointSet actual = TypeOfBuypointSet.Empty;
                if ((qstTemplateBp["buypointcode"] != null) && (qstTemplateBp["buypointcode"] != DBNull.Value))
                {
                    actual = TypeOfBuypointSet.BuypointCode;
                }
                if ((qstTemplateBp["buypointtypecode"] != null) && (qstTemplateBp["buypointtypecode"] != DBNull.Value))
                {
                    actual = TypeOfBuypointSet.BupointTypeCode;
                }
                if ((qstTemplateBp["buypointclassifiercode"] != null) && (qstTemplateBp["buypointclassifiercode"] != DBNull.Value))
                {
                    actual = TypeOfBuypointSet.BuypointClassifierCode;
                }
                // The template id comes from the parent row through the named relation; a parent
                // row must exist and its id must be Int64.
                Int64 actualQstTemplateId = (Int64)qstTemplateBp.GetParentRow("qsttemplatesbuypoints_qsttemplatesbuypoint")["qsttemplate_Id"];
                // A new set opens whenever the kind or template differs from the previous row, so
                // only adjacent rows share a set. For example, kinds code, code, type, code within
                // one template give three sets.
                if ((actual != old) || (actualQstTemplateId != oldQstTemplateId))
                {
                    old = actual;
                    oldQstTemplateId = actualQstTemplateId;
                    DataRow set = sets.NewRow();
                    switch (actual)
                    {
                        // Each kind sets a localised name and a field; Empty leaves both unset,
                        // but the set is still created.
                        case TypeOfBuypointSet.BuypointCode: { set["name"] = ResourcesManager.Instance().GetMember("solriTor", "Buypoints", true); set["field"] = "BuyPoint"; break; }
                        case TypeOfBuypointSet.BupointTypeCode: { set["name"] = ResourcesManager.Instance().GetMember("solriTor", "BuypointTypes", true); set["field"] = "BuyPointType"; break; }
                        case TypeOfBuypointSet.BuypointClassifierCode: { set["name"] = ResourcesManager.Instance().GetMember("solriTor", "BuypointClassifiers", true); set["field"] = "Classifier1"; break; }
                        default: break;
                    }
                    set["tablename"] = "refBuyPointSets";
                    set["qsttemplate_Id"] = oldQstTemplateId;
                    sets.Rows.Add(set);
                    // set_Id is never assigned in this code, so the sets table must fill it itself
                    // when the row is created.
                    actualSetId = (Int64)set["set_Id"];
                }
                // Only the column for the row's kind is copied, so lower-priority values on the
                // same source row are lost. An Empty row still adds a member that holds only
                // set_Id.
                DataRow bp = bpSets.NewRow();
                switch (actual)
                {
                    case TypeOfBuypointSet.BuypointCode: { bp["buypointcode"] = qstTemplateBp["buypointcode"]; break; }
                    case TypeOfBuypointSet.BupointTypeCode: { bp["buypointtypecode"] = qstTemplateBp["buypointtypecode"]; break; }
                    case TypeOfBuypointSet.BuypointClassifierCode: { bp["buypointclassifiercode"] = qstTemplateBp["buypointclassifiercode"]; break; }
                    default: break;
                }
                bp["set_Id"] = actualSetId;
                bpSets.Rows.Add(bp);
            }
            // Sentinels are reset so the first route row opens a positions set. Kind is not
            // tracked here, so each run of adjacent rows with one template forms one set.
            oldQstTemplateId = Int64.MaxValue;
            actualSetId = Int64.MaxValue;
            foreach (DataRow qstTemplatePositions in ((DataSet)obj).Tables["qsttemplates_qsttemplatesroute"].Rows)
            {
                Int64 qstTemplateId = (Int64)qstTemplatePositions.GetParentRow("qsttemplatesroutes_qsttemplatesroute")["qsttemplate_Id"];
                if (qstTemplateId != oldQstTemplateId)
                {
                    oldQstTemplateId = qstTemplateId;
                    DataRow set = sets.NewRow();
                    set["name"] = ResourcesManager.Instance().GetMember("solriTor", "Positions", true);
                    set["field"] = "Position";
                    set["tablename"] = "refPositionSets";
                    set["qsttemplate_Id"] = oldQstTemplateId;
                    sets.Rows.Add(set);
                    actualSetId = (Int64)set["set_Id"];
                }
                DataRow routes = positionSets.NewRow();
                routes["routecode"] = qstTemplatePositions["routecode"];
                routes["set_Id"] = actualSetId;
                positionSets.Rows.Add(routes);
            }
            return obj;
        }

        /// <summary>
        /// For each qsttemplate, every refBuyPointSets set maps to one qsttemplatesbuypoints row
        /// created on first need, and every refPositionSets set maps to one qsttemplatesroutes row.
        /// Set members are then copied under these containers, so several buypoint sets of one
        /// template merge into a single list. Afterwards the relations and constraints of
        /// buypointsets, positionsets and sets are cleared before Tables.Remove, which refuses a
        /// table still tied to them.
        /// </summary>
        internal override object ProcessingToXml(object obj)
        {
            DataTable qstTemplatesBuypoints = ((DataSet)obj).Tables["qsttemplatesbuypoints"];
            DataTable qstTemplatesBuypoint = ((DataSet)obj).Tables["qsttemplatesbuypoint"];
            DataTable qstTemplatesRoutes = ((DataSet)obj).Tables["qsttemplatesroutes"];
            DataTable qstTemplatesRoute = ((DataSet)obj).Tables["qsttemplatesroute"];
            foreach (DataRow qstTemplate in ((DataSet)obj).Tables["qsttemplate"].Rows)
            {
                // Each dictionary maps set_Id to its container id; MaxValue means no container has
                // been made yet for this template.
                Dictionary<Int64, Int64> dictBuypoints = new Dictionary<Int64, Int64>();
                Int64 idBuypoints = Int64.MaxValue;
                Dictionary<Int64, Int64> dictPositions = new Dictionary<Int64, Int64>();
                Int64 idPositions = Int64.MaxValue;
                foreach (DataRow setsRow in ((DataSet)obj).Tables["sets"].Rows)
                {
                    // Both ids are cast to Int64, so neither may be null.
                    if ((Int64)setsRow["qsttemplate_Id"] == (Int64)qstTemplate["qsttemplate_Id"])
                    {
                        if ((string)setsRow["tablename"] == "refBuyPointSets")
                        {
                            if (idBuypoints == Int64.MaxValue)
                            {
                                DataRow newQstTemplateBuypoints = qstTemplatesBuypoints.NewRow();
                                newQstTemplateBuypoints["qsttemplate_Id"] = qstTemplate["qsttemplate_Id"];
                                qstTemplatesBuypoints.Rows.Add(newQstTemplateBuypoints);
                                // The container id is read back from the new row, so the table
                                // must generate qsttemplatesbuypoints_Id.
                                idBuypoints = (Int64)newQstTemplateBuypoints["qsttemplatesbuypoints_Id"];
                            }
                            // Dictionary.Add throws if one template has two sets with the same
                            // set_Id.
                            dictBuypoints.Add((Int64)setsRow["set_Id"], idBuypoints);
                        }
                        if ((string)setsRow["tablename"] == "refPositionSets")
                        {
                            if (idPositions == Int64.MaxValue)
                            {
                                DataRow newQstTemplateRoutes = qstTemplatesRoutes.NewRow();
                                newQstTemplateRoutes["qsttemplate_Id"] = qstTemplate["qsttemplate_Id"];
                                qstTemplatesRoutes.Rows.Add(newQstTemplateRoutes);
                                idPositions = (Int64)newQstTemplateRoutes["qsttemplatesroutes_Id"];
                            }
                            dictPositions.Add((Int64)setsRow["set_Id"], idPositions);
                        }
                    }
                }
                foreach (DataRow bps in ((DataSet)obj).Tables["buypointsets"].Rows)
                {
                    if (dictBuypoints.ContainsKey((Int64)bps["set_Id"]))
                    {
                        DataRow bp = qstTemplatesBuypoint.NewRow();
                        // All three columns are copied; the ones the member never had come across
                        // as null.
                        bp["buypointcode"] = bps["buypointcode"];
                        bp["buypointtypecode"] = bps["buypointtypecode"];
                        bp["buypointclassifiercode"] = bps["buypointclassifiercode"];
                        bp["qsttemplatesbuypoints_Id"] = dictBuypoints[(Int64)bps["set_Id"]];
                        qstTemplatesBuypoint.Rows.Add(bp);
                    }
                }
                foreach (DataRow ps in ((DataSet)obj).Tables["positionsets"].Rows)
                {
                    if (dictPositions.ContainsKey((Int64)ps["set_Id"]))
                    {
                        DataRow p = qstTemplatesRoute.NewRow();
                        p["routecode"] = ps["routecode"];
                        // Every member of any set of this template lands under the one container.
                        p["qsttemplatesroutes_Id"] = dictPositions[(Int64)ps["set_Id"]];
                        qstTemplatesRoute.Rows.Add(p);
                    }
                }
            }
            ((DataSet)obj).Tables["buypointsets"].ChildRelations.Clear();
            ((DataSet)obj).Tables["buypointsets"].ParentRelations.Clear();
            ((DataSet)obj).Tables["buypointsets"].Constraints.Clear();
            ((DataSet)obj).Tables.Remove("buypointsets");

            ((DataSet)obj).Tables["positionsets"].ChildRelations.Clear();
            ((DataSet)obj).Tables["positionsets"].ParentRelations.Clear();
            ((DataSet)obj).Tables["positionsets"].Constraints.Clear();
            ((DataSet)obj).Tables.Remove("positionsets");

            ((DataSet)obj).Tables["sets"].ChildRelations.Clear();
            ((DataSet)obj).Tables["sets"].ParentRelations.Clear();
            ((DataSet)obj).Tables["sets"].Constraints.Clear();
            ((DataSet)obj).Tables.Remove("sets");

            ((DataSet)obj).AcceptChanges();
            return obj;
        }

        /// <summary>
        /// Empty marks a row with none of the three columns filled and is also the starting
        /// previous kind. Values are only compared for equality, so member order has no effect.
        /// </summary>
        private enum TypeOfBuypointSet
        {
            BuypointCode,
            BupointTypeCode,
            BuypointClassifierCode,
            Empty
        }
    }
}
