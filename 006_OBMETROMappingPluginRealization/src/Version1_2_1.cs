/*
 * Converts a source DataSet into a destination DataSet, one mapped table pair at a time, with the
 * mapper supplying table names, column names and translated values. MapDataSet drives the work.
 * For every source row it builds a destination row by passing each mapped value through CheckType,
 * CheckLength and the mapper, resolves parent references, then looks up the stored id for the
 * row's outercode through GetFieldValue or GetFieldValueForClassifier, asking GetNewIds when none
 * is found. Referenced records that are not yet known get placeholder rows from AddWaitField. The
 * methods share _currTable and _currColumnName, which MapDataSet must set before calling CheckType
 * or the lookups, along with GlobalDstData and the lookup caches. After all tables, the grouped
 * rows of objects that failed or were not found are deleted and the thread culture is restored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Security.Cryptography;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;
using Wintellect.PowerCollections;

namespace OBMETRO.MappingPlugin.Realization
{
    /// <summary>
    /// Mapping version whose MapDataSet does the row-by-row mapping and whose SortDataSet leaves
    /// the data unchanged; DeleteConstraints reports false to the base class. The two lookup
    /// overrides add per-column batch caching on top of the owner's GetFieldValue.
    /// </summary>
    public class Version1_2_1 : AbstractVersion
    {
        /// <summary>
        /// Destination DataSet of the current MapDataSet call. Before it is replaced, the rows of
        /// the previous destination are cleared, so a caller passing the same DataSet twice gets it
        /// emptied first. CheckType reads column precision from it, and both lookups search it for
        /// rows already mapped in this run.
        /// </summary>
        private DataSet GlobalDstData;
        /// <summary>
        /// Source table being mapped. MapDataSet sets it per table and resets it to null after the
        /// loop; CheckType, both lookups, GetParentObjectRow and AddWaitField read it, so they only
        /// give meaningful results while MapDataSet is running.
        /// </summary>
        private DataTable _currTable;
        /// <summary>
        /// Source column being mapped. It is set before CheckType and the mapper call, switched to
        /// the outercode source column for the id lookup, and set to an empty string between rows;
        /// with an empty name the lookups neither search nor fill their caches.
        /// </summary>
        private string _currColumnName;
        /// <summary>
        /// Per-run lookup cache. The key is the source table and source column, and the value is
        /// the table of resolved values the owner returned for all distinct values of that column.
        /// It is cleared at the start and end of MapDataSet, and AddWaitField may append rows to
        /// it.
        /// </summary>
        private Dictionary<Pair<DataTable, string>, DataTable> _cache;

        public Version1_2_1()
        {

            // Only _cache is created here; the other dictionaries use field initialisers.
            _cache = new Dictionary<Pair<DataTable, string>, DataTable>();
        }

        /// <summary>
        /// Precision and scale of destination decimal columns, keyed as "table_column" and read
        /// from the column extended properties on first use. Nothing in this class clears them, so
        /// cached values persist for the life of the instance across MapDataSet calls.
        /// </summary>
        private Dictionary<string, int> _numericPrecisionCache = new Dictionary<string, int>();
        private Dictionary<string, int> _numericScaleCache = new Dictionary<string, int>();
        /// <summary>
        /// Classifier counterpart of _cache, whose tables carry an extra idType column. MapDataSet
        /// does not clear it, so an entry keyed by a source table survives between calls for as
        /// long as that same table object is passed in.
        /// </summary>
        private readonly Dictionary<Pair<DataTable, string>, DataTable> _cacheForClassifier = new Dictionary<Pair<DataTable, string>, DataTable>();

        /// <summary>
        /// Runs the base transform, then copies the MainTable, DebtsOutercodesIds and
        /// deleteInTypeSet extended properties from the source DataSet when the result does not
        /// already have them; a value already on the result is kept. Data must be a DataSet, since
        /// it is cast without a check.
        /// </summary>
        public override object TransformData(object Data)
        {
            DataSet resultDS = (DataSet)base.TransformData(Data);
            //Copy common extended properties from source to destination DS
            if (!resultDS.ExtendedProperties.Contains("MainTable") && ((DataSet)Data).ExtendedProperties.Contains("MainTable"))
                resultDS.ExtendedProperties.Add("MainTable", ((DataSet)Data).ExtendedProperties["MainTable"]);

            if (!resultDS.ExtendedProperties.Contains("DebtsOutercodesIds") && ((DataSet)Data).ExtendedProperties.Contains("DebtsOutercodesIds"))
                resultDS.ExtendedProperties.Add("DebtsOutercodesIds", ((DataSet)Data).ExtendedProperties["DebtsOutercodesIds"]);

            if (!resultDS.ExtendedProperties.Contains("deleteInTypeSet") && ((DataSet)Data).ExtendedProperties.Contains("deleteInTypeSet"))
                resultDS.ExtendedProperties.Add("deleteInTypeSet", ((DataSet)Data).ExtendedProperties["deleteInTypeSet"]);

            return resultDS;
        }
        /// <summary>
        /// Maps every source table into its destination tables and returns true; per-value failures
        /// are logged and recorded rather than thrown. The order matters. The id of each
        /// destination row is resolved only after all its columns are filled. The self-reference
        /// fix-up runs after all rows of a destination table. Deletions of failed or missing
        /// objects run only after every table, because one object's rows can span several tables.
        /// </summary>
        protected override bool MapDataSet(ref object SrcData, ref object DstData)
        {

            // Self-referencing columns found in the current destination table: the source column
            // name maps to the destination column and the source outercode column. It is filled
            // when the mapper flags a relation to itself and cleared after each destination
            // table's fix-up.
            var dependTable = new Dictionary<string, Pair<string, string>>();
            // Destination rows grouped by the outercode of their top-level parent object, so that
            // all rows of an object can be deleted together when any part of it fails or the
            // object does not exist. It is only filled in ExternalToInternal mode without
            // MapConfirm.
            Dictionary<string, List<DataRow>> processingDataRows = new Dictionary<string, List<DataRow>>();
            // Outercodes of top-level objects with at least one failed value; each is stored once.
            List<string> failedRowsOutercodes = new List<string>();
            // Outercodes of main-table rows whose id lookup returned nothing.
            List<string> notExistingRowsOutercodes = new List<string>();
            // Group key of the current object. It is kept across rows and tables, so a row whose
            // parent outercode cannot be found joins the group of the previously seen object.
            string processingOuterCode = string.Empty;
            string parentOutercodeName = string.Empty;

            // Lookups from a previous call are dropped so they are not reused for new source
            // tables.
            _cache.Clear();
            if (GlobalDstData != null)
                GlobalDstData.Clear();

            GlobalDstData = (DataSet)DstData;

            DataTable DstTable;
            int currentProgress = 0;
            // Progress share per source table by integer division; for example, 3 tables give 33
            // each, and with no tables it stays 100.
            int delta = 100;

            if (((DataSet)SrcData).Tables.Count > 0)
                delta = 100 / ((DataSet)SrcData).Tables.Count;
                       
            if (InternalMappingMode == MappingMode.ExternalToInternal)
                ((DataSet)DstData).DataSetName = _mapper.CurrentBOName; // для получения записей из доп. свойства

            // In InternalToExternal mode the thread culture is switched to ru-RU without user
            // overrides, with both decimal separators set to the owner's DecimalSeparator.
            // Culture-dependent formatting and parsing during mapping, such as DateTime.Parse in
            // CheckType, then use that separator. The previous culture is restored after all
            // tables.
            CultureInfo oldCultureInfo = Thread.CurrentThread.CurrentCulture;
            CultureInfo customCI;
            if (InternalMappingMode == MappingMode.InternalToExternal)
            {
                customCI = new CultureInfo("ru-RU", false);
                customCI.NumberFormat.NumberDecimalSeparator = _owner.DecimalSeparator;
                customCI.NumberFormat.CurrencyDecimalSeparator = _owner.DecimalSeparator;
                Thread.CurrentThread.CurrentCulture = customCI;
            }
           
            // Maps each source row to the destination rows created from it, with duplicates
            // allowed. A later table can use it to find the destination id produced for a parent
            // row or for the same source row, and attribute rows use it to update rows made from
            // their children. The Add made through the indexer after a row is inserted relies on
            // the indexer returning a collection for keys not yet present.
            MultiDictionary<DataRow, DataRow> childRetailMerchRow = new MultiDictionary<DataRow, DataRow>(true);

            foreach (DataTable SrcTable in ((DataSet)SrcData).Tables)
            {
                _currTable = SrcTable;
                Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("obmetro_MappingPlugin", "ReadSRCTable", true) + _currTable + "'.", "obmetro_MappingPlugin.ReadSRCTable");
                
                // One source table can map to several destination tables, each filled in turn from
                // the same source rows; the lookup uses the table name in lower case.
                var DstTableArr = _mapper.GetMappedTableName(_currTable.TableName.ToLower());
                foreach (string DstTableName in DstTableArr)
                {              
                if (DstTableName != null)
                {
                    // Destination tables missing from the DataSet are skipped without logging.
                    DstTable = ((DataSet)DstData).Tables[DstTableName];
                    if (DstTable != null)
                    {
                        Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("obmetro_MappingPlugin", "SrcTableMapTo", true), _currTable, DstTableName), "obmetro_MappingPlugin.SrcTableMapTo");

                        // The outercodesHash property travels with the table so later stages can
                        // read it from the destination table.
                        if (_currTable.ExtendedProperties.ContainsKey("outercodesHash"))
                        {
                            DstTable.ExtendedProperties.Add("outercodesHash", _currTable.ExtendedProperties["outercodesHash"]);

                        }

                        // Name of the source column mapped to destination outercode, empty when
                        // there is none. It becomes the second part of each dependTable entry and
                        // the cache key column for the id lookup.
                        string oclmnName = String.Empty;
                        // Maps each source column name to its list of destination column names. It
                        // is built once per destination table so the row loop does not query the
                        // mapper per row. Source columns without a mapping are absent and yield
                        // null below, which skips them.
                        Hashtable mappedColumnsHT = new System.Collections.Hashtable();

                        foreach (DataColumn SrcColumn in SrcTable.Columns)
                        {
                            List<string> columnNameArr = _mapper.GetMappedColumnName(_currTable.TableName, SrcColumn.ColumnName, DstTableName);
                            if (columnNameArr.Count != 0)
                            {
                                mappedColumnsHT[SrcColumn.ColumnName] = columnNameArr;
                                if (columnNameArr.Contains("outercode"))
                                {
                                    oclmnName = SrcColumn.ColumnName;
                                }
                                if (InternalMappingMode == MappingMode.ExternalToInternal)
                                {

                                    if (columnNameArr.Contains("outercode"))
                                    {
                                        oclmnName = SrcColumn.ColumnName;
                                    }

                                    // The IsPresented flag is copied onto the first mapped
                                    // destination column when the source column carries it. The
                                    // ContainsKey check keeps it to a single Add per destination
                                    // column, since ExtendedProperties.Add throws on a duplicate
                                    // key.
                                    if (
                                           (columnNameArr.Count != 0) &&
                                           GlobalDstData.Tables[DstTableName].Columns[columnNameArr[0]] != null &&
                                           _currTable.Columns[SrcColumn.ColumnName].ExtendedProperties.ContainsKey("IsPresented") &&
                                           !GlobalDstData.Tables[DstTableName].Columns[columnNameArr[0]].ExtendedProperties.ContainsKey("IsPresented")
                                        )
                                    {
                                        GlobalDstData.Tables[DstTableName].Columns[columnNameArr[0]].ExtendedProperties.Add("IsPresented", "True");
                                    }
                                }
                            }
                        }

                        foreach (DataRow SrcRow in SrcTable.Rows)
                        {
                            // ClassifierFlag is cleared for every row, so values AddWaitField
                            // writes into it refer only to the current row.
                            _mapper.ClassifierFlag.Clear();
                            // The new row stays detached until every column is filled and its id
                            // resolved. A row merged into an existing attached row below is not
                            // added again.
                            DataRow DstRow = DstTable.NewRow();
                            // Holds the mapped outercode text. It stays empty when the table has
                            // no outercode mapping or the value is DBNull, and an empty value
                            // skips the id lookup.
                            string DstOuterecode = "";

                            foreach (DataColumn SrcColumn in SrcTable.Columns)
                            {
                                List<string> list = (List<string>)mappedColumnsHT[SrcColumn.ColumnName];
                                if (list != null)
                                {
                                    foreach (string DstColumnName in list)
                                    {
                                        if (!DstTable.Columns.Contains(DstColumnName))
                                        {
                                            #region Создание временных столбцов
                                            // A missing destination column is created only for
                                            // refDiscountList in ExternalToInternal mode, as a
                                            // non-unique Int64 column flagged TemporaryColumn; in
                                            // every other case that destination name is skipped.
                                            if (InternalMappingMode == MappingMode.ExternalToInternal && DstTable.TableName.Equals("refDiscountList"))
                                            {
                                                var col = new DataColumn();

                                                col.DataType = Type.GetType("System.Int64");
                                                col.ColumnName = DstColumnName;
                                                col.AutoIncrement = false;
                                                col.Caption = DstColumnName;
                                                col.ReadOnly = false;
                                                col.Unique = false;

                                                DstTable.Columns.Add(col);
                                                DstTable.Columns[DstColumnName].ExtendedProperties.Add("TemporaryColumn", "True");
                                            }
                                            else
                                                continue;
                                            #endregion
                                        }
                                        // Set before CheckType, which uses it to find the
                                        // destination column for the precision check and to name
                                        // the column in warnings.
                                        _currColumnName = SrcColumn.ColumnName;

                                        // Для модели "НСИ спецодежды" необходимо округлять дробные числа
                                        int scale = -1;
                                        // Scale stays -1, which means no rounding in CheckLength,
                                        // unless mapping InternalToExternal and the destination
                                        // column carries a Scale extended property. That property
                                        // must hold a boxed int for the cast to succeed.
                                        if (InternalMappingMode == MappingMode.InternalToExternal)
                                        {
                                            if (DstTable.Columns[DstColumnName].ExtendedProperties.ContainsKey("Scale"))
                                                scale = (int)DstTable.Columns[DstColumnName].ExtendedProperties["Scale"];
                                        }

                                        try
                                        {
                                            // maxLength is 50 for code values feeding id columns
                                            // in ExternalToInternal mode. Otherwise the
                                            // destination's MaxLength is used, which is -1 for
                                            // non-string columns and disables truncation.
                                            int maxLength;

                                            if ((InternalMappingMode == MappingMode.ExternalToInternal) && (SrcColumn.ColumnName.Contains("code") && DstColumnName.StartsWith("id")))
                                                maxLength = 50;
                                            else
                                                maxLength = DstTable.Columns[DstColumnName].MaxLength;
                                                                                       

                                            // Each value goes through CheckType to match the
                                            // destination type, then CheckLength to truncate
                                            // strings or round decimals, then the mapper's value
                                            // translation. For example, a source string "ABCDEFG"
                                            // bound for a string column with MaxLength 5 becomes
                                            // "ABCDE" before the mapper sees it. Any exception
                                            // here skips only this destination column and is
                                            // handled in the catch below.
                                            object colvalue = _mapper.GetMappedValue(_currTable.TableName, SrcColumn.ColumnName, DstColumnName,
                                                 CheckLength(CheckType(SrcRow[SrcColumn.ColumnName],
                                               DstTable.Columns[DstColumnName].DataType, DstTableName), maxLength, scale), DstTableName);


                                            // The first time the mapper reports a relation to
                                            // itself for this source column, the destination
                                            // column and the outercode source column are recorded
                                            // for the fix-up after all rows.
                                            if (_mapper.IsRelatedOnItself && !(dependTable.ContainsKey(SrcColumn.ColumnName)))
                                            {
                                                dependTable.Add(SrcColumn.ColumnName, new Pair<string, string>(DstTable.Columns[DstColumnName].ColumnName, oclmnName));
                                            }

                                            // When the mapper asks for a wait row, the value is
                                            // replaced by the id of a row in the table named by
                                            // MapFrom, found by outercode or created as a
                                            // placeholder; the outercode column is not replaced
                                            // here. The BuildVersion property decides the name
                                            // column for refnetworks placeholders.
                                            if (_mapper.IsWaitRow && !DstColumnName.Equals("outercode"))
                                            {
                                                DataTable temp = (DataTable)((DataSet)DstData).Tables[_mapper.MapFrom];
                                                colvalue = AddWaitField(ref temp, colvalue,
                                                    (string)(((DataSet)DstData).ExtendedProperties["BuildVersion"]),
                                                          ObmetroDataHelper.GenerateClassifierCodeKey(DstColumnName,
                                                                  _mapper.CurrentBOName, _mapper.InternalParentColumn), DstColumnName);
                                            }

                                            // ExternalToInternal parent resolution. The parent
                                            // source row is found through the table's parent
                                            // relations and its outercode is taken; the matching
                                            // destination parent row then supplies the
                                            // InternalParentDstColumnName value. When several
                                            // relations have a parent row, the last one wins.
                                            if (_mapper.InternalParent && InternalMappingMode == MappingMode.ExternalToInternal)
                                            {
                                              
                                                var parentDstTableName = "";
                                                object parentOuterCode = "";
                                                if (SrcTable.ParentRelations == null) break;
                                                foreach (DataRelation p in SrcTable.ParentRelations)
                                                {
                                                    DataRow srcRow = SrcRow.GetParentRow(p);
                                                    if (srcRow != null)
                                                    {
                                                        parentDstTableName = p.ParentTable.TableName;

                                                        // Если у верхнего порожденного объекта в модели sourse есть outercode
                                                        // тогда связь родитель-порожденный в модели destination осуществляется с использованием outercode.
                                                        // В противном случае проверка наличия outercode у родителя родительской таблицы

                                                        _mapper.InternalMappingMode = MappingMode.InternalToExternal;
                                                        // The mapper's mode is flipped to InternalToExternal
                                                        // only for this call, so the outercode of the parent
                                                        // destination table maps back to a source column
                                                        // name; the mode is restored right after.
                                                        var parentCodeCName =
                                                            _mapper.GetMappedColumnName(_mapper.InternalParentDstTableName,
                                                                                        "outercode");
                                                        _mapper.InternalMappingMode = MappingMode.ExternalToInternal;

                                                        // If the parent row has no such column, its own
                                                        // parents are tried. When the grandparent's table
                                                        // has no mapped outercode, the id of the destination
                                                        // row already created from the grandparent is used,
                                                        // with the last such row winning.
                                                        if (srcRow.Table.Columns.Contains(parentCodeCName))
                                                            parentOuterCode = srcRow[parentCodeCName];
                                                        else
                                                        {
                                                            foreach (DataRelation p2 in p.ParentTable.ParentRelations)
                                                            {
                                                                var srcRow2 = srcRow.GetParentRow(p2);
                                                                if (srcRow2 != null)
                                                                {
                                                                    parentDstTableName = p2.ParentTable.TableName;

                                                                    _mapper.InternalMappingMode = MappingMode.InternalToExternal;
                                                                    parentCodeCName = _mapper.GetMappedColumnName(_mapper.InternalParentDstTableName, "outercode");
                                                                    _mapper.InternalMappingMode = MappingMode.ExternalToInternal;

                                                                    if (!string.IsNullOrEmpty(parentCodeCName))
                                                                        parentOuterCode = srcRow2[parentCodeCName];

                                                                    else
                                                                    {
                                                                        foreach (var d in childRetailMerchRow[srcRow2])
                                                                            parentOuterCode = d["id"];
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // A non-empty table name means a parent row was
                                                // found; the destination parent table is then
                                                // searched for the row matching parentOuterCode.
                                                if (parentDstTableName != "")
                                                {
                                                    DataTable temp = (DataTable)((DataSet)DstData).Tables[_mapper.
                                                                          InternalParentDstTableName];

                                                    var parentDstValue = parentOuterCode.ToString();
                                                    DataRow[] dr = null;
                                                    // Set rows are matched by item id and a Field name
                                                    // that depends on the destination table. For
                                                    // example, in refBuypointSets with parentOuterCode
                                                    // 42 and only buypointtypecode filled, the filter is
                                                    // "idItem = 42 AND Field = 'BuyPointType'".
                                                    if ((temp.TableName == "refSets") && (SrcColumn.ColumnName == "set_Id"))
                                                    {
                                                        var filter = "idItem = " + parentOuterCode + " AND Field = ";

                                                        if (DstTable.TableName == "refBuypointSets")
                                                        {
                                                            if (SrcRow["buypointcode"] != DBNull.Value)
                                                                filter += "'BuyPoint'";

                                                            if (SrcRow["buypointtypecode"] != DBNull.Value)
                                                                filter += "'BuyPointType'";

                                                            if (SrcRow["buypointclassifiercode"] != DBNull.Value)
                                                                filter += "'Classifier1'";
                                                        }

                                                        if (DstTable.TableName == "refPositionSets")
                                                            filter += "'Position'";

                                                        dr = temp.Select(filter);
                                                    }
                                                    else
                                                    {
                                                        // Matching is by outercode when the parent table has
                                                        // that column, except for refQstTemplatesRows
                                                        // against refQstTemplatesTopics under qsttemplates,
                                                        // which fall back to the id. The code is cut to the
                                                        // column's MaxLength, as CheckLength would have
                                                        // stored it; MaxLength 4 turns "ABCDEF" into "ABCD".
                                                        // Single quotes are doubled for the filter literal.
                                                        if (temp.Columns.Contains("outercode") &&
                                                            !((DstTable.TableName == "refQstTemplatesRows") && (temp.TableName == "refQstTemplatesTopics") && (_mapper.CurrentBOName == "qsttemplates")))
                                                        {
                                                            if (temp.Columns["outercode"].MaxLength != -1 &&
                                                                parentOuterCode.ToString().Length > temp.Columns["outercode"].MaxLength)
                                                                parentDstValue = parentOuterCode.ToString().Substring(0, temp.Columns["outercode"].MaxLength);

                                                            dr = temp.Select("outercode = '" +
                                                                                  parentDstValue.Replace("'", "''") + "'");
                                                        }
                                                        else if (parentOuterCode != DBNull.Value)
                                                            dr = temp.Select("id = " + parentOuterCode);
                                                    }

                                                    // Only the first matching row is used; with no match
                                                    // the mapped value is kept.
                                                    if (

                                                       dr != null &&
                                                       dr.Length != 0)
                                                    {
                                                        colvalue = dr[0][_mapper.InternalParentDstColumnName];
                                                    }

                                                }
                                                // Если порожденный ретейл мерч используется для выставления родительских значений
                                                else
                                                {
                                                    // With no parent row, the id of the first
                                                    // destination row produced from this same source row
                                                    // is used. Such a row exists when an earlier
                                                    // destination table in the list already received
                                                    // this source row.
                                                    foreach (var d in childRetailMerchRow[SrcRow])
                                                    {
                                                        colvalue = d["id"];
                                                        break;
                                                    }
                                                }
                                            }

                                            // InternalToExternal parent resolution, not applied to
                                            // refattributes. The parent row's id is looked up in
                                            // the destination table mapped from the parent table,
                                            // and the found row supplies the
                                            // InternalParentDstColumnName value.
                                            if (_mapper.InternalParent && InternalMappingMode == MappingMode.InternalToExternal && _currTable.TableName.ToLower() != "refattributes")
                                            {
                                                var parentDstTableName = string.Empty;
                                                object parentOuterCode = "";
                                                if (SrcTable.ParentRelations == null)
                                                    break;
                                                foreach (DataRelation relation in SrcTable.ParentRelations)
                                                {
                                                    DataRow srcRow = SrcRow.GetParentRow(relation);
                                                    if (srcRow != null)
                                                    {
                                                        parentDstTableName = relation.ParentTable.TableName;
                                                        parentOuterCode = srcRow["id"];

                                                        if (parentDstTableName != "")
                                                        {
                                                            // An empty mapped name means the parent table has no
                                                            // mapped id column, so the relation is skipped.
                                                            var parentDstCName = _mapper.GetMappedColumnName(parentDstTableName, "id");

                                                            if (parentDstCName != "")
                                                            {
                                                                DataTable temp = (DataTable)((DataSet)DstData).Tables[_mapper.GetMappedTableName(parentDstTableName.ToLower(), "id")];
                                                                if (temp != null)
                                                                {
                                                                    // The id is compared as a quoted string in the
                                                                    // filter, and only the first match is used.
                                                                    DataRow[] dr = temp.Select(parentDstCName + " = '" +
                                                                        parentOuterCode + "'");

                                                                    if (dr != null &&
                                                                        dr.Length > 0)
                                                                    {
                                                                        #region NSINRFOLD-3435
                                                                        // When the parent's destination table is the current
                                                                        // one, the new row is merged into the found row.
                                                                        // Empty fields of the found row are filled from the
                                                                        // new row, and DstRow then refers to the found,
                                                                        // attached row, so it is not inserted again below.
                                                                        if(temp.TableName == DstTable.TableName)
                                                                        {
                                                                            var tempRow = DstRow;
                                                                            DstRow = dr[0];
                                                                            foreach (DataColumn tempVal in tempRow.Table.Columns)
                                                                            {
                                                                                if ((DstRow[tempVal] == DBNull.Value) && (tempRow[tempVal] != DBNull.Value))
                                                                                    DstRow[tempVal] = tempRow[tempVal];
                                                                            }
                                                                        }
                                                                        #endregion

                                                                        // If the found row lacks the parent column, each
                                                                        // child relation whose table has it is visited, and
                                                                        // the last one supplies the value. Where the found
                                                                        // row has no child row in that relation, one is
                                                                        // created, linked only through the relation's first
                                                                        // column pair.
                                                                        if (dr[0].Table.Columns.Contains(_mapper.InternalParentDstColumnName))
                                                                        {
                                                                            colvalue = dr[0][_mapper.InternalParentDstColumnName];
                                                                        }
                                                                        else if (temp.ChildRelations != null)
                                                                            foreach (DataRelation dd in temp.ChildRelations)
                                                                            {
                                                                                if (dd.ChildTable.Columns.Contains(_mapper.InternalParentDstColumnName))
                                                                                {
                                                                                    DataRow []ddrow  = dr[0].GetChildRows(dd);
                                                                                    if (ddrow == null)
                                                                                        continue;

                                                                                    DataRow childRow;
                                                                                    if (ddrow.Length < 1)
                                                                                    {
                                                                                        childRow = dd.ChildTable.NewRow();
                                                                                        childRow[dd.ChildColumns[0]] = dr[0][dd.ParentColumns[0]];
                                                                                        dd.ChildTable.Rows.Add(childRow);
                                                                                    }
                                                                                    else
                                                                                        childRow = ddrow[0];

                                                                                    colvalue = childRow[_mapper.InternalParentDstColumnName];
                                                                                }
                                                                            }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // For refattributes the value is also written into
                                            // destination rows already created from this
                                            // attribute's child rows, found through
                                            // childRetailMerchRow. Rows of children not mapped yet
                                            // are not reached.
                                            if (InternalMappingMode == MappingMode.InternalToExternal && _currTable.TableName.ToLower() == "refattributes")
                                            {
                                                // проверка массива связей между порожденными и баллами атрибутов для старых объектов с ID = null
                                                foreach (DataRelation relation in SrcTable.ChildRelations)
                                                {
                                                    DataRow[] mbAttrVal = SrcRow.GetChildRows(relation);
                                                    if (mbAttrVal != null && mbAttrVal.Length != 0)
                                                    {
                                                        // идентификатор балла атрибута является ссылкой с таблицы порожденных
                                                        foreach (DataRow attrVal in mbAttrVal)
                                                        {
                                                            foreach (DataRow chld in childRetailMerchRow[attrVal])
                                                            {
                                                                if (chld.Table.Columns.Contains(DstColumnName))
                                                                  chld[DstColumnName] = colvalue;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // outercode is stored as a string, with DBNull
                                            // becoming empty; DstOuterecode keeps the same text
                                            // for the id lookup below.
                                            if (DstColumnName == "outercode")
                                            {

                                                if (colvalue == DBNull.Value)
                                                {
                                                    DstOuterecode = string.Empty;
                                                }
                                                else
                                                {
                                                    DstOuterecode = colvalue.ToString();
                                                }

                                                DstRow[DstColumnName] = DstOuterecode;
                                            }
                                            else if (DstColumnName == "id")
                                            {
                                                // id is parsed as a long from the text of the value:
                                                // "123" gives 123 and "abc" gives DBNull. A DBNull
                                                // id gets a new id later, when ids are assigned.
                                                long t;
                                                if (long.TryParse(colvalue.ToString(), out t))
                                                    DstRow[DstColumnName] = t;
                                                else
                                                    DstRow[DstColumnName] = DBNull.Value;
                                            }
                                            else
                                                DstRow[DstColumnName] = colvalue;
                                        }
                                        catch (Exception Ex)
                                        {
                                            Log(LogLevel.Error, Ex.Message + ":" + Ex.StackTrace, "");
                                            foreach (DataColumn c in SrcRow.Table.Columns)
                                                Log(LogLevel.Debug, string.Format("[{0}] = {1}", c.ColumnName, SrcRow[c.ColumnName]), ""); // передана ошибочная запись или таблица

                                            // GetParentObjectRow sets parentOutercodeName through
                                            // ref; when it comes back empty, no failure is
                                            // recorded.
                                            DataRow parentRow = GetParentObjectRow(SrcRow, ref parentOutercodeName);
                                            if (!string.IsNullOrEmpty(parentOutercodeName))
                                            {
                                                string parentOuterCode = parentRow[parentOutercodeName].ToString();
                                                if (!failedRowsOutercodes.Contains(parentOuterCode))
                                                {
                                                    failedRowsOutercodes.Add(parentOuterCode);
                                                }
                                            }
                                        }




                                    }
                                }
                            }

                            // Grouping for later deletion runs only in ExternalToInternal mode
                            // without MapConfirm. A new top-level outercode starts a new group,
                            // and consecutive rows of the same object share it.
                            if (InternalMappingMode == MappingMode.ExternalToInternal && !MapConfirm)
                            {
                                DataRow parentRow = GetParentObjectRow(SrcRow, ref parentOutercodeName);
                                if (!string.IsNullOrEmpty(parentOutercodeName))
                                {
                                    if ((string.IsNullOrEmpty(processingOuterCode) || processingOuterCode != parentRow[parentOutercodeName].ToString()))
                                        processingOuterCode = parentRow[parentOutercodeName].ToString();    // обрабатываем новый потребл.товар или новый шрифт
                                    if (!processingDataRows.ContainsKey(processingOuterCode))
                                        processingDataRows.Add(processingOuterCode, new List<DataRow>());   //новый потребительский товар или новый шрифт
                                }
                            }

                            _currColumnName = string.Empty;

                            // Подстановка идентификаторов для существующих записей и генерация идент. для новых
                            if (!MapConfirm)
                            {
                                // The id lookup runs only when the row has a non-blank outercode
                                // and the destination table name contains no underscore.
                                if (DstRow.Table.Columns.Contains("outercode") && DstOuterecode.Trim() != "" &&
                                    (DstRow.Table.TableName.IndexOf("_") == -1))//outercode пуст, если запись не удалось смаппировать
                                {
                                    // For the REMOVE_RC action genNew is false, so the lookup does
                                    // not ask the owner for new ids.
                                    bool IsRemove_RC_Action = ((DataSet)SrcData).ExtendedProperties.Contains("Action") && 
                                        ((DataSet)SrcData).ExtendedProperties["Action"].ToString() == ObmetroObjectAction.REMOVE_RC.ToString();

                                    // _currColumnName is switched to the outercode source column,
                                    // so the first lookup for this table resolves all distinct
                                    // outercodes at once and caches them under that column.
                                    _currColumnName = oclmnName;                                    

                                    // classifiers_classifier rows are resolved by outercode
                                    // together with their own classifiertype, which must convert
                                    // to Int64; all other tables use the plain lookup.
                                    var val= !_currTable.TableName.Equals("classifiers_classifier") ? GetFieldValue(DstTable.TableName, "outercode", "id",
                                    DstOuterecode, !IsRemove_RC_Action, "")
                                    : GetFieldValueForClassifier(DstTable.TableName, "outercode", "id", DstOuterecode, !IsRemove_RC_Action,
                                           Convert.ToInt64(SrcRow["classifiertype"]), "");
                                    DstRow["id"] = val;

                                    _currColumnName = string.Empty;
                                    // A null or DBNull id means the object does not exist. Its
                                    // outercode is recorded for deletion only when the destination
                                    // is the main table named by the MainTable property, compared
                                    // in lower case.
                                    if (val == DBNull.Value || val == null)
                                    {
                                        #region Сбор outercode объектов, которые были удалены.

                                        if ((((DataSet)SrcData).ExtendedProperties.Contains("MainTable")) &&
                                            (DstTable.TableName.ToLower() == (string)((DataSet)SrcData).ExtendedProperties["MainTable"]))
                                            notExistingRowsOutercodes.Add(DstRow["outercode"].ToString());

                                        #endregion
                                    }
                                }

                                if (DstRow.Table.Columns.Contains("id"))
                                {
                                    // Ids that are DBNull or below the 0xFFFFFFFFFFFFL threshold,
                                    // including the 0 placeholders from the cache, are replaced by
                                    // GetNewIds, with MapConfirm false at this point. The cast
                                    // requires the id column to hold Int64 values.
                                    if ((DstRow["id"] == DBNull.Value) || ((long)DstRow["id"] < 0xFFFFFFFFFFFFL))
                                    {
                                        DstRow["id"] = GetNewIds(MapConfirm);
                                    }
                               }
                            }

                            // Detached rows are added and recorded in childRetailMerchRow and in
                            // the current group. If Add throws, for example on a constraint, the
                            // exception is ignored and the row is left out of both.
                            if (DstRow.RowState == DataRowState.Detached)
                            {
                                try
                                {
                                    DstTable.Rows.Add(DstRow);
                                    childRetailMerchRow[SrcRow].Add(DstRow);

                                    if (processingDataRows.ContainsKey(processingOuterCode))
                                        processingDataRows[processingOuterCode].Add(DstRow);
                                }
                                catch
                                {
                                }
                            }
                        }

                        Log(LogLevel.Info, string.Format(ResourcesManager.Instance().GetMember("obmetro_MappingPlugin", "MappingTableStatus", true), DstTableName), null);
#region Mapping.Первая таблица ссылается на вторую.
                        // Self-reference fix-up: destination rows whose reference column is still
                        // 0 get the id of the row whose outercode their source row references.
                        foreach (var dictColl in dependTable)
                        {
                            if (DstTable.Columns.Contains("Name"))
                            {
                                // First pass, only for tables with a Name column. For each
                                // non-placeholder row with reference 0, the source row with the
                                // same outercode and a non-empty reference code is found.
                                // AddWaitField then returns the id of the destination row with
                                // that code, or creates a placeholder for it.
                                var rrr = DstTable.Select(dictColl.Value.First + "= 0 and Name <>'" + ObmetroDataHelper.WaitNameRow + "'");
                                foreach (DataRow fndRow in rrr)
                                {
                                    var findRow = _currTable.AsEnumerable().FirstOrDefault(c =>
                                    {
                                        return c[dictColl.Value.Second].Equals(fndRow["outercode"]) && (!string.IsNullOrEmpty( c[dictColl.Key].ToString()));
                                    });
                                    if (findRow != null)
                                        fndRow[dictColl.Value.First] = AddWaitField(ref DstTable, findRow[dictColl.Key],
                                                                        (string)(((DataSet)DstData).ExtendedProperties["BuildVersion"]));
                                }
                            }

                            // Second pass over rows still at 0. For example, a row with outercode
                            // "B" whose source row references "A" takes the id of the destination
                            // row with outercode "A". Rows with DBNull or non-zero references are
                            // skipped, and the cast needs an Int64 column.
                            foreach (DataRow row in DstTable.Rows)//для каждой записи с полем ссылающимся
                            {
                                if ((row[dictColl.Value.First] == null) || (row[dictColl.Value.First] == DBNull.Value)
                                    || ((long)row[dictColl.Value.First] != 0))
                                    continue;

                                foreach (var item in _currTable.Rows.Cast<DataRow>())
                                {
                                    if (item[dictColl.Value.Second].ToString() == row["outercode"].ToString())
                                    {
                                        foreach (var j in DstTable.Rows.Cast<DataRow>())
                                        {
                                            if (j["outercode"].ToString() == item[dictColl.Key].ToString())
                                            {
                                                row[dictColl.Value.First] = j["id"];
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }

                        }

#endregion
                        // Cleared so the next destination table starts without the references of
                        // this one.
                        dependTable.Clear();
                    }
                }
                }
                currentProgress += delta;
            }

            // Reset so no lookup reads the last source table after mapping.
            _currTable = null;

            if (InternalMappingMode == MappingMode.InternalToExternal)
            {
                // Restores the culture replaced for InternalToExternal mode.
                Thread.CurrentThread.CurrentCulture = oldCultureInfo;
            }

            // Удаление объектов, обработанных с ошибкой
            // Удаление объектов, которые не были найдены. NSINRFOLD-3442
            foreach (var failedOuterCode in failedRowsOutercodes)
            {
                // Rows of each failed object are deleted; because they were added in this run,
                // Delete removes them from their tables. A warning is logged for each failed
                // outercode even when no rows were grouped, as in InternalToExternal mode.
                if (processingDataRows.ContainsKey(failedOuterCode))
                {
                    foreach (var d in processingDataRows[failedOuterCode])
                        d.Delete();
                }
                Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_MappingPlugin", "FailedObject", true), _mapper.CurrentBOName, failedOuterCode), "obmetro_MappingPlugin.FailedObject");
            }

            foreach (var notExistingOuterCode in notExistingRowsOutercodes)
            {
                // Outercodes already handled as failed are skipped, so each object is deleted and
                // logged once.
                if (!failedRowsOutercodes.Contains(notExistingOuterCode))
                {
                    if (processingDataRows.ContainsKey(notExistingOuterCode))
                    {
                        foreach (var d in processingDataRows[notExistingOuterCode])
                            d.Delete();
                    }
                    Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_MappingPlugin", "NotExistingObject", true), _mapper.CurrentBOName, notExistingOuterCode), "obmetro_MappingPlugin.FailedObject");
                }
            }

            //очистка кеша перед выходом из плагина
            _cache.Clear();
            return true;
        }

        /// <summary>
        /// Truncates strings longer than len and logs a warning, unless len is -1. Decimals are
        /// rounded to scale places when scale is positive, using Decimal.Round's default banker's
        /// rounding, so 2.345 with scale 2 gives 2.34. Other values, including DBNull, pass through
        /// unchanged.
        /// </summary>
        private object CheckLength(object colvalue, int len, int scale)
        {
            #region Обработка типа данных строка

            if (colvalue.GetType() == typeof(string))
            {
                if (((string)colvalue).Length > len && (len != -1))
                {
                    string newValue = ((string)colvalue).Substring(0, len);
                    Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().
                        GetMember("obmetro_MappingPlugin", "ValueCutDownTo", true), colvalue, newValue), "obmetro_MappingPlugin.ValueCutDownTo");
                    colvalue = newValue;
                }
               
            }
            #endregion

            #region Обработка типа данных монетарный
           else if (colvalue.GetType() == typeof(Decimal) && scale > 0)
            {
                return Decimal.Round((decimal)colvalue, scale);
            }

            #endregion         

            return colvalue;
        }

        #region Обработки типов данных 
		
        /// <summary>
        /// Brings a raw source value closer to the destination column type before the length check.
        /// DBNull is returned as is, empty strings for int, long and DateTime columns become
        /// DBNull, and combinations not handled below are returned unchanged.
        /// </summary>
        private object CheckType(object colvalue, Type coltype, string dstTableName)
        {
            if (colvalue == DBNull.Value) return colvalue;

            #region Обработка типов данных целое и длинное целое
            if ((coltype == typeof(int) || coltype == typeof(long) || coltype == typeof(DateTime)) && Object.Equals(colvalue, "")) return DBNull.Value;
            #endregion

            #region Обработка типов данных флаговый
            // Boolean columns: numeric text is returned as a long, so "1" gives 1L rather than
            // true. Text such as "true" or "False" gives a bool, and anything else is logged and
            // passed on unchanged.
            if (coltype == typeof(bool))
            {
                string svalue = colvalue.ToString();

                long l;
                if (!long.TryParse(svalue, out l))
                {
                    bool b;
                    if (!bool.TryParse(svalue, out b))
                    {
                        Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_MappingPlugin", "NotValidBoolean", true),
                   _currTable.TableName, _currColumnName, svalue), "obmetro_MappingPlugin.NotValidBoolean", (Exception)null);
                    }
                    else
                        return b;
                }
                else
                    return l;
            }
            #endregion

            #region Обработка типов данных дата и время
            // DateTime values bound for string columns are written in a fixed year-month-day
            // pattern with a 24-hour time, independent of the thread culture.
            if ((colvalue.GetType() == typeof(DateTime)) && coltype == typeof(string))
                return ((DateTime)colvalue).ToString("yyyy-MM-dd HH:mm:ss");

            // Strings bound for DateTime columns are parsed with the thread culture, which
            // MapDataSet may have replaced. Text that does not parse throws and is handled as a
            // failed value.
            if ((coltype == typeof(DateTime)) && colvalue.GetType() == typeof(string))
            {
                DateTime newValue = DateTime.Parse((string)colvalue);
                return newValue;
            }
            #endregion
            #region Обработки типов данных монетарный 
            // Decimal columns: an empty string gives 0. Otherwise the text is parsed first with
            // '.' as separator and thousands grouping disallowed, then with ',' and all styles; if
            // both fail, a FormatException is thrown. For example, "12.50" parses on the first
            // try.
            if (coltype == typeof(decimal)) //Если поле имеет тип монетарный             
            {

                if (Object.Equals(colvalue, ""))
                    return 0;

                CultureInfo ci = new CultureInfo(CultureInfo.CurrentCulture.Name);
                decimal res = new decimal(-1);

                #region Валидация значения
                ci.NumberFormat.CurrencyDecimalSeparator = ".";
                ci.NumberFormat.NumberDecimalSeparator = ".";
                if (
                    decimal.TryParse(colvalue.ToString(), NumberStyles.Any & ~NumberStyles.AllowThousands, ci, out res)
                    )
                {
                    colvalue = res;
                }
                else
                {
                    ci.NumberFormat.CurrencyDecimalSeparator = ",";
                    ci.NumberFormat.NumberDecimalSeparator = ",";
                    if (decimal.TryParse(colvalue.ToString(), NumberStyles.Any, ci, out res))
                    {
                        colvalue = res;
                    }
                    else
                    {
                        throw new FormatException(string.Format(ResourcesManager.Instance().GetMember("obmetro_MappingPlugin", "MonetaryValueAnalysisError", true), colvalue.ToString()));
                    }
                }
                #endregion

                #region Обработка значения

                // The checked column is the first destination mapped from _currColumnName. Its
                // precision and scale come from the NUMERIC_PRECISION and NUMERIC_SCALE extended
                // properties and are cached per table and column. If either does not parse, a
                // warning is logged and whatever did parse, or 0, is cached.
                string colName = _mapper.GetMappedColumnName(_currTable.TableName, _currColumnName, dstTableName)[0];
                bool isPositiveVal = ((decimal)colvalue > 0);
              
                int colNumPrec = 0;
                int colNumScale = 0;
                if (!_numericPrecisionCache.ContainsKey(dstTableName + "_" + colName) ||
                    !_numericScaleCache.ContainsKey(dstTableName + "_" + colName))
                {
                    if (!(int.TryParse(GlobalDstData.Tables[dstTableName].Columns[colName].ExtendedProperties["NUMERIC_PRECISION"].ToString(),
                                         out colNumPrec) &&
                            (int.TryParse(GlobalDstData.Tables[dstTableName].Columns[colName].ExtendedProperties[
                                               "NUMERIC_SCALE"].ToString(), out colNumScale))))
                    {
                        Log(LogLevel.Warn, string.Format(ResourcesManager.Instance().GetMember("obmetro_MappingPlugin", "AbsenceOfFieldParameters", true),
                                            dstTableName,colName), "obmetro_MappingPlugin.AbsenceOfFieldParameters");
                    }

                    _numericPrecisionCache.Add(dstTableName + "_" + colName, colNumPrec);
                    _numericScaleCache.Add(dstTableName + "_" + colName, colNumScale);
                }
                else
                {
                    colNumPrec = _numericPrecisionCache[dstTableName + "_" + colName];
                    colNumScale = _numericScaleCache[dstTableName + "_" + colName];
                }

                // The index of the separator equals the number of characters before it, which is
                // the integer digit count plus a minus sign if present. The value is printed with
                // the parse culture, and without a separator the whole text length is used.
                string valText = ((decimal)colvalue).ToString(ci);
                int valPrecision = valText.IndexOf(ci.NumberFormat.NumberDecimalSeparator);
                if (valPrecision == -1)
                    valPrecision = valText.Length;
                // Integer digits must fit into precision minus scale. For precision 10 and scale
                // 2, up to 8 digits pass. For -123.45, printed as "-123.45", the separator is at
                // index 4; minus one for the sign gives 3, which passes.
                if((isPositiveVal? valPrecision : valPrecision - 1)  > (colNumPrec - colNumScale))
                 throw new Exception(string.Format(ResourcesManager.Instance().
                                 GetMember("obmetro_MappingPlugin", "ComparisonDimensionOfFieldValueError", true),
                                 dstTableName,colName));
                #endregion
            }
            #endregion
               
            return colvalue;
        } 
#endregion
        /// <summary>
        /// Resolves a colName value to its resColName, querying the owner once per source table and
        /// column. On the first call for the current pair it sends every distinct value of the
        /// current source column and caches the returned table; later calls select from it. A miss
        /// on a cached table asks the owner for the single value. If nothing comes back, a row with
        /// 0 or an empty string is cached so the same value is not requested again.
        /// </summary>
        public override object GetFieldValue(string tableName, string colName, string resColName, object value, bool genNew, string classifierCodeKey = "")
        {
            // Выборки из ProDCore_MSSQL кешируется на уровне плагина
            // Запись в кеш осуществляется если найдены все отсутствующие объекты из агрегирующей их записи
            bool isFoundCacheRow = false; //соответствует текущий обрабатываемый объект маппинга закешированной записи 
            DataTable table = null;
            var tableColumnPair = new Pair<DataTable, string>(_currTable, _currColumnName);
            if (_currColumnName != string.Empty)
                foreach (var di in _cache)
                {
                    if (di.Key.First == _currTable && di.Key.Second == _currColumnName)
                    {
                        table = di.Value;
                        isFoundCacheRow = true;
                        break;
                    }
                }
            if (table == null)
            {
                table = new DataTable(tableName);
                var col = new DataColumn(colName);
                table.Columns.Add(col);
                // The batch is made of the distinct values of the current source column, not only
                // the value asked for, so the first call resolves the whole column.
                var set = new Set<object>();
                foreach (DataRow row in _currTable.Rows)
                {
                    if (!set.Contains(row[_currColumnName]))
                        set.Add(row[_currColumnName]);
                }

                foreach (object o in set)
                {
                    DataRow dr = table.NewRow();
                    dr[colName] = o;
                    table.Rows.Add(dr);
                }
                // The owner receives the table of values and returns a table with resColName for
                // the values it knows. The result is cached only when a source column is set.
                table = (DataTable)_owner.GetFieldValue(tableName, colName, resColName, table, genNew, classifierCodeKey);
                if (_currColumnName != string.Empty)
                    _cache.Add(tableColumnPair, table);
            }
            Type colType = table.Columns[colName].DataType;
            // For numeric lookup columns a DBNull value is searched as 0.
            if (typeof(int) == colType || typeof(long) == colType)
            {
                if (value == DBNull.Value)
                    value = 0;
            }
            // The filter compares as a quoted string with single quotes doubled, and only the
            // first match is used.
            DataRow[] drr = table.Select(colName + " = '" + value.ToString().Replace("'", "''") + "'");
            object result = DBNull.Value;
            if (drr.Length > 0)
                result = drr[0][resColName];
            else if (isFoundCacheRow)//Проверяем в кеше
            {
                // A miss on a freshly built table returns DBNull directly; only a miss on a cached
                // table leads to this single-value request.
                object ret = _owner.GetFieldValue(tableName, colName, resColName, value, genNew, classifierCodeKey);
                if (ret != null && ret != DBNull.Value)
                {
                    result = ret;
                    if (ret is DataTable)
                    {
                        _cache[tableColumnPair].Merge((DataTable)ret);
                    }
                }
                else// выдумываем данные в кеш
                {
                    DataRow dr = _cache[tableColumnPair].NewRow();
                    dr[colName] = value;
                    if (resColName.StartsWith("id"))
                        dr[resColName] = 0;
                    else
                        dr[resColName] = string.Empty;
                    _cache[tableColumnPair].Rows.Add(dr);
                }
            }

            #region Обработка повторяющихся записей
            // A long id of 0, the placeholder value, is checked against the destination table of
            // the same name. If a row with this value was already mapped in this run, its
            // resColName is returned instead; a placeholder for outercode "X" becomes 500 when a
            // destination row with outercode "X" and id 500 exists.
            if (result != null && result.GetType() == typeof(long))
            {
                long id = long.Parse(result.ToString());
                // Проверка на повторяющиеся записи
                if (id == 0L && GlobalDstData.Tables.Contains(tableName))
                {   
                    var t = GlobalDstData.Tables[tableName];
                   if (t.Columns.Contains(colName))
                   {
                       var dr1 = t.Select(colName + " = '" + value.ToString().Replace("'", "''") +
                                                "'");
                       if (dr1.Length > 0)
                           return dr1[0][resColName];
                   }
                }
               

                return id;
            }
            #endregion

            return result;
        }
        /// <summary>
        /// Classifier lookup keyed by both the value and the classifier type. When the source table
        /// has classifiertype and mapping is ExternalToInternal, each row's own type is used.
        /// Otherwise classifierType is looked up by classifierCodeKey in the owner's
        /// ClassifierTypes, which is requested from the owner when it is missing or empty. Hits,
        /// misses and the placeholder check work as in GetFieldValue, but use _cacheForClassifier.
        /// </summary>
        public override object GetFieldValueForClassifier(string tableName, string colName, string resColName, object value,
            bool genNew, long classifierType = 0, string classifierCodeKey = "")
        {
            var flagValusInternalValue = _currTable.Columns.Contains("classifiertype") && _mapper.InternalMappingMode == MappingMode.ExternalToInternal;

            // Выборки из ProDCore_MSSQL кешируется на уровне плагина
            // Запись в кеш осуществляется если найдены все отсутствующие объекты из агрегирующей их записи
            DataTable table = null;
            bool isFoundCacheRow = false; //соответствует текущий обрабатываемый объект маппинга закешированной записи 
            var tableColumnPair = new Pair<DataTable, string>(_currTable, _currColumnName);
            if (_currColumnName != string.Empty)
                if (_cacheForClassifier.ContainsKey(tableColumnPair)) // если поиск осуществлялся в процессе выполнения плагина
            {
                    table = _cacheForClassifier[tableColumnPair];
                    isFoundCacheRow = true;
           
            }
            if (!flagValusInternalValue)
            {
                // classifierType по типу найти
                if (_owner.ClassifierTypes == null || _owner.ClassifierTypes.Rows.Count == 0)
                {
                    var state = new SubjectState();
                    state.SetAttribute("SrcName", _owner.Name);
                    state.SetAttribute("DstName", "obmetro_MSSQLTransport");
                    state.SetAttribute("RequestSQLClassifierType", value);
                    _owner.ClassifierTypes = (DataTable)_owner.GetResult(state);
                }
                // ClassifierTypes is sorted by CodeKey so Find can locate the key; with no match
                // the passed classifierType is kept.
                var view = new DataView(_owner.ClassifierTypes, null, "CodeKey", DataViewRowState.CurrentRows);
                int index = view.Find(classifierCodeKey);
                if (index != -1)
                {
                    classifierType = Convert.ToInt64(view[index]["id"]);
                }
            }
            if (table == null)
            {
                //создаем таблицу
                table = new DataTable(tableName);
                var col = new DataColumn(colName);
                table.Columns.Add(col);
                table.Columns.Add(new DataColumn("idType", typeof(long)));

                // Distinct value and type combinations, keyed as "value_type". For example, source
                // rows (A,1), (A,1) and (A,2) give two entries.
                var hashtCompExternalVal = new Dictionary<string, DataRow>(); // Словарь, содержащий результат хеширования на основе комбинаци outercode и id типа классификатоа

                if (flagValusInternalValue)
                {
                    // Where is evaluated lazily during the foreach, so its ContainsKey check
                    // already sees the keys added for earlier rows. Duplicates are filtered out
                    // and Add does not throw.
                    var col2Classifi = _currTable.Rows.Cast<DataRow>().Where(dataRow => !hashtCompExternalVal.ContainsKey(string.Format("{0}_{1}", dataRow[_currColumnName], dataRow["classifiertype"])));
                    foreach (var dataRow in col2Classifi)
                        hashtCompExternalVal.Add(string.Format("{0}_{1}", dataRow[_currColumnName], dataRow["classifiertype"]), dataRow);
                }
                else
                {
                    var col2Classifi = _currTable.Rows.Cast<DataRow>().Where(dataRow => !hashtCompExternalVal.ContainsKey(string.Format("{0}_{1}", dataRow[_currColumnName], classifierType)));
                    foreach (var dataRow in col2Classifi)
                        hashtCompExternalVal.Add(string.Format("{0}_{1}", dataRow[_currColumnName], classifierType), dataRow);
                }

                foreach (var idComExternalVal in hashtCompExternalVal)
                {
                    var dr = table.NewRow();
                    dr[colName] = idComExternalVal.Value[_currColumnName];
                    dr["idType"] = flagValusInternalValue ? Convert.ToInt64(idComExternalVal.Value["classifiertype"]) : classifierType;
                    table.Rows.Add(dr);
                }


                //делаем запрос в систему маппинга. id поля берем из соответствующего resColName
                table = (DataTable)_owner.GetFieldValue(tableName, colName, resColName, table, genNew);
                if (_currColumnName != string.Empty)
                    _cacheForClassifier.Add(tableColumnPair, table);
            }
            Type colType = table.Columns[colName].DataType;
            if (typeof(int) == colType || typeof(long) == colType)
            {
                if (value == DBNull.Value)
                    value = 0;
            }

            // The view is sorted on the value and idType columns, so Find takes value and
            // classifierType in that order.
            var view1 = new DataView(table, null, string.Format("{0}, idType", colName), DataViewRowState.CurrentRows);
            int i = view1.Find(new[] { value, classifierType });
            object result = DBNull.Value;
            if (i != -1)
                result = view1[i][resColName];
            else if (isFoundCacheRow)//Проверяем в кеше
            {
                object ret = _owner.GetFieldValue(tableName, colName, resColName, value, genNew, classifierCodeKey);
                if (ret != null && ret != DBNull.Value)
                {
                    result = ret;
                    if (ret is DataTable)
                    {
                        _cacheForClassifier[tableColumnPair].Merge((DataTable)ret);
                    }
                }
                else// выдумываем данные в кеш
                {
                    DataRow dr = _cacheForClassifier[tableColumnPair].NewRow();
                    dr[colName] = value;
                    if (resColName.StartsWith("id"))
                    {
                        dr[resColName] = 0;
                        dr["idType"] = classifierType;
                    }
                    else
                    {
                        dr[resColName] = string.Empty;
                        dr["idType"] = classifierType;
                    }
                    
                    _cacheForClassifier[tableColumnPair].Rows.Add(dr);
                }
            }

            #region Обработка повторяющихся записей

            // Same placeholder handling as in GetFieldValue: an id of 0 is replaced by an already
            // mapped destination row with the same value. The destination match ignores the
            // classifier type.
            if (result is long)
            {
                long id = long.Parse(result.ToString());
                // Проверка на повторяющиеся записи
                if (id == 0L && GlobalDstData.Tables.Contains(tableName))
                {
                    var t = GlobalDstData.Tables[tableName];
                    if (t.Columns.Contains(colName))
                    {
                        var dr1 = t.Select(colName + " = '" + value.ToString().Replace("'", "''") +
                                                 "'");
                        if (dr1.Length > 0)
                            return dr1[0][resColName];
                    }
                }
                return id;
            }
            #endregion
         
            return result;
        }
        /// <summary>
        /// Leaves the data as it is and reports success; SortedData is not set here.
        /// </summary>
        protected override bool SortDataSet(ref object Data, ref object SortedData)
        {
            return true;
        }

        /// <summary>
        /// Рекурсивно ищет родителя, для родительской таблицы которого мапинговый аутеркод - outercode
        /// </summary>
        /// <param name="dr"> Дочерний объект.</param>       
        /// <returns>Родительский объект, содержащий или породивший объект dr </returns>
        private DataRow GetParentObjectRow(DataRow dr, ref string columnOutercodeName)
        {            
            // The climb follows only the first parent relation of each table and stops at a table
            // without parents. If columnOutercodeName is not set at the end, the argument keeps
            // the value it came in with; for MapDataSet that is the name from the previous call.
            DataTable parentTable = null;
            DataRelation currentParentRelation = null;
            DataRow[] parentRows = null;
            DataRow parentRow = null;

            do
            {
                if (parentTable == null)
                {
                    parentTable = dr.Table;
                    parentRow = dr;
                }
                else
                {
                    parentTable = currentParentRelation.ParentTable;
                    parentRow = parentRows[0];
                }

                if (parentTable.ParentRelations.Count != 0)
                {
                    // Only the first parent row of the first relation is followed; the climb stops
                    // at a row with no parent there, and that row is returned with an empty name.
                    parentRows = parentRow.GetParentRows(parentTable.ParentRelations[0]);
                    currentParentRelation = parentTable.ParentRelations[0];
                    if (parentRows.Length == 0)
                    {
                        columnOutercodeName = string.Empty;
                        return parentRow;
                    }
                }   
            } while (parentTable.ParentRelations.Count != 0);

            // Each column name of the top row's table is passed to the mapper together with
            // _currTable's name and the MainTable property, and the first one mapped to outercode
            // is taken. The row's DataSet must carry MainTable.
            foreach (DataColumn defaultColumn in parentRow.Table.Columns)
            {
                List<string> mappedColumnNames = _mapper.GetMappedColumnName(_currTable.TableName,
                    defaultColumn.ColumnName, parentRow.Table.DataSet.ExtendedProperties["MainTable"].ToString());

                if (mappedColumnNames.Count != 0 && mappedColumnNames.Contains("outercode"))
                {
                    columnOutercodeName = defaultColumn.ColumnName ;
                    break;
                }
            }
            return parentRow;
        }

        /// <summary>
        /// Добавляет новую строчку с outacode = Value в таблицу
        /// </summary>
        /// <param name="Table">Таблица в которую добавляется новая строка</param>
        /// <param name="Value">Аутеркод добавляемой строки</param>
        /// <param name="dstcolname">Имя колонки к которой относиться классификатор</param>
        /// <returns>Новое значение</returns>
        protected object AddWaitField(ref DataTable Table, object Value, string DBversion, string classifierCodeKey = "",
            string dstcolname = "")
        {
            if (Table.TableName.Equals("refBuyPoints") && Value.ToString().Equals("0"))
            {
                //Если в прен пришло нолевое значание торговой точки, то проверять существует ли 0 id в таблице точек не нужно
                return Value;
            }

            // Returns the id to store for a referenced outercode in Table, creating a placeholder
            // row when none exists. Only tables with a Name column, or refnetworks, are handled;
            // any other table makes the method return 0 without adding a row.
            DataRow dw = Table.NewRow();

            if (dw.Table.Columns.Contains("Name") || dw.Table.TableName.ToLower() == "refnetworks")
            {
                // Classifier placeholders are matched by outercode and by the classifier type id
                // the owner returns for classifierCodeKey, and a new row also carries idType. If
                // ClassifierFlag already has the key built from CurrentBOName and dstcolname, its
                // value is set to the new id.
                if (Table.TableName.Equals("refClassifiers", StringComparison.OrdinalIgnoreCase) && (!string.IsNullOrEmpty(classifierCodeKey)))
                {
                    var stateClf = new SubjectState();
                    stateClf.SetAttribute("SrcName", _owner.Name);
                    stateClf.SetAttribute("DstName", "obmetro_MSSQLTransport");
                    stateClf.SetAttribute("RequestSQLClassifierCodeKey", classifierCodeKey);
                    long idClassifierName = (long)_owner.GetResult(stateClf);

                    var findClassifierData =
                        Table.AsEnumerable().FirstOrDefault(
                            c => c["outercode"].Equals(Value) && Convert.ToInt64(c["idType"].ToString()).Equals(idClassifierName));


                    if (findClassifierData == null)
                    {
                        object nex = GetNewIds(false,Table.TableName);
                        dw["id"] = nex;
                        dw["outercode"] = Value;
                        dw["Name"] = ObmetroDataHelper.WaitNameRow;
                        dw["deleted"] = 1;
                        dw["idType"] = idClassifierName;
                        Value = nex;

                        string key = string.Format("{0}_{1}", _mapper.CurrentBOName, dstcolname);
                        if (_mapper.ClassifierFlag.ContainsKey(key))
                            _mapper.ClassifierFlag[key] = Value;

                        Table.Rows.Add(dw);
                    }
                    else
                        Value = findClassifierData["id"];
                }
                else
                {
                    // Other tables are matched by outercode alone. A new placeholder gets a new
                    // id, the outercode, the wait name and deleted = 1; refbuypoints rows also get
                    // UrName.
                    var findEqualsOuterCodes = Table.AsEnumerable().FirstOrDefault(
                         c => c["outercode"].Equals(Value));

                    if (findEqualsOuterCodes == null)
                    {
                        object nex = GetNewIds(false, Table.TableName);
                        dw["id"] = nex;
                        dw["outercode"] = Value;
                        string nameColumnKey = "Name";

                        if (dw.Table.TableName.ToLower() == "refnetworks" && DBversion != null)
                        {
                            Version Ver = new Version();
                            Version ver2 = new Version();

                            if (Version.TryParse(DBversion, out Ver) &&
                                          Version.TryParse("2.8.2.0", out ver2))
                            {
                                if (Ver < ver2)
                                {
                                    nameColumnKey = "NetworkName";
                                }
                            }
                            else
                                Log(LogLevel.Warn, ResourcesManager.Instance().GetMember(
                                    "obmetro_MappingPlugin", "ErrorParseDBversion", true), "");
                        }

                        dw[nameColumnKey] = ObmetroDataHelper.WaitNameRow;
                        dw["deleted"] = 1;
                        if (Table.TableName.ToLower().Equals("refbuypoints")) 
                            dw["UrName"] = ObmetroDataHelper.WaitNameRow;
                       
                        // When the parent column is idMain or id, refBuyPoints, refBuyers and
                        // refCounteragentsEx rows also get idMain: the row's own id when IsCO is
                        // true, otherwise a separate id from GetNewIds(true). The returned value
                        // is idMain when the parent column is idMain and IsCO is false, else the
                        // row id; other tables return the row id.
                        if (_mapper.InternalParentDstColumnName.ToLower() == "idmain" || _mapper.InternalParentDstColumnName.ToLower() == "id")
                        {
                            if (Table.TableName == "refBuyPoints" ||
                                Table.TableName == "refBuyers" ||
                                Table.TableName == "refCounteragentsEx")
                            {
                                if (_owner.IsCO())
                                {
                                    dw["idMain"] = nex;
                                    Value = nex;
                                }
                                else
                                {
                                    var idMainValue = GetNewIds(true);
                                    dw["idMain"] = idMainValue;

                                    if (_mapper.InternalParentDstColumnName.ToLower() == "idmain")
                                        Value = idMainValue;
                                    else
                                        Value = nex;

                                  
                                }


                            }
                            else
                            {

                                Value = nex;
                            }
                        }
                        else
                        {

                            Value = nex;
                        }







                        Table.Rows.Add(dw);

                        // For idDoubleMain on those three tables, the new row is also added to the
                        // cached lookup for the current source column as its own idDoubleMain, so
                        // later GetFieldValue calls for the same outercode find it. The cached
                        // table must have idDoubleMain and outercode columns.
                        if (_mapper.InternalParentDstColumnName.ToLower() == "iddoublemain" &&
                            (Table.TableName == "refBuyPoints" ||
                            Table.TableName == "refBuyers" ||
                            Table.TableName == "refCounteragentsEx"))
                        {
                            var tableColumnPair = new Pair<DataTable, string>(_currTable, _currColumnName);

                            if (_cache.ContainsKey(tableColumnPair))
                            {
                                var dr = _cache[tableColumnPair].NewRow();
                                dr["idDoubleMain"] = dw["id"];// Родитель сам себе.
                                dr["outercode"] = dw["outercode"];
                                _cache[tableColumnPair].Rows.Add(dr);
                            }

                        }
                    }
                    else
                    {
                        // Текущий маппинг
                        if (_mapper.InternalParentDstColumnName.ToLower() == "idmain" || _mapper.InternalParentDstColumnName.ToLower() == "id")
                        {
                            // An existing row returns idMain for the three tables when the parent
                            // column is idMain or id, and its id in every other case.
                            if (Table.TableName == "refBuyPoints" ||
                                Table.TableName == "refBuyers" ||
                                Table.TableName == "refCounteragentsEx")
                            {
                                Value = findEqualsOuterCodes["idMain"];
                            }
                            else
                                Value = findEqualsOuterCodes["id"];
                        }
                        else
                        {
                            Value = findEqualsOuterCodes["id"];
                        }
                    }
                }
            }
            else return 0;

            return Value;

        }
        /// <summary>
        /// Добавляет новую строчку с outacode = Value в таблицу
        /// </summary>
        /// <param name="Table">Таблица в которую добавляется новая строка</param>
        /// <param name="Value">Аутеркод добавляемой строки</param>
        /// <returns>Новое значение</returns>
        protected object AddWaitField(ref DataTable Table, object Value)
        {
            // Shorthand with no build version, classifier key or column name, so refnetworks
            // placeholders use Name and the classifier branch is not taken.
            return AddWaitField(ref Table, Value, null);
        }

        /// <summary>
        /// Converts obj through its text to a bool, so that text must read True or False, then asks
        /// the owner for a new id with that flag and the table name.
        /// </summary>
        protected virtual object GetNewIds(object obj,string tableName="")
        {
            var flag = bool.Parse(obj.ToString());
           return  _owner.GetNewIdsByDistr(flag, tableName);
        }
        
        /// <summary>
        /// Always false for this version.
        /// </summary>
        protected override bool DeleteConstraints
        {
            get
            {
                return false;
            }
        }
    }
}
