/*
 * Copies rows from a source DataSet into tables of a destination DataSet, one cell at a time, in
 * the direction set by InternalMappingMode, and asks the inherited _mapper for table names, column
 * names and values. MapDataSet does the work. For each source table and each destination table
 * mapped to it, it converts every cell through CheckType, CheckLength and the mapper. It then
 * resolves parent references, adds placeholder rows through AddWaitField, assigns ids and
 * afterwards fills self-referencing keys. GetParentObjectRow climbs to the topmost ancestor row,
 * so that a conversion error anywhere in an object can later delete every destination row of that
 * object. The fields _currTable, _currColumnName, GlobalDstData and _cache are overwritten or
 * cleared by each MapDataSet call, so one instance serves one mapping pass at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using Wintellect.PowerCollections;

namespace OBMETRO.MappingPlugin.Realization
{
    /// <summary>
    /// Overrides TransformData, MapDataSet, SortDataSet and DeleteConstraints of AbstractVersion.
    /// </summary>
    public class Version_3_0 : AbstractVersion
    {

        /// <summary>
        /// Destination DataSet of the running MapDataSet call, assigned at its start. It is used to
        /// flag destination columns with IsPresented and to reach refScheduleObjects.
        /// </summary>
        private DataSet GlobalDstData;


        /// <summary>
        /// Maps a classifier CodeKey string to its id, so GetTypeClassifier asks the owner only
        /// once per key. MapDataSet never clears it, so entries live as long as the instance.
        /// </summary>
        private Dictionary<string, object> _cacheClassifierNames = new Dictionary<string, object>();
        /// <summary>
        /// Key type of _cache: a source table, a destination table and a column name.
        /// </summary>
        private struct MapTable
        {
            public string SyncTableName;
            public string ChTableName;
            public string ColumnName;
            /// <summary>
            /// Both operators take nullable operands and compare all three strings. Two null
            /// operands compare unequal: == returns false and != returns true. Dictionary lookups
            /// use the struct's default value equality, not these operators.
            /// </summary>
            public static bool operator ==(MapTable? s1, MapTable? s2)
            {
                // Equal only when both are present and all three names match exactly, case
                // included.
                if (s1 != null && s2 != null)
                    return s1.Value.ChTableName == s2.Value.ChTableName &&
                           s1.Value.ColumnName == s2.Value.ColumnName &&
                           s1.Value.SyncTableName == s2.Value.SyncTableName;
                return false;
            }
            public static bool operator !=(MapTable? s1, MapTable? s2)
            {
                if (s1 != null && s2 != null)
                    return s1.Value.ChTableName != s2.Value.ChTableName ||
                           s1.Value.ColumnName != s2.Value.ColumnName ||
                           s1.Value.SyncTableName != s2.Value.SyncTableName;
                return true;
            }
        }

        /// <summary>
        /// Cleared at the start and at the end of each MapDataSet call, so no entry outlives one
        /// pass.
        /// </summary>
        private Dictionary<MapTable, DataTable> _cache = new Dictionary<MapTable, DataTable>();

        public Version_3_0() : base() { }

        /// <summary>
        /// Runs the base transform, then copies the MainTable, SKUDescriptionFiles and
        /// SyncObjectAttributes extended properties from the input when the result lacks them. Both
        /// the input and the base result must be DataSets, or the casts throw. A key already
        /// present in the result keeps its value and is not overwritten.
        /// </summary>
        public override object TransformData(object Data)
        {
            var data = (DataSet)base.TransformData(Data);
            // MainTable must reach the result, because GetParentObjectRow reads it from the
            // DataSet of the row it climbs to.
            if (!data.ExtendedProperties.Contains("MainTable")
                && ((DataSet)Data).ExtendedProperties.Contains("MainTable"))
            {
                data.ExtendedProperties.Add("MainTable", ((DataSet)Data).ExtendedProperties["MainTable"]);
            }
            if (!data.ExtendedProperties.Contains("SKUDescriptionFiles")
                && ((DataSet)Data).ExtendedProperties.Contains("SKUDescriptionFiles"))
            {
                data.ExtendedProperties.Add("SKUDescriptionFiles", ((DataSet)Data).ExtendedProperties["SKUDescriptionFiles"]);
            }
            if (!data.ExtendedProperties.Contains("SyncObjectAttributes")
                && ((DataSet)Data).ExtendedProperties.Contains("SyncObjectAttributes"))
            {
                data.ExtendedProperties.Add("SyncObjectAttributes", ((DataSet)Data).ExtendedProperties["SyncObjectAttributes"]);
            }
            return data;
        }

        /// <summary>
        /// Source table being mapped. MapDataSet sets it and resets it to null at the end.
        /// GetParentObjectRow reads it, so that method only works during a MapDataSet pass.
        /// </summary>
        private DataTable _currTable;


        /// <summary>
        /// Name of the source column being converted. It is set to other names around the
        /// GetFieldValue calls and emptied after each row.
        /// </summary>
        private string _currColumnName;



        /// <summary>
        /// Walks every source table and every destination table mapped from it. For each source row
        /// it builds one destination row: it converts each mapped cell, resolves references to
        /// parents, and assigns an id unless MapConfirm is set. It adds the row only if it is still
        /// detached. After each table pair it fills the self-referencing columns. At the end it
        /// restores the thread culture and deletes the rows of each top-level object whose
        /// conversion threw. It always returns true; conversion errors are logged, not raised.
        /// </summary>
        protected override bool MapDataSet(ref object SrcData, ref object DstData)
        {
            //Карта по RelatedOnItSelf
            //  (1) внешний ключ в связанной таблице,. [FieldDest] = MapFrom.ColumnName
            //  (2) внешний ключ в этой таблице. ObjectDest.outercode
            var filedestRelatedOnItself = new Dictionary<string, Pair<string,string>>();

            // Maps a top-level object key, the text of its outercode column, to the destination
            // rows created for it. It is filled only in ExternalToInternal mode without
            // MapConfirm.
            var failedOuterCodes = new Dictionary<string,List<DataRow>>();
            // Keys of top-level objects in which at least one cell conversion threw. Each key is
            // stored once, and at the end the rows listed under it in failedOuterCodes are
            // deleted.
            var failedRows = new List<string>();
            string parentCol = string.Empty;
            string parentOuterCode = string.Empty;

            // Starts the pass with an empty cache.
            _cache.Clear();

            GlobalDstData = (DataSet)DstData;

            DataTable dstTable;

            // ii is the whole-number percentage share of one source table and i adds it up per
            // table. With 3 tables ii is 100 / 3 = 33; with no tables it stays 100.
            int i = 0;
            int ii = 100;
            if (((DataSet)SrcData).Tables.Count > 0)
                ii = 100 / ((DataSet)SrcData).Tables.Count;

            // In this mode the destination DataSet takes the current business object name.
            // GetTypeClassifier later switches on that name.
            if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal)
                ((DataSet)DstData).DataSetName = _mapper.CurrentBOName;

            // Saved so that it can be restored at the end. Only InternalToExternal mode changes
            // the thread culture, and only that mode restores it.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;

            CultureInfo cultureRU;

            if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.InternalToExternal)
            {
                // A ru-RU culture without user overrides, given the owner's decimal separator for
                // numbers and currency, becomes the thread culture. Culture-sensitive formatting
                // on this thread then writes that separator.
                cultureRU = new CultureInfo("ru-RU", false);
                cultureRU.NumberFormat.NumberDecimalSeparator = _owner.DecimalSeparator;
                cultureRU.NumberFormat.CurrencyDecimalSeparator = _owner.DecimalSeparator;
                Thread.CurrentThread.CurrentCulture = cultureRU;
            }


            // Maps each source row to the destination rows built from it; the true argument allows
            // duplicate values. Later lookups use it to find the destination id of a parent or
            // child row. They find something only if that row's table was mapped earlier in this
            // pass, so the order of source tables matters.
            MultiDictionary<DataRow, DataRow> dncodes = new MultiDictionary<DataRow, DataRow>(true);

            foreach (DataTable tbl in ((DataSet)SrcData).Tables)
            {
                _currTable = tbl;
                // The lower-cased source table name can map to several destination tables. Null
                // entries, and names the destination DataSet does not contain, are skipped.
                string[] DstTable = _mapper.GetMappedTableName(_currTable.TableName.ToLower());

                foreach (string d_tablename in DstTable)
                {
                    if (d_tablename != null)
                    {
                        dstTable = ((DataSet)DstData).Tables[d_tablename];

                        if (dstTable != null)
                        {
                            Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("galneVia", "SrcTableMapTo"), _currTable, d_tablename), "galneVia.SrcTableMapTo");

                            // Carries the source table's outercode hash over to the destination
                            // table.
                            if (_currTable.ExtendedProperties.ContainsKey("outercodesHash"))
                                dstTable.ExtendedProperties.Add("outercodesHash", _currTable.ExtendedProperties["outercodesHash"]);

                            // Source column mapped to the destination outercode. It is found only
                            // in ExternalToInternal mode, and later serves the self-reference map
                            // and the id lookup by outercode.
                            string columnOutercode = string.Empty;
                            // Source column name mapped to its list of destination column names.
                            // It is built once per table pair, so the row loop does not ask the
                            // mapper again for every cell.
                            Hashtable dstcols = new Hashtable();
                            foreach (DataColumn srccolumnmap in tbl.Columns)
                            {
                                var dstcol = _mapper.GetMappedColumnName(_currTable.TableName, srccolumnmap.ColumnName, d_tablename);
                                if (dstcol.Count != 0)
                                {
                                    dstcols[srccolumnmap.ColumnName] = dstcol;
                                    if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal)
                                    {
                                        if (dstcol.Contains("outercode"))
                                            columnOutercode = srccolumnmap.ColumnName;

                                        // When the source column is flagged IsPresented, the flag
                                        // is copied to the first destination column it maps to,
                                        // and only if that column exists and is not flagged
                                        // already.
                                        if (dstcol.Count != 0 && GlobalDstData.Tables[d_tablename].Columns[dstcol[0]] != null)
                                            if (tbl.Columns[srccolumnmap.ColumnName].ExtendedProperties.ContainsKey("IsPresented") &&
                                                !GlobalDstData.Tables[d_tablename].Columns[dstcol[0]].ExtendedProperties.ContainsKey("IsPresented"))
                                                GlobalDstData.Tables[d_tablename].Columns[dstcol[0]].ExtendedProperties.Add("IsPresented", "True");
                                    }
                                }
                            }

                            foreach (DataRow Row in tbl.Rows)
                            {
                                DataRow newrow = dstTable.NewRow();
                                string _currRowSnCode = "";

                                foreach (DataColumn srccolumnmap in tbl.Columns)
                                {
                                    List<string> sdstcol;

                                    if ((sdstcol = (List<string>)dstcols[srccolumnmap.ColumnName]) != null)
                                    {
                                        foreach (string dstcolname in sdstcol)
                                        {
                                            // A destination column that does not exist is created
                                            // as a temporary column only for refDiscountList, for
                                            // IncludeVAT on dhSales or dhPreOrder, and for
                                            // refAgentWorkflowTasks and refAgentTasks, all in
                                            // ExternalToInternal mode. Any other missing column is
                                            // skipped. A column once added stays on the table, so
                                            // later rows find it.
                                            if (!dstTable.Columns.Contains(dstcolname))
                                            {
                                                if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal &&
                                                    dstTable.TableName.Equals("refDiscountList"))
                                                {
                                                   AddTempColumn(dstTable, dstcolname, typeof(Int64));
                                                }
                                                else if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal &&
                                                         (dstTable.TableName.Equals("dhSales") || dstTable.TableName.Equals("dhPreOrder")) &&
                                                         dstcolname.Equals("IncludeVAT", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    AddTempColumn(dstTable, dstcolname, typeof(bool));
                                                }
                                                else if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal &&
                                                        dstTable.TableName.Equals("refAgentWorkflowTasks", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    AddTempColumn(dstTable, dstcolname, typeof(Int64));
                                                }
                                                else if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal &&
                                                        dstTable.TableName.Equals("refAgentTasks", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    AddTempColumn(dstTable, dstcolname, typeof(Int64));
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }

                                            _currColumnName = srccolumnmap.ColumnName;
                                            // -1 means no rounding. A Scale of 2 on the
                                            // destination column rounds 12.345m to 12.34 in
                                            // CheckLength, because Decimal.Round rounds a midpoint
                                            // to the even digit.
                                            int scale = -1;
                                            if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.InternalToExternal && dstTable.Columns[dstcolname].ExtendedProperties.ContainsKey("Scale"))
                                            {
                                                scale = (int)dstTable.Columns[dstcolname].ExtendedProperties["Scale"];
                                            }
                                            try
                                            {
                                                // The raw cell goes first through CheckType for the
                                                // destination column type, then CheckLength for
                                                // MaxLength and scale, then the mapper's value
                                                // mapping. If any step throws, the catch block marks
                                                // the whole top-level object as failed, and the
                                                // remaining columns and rows go on being mapped.
                                                object value = _mapper.GetMappedValue(_currTable.TableName,
                                                    srccolumnmap.ColumnName, dstcolname,
                                                    CheckLength(CheckType(Row[srccolumnmap.ColumnName], dstTable.Columns[dstcolname].DataType, d_tablename),
                                                    dstTable.Columns[dstcolname].MaxLength, scale), d_tablename);

                                                // A DBNull in the source stays DBNull, whatever
                                                // value the mapper returned.
                                                if (Row[srccolumnmap.ColumnName] == DBNull.Value) //просто NULL у данных
                                                    value = DBNull.Value;

                                                // Only the first destination column and the
                                                // outercode source column seen per source column are
                                                // recorded. They are used after all rows of the
                                                // table pair are built.
                                                if (_mapper.IsRelatedOnItself && !filedestRelatedOnItself.ContainsKey(srccolumnmap.ColumnName))
                                                {
                                                    filedestRelatedOnItself.Add(srccolumnmap.ColumnName, new Pair<string, string>(dstTable.Columns[dstcolname].ColumnName, columnOutercode));
                                                }

                                                // The value is replaced by the id of a matching wait
                                                // row in the table named by MapFrom; vVisitReasons
                                                // is directed to refVisitReasons. The outercode
                                                // column itself is never replaced.
                                                if (_mapper.IsWaitRow && !string.Equals(dstcolname, "outercode"))
                                                {
                                                    DataTable wait = (_mapper.MapFrom.Equals("vVisitReasons", StringComparison.OrdinalIgnoreCase)) ? ((DataSet)DstData).Tables["refVisitReasons"] : ((DataSet)DstData).Tables[_mapper.MapFrom];
                                                    value = AddWaitField(ref wait, value, dstcolname);
                                                }

                                                // Resolves the value from the destination parent of
                                                // the source row's parent. For each parent row that
                                                // exists, the mapper is switched to
                                                // InternalToExternal just long enough to learn which
                                                // parent column maps to outercode, then switched
                                                // back. Other mapper calls must not run while it is
                                                // flipped.
                                                if (_mapper.InternalParent && InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal)
                                                {
                                                    string parenttablename = "";
                                                    object parentid = "";
                                                    foreach (DataRelation relation in tbl.ParentRelations)
                                                    {
                                                        DataRow parentRow = Row.GetParentRow(relation);
                                                        if (parentRow != null)
                                                        {
                                                            parenttablename = relation.ParentTable.TableName;
                                                            _mapper.InternalMappingMode = OBMETRO.SharedInterfaces.Specification.MappingMode.InternalToExternal;

                                                            string parentColname;
                                                            // For refSets the three-argument overload, with the
                                                            // lower-cased parent table name, gives a list and
                                                            // the first entry is used. An empty or null list
                                                            // leaves the name empty.
                                                            if (_mapper.InternalParentDstTableName.Equals("refSets", StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                parentColname = string.Empty;
                                                                var tmp = _mapper.GetMappedColumnName(_mapper.InternalParentDstTableName,
                                                                                                    "outercode", parenttablename.ToLower());
                                                                if (tmp != null && tmp.Count > 0) parentColname = tmp[0];
                                                            }
                                                            else
                                                                parentColname = _mapper.GetMappedColumnName(_mapper.InternalParentDstTableName, "outercode");

                                                            _mapper.InternalMappingMode = OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal;
                                                            // When the parent row lacks that column, the code
                                                            // goes up one more level and reads the grandparent
                                                            // instead.
                                                            if (parentRow.Table.Columns.Contains(parentColname))
                                                            {
                                                                parentid = parentRow[parentColname];
                                                            }
                                                            else
                                                            {
                                                                foreach (DataRelation relation_parent in relation.ParentTable.ParentRelations)
                                                                {
                                                                    DataRow parentRow_parent = parentRow.GetParentRow(relation_parent);
                                                                    if (parentRow_parent != null)
                                                                    {
                                                                        parenttablename = relation_parent.ParentTable.TableName;
                                                                        _mapper.InternalMappingMode = OBMETRO.SharedInterfaces.Specification.MappingMode.InternalToExternal;
                                                                        parentColname = _mapper.GetMappedColumnName(_mapper.InternalParentDstTableName,
                                                                                                                "outercode");
                                                                        _mapper.InternalMappingMode = OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal;
                                                                        if (!String.IsNullOrEmpty(parentColname))
                                                                        {
                                                                            parentid = parentRow_parent[parentColname];
                                                                        }
                                                                        else
                                                                        { 
                                                                            foreach (var dncrow in dncodes[parentRow_parent])
                                                                            {
                                                                                parentid = dncrow["id"];
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // A non-empty parent table name means a parent row
                                                    // was found. The internal parent destination table
                                                    // is searched by outercode when it has that column,
                                                    // otherwise by id. The found row's
                                                    // InternalParentDstColumnName becomes the value;
                                                    // with no match the value stays as mapped.
                                                    if (parenttablename != "")
                                                    {
                                                        DataTable dstInternalParent = ((DataSet)DstData).Tables[_mapper.InternalParentDstTableName];
                                                        string parenttableid = parentid.ToString();
                                                        DataRow[] rows = null;
                                                        if (dstInternalParent.Columns.Contains("outercode"))
                                                        {
                                                            // The key is cut to the outercode column's MaxLength
                                                            // before the search. With MaxLength 5, the parent id
                                                            // "ABCDEFG" is looked up as "ABCDE". Single quotes
                                                            // are doubled so the filter stays a valid literal.
                                                            if (dstInternalParent.Columns["outercode"].MaxLength != -1 &&
                                                                parentid.ToString().Length > dstInternalParent.Columns["outercode"].MaxLength)
                                                            {
                                                                parenttableid = parentid.ToString().Substring(0, dstInternalParent.Columns["outercode"].MaxLength);
                                                            }
                                                            rows = dstInternalParent.Select("outercode = '" + parenttableid.Replace("'", "''") + "'");
                                                        }
                                                        else if (parentid != DBNull.Value)
                                                        {
                                                            rows = dstInternalParent.Select("id = " + parentid);
                                                        }

                                                        if (rows != null && rows.Length != 0)
                                                            value = rows[0][_mapper.InternalParentDstColumnName];
                                                    }
                                                    else
                                                    {
                                                        // No parent row exists, so the value becomes the id
                                                        // of the first destination row already built from
                                                        // this same source row. With none yet, the value is
                                                        // left unchanged.
                                                        foreach (var dnrow in dncodes[Row])
                                                        {
                                                            value = dnrow["id"];
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (_mapper.InternalParent && InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.InternalToExternal &&
                                                    tbl.TableName.ToLower() != "refattributes")
                                                {
                                                    string parenttablename = "";
                                                    object parentid = "";
                                                    foreach (DataRelation relation in tbl.ParentRelations)
                                                    {
                                                        DataRow parentRow = Row.GetParentRow(relation);
                                                        if (parentRow != null)
                                                        {
                                                            parenttablename = relation.ParentTable.TableName;
                                                            parentid = parentRow["id"];
                                                            if (parenttablename != "")
                                                            {
                                                                string dsttablecolumn = _mapper.GetMappedColumnName(parenttablename, "id");
                                                                if (dsttablecolumn != "")
                                                                {
                                                                    string dsttablename = _mapper.GetMappedTableName(parenttablename.ToLower(), "id");
                                                                    DataTable dstparent = ((DataSet)DstData).Tables[dsttablename];
                                                                    if (dstparent != null)
                                                                    {
                                                                        // The parent id is compared as quoted text in the
                                                                        // filter.
                                                                        DataRow[] rows = dstparent.Select(dsttablecolumn + " = '" + parentid + "'");
                                                                        if (rows != null && rows.Length > 0)
                                                                        {
                                                                            //Проверка на что таблица одна и совпадают
                                                                            if (dstparent.TableName == dstTable.TableName )
                                                                            {
                                                                                DataRow tRow = newrow;
                                                                                newrow = rows[0];
                                                                                foreach (DataColumn dc in tRow.Table.Columns)
                                                                                {
                                                                                    if (newrow[dc] == DBNull.Value && tRow[dc] != DBNull.Value)
                                                                                    {
                                                                                        newrow[dc] = tRow[dc];                                                    
                                                                                    }                                                                       
                                                                                }
                                                                            }


                                                                            // The value comes from the found row when it has the
                                                                            // column. Otherwise it comes from the first child
                                                                            // row, through any child relation whose table has
                                                                            // the column.
                                                                            if (rows[0].Table.Columns.Contains(_mapper.InternalParentDstColumnName))
                                                                            {
                                                                                value = rows[0][_mapper.InternalParentDstColumnName];
                                                                            }
                                                                            else if (dstparent.ChildRelations != null)
                                                                            {
                                                                                foreach (DataRelation relation_child in dstparent.ChildRelations)
                                                                                {
                                                                                    if (relation_child.ChildTable.Columns.Contains(_mapper.InternalParentDstColumnName))
                                                                                    {
                                                                                        DataRow[] childrows = rows[0].GetChildRows(relation_child);
                                                                                        if (childrows != null)
                                                                                        {
                                                                                            DataRow childrow;
                                                                                            // With no child row yet, one is created and linked
                                                                                            // through the first key column pair of the relation.
                                                                                            // It is added to the child table at once, so the
                                                                                            // next lookup finds it.
                                                                                            if (childrows.Length < 1)
                                                                                            {
                                                                                                childrow = relation_child.ChildTable.NewRow();
                                                                                                childrow[relation_child.ChildColumns[0]] = rows[0][relation_child.ParentColumns[0]];
                                                                                                relation_child.ChildTable.Rows.Add(childrow);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                childrow = childrows[0];
                                                                                            }
                                                                                            value = childrow[_mapper.InternalParentDstColumnName];
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // No destination row matched the parent, so the same
                                                                            // search is repeated one level up, with the
                                                                            // grandparent's id.
                                                                            foreach (DataRelation relation_parent in relation.ParentTable.ParentRelations)
                                                                            {
                                                                                DataRow parentRow_parent = parentRow.GetParentRow(relation_parent);
                                                                                if (parentRow_parent != null)
                                                                                {
                                                                                    parenttablename = relation_parent.ParentTable.TableName;
                                                                                    parentid = parentRow_parent["id"];
                                                                                    if (parenttablename != "")
                                                                                    {
                                                                                        dsttablecolumn = _mapper.GetMappedColumnName(parenttablename, "id");
                                                                                        if (dsttablecolumn != "")
                                                                                        {
                                                                                            dsttablename = _mapper.GetMappedTableName(parenttablename.ToLower(), "id");
                                                                                            dstparent = ((DataSet)DstData).Tables[dsttablename];
                                                                                            if (dstparent != null)
                                                                                            {
                                                                                                rows = dstparent.Select(dsttablecolumn + " = '" + parentid + "'");
                                                                                                if (rows != null && rows.Length > 0)
                                                                                                {
                                                                                                    //Проверка на что таблица одна и совпадают
                                                                                                    if (dstparent.TableName == dstTable.TableName)
                                                                                                    {
                                                                                                        DataRow tRow = newrow;
                                                                                                        newrow = rows[0];
                                                                                                        foreach (DataColumn dc in tRow.Table.Columns)
                                                                                                        {
                                                                                                            if (newrow[dc] == DBNull.Value && tRow[dc] != DBNull.Value)
                                                                                                            {
                                                                                                                newrow[dc] = tRow[dc];
                                                                                                            }
                                                                                                        }
                                                                                                    }

                                                                                                    if (rows[0].Table.Columns.Contains(_mapper.InternalParentDstColumnName))
                                                                                                    {
                                                                                                        value = rows[0][_mapper.InternalParentDstColumnName];
                                                                                                    }
                                                                                                    else if (dstparent.ChildRelations != null)
                                                                                                    {
                                                                                                        foreach (DataRelation relation_child in dstparent.ChildRelations)
                                                                                                        {
                                                                                                            if (relation_child.ChildTable.Columns.Contains(_mapper.InternalParentDstColumnName))
                                                                                                            {
                                                                                                                DataRow[] childrows = rows[0].GetChildRows(relation_child);
                                                                                                                if (childrows != null)
                                                                                                                {
                                                                                                                    DataRow childrow;
                                                                                                                    if (childrows.Length < 1)
                                                                                                                    {
                                                                                                                        childrow = relation_child.ChildTable.NewRow();
                                                                                                                        childrow[relation_child.ChildColumns[0]] = rows[0][relation_child.ParentColumns[0]];
                                                                                                                        relation_child.ChildTable.Rows.Add(childrow);
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        childrow = childrows[0];
                                                                                                                    }
                                                                                                                    value = childrow[_mapper.InternalParentDstColumnName];
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                        }
                                                    }
                                                }


                                                // При отправке по омн связь c refAttrubutes идет не по внешнему ключу refAttributes.id = AttributesValues.idAttribute
                                                // а по refAttributes.outercode = AttributesValuesPatterns.idParent.outercode
                                                if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.InternalToExternal &&
                                                    tbl.TableName.ToLower() == "refattributes")
                                                {
                                                    // Copies the value into the same-named column of
                                                    // every destination row already built from this
                                                    // row's children. That happens only for child tables
                                                    // mapped earlier in the pass, because dncodes is
                                                    // empty for the others.
                                                    foreach (DataRelation relation in tbl.ChildRelations)
                                                    {
                                                        DataRow[] childRows = Row.GetChildRows(relation);
                                                        if (childRows != null && childRows.Length != 0)
                                                        { 
                                                            foreach (var childRow in childRows)
                                                            {
                                                                foreach (var dncrow in dncodes[childRow])
                                                                {
                                                                    if (dncrow.Table.Columns.Contains(dstcolname))
                                                                        dncrow[dstcolname] = value;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                #region Преобразования для временных полей


                                                // Outercode is always stored as text, with DBNull
                                                // turned into an empty string. The text is kept for
                                                // the id lookup after the column loop.
                                                if (dstcolname == "outercode")
                                                {
                                                    if (value == DBNull.Value)
                                                        _currRowSnCode = string.Empty;
                                                    else
                                                        _currRowSnCode = value.ToString();
                                                    newrow[dstcolname] = _currRowSnCode;
                                                }
                                                else if (dstcolname == "id")
                                                {
                                                    long id;
                                                    if (long.TryParse(value.ToString(), out id))
                                                        newrow[dstcolname] = id;
                                                    else
                                                        newrow[dstcolname] = DBNull.Value;
                                                }
                                                else
                                                    newrow[dstcolname] = value;

                                                // A non-null value written to a temporary column is
                                                // also copied into idItem of refDiscountList or
                                                // idObject of refAgentWorkflowTasks, if those
                                                // columns exist.
                                                if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal &&
                                                    dstTable.TableName.Equals("refDiscountList")
                                                    && dstTable.Columns[dstcolname].ExtendedProperties.ContainsKey("TemporaryColumn")
                                                    && dstTable.Columns.Contains("idItem")
                                                    && value != DBNull.Value)
                                                {
                                                    newrow["idItem"] = value;
                                                }
                                                else if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal &&
                                                        dstTable.TableName.Equals("refAgentWorkflowTasks")
                                                        && dstTable.Columns[dstcolname].ExtendedProperties.ContainsKey("TemporaryColumn")
                                                        && dstTable.Columns.Contains("idObject")
                                                        && value != DBNull.Value)
                                                {
                                                    newrow["idObject"] = value;
                                                }

                                                #endregion

                                            }
                                            catch (Exception ex)
                                            {
                                                // The log key carries the exception type name. The
                                                // row's top-level object is then found, and its
                                                // outercode text is recorded once in failedRows, so
                                                // all of that object's rows are deleted at the end.
                                                // If no outercode column was found, nothing is
                                                // recorded.
                                                Log(LogLevel.Error, ex.Message, "galneVia." + ex.GetType().ToString());

                                                DataRow parentRow = GetParentObjectRow(Row, ref parentCol);
                                                if (!String.IsNullOrEmpty(parentCol))
                                                {
                                                    string id = parentRow[parentCol].ToString();
                                                    if (!failedRows.Contains(id))
                                                        failedRows.Add(id);
                                                }
                                            }
                                        }
                                    }
                                }

                                if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal && !MapConfirm)
                                {
                                    DataRow parentRow = GetParentObjectRow(Row, ref parentCol);
                                    if (!String.IsNullOrEmpty(parentCol))
                                    {

                                        if (String.IsNullOrEmpty(parentOuterCode) || 
                                            (parentOuterCode != parentRow[parentCol].ToString()))
                                        {
                                            parentOuterCode = parentRow[parentCol].ToString();
                                        }
                                        if (!failedOuterCodes.ContainsKey(parentOuterCode))
                                            failedOuterCodes.Add(parentOuterCode, new List<DataRow>());
                                    }
                                }

                                _currColumnName = string.Empty;
                                
                                // Ids are assigned only when not in confirm mode.
                                if (!MapConfirm)
                                {

                                    // For tables with outercode, a non-empty code, no underscore
                                    // in the name and not refSets, a missing or zero id is looked
                                    // up by outercode through GetFieldValue. The id column must
                                    // hold a long, or the cast throws.
                                    if (newrow.Table.Columns.Contains("outercode")
                                            && _currRowSnCode.Trim() != ""
                                                && newrow.Table.TableName.IndexOf("_") == -1
                                                    && !newrow.Table.TableName.Equals("refSets", StringComparison.OrdinalIgnoreCase))
                                    {
                                        if (newrow["id"] == null || newrow["id"] == DBNull.Value || (long)newrow["id"] == 0)
                                        {
                                            _currColumnName = columnOutercode;
                                            //Проверка по уже замапленным записям
                                            object o = GetFieldValue(dstTable.TableName, "outercode", "id", _currRowSnCode, true, "");
                                            newrow["id"] = o;
                                            _currColumnName = string.Empty;
                                        }
                                    }

                                    //Таблица Consts и refClassifierNames генерируют id по хэшу Name+outercode
                                    if (newrow.Table.TableName.Equals("Consts", StringComparison.OrdinalIgnoreCase) || newrow.Table.TableName.Equals("refClassifierNames", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The lookup key is the row's CodeKey, with
                                        // _currColumnName set to "code" only during the call.
                                        _currColumnName = "code";
                                        object o = GetFieldValue(dstTable.TableName, "CodeKey", "id", newrow["CodeKey"], true, "");
                                        newrow["id"] = o;
                                        _currColumnName = string.Empty;
                                    }
                                    else if (newrow.Table.Columns.Contains("id"))    //Если id не назначен, то присваиваем его
                                    {
                                        if (newrow["id"] == DBNull.Value || (long)newrow["id"] < 281474976710655)
                                        {
                                            newrow["id"] = _owner.GetNewIdsByTable();
                                        }
                                    }
                                }

                                #region Присвоение
                                //Присвоение id refScheduleObjects и refAgentTasks
                                if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal &&
                                    dstTable.TableName.Equals("refAgentTasks") && dstTable.Columns.Contains("idParent") &&
                                    !newrow["id"].ToString().Equals(newrow["idParent"]))
                                {
                                    // The DataView is sorted on id, so Find returns the position
                                    // of the refScheduleObjects row whose id equals idParent, or
                                    // -1 when none exists.
                                    var dv = new DataView(GlobalDstData.Tables["refScheduleObjects"], null, "id", DataViewRowState.CurrentRows);
                                    int pos = dv.Find(newrow["idParent"]);
                                    // Asks the owner, through a SubjectState request, whether
                                    // idParent already exists in refAgentTasks. The answer must be
                                    // a bool. The request is sent even when no schedule row
                                    // matched.
                                    var state = new SubjectState();
                                    state.SetAttribute("SrcName", _owner.Name);
                                    state.SetAttribute("DstName", "obmetro_SQLiteTransport");
                                    state.SetAttribute("RequestIdExistsInTable",
                                        new KeyValuePair<long, string>((long)newrow["idParent"], "refAgentTasks"));
                                    bool exists = (bool) _owner.GetResult(state); 
                                    // When the schedule row exists, the two ids are aligned. If
                                    // idParent is already known, the task takes the schedule row's
                                    // id; otherwise the schedule row takes the task's new id.
                                    if (pos >= 0)
                                    {
                                        //Если id родительской ветки существует, идентификатор берем из существующейтаблицы
                                        if (exists)
                                        {
                                            newrow["id"] = dv[pos]["id"];
                                        }
                                        else
                                        {
                                            dv[pos]["id"] = newrow["id"];
                                        }
                                    }
                                }
                                #endregion


                                if (newrow.RowState == DataRowState.Detached)
                                {
                                    try
                                    {
                                        dstTable.Rows.Add(newrow);
                                        // The source DataSet may carry a Confirmations map from
                                        // source row to bool. When this row is marked true, the
                                        // new destination row is added to a Confirmations list on
                                        // the destination DataSet; the list is created on first
                                        // use.
                                        if (((DataSet)SrcData).ExtendedProperties.ContainsKey("Confirmations") && ((Dictionary<DataRow, bool>)((DataSet)SrcData).ExtendedProperties["Confirmations"]).ContainsKey(Row) && ((Dictionary<DataRow, bool>)((DataSet)SrcData).ExtendedProperties["Confirmations"])[Row] == true)
                                        {
                                            if (!((DataSet)DstData).ExtendedProperties.ContainsKey("Confirmations"))
                                                ((DataSet)DstData).ExtendedProperties.Add("Confirmations", new List<DataRow>());
                                            if (!((List<DataRow>)((DataSet)DstData).ExtendedProperties["Confirmations"]).Contains(Row))
                                                ((List<DataRow>)((DataSet)DstData).ExtendedProperties["Confirmations"]).Add(newrow);
                                        }
                                        // Records which destination row came from this source row,
                                        // for parent and child lookups in later tables. It is also
                                        // filed under the current object key, so it can be deleted
                                        // if that object fails.
                                        dncodes[Row].Add(newrow);
                                        if (failedOuterCodes.ContainsKey(parentOuterCode))
                                            failedOuterCodes[parentOuterCode].Add(newrow);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }


                            Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("galneVia", "MappingTableStatus"), d_tablename), null);
                            // After all rows of the table pair, each recorded self-reference is
                            // resolved. First is the destination column holding the reference,
                            // Second the source column holding the outercode, and Key the source
                            // column holding the referenced code.
                            foreach (KeyValuePair<string, Pair<string, string>> data in filedestRelatedOnItself)
                            {
                                if (dstTable.Columns.Contains("Name"))
                                {
                                    // For tables with Name, rows whose reference is 0 and which
                                    // are not wait rows are matched to their source row by
                                    // outercode, excluding empty references. AddWaitField then
                                    // gives the id of an existing or new row in the same table
                                    // with that code.
                                    DataRow[] rows = dstTable.Select(data.Value.First + "= 0 and Name <>'" + global::SharedInterfaces.Realization.ObmetroDataHelper.WaitNameRow + "'");
                                    foreach (DataRow row in rows)
                                    {
                                        DataRow[] rows_mappings = _currTable.Select(data.Value.Second +
                                            "= '" + row["outercode"].ToString().Replace("'", "''") + "' AND " + data.Key +
                                            "<> ''");

                                        if (rows_mappings.Length > 0)
                                        {
                                            row[data.Value.First] = AddWaitField(ref dstTable, rows_mappings[0][data.Key], data.Value.First);
                                        }
                                    }
                                }

                                // A second pass covers rows whose reference is still null, DBNull
                                // or 0. Source row "A" referring to "B", with destination row "B"
                                // having id 7, sets 7 on destination row "A". The nested scans
                                // cost rows squared, and only the first match at each level
                                // counts.
                                foreach (DataRow row in dstTable.Rows)
                                {
                                    if (row[data.Value.First] == null || row[data.Value.First] == DBNull.Value || (long)row[data.Value.First] == 0)
                                    {
                                        //Скорее всего это касается записей которые не имеют родителей refGoods (например idHolding)
                                        foreach (DataRow row_mappings in _currTable.Rows)
                                        {
                                            if (row_mappings[data.Value.Second].ToString() == row["outercode"].ToString())
                                            {
                                                foreach (DataRow drow in dstTable.Rows)
                                                {
                                                    if (drow["outercode"].ToString() == row_mappings[data.Key].ToString())
                                                    {
                                                        row[data.Value.First] = drow["id"];
                                                        break;
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Cleared per destination table, so the recorded columns apply only to
                            // the table pair just mapped.
                            filedestRelatedOnItself.Clear();
                        }
                    }
                }

                i += ii;
            }

            // Every table is done. The culture is restored in InternalToExternal mode, then the
            // failed objects are handled.
            _currTable = null;
            if (InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.InternalToExternal)
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // Deletes every row filed under each failed key and logs a warning per key. Delete
            // removes a row still in the Added state from its table at once, and marks other rows
            // as Deleted.
            foreach (var failedOuterCode in failedRows)
            {
                if (failedOuterCodes.ContainsKey(failedOuterCode)) 
                    foreach (var dnrow in failedOuterCodes[failedOuterCode])
                    {
                        dnrow.Delete();
                    }
                Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("galneVia", "FailedObject"), 
                        _mapper.CurrentBOName, failedOuterCode), "galneVia.FailedObject");
            }
            // Leaves the cache empty, as it was at the start of the pass.
            _cache.Clear();
            return true;
        }

        /// <summary>
        /// Adds a writable, non-unique, non-auto-increment column of the given type and tags it
        /// TemporaryColumn, which MapDataSet checks before copying its value to idItem or idObject.
        /// The column must not exist yet, which the callers check first.
        /// </summary>
        private static void AddTempColumn(DataTable DstTable, string dstcolname, Type type)
        {
            DataColumn col = new DataColumn();
            col.DataType = type;
            col.ColumnName = dstcolname;
            col.AutoIncrement = false;
            col.Caption = dstcolname;
            col.ReadOnly = false;
            col.Unique = false;
            DstTable.Columns.Add(col);
            DstTable.Columns[dstcolname].ExtendedProperties.Add("TemporaryColumn", "True");
        }

        /// <summary>
        /// Strings longer than a len other than -1 are cut to len with a warning: "ABCDEFGH" with
        /// len 5 gives "ABCDE". A decimal is rounded to scale when scale is above 0. Any other
        /// value is returned unchanged.
        /// </summary>
        private object CheckLength(object colvalue, int len, int scale)
        {
            if (colvalue.GetType() == typeof(string))
            {
                if ((colvalue as string).Length > len && len != -1)
                {
                    string value = (colvalue as string).Substring(0, len);
                    Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("galneVia", "ValueCutDownTo"), colvalue, value), "galneVia.ValueCutDownTo");
                    return value;
                }
            }
            else if (colvalue.GetType() == typeof(decimal) && scale > 0)
            {
                return Decimal.Round((decimal)colvalue, scale);
            }
            return colvalue;
        }

        /// <summary>
        /// Prepares a raw source value for a destination column of type coltype. Depending on the
        /// type it keeps the value, swaps empty strings, parses text or formats dates. Values it
        /// cannot parse throw, and MapDataSet catches that as a failure of the row's object.
        /// </summary>
        private object CheckType(object colvalue, Type coltype, string dstTableName)
        {
            if (colvalue == DBNull.Value) return colvalue; //Если DBNull, то оставляем его и не мучаемся дальше
            // For int, long and DateTime columns an empty string becomes DBNull; other values go
            // on to the checks below.
            if (coltype == typeof(int) || coltype == typeof(long) || coltype == typeof(DateTime))
            {
                if (colvalue.Equals("")) return DBNull.Value; //Если пустая строка, то передаем DBNull. Это относится ко всем типам которые определяются выше this 
            }
            // Boolean columns take "true" or "False" as a bool and numeric text such as "1" as a
            // long. Anything else, such as "yes", throws FormatException.
            if (coltype == typeof(bool))
            {
                string val = colvalue.ToString();
                bool boolValue = false;
                if (bool.TryParse(val, out boolValue))
                {
                    return boolValue;
                }

                long longValue = 0;
                if (long.TryParse(val, out longValue)) //Возможно, что POS присылает логические значения в формате int64
                {
                    return longValue;
                }

                throw new FormatException(string.Format("Type is incorrect. Can't convert '{0}' to Boolean.", val));
            }
            // A DateTime written into a text column becomes text like 2024-01-31 13:05:00, with
            // the pattern fixed and independent of culture.
            if (colvalue.GetType() == typeof(DateTime) && coltype == typeof(string))
            {
                return ((DateTime)colvalue).ToString("yyyy-MM-dd HH:mm:ss");
            }
            // Text for a DateTime column is parsed exactly with the date format from the transport
            // settings, under the invariant culture. If parsing fails, the original string is
            // returned unchanged.
            if (coltype == typeof(DateTime) && colvalue.GetType() == typeof(string))
            {
                DateTime dt;
                bool res =
                  DateTime.TryParseExact(colvalue.ToString(),
                                         Settings.Instance<SyncTransportSettings>().GetDateFormat(),
                                         CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
                if (res) return dt;
            }
            if (coltype == typeof(decimal))
            {
                // An empty string gives 0. The culture is a fresh copy made by name, so changing
                // its separators leaves the thread culture alone.
                if (colvalue.Equals("")) return new decimal(0);
                var cul = new CultureInfo(CultureInfo.CurrentCulture.Name);
                try
                {
                    var result = new decimal(0);

                    cul.NumberFormat.CurrencyDecimalSeparator = ".";
                    cul.NumberFormat.NumberDecimalSeparator = ".";
                    // The first try uses "." as separator and forbids group separators, so
                    // "1234.5" parses while "1234,5" fails. The second try uses "," with group
                    // separators allowed, so "1234,5" gives 1234.5. If both fail the method
                    // throws, and the catch rethrows with the same message and the original as the
                    // inner exception.
                    if (!Decimal.TryParse(colvalue.ToString(), NumberStyles.Number & ~NumberStyles.AllowThousands, cul, out result))
                    {
                        cul.NumberFormat.CurrencyDecimalSeparator = ",";
                        cul.NumberFormat.NumberDecimalSeparator = ",";
                        if (!Decimal.TryParse(colvalue.ToString(), NumberStyles.Number, cul, out result))
                        {
                            throw new Exception(string.Format(ResourcesManager.Instance().GetMember("galneVia", "MonetaryValueAnalysisError"), colvalue));
                        }

                    }
                    colvalue = result;
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(ResourcesManager.Instance().GetMember("galneVia", "MonetaryValueAnalysisError"), colvalue.ToString()), ex);
                }
            }
            if (coltype == typeof(double))
            {
                // An empty string gives 0.0. Parsing works as for decimal, but with
                // NumberStyles.Any, so currency symbols and exponents are also accepted. If both
                // tries fail the method throws FormatException.
                if (colvalue.Equals("")) return 0.00;
                var cul = new CultureInfo(CultureInfo.CurrentCulture.Name);
                var result = (double)-1;
                cul.NumberFormat.CurrencyDecimalSeparator = ".";
                cul.NumberFormat.NumberDecimalSeparator = ".";
                if (Double.TryParse(colvalue.ToString(), NumberStyles.Any & ~NumberStyles.AllowThousands, cul, out result))
                {
                    colvalue = result;
                }
                else
                {
                    cul.NumberFormat.CurrencyDecimalSeparator = ",";
                    cul.NumberFormat.NumberDecimalSeparator = ",";
                    if (Double.TryParse(colvalue.ToString(), NumberStyles.Any, cul, out result))
                    {
                        colvalue = result;
                    }
                    else
                    {
                        throw new FormatException(string.Format(ResourcesManager.Instance().GetMember("galneVia", "MonetaryValueAnalysisError"), colvalue.ToString()));
                    }
                }
            }
            return colvalue;
        }

        /// <summary>
        /// Returns true and leaves Data and SortedData as they are.
        /// </summary>
        protected override bool SortDataSet(ref object Data, ref object SortedData)
        {
            return true;
        }
        #region Работа с родительскими объектами
        /// <summary>
        /// Climbs from the row through the first parent relation of each table up to the topmost
        /// ancestor, which is the row returned. The out name is set to that table's column that
        /// maps to outercode. If no column maps, the caller's value is left as it was. The climb stops
        /// at a row whose parent row is missing; that row is returned and the name is set to empty.
        /// </summary>
        private DataRow GetParentObjectRow(DataRow dr, ref string columnOutercodeName)
        {
            DataTable dtChild = null;
            DataRelation dr_r = null;
            DataRow[] sourceRow = null;
            DataRow sourceRowdt = null;
            //Поднимаемся по родительским таблицам
            do
            {
                if (dtChild == null)
                {
                    dtChild = dr.Table;
                    sourceRowdt = dr;
                }
                else
                {
                    dtChild = dr_r.ParentTable;
                    sourceRowdt = sourceRow[0];
                }

                // Only the first parent relation of each table is followed. A row with no parent
                // row in that relation ends the climb early, with the column name emptied.
                if (dtChild.ParentRelations.Count != 0)
                {
                    sourceRow = sourceRowdt.GetParentRows(dtChild.ParentRelations[0]);
                    dr_r = dtChild.ParentRelations[0];
                    if (sourceRow.Length == 0)
                    {
                        columnOutercodeName = string.Empty;
                        return sourceRowdt;
                    }
                }
            } while (dtChild.ParentRelations.Count != 0);

            // Needs _currTable set and the MainTable extended property on the row's DataSet, since
            // both feed the mapper query. Only the first column mapped to outercode is taken.
            foreach (DataColumn column in sourceRowdt.Table.Columns)
            {
                var map = _mapper.GetMappedColumnName(_currTable.TableName, column.ColumnName, sourceRowdt.Table.DataSet.ExtendedProperties["MainTable"].ToString());
                if (map.Count != 0 && map.Contains("outercode"))
                {
                    columnOutercodeName = column.ColumnName;
                    break;
                }
            }
            return sourceRowdt;
        }
        #endregion

        /// <summary>
        /// Добавить в таблицу временное поле
        /// Значение в поле назначится потом по карте RelatedOnItSelf
        /// </summary>
        /// <param name="Table">Таблица назначения для ожидающей строки</param>
        /// <param name="Value">значение поля искомой таблицы</param>
        /// <returns></returns>
        protected object AddWaitField(ref DataTable Table, object Value, string dstcolname)
        {
            if (Value.ToString().Equals("0")) return 0;
            if (Value.ToString().Length > 50)
            {
                Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("galneVia", "ValueLengthLarge"), Value), "galneVia.ValueLengthLarge");
                return 0;
            }
            if (Table.TableName.Equals("refAttributes", StringComparison.OrdinalIgnoreCase))
            {
                Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("galneVia", "ValueLengthLarge"), Value), "galneVia.ValueLengthLarge");
                return 0;
            }
            // The row is created up front but added only when no row with the same outercode
            // exists.
            DataRow newrow = Table.NewRow();
            if (newrow.Table.Columns.Contains("Name"))
            {
                DataRow[] rows = Table.Select("outercode = '" + Value.ToString().Replace("'", "''") + "'");
                if (rows.Length == 0)
                {
                    // The mapper's IdWaitRow takes precedence when set; otherwise the owner
                    // supplies a new id.
                    object newid = _mapper.IdWaitRow != null ? _mapper.IdWaitRow : _owner.GetNewIdsByTable();
                    newrow["id"] = newid;
                    newrow["outercode"] = Value;
                    newrow["Name"] = global::SharedInterfaces.Realization.ObmetroDataHelper.WaitNameRow;
                    // A placeholder carries the wait name and is marked deleted. For
                    // refclassifiers the row instead takes the code as its Name, a type from
                    // GetTypeClassifier, and deleted 0.
                    newrow["deleted"] = 1;
                    if (Table.TableName.ToLower().Equals("refclassifiers"))
                    {
                        newrow["Name"] = Value;
                        newrow["idType"] = GetTypeClassifier(Table.DataSet.DataSetName, dstcolname);
                        newrow["deleted"] = 0;
                    }
                    Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("galneVia", "WaitRowAdd"),
                        Table.TableName, Value, dstcolname), "galneVia.WaitRowAdd");

                    Value = newid;
                    Table.Rows.Add(newrow);
                }
                else
                {
                    Value = rows[0]["id"];
                }
            }
            else
            {
                return 0;
            }

            return Value;
        }

        /// <summary>
        /// The DataSet name picks a classifier prefix; an unknown name returns 0. The text of
        /// dstcolname from position 12 on is appended, so a column named idClassifier5 gives
        /// GoodsClassifier5 for skus. dstcolname must have at least 12 characters, or Substring
        /// throws.
        /// </summary>
        private object GetTypeClassifier(string objectName, string dstcolname)
        {
            string idType = string.Empty;
            switch (objectName.ToLower())
            {
                case "skus":
                    idType = "GoodsClassifier";
                    break;
                case "buypoints":
                    idType = "ClassifierTT";
                    break;
                case "buyers":
                    idType = "ClassifierBuyer";
                    break;
                case "routes":
                    idType = "ClassifierPosition";
                    break;
            }

            if (String.IsNullOrEmpty(idType))
                return 0;

            idType = idType + dstcolname.Substring(12);

            // The id comes from refClassifierNames by CodeKey through the owner and is cached. A
            // null answer is stored as 0, so a missing key is not asked for again.
            if (!_cacheClassifierNames.ContainsKey(idType))
            {
                _cacheClassifierNames.Add(idType, _owner.GetFieldValue("refClassifierNames", "CodeKey", "id", idType, false, "") ?? 0);
            }
            return _cacheClassifierNames[idType];
        }
        /// <summary>
        /// Производить ли очистку дополнительных констрейнтов от записей которых нет в refSynchroData
        /// </summary>
        protected override bool DeleteConstraints
        {
            get { return true; }
        }
    }
}
