/*
 * Implements the mapper by reading an XML mapping rule document and answering table, column and
 * value lookups from it. LoadMappingDoc picks a rule file, parses it and lowercases the whole
 * document, so every lookup lowercases its table and column names before comparing. The class
 * elements of a business object are parsed once into BoElement lists, and column lookups are
 * memoized per mapping mode, business object, table and column. GetMappedValue resolves reference
 * columns through the owner's field lookups and leaves flags, such as wait-row and self-reference,
 * that callers read right after the call.
 */
namespace OBMETRO.MappingPlugin.Realization
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using OBMETRO.SharedInterfaces.Realization;
    using OBMETRO.SharedInterfaces.Specification;

    using AttributeMembers = System.Collections.Generic.Dictionary<string, string>;
    using BusinessObjects = System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>>;
    using Tables = System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>;

    public class Mapper : AbstractMapper
    {
        /// <summary>
        /// Memo for the three-argument GetMappedColumnName. The keys run mode, business object,
        /// source table, source column and destination table, and lead to the list of mapped column
        /// names. Empty lists are stored too, so misses are not recomputed.
        /// </summary>
        private readonly Dictionary<OBMETRO.SharedInterfaces.Specification.MappingMode, Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>>> _cache
            = new Dictionary<OBMETRO.SharedInterfaces.Specification.MappingMode, Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>>>();

        /// <summary>
        /// Memo for the two-argument GetMappedColumnName. The keys run mode, business object, table
        /// and column, and lead to one mapped name, with an empty string stored for a miss.
        /// </summary>
        private readonly Dictionary<OBMETRO.SharedInterfaces.Specification.MappingMode, Dictionary<string, Dictionary<string, Dictionary<string, string>>>> _cache2
            = new Dictionary<OBMETRO.SharedInterfaces.Specification.MappingMode, Dictionary<string, Dictionary<string, Dictionary<string, string>>>>();

        /// <summary>
        /// Parsed class elements per business object name, keyed by the name exactly as passed in,
        /// not lowercased.
        /// </summary>
        private readonly Dictionary<string, List<BoElement>> _boMappingCache
            = new Dictionary<string, List<BoElement>>();
        
        /// <summary>
        /// These flags describe only the latest GetMappedValue call and are reset at its start;
        /// _mapfrom is not reset and keeps its last assigned table.
        /// </summary>
        private bool _isRelatedOnself;
        
        private bool _isWaitRow;
        
        private string _mapfrom;
        
        private XDocument _doc;
        
        private object _idWaitRow;

        private string _nameBO = "";
        
        public Mapper(long contextNodeID) : 
                base(contextNodeID)
        {
        }
        
        /// <summary>
        /// A cross-protocol owner always uses one fixed file name. Otherwise the file follows the
        /// protocol version, and any other version throws NotSupportedException.
        /// </summary>
        private string MappingFileName
        {
            get
            {
                if (_owner._owner.IsCrossProtocolMapping)
                {
                    return "Sync_1.2.1_To_Mt_3.0.xml";
                }
                switch (this._owner.ProtocolVersion)
                {
                    case SyncProtocolVersion.Version_1_2_1:
                        return "MappingRule_1_2_1.xml";
                    case SyncProtocolVersion.Version_3_0_1:
                        return "MappingRule_3_0_1.xml";
                    default:
                        throw new NotSupportedException("This version is not supported");
                }
            }
        }
        
        protected override void LoadMappingDoc(string mappingRulePath)
        {
            this._doc = new XDocument();
            string path = mappingRulePath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                this._owner.Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember("galneVia", "MappingRuleNotFound"), (object)path), "galneVia.MappingRuleNotFound", null);
                string configDir = Path.GetDirectoryName(ObmetroHelper.GetConfigPath(Assembly.GetExecutingAssembly().Location));
                path = string.Format("{0}{1}Config{1}{3}{1}{2}",
                                            configDir,
                                            Path.DirectorySeparatorChar,
                                            this.MappingFileName,
                                            this._contextNodeID);
                if (!File.Exists(path))
                {
                    path = string.Format("{0}{1}Config{1}{2}",
                                                configDir,
                                                Path.DirectorySeparatorChar,
                                                this.MappingFileName);
                }
            }
            try
            {
                using (Stream fileXmlStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // DTD processing is ignored and no resolver is set, so external entities and
                    // references in the rule file are not fetched.
                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(fileXmlStream, settings))
                    {
                        this._doc = XDocument.Load(reader);
                    }
                    this._owner.Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("galneVia", "ComparisonDataFile") + path, "galneVia.ComparisonDataFile", null);
                    // The document is serialized, lowercased and reparsed, which lowercases
                    // element names, attribute names and values alike. The XPath queries and name
                    // comparisons below all rely on this lowercase text.
                    var docString = this._doc.ToString().ToLower();
                    this._doc = XDocument.Parse(docString);
                }
            }
            catch (Exception ex)
            {
                this._owner.Log(LogLevel.Error, string.Format(ResourcesManager.Instance().GetMember("galneVia", "ErrorReadFile"), path, ""), "", ex);
                // Any open, read or parse failure is logged and then rethrown as a plain Exception
                // whose message carries the path.
                throw new Exception(string.Format(ResourcesManager.Instance().GetMember("galneVia", "ErrorReadFile"), path, ex));
            }
        }
        
        public override string CurrentBOName
        {
            get
            {
                return this._nameBO;
            }
            set
            {
                this._nameBO = value;
            }
        }
        
        /// <summary>
        /// Results are cached, so the document is queried at most once per distinct name string.
        /// Each matching class must carry a name attribute, and each mapto element a mappingname
        /// attribute.
        /// </summary>
        private List<BoElement> GetMappedBo(string businessObjectName)
        {
            if (this._boMappingCache.ContainsKey(businessObjectName))
            {
                return this._boMappingCache[businessObjectName];
            }
            var boPath = "model/class[@businessobject=\"" + businessObjectName.ToLower() + "\"]";
            var bo = this._doc.XPathSelectElements(boPath).ToList<XElement>();
            var list = new List<BoElement>();
            foreach (var b in bo)
            {
                var newItem = new BoElement { MappingDetails = b, Name = b.Attribute("name").Value };
                XElement attributes = b.Element("attributes");
                if (attributes != null)
                {
                    var element = attributes.Element("mapto");
                    if (element != null)
                    {
                        newItem.MaptoMappingName = element.Attribute("mappingname").Value;
                        newItem.MappedBoName = string.Empty;
                        if (!string.IsNullOrEmpty(newItem.MaptoMappingName))
                        {
                            // The mapped business object name is the text before the first
                            // underscore. For example, "order_lines" gives "order"; without an
                            // underscore the name stays empty.
                            int index = newItem.MaptoMappingName.IndexOf('_');
                            if (index >= 0)
                            {
                                newItem.MappedBoName = newItem.MaptoMappingName.Substring(0, index);
                            }
                        }
                    }
                }
                list.Add(newItem);
            }
            this._boMappingCache.Add(businessObjectName, list);
            return list;
        }
        
        /// <summary>
        /// Only the first class element is consulted, and an unknown business object yields an
        /// empty string.
        /// </summary>
        public override string GetMappedBONames(string BO)
        {
            var bosCache = this.GetMappedBo(BO);
            var mappedBo = bosCache.FirstOrDefault();
            if (mappedBo == null)
            {
                return string.Empty;
            }
            return mappedBo.MappedBoName;
        }
        
        public override string[] GetMappedBOTablesNames(string tablename, string BO)
        {
            tablename = tablename.ToLower();
            var bosCache = this.GetMappedBo(BO);
            // The array is sized to all class elements of the business object but filled from
            // index 0 with matches only, so the trailing slots stay null. With three classes and
            // one match, the result is [match, null, null].
            var arTableName = new string[bosCache.Count];
            var i = 0;
            // Internal to external maps an internal class name to its mapto name. The other
            // direction maps a mapto name back to the class name.
            if (MappingMode.InternalToExternal == this.InternalMappingMode)
            {//Common to Mobile
                foreach (var boMap in bosCache)
                {
                    if (boMap.Name == tablename)
                    {
                        arTableName.SetValue(boMap.MaptoMappingName, i++);
                    }
                }
            }
            else
            {//mobile to common
                foreach (var boMap in bosCache)
                {
                    string dq = boMap.MaptoMappingName;
                    if (dq == tablename)
                    {
                        arTableName.SetValue(boMap.Name, i++);
                    }
                }
            }
            return arTableName;
        }
        
        /// <summary>
        /// Returns the first destination table that has at least one mapped column for this column.
        /// It skips the null slots left by GetMappedBOTablesNames, and an empty string means no
        /// table matched.
        /// </summary>
        public override string GetMappedTableName(string tablename, string column)
        {
            string[] mappedtablenames = this.GetMappedTableName(tablename);
            foreach (string mappedtablename in mappedtablenames)
            {
                if (mappedtablename == null)
                {
                    continue;
                }
                List<string> mappedcolonames = this.GetMappedColumnName(tablename, column, mappedtablename);
                if (mappedcolonames != null && mappedcolonames.Count != 0)
                {
                    return mappedtablename;
                }
            }
            return "";
        }
        
        /// <summary>
        /// Works like the two-argument overload, but the mapped columns must also include
        /// dstColumn.
        /// </summary>
        public string GetMappedTableName(string tablename, string column, string dstColumn)
        {
            string[] mappedtablenames = this.GetMappedTableName(tablename);
            foreach (string mappedtablename in mappedtablenames)
            {
                List<string> mappedcolonames = this.GetMappedColumnName(tablename, column, mappedtablename);
                if (mappedcolonames.Contains(dstColumn))
                {
                    return mappedtablename;
                }
            }
            return "";
        }
        
        /// <summary>
        /// Without a current business object no table is mapped, and an empty array is returned.
        /// </summary>
        public override string[] GetMappedTableName(string tableName)
        {
            if (this._nameBO != "")
            {
                return GetMappedBOTablesNames(tableName, this._nameBO);
            }
            return new string[0];
        }
        
        /// <summary>
        /// Finds the member rule for one column between a given table pair and converts the value.
        /// Reference columns are looked up through the owner, while parent references and unmapped
        /// columns come back unchanged.
        /// </summary>
        private Object AnalyseColumn(string tableName, string columnName, string dstColumnName, Object Value, string dstTableName)
        {
            string tablename = tableName.ToLower();
            columnName = columnName.ToLower();
            // The result flags are cleared first so that they describe only this call.
            this._isRelatedOnself = false;
            this._isWaitRow = false;
            this._idWaitRow = null;

            // In the rules, a member name is the internal column and its persistent mapto is the
            // external one; these two lines pick which argument plays which role. For example,
            // external to internal with columnName "cust" and dstColumnName "customerid" looks for
            // member "customerid" mapped to "cust".
            var realFromPublishedColumn = this.InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal ? dstColumnName : columnName;
            var strColNamePersistent = this.InternalMappingMode == OBMETRO.SharedInterfaces.Specification.MappingMode.ExternalToInternal ? columnName : dstColumnName;
            var mappedBo = GetMappedBo(this.CurrentBOName);
            foreach (var boMap in mappedBo)
            {
                var name = boMap.Name;
                var dq = boMap.MaptoMappingName;
                // Only class elements that link the source table to the destination table in the
                // current direction are searched. Here dstTableName is compared as given, not
                // lowercased.
                switch (this.InternalMappingMode)
                {
                    case MappingMode.ExternalToInternal: // from Published
                        if (dq != tablename) continue; // search column from current BOMapping and current table
                        if (name != dstTableName) continue;
                        break;
                    case MappingMode.InternalToExternal: // from Common
                        if (name != tablename || dq != dstTableName) continue;
                        break;
                }
                XElement cValue = null;
                foreach (XElement attribute in boMap.MappingDetails.Elements())
                {
                    var o = attribute.Attribute("name");
                    if (o != null)
                    {
                        var attribb_value = o.Value;
                        // _parentcolumn is set for every named element examined, so it always ends
                        // up as the lowercased source column name.
                        this._parentcolumn = columnName;
                        if (attribb_value == realFromPublishedColumn)
                        {
                            var listMapto = attribute.Elements("attributes")
                                .Select(item => item.Element("persistent"))
                                .Where(persistElement => persistElement != null)
                                .Select(persistElement => persistElement.Attribute("mapto"));
                            // A member counts only if one of its persistent mapto values equals
                            // the external column name.
                            bool hasMapping = listMapto.Any(c => c != null && c.Value.Equals(strColNamePersistent));
                            if (hasMapping)
                            {
                                cValue = attribute;
                                break;
                            }
                        }
                    }
                }
                if (cValue != null)
                {
                    string mapformTable = "";
                    string mapfromField = "";
                    this._parentdata = false;
                    var el = cValue.Element("attributes");
                    var persistElement = el.Element("persistent");
                    var mapFromElements = el.Elements("mapfrom");
                    // When several mapfrom elements exist, the last one processed decides the
                    // table, the destination column and the parent flag.
                    foreach (var mapfrom in mapFromElements)
                    {
                        mapformTable = mapfrom.Attribute("name").Value;
                        this._parentdsttable = mapformTable;
                        if (MappingMode.InternalToExternal == this.InternalMappingMode)
                        {
                            if (persistElement == null)
                            {
                                continue;
                            }
                            mapfromField = persistElement.Attribute("mapto").Value;
                            // In this direction, a mismatch between the requested destination
                            // column and the persistent mapto returns the value untouched at once.
                            if (dstColumnName != mapfromField)
                            {
                                return Value;
                            }
                            else
                            {
                                this._parentdstcolumn = mapfromField;
                            }
                        }
                        else
                        {
                            mapfromField = mapfrom.Attribute("field").Value;
                            this._parentdstcolumn = mapfromField;
                        }
                        var o = mapfrom.Attribute("src");
                        if (o != null)
                        {
                            // src="parent" marks a reference to the parent row, whose value is
                            // passed through unchanged below.
                            this._parentdata = o.Value == "parent"; // this is refcolumn
                        }
                    }
                    if (mapformTable != "")
                    {
                        if (this._parentdata) // this is refcolumn
                        {
                            return Value;
                        }
                        else
                        {
                            if (this.InternalMappingMode == MappingMode.ExternalToInternal)
                            {
                                string strClassifierkey = string.Empty;
                                if ("refclassifiers".Equals(mapformTable, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Classifier references get a code key built from the
                                    // destination column, the business object and the parent
                                    // column, which is passed to the owner's lookup.
                                    strClassifierkey = global::SharedInterfaces.Realization.ObmetroDataHelper.GenerateClassifierCodeKey(dstColumnName, this.CurrentBOName, this.InternalParentColumn);
                                }
                                object personid = DBNull.Value;
                                if (Value != DBNull.Value)
                                {
                                    // Looks up the internal value by outer code in the referenced
                                    // table; a null result becomes DBNull.
                                    personid = this._owner.GetFieldValue(mapformTable, "outercode", mapfromField, Value, false, strClassifierkey) ?? DBNull.Value;

                                    // For SKUclassifier case when personid number passed to OwnerCode and refclassifier not exists
                                    if ("refclassifiers".Equals(mapformTable, StringComparison.OrdinalIgnoreCase) && this.InternalParentColumn.Contains("skuclassifier") && !string.IsNullOrEmpty(strClassifierkey))
                                    {
                                        // For SKU classifier columns, the first lookup result per
                                        // "BO_column" key is remembered. Every later call reuses
                                        // that stored value instead of the new result.
                                        if (!this.ClassifierFlag.ContainsKey(string.Format("{0}_{1}", this.CurrentBOName, dstColumnName)))
                                        {
                                            this.ClassifierFlag.Add(string.Format("{0}_{1}", this.CurrentBOName, dstColumnName), personid);
                                        }
                                        else
                                        {
                                            personid = this.ClassifierFlag[string.Format("{0}_{1}", this.CurrentBOName, dstColumnName)];
                                        }
                                    }
                                }

                                if (personid == DBNull.Value)
                                {
                                    // DBNull.Value.ToString() is empty, so null inputs take this
                                    // branch along with empty strings. They become 0L, or the
                                    // remembered classifier value for SKU classifiers.
                                    if (string.IsNullOrEmpty(Value.ToString()))
                                    {
                                        // For SKUclassifier case when classifier not yet in map was not set
                                        if ("refclassifiers".Equals(mapformTable, StringComparison.OrdinalIgnoreCase) && this.InternalParentColumn.Contains("skuclassifier") && !string.IsNullOrEmpty(strClassifierkey))
                                        {
                                            if (this.ClassifierFlag.ContainsKey(string.Format("{0}_{1}", this.CurrentBOName, dstColumnName)))
                                            {
                                                Value = this.ClassifierFlag[string.Format("{0}_{1}", this.CurrentBOName, dstColumnName)];
                                            }
                                        }
                                        else
                                        {
                                            Value = 0L;
                                        }
                                    }
                                    else
                                    {
                                        // A non-empty value whose reference is not found yet marks
                                        // the row as waiting on the referenced table, which is
                                        // recorded in MapFrom.
                                        this._isWaitRow = true;
                                        this._mapfrom = mapformTable;
                                    }
                                    // The table of the last mapfrom element is the one checked
                                    // for a self-reference.
                                    var lim = mapformTable;
                                    // A reference to the destination table itself is flagged as
                                    // self-related, no longer waiting, and mapped to 0L.
                                    if (lim == dstTableName.ToLower())
                                    {
                                        this._isRelatedOnself = true;
                                        this._isWaitRow = false;
                                        return 0L;
                                    }
                                    return Value;
                                }
                                return personid;
                            }
                            // Internal to external: the value is treated as an internal id and
                            // translated into the referenced table's outer code.
                            string classifierKey = "refclassifiers".Equals(mapformTable, StringComparison.OrdinalIgnoreCase)
                                ? global::SharedInterfaces.Realization.ObmetroDataHelper.GenerateClassifierCodeKey(this.InternalParentColumn, this.CurrentBOName, dstColumnName)
                                : string.Empty;
                            long classifierType;
                            // A SKU classifier column carries its classifier type as the number
                            // after the prefix. For example, "skuclassifier3" gives type 3 and a
                            // classifier-specific lookup.
                            if ("refclassifiers".Equals(mapformTable, StringComparison.OrdinalIgnoreCase) && dstColumnName.Contains("skuclassifier") && long.TryParse(dstColumnName.Replace("skuclassifier", string.Empty), out classifierType))
                            {
                                return this._owner.GetFieldValueForClassifier(mapformTable, "id", "outercode", Value, false, classifierType, classifierKey);
                            }
                            return this._owner.GetFieldValue(mapformTable, "id", "outercode", Value, false, classifierKey);
                        }
                    }
                }
            }
            // When no rule matched, the value passes through unchanged.
            return Value;
        }
        
        public override string GetMappedColumnName(string tableName, string columnName)
        {
            tableName = tableName.ToLower();
            columnName = columnName.ToLower();
            Dictionary<string, Dictionary<string, Dictionary<string, string>>> bos;
            Dictionary<string, Dictionary<string, string>> tables;
            Dictionary<string, string> columns;
            string result;
            // A cached entry ends the lookup, including an empty string that records a known miss.
            if (this._cache2.TryGetValue(this.InternalMappingMode, out bos) &&
                bos.TryGetValue(this.CurrentBOName, out tables) && 
                tables.TryGetValue(tableName, out columns) && 
                columns.TryGetValue(columnName, out result))
            {
                return result;
            }

            string mappedis = string.Empty;
            switch (this.InternalMappingMode)
            {
                case MappingMode.ExternalToInternal:
                    // External to internal: finds the first class for the external table that has
                    // a member whose persistent mapto is the column, and returns that member's
                    // name.
                    foreach (var boMap in this.GetMappedBo(this.CurrentBOName))//save Published table Name
                    {                    
                            var name = boMap.MaptoMappingName;
                            if (name == tableName)
                            {
                                var mappedcoloname = boMap.MappingDetails.XPathSelectElement("member[attributes/persistent/@mapto=\"" + columnName + "\"]");
                                if (mappedcoloname != null)
                                {
                                    mappedis = mappedcoloname.Attribute("name").Value;
                                    break;
                                }
                            }
                    }
                    break;
                // Internal to external: finds the member named after the column and returns its
                // persistent mapto.
                case MappingMode.InternalToExternal:
                    foreach (var boMap in this.GetMappedBo(this.CurrentBOName))//save Common table Name
                    {
                        if (boMap.Name == tableName)
                        {
                            var mappedcoloname = boMap.MappingDetails.XPathSelectElement("member[@name=\"" + columnName + "\"]");
                            if (mappedcoloname != null)
                            {
                                var res = mappedcoloname.Element("attributes").Element("persistent");
                                if (res != null)
                                {
                                    mappedis = res.Attribute("mapto").Value;
                                    break;
                                }
                            }
                        }
                    }
                    break;
            }
            // The nested cache levels are created on demand. The final Add cannot collide, because
            // a key already present would have returned above.
            if (!this._cache2.ContainsKey(this.InternalMappingMode))
            {
                this._cache2.Add(this.InternalMappingMode, new BusinessObjects());
            }
            if (!this._cache2[this.InternalMappingMode].ContainsKey(this.CurrentBOName))
            {
                this._cache2[this.InternalMappingMode].Add(this.CurrentBOName, new Tables());
            }
            if (!this._cache2[this.InternalMappingMode][this.CurrentBOName].ContainsKey(tableName))
            {
                this._cache2[this.InternalMappingMode][this.CurrentBOName].Add(tableName, new AttributeMembers());
            }
            this._cache2[this.InternalMappingMode][this.CurrentBOName][tableName].Add(columnName, mappedis);

            return mappedis;
        }
        
        public override List<string> GetMappedColumnName(string tableName, string columnName, string dstTableName)
        {
            tableName = tableName.ToLower();
            columnName = columnName.ToLower();
            Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>> bos;
            Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> tables;
            Dictionary<string, Dictionary<string, List<string>>> fromColumns;
            Dictionary<string, List<string>> toTables;
            List<string> toColumns;
            if (this._cache.TryGetValue(this.InternalMappingMode, out bos) && 
                bos.TryGetValue(this.CurrentBOName, out tables) && 
                tables.TryGetValue(tableName, out fromColumns) && 
                fromColumns.TryGetValue(columnName, out toTables) && 
                toTables.TryGetValue(dstTableName, out toColumns))
            {
                return toColumns;
            }
            
            List<string> alista = new List<string>();
            switch (this.InternalMappingMode)
            {
                case MappingMode.ExternalToInternal:
                    var boCache = this.GetMappedBo(this.CurrentBOName);
                    foreach (var boMap in boCache)
                    {
                        var dq = boMap.MaptoMappingName;
                        // dstTableName is lowercased for this comparison but stored in the cache
                        // as given, so callers using different cases fill separate entries.
                        if (boMap.Name != dstTableName.ToLower() || dq != tableName)
                        {
                            continue;
                        }
                        
                        var mappedcolonames = boMap.MappingDetails.XPathSelectElements("member[attributes/persistent/@mapto=\"" + columnName + "\"]");
                        foreach (var mappedcoloname in mappedcolonames)
                        {
                            var useformode = mappedcoloname.Attribute("useformode");
                            // Members tagged with useformode are excluded in their own mode, and
                            // under protocol 3.0.1 also when tagged internal to external. The
                            // lowercased tag is parsed ignoring case, and a tag that names no
                            // MappingMode makes Enum.Parse throw.
                            if (useformode != null)
                            {
                                var modeopt = (MappingMode)Enum.Parse(typeof(MappingMode), useformode.Value, true);
                                if (modeopt == this.InternalMappingMode || 
                                    (this._owner.ProtocolVersion == SyncProtocolVersion.Version_3_0_1 && 
                                                modeopt == MappingMode.InternalToExternal))
                                {
                                    continue;
                                }
                            }
                            alista.Add(mappedcoloname.Attribute("name").Value);
                        }
                    }
                    break;
                case MappingMode.InternalToExternal:
                    var bosCache = this.GetMappedBo(this.CurrentBOName);
                    foreach (var boMap in bosCache)
                    {
                        var dq = boMap.MaptoMappingName;
                        if (boMap.Name != tableName || dq != dstTableName)
                        {
                            continue;
                        }
                        var mappedcolonames = boMap.MappingDetails.XPathSelectElements("member[@name=\"" + columnName + "\"]");
                        foreach (var mappedcoloname in mappedcolonames)
                        {
                            var persistent = mappedcoloname.XPathSelectElement("attributes/persistent");
                            if (persistent != null)
                            {
                                string res = persistent.Attribute("mapto").Value;
                                // Empty mapto values are skipped so they never count as a mapping.
                                if (!string.IsNullOrEmpty(res))
                                {
                                    alista.Add(res);
                                }
                            }
                        }
                    }
                    break;
            }

            // fill Cache
            if (!this._cache.ContainsKey(this.InternalMappingMode))
            {
                this._cache.Add(this.InternalMappingMode, new Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>>());
            }
            if (!this._cache[this.InternalMappingMode].ContainsKey(this.CurrentBOName))
            {
                this._cache[this.InternalMappingMode].Add(this.CurrentBOName, new Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>());
            }
            if (!this._cache[this.InternalMappingMode][this.CurrentBOName].ContainsKey(tableName))
            {
                this._cache[this.InternalMappingMode][this.CurrentBOName].Add(tableName, new Dictionary<string, Dictionary<string, List<string>>>());
            }
            if (!this._cache[this.InternalMappingMode][this.CurrentBOName][tableName].ContainsKey(columnName))
            {
                this._cache[this.InternalMappingMode][this.CurrentBOName][tableName].Add(columnName, new Dictionary<string, List<string>>());
            }
            // The same list instance is stored and returned, so later cache hits share it and
            // callers must not change it.
            this._cache[this.InternalMappingMode][this.CurrentBOName][tableName][columnName].Add(dstTableName, alista);
            
            return alista;
        }
        
        public override object GetMappedValue(string tableName, string columnName, string dstColumnName, object Value, string dstTableName)
        {
            return this.AnalyseColumn(tableName, columnName, dstColumnName, Value, dstTableName);
        }
        
        /// <summary>
        /// These properties report the outcome of the latest GetMappedValue call and must be read
        /// before the next one.
        /// </summary>
        public override bool IsRelatedOnItself
        {
            get
            {
                return this._isRelatedOnself;
            }
        }
        
        public override bool IsWaitRow
        {
            get
            {
                return this._isWaitRow;
            }
        }
        
        public override object IdWaitRow
        {
            get
            {
                return this._idWaitRow;
            }
        }
        
        public override string MapFrom
        {
            get
            {
                return this._mapfrom;
            }
        }
    }
}
