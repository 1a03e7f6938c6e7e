/*
 * Base class for a protocol version handler that sorts incoming data and then maps it into a
 * destination DataSet using a rule-driven mapper. Init links the handler to its MappingPlugin
 * owner, creates a Mapper for the given context node and loads the mapping rules. SortData reloads
 * the rules and lets the derived class fill the destination DataSet. TransformData then clones
 * that DataSet's schema, relaxes it and has the derived class map the source data into the clone,
 * so SortData or the DstDataSet setter must run before TransformData. Logging, protocol version
 * and field value lookups are forwarded to the owner.
 */
namespace OBMETRO.MappingPlugin.Realization
{
    using System;
    using System.Data;

    using OBMETRO.SharedInterfaces.Realization;
    using OBMETRO.SharedInterfaces.Specification;

    public abstract class AbstractVersion
    {
        protected AbstractMapper _mapper;
        
        private object _DstDataSet;
        
        protected internal MappingPlugin _owner;
        
        private bool _mapConfirm;
        
        private string _mappingRulePath = "";
        
        public AbstractVersion()
        {
        }

        public void Init(object owner, string mappingRulePath, long contextNode = -1)
        {
            // The owner is stored first, because the mapper's Init logs through this object and
            // picks its rule file from the owner's protocol settings.
            this._owner = ((MappingPlugin)(owner));
            this._mapper = new Mapper(contextNode);
            this.Log(LogLevel.Debug, "Init mapper.", "");
            this._mappingRulePath = mappingRulePath;
            this._mapper.Init(this, mappingRulePath);
        }
        
        public virtual object SortData(object Data)
        {
            // Each call reloads the mapping document from the stored path before sorting, while
            // the mapper's lookup caches are kept.
            this._mapper.Init(this, this._mappingRulePath);
            // The derived class receives the destination DataSet by reference and fills it. A
            // false result makes this method return null.
            if (!this.SortDataSet(ref Data, ref this._DstDataSet))
            {
                return null;
            }
            return Data;
        }
        
        public virtual object TransformData(object Data)
        {
            // DataSet.Clone copies only the schema, so the result starts with no rows. A
            // DstDataSet that is not a DataSet throws InvalidCastException here.
            object td = ((DataSet)(this._DstDataSet)).Clone();
            // When mapping from external to internal, relations are dropped from the clone. Below,
            // every column is made nullable, and constraints are cleared when the derived class
            // asks for it, so partly filled rows and rows whose parent is not present yet are not
            // rejected.
            if ((this.InternalMappingMode == MappingMode.ExternalToInternal))
            {
                ((DataSet)(td)).Relations.Clear();
            }
            foreach (DataTable tb in ((DataSet)(td)).Tables)
            {
                foreach (DataColumn col in tb.Columns)
                {
                    col.AllowDBNull = true;
                }
                if (this.DeleteConstraints)
                {
                    tb.Constraints.Clear();
                }
            }
            // On failure the clone is discarded and null is returned.
            if (!this.MapDataSet(ref Data, ref td))
            {
                return null;
            }
            return td;
        }
        
        public AbstractMapper Mapper
        {
            get
            {
                return this._mapper;
            }
        }
        
        public SyncProtocolVersion ProtocolVersion
        {
            get
            {
                return this._owner.ProtocolVersion;
            }
        }
        
        public void Log(LogLevel level, string message, string code, System.Exception ex)
        {
            this._owner.Log(level, message, code, ex);
        }
        
        protected void Log(LogLevel logLevel, string message, string code)
        {
            this.Log(logLevel, message, code, null);
        }
        
        public virtual object GetFieldValue(string tableName, string colName, string resColName, object value, bool genNew, string codeKeyClassifier = "")
        {
            return this._owner.GetFieldValue(tableName, colName, resColName, value, genNew, codeKeyClassifier);
        }
        
        public virtual object GetFieldValueForClassifier(string tableName, string colName, string resColName, object value, bool genNew, long classifierType = 0, string classifierCodeKey = "")
        {
            return this._owner.GetFieldValue(tableName, colName, resColName, value, genNew);
        }
        
        /// <summary>
        /// The mode is stored on the mapper, so it can only be read or set after Init has created
        /// one.
        /// </summary>
        public MappingMode InternalMappingMode
        {
            get
            {
                return this._mapper.InternalMappingMode;
            }
            set
            {
                this._mapper.InternalMappingMode = value;
            }
        }
        
        protected abstract bool MapDataSet(ref object SrcData, ref object DstData);
        
        protected abstract bool SortDataSet(ref object Data, ref object SortedData);
        
        protected abstract bool DeleteConstraints { get; }
        
        public object DstDataSet
        {
            get
            {
                return this._DstDataSet;
            }
            set
            {
                this._DstDataSet = value;
            }
        }
        
        public bool MapConfirm
        {
            get
            {
                return this._mapConfirm;
            }
            set
            {
                this._mapConfirm = value;
            }
        }
    }
}
