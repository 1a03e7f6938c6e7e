/*
 * Defines the base contract for a mapper that translates table names, column names and values
 * between an internal and an external data layout. Init binds the mapper to its owning
 * AbstractVersion and then loads the mapping rules, so logging and every rule lookup depend on
 * Init having run first. Lookups depend on the mutable current business object and mapping mode.
 * The protected parent fields describe the source of the last column whose value was analysed.
 */
namespace OBMETRO.MappingPlugin.Realization
{
    using System.Collections.Generic;

    using OBMETRO.SharedInterfaces.Realization;
    using OBMETRO.SharedInterfaces.Specification;

    public abstract class AbstractMapper
    {
        /// <summary>
        /// These three fields and _parentdata describe where the most recently analysed column
        /// takes its value from. Derived classes overwrite them during value mapping, and the
        /// Internal* properties expose them.
        /// </summary>
        protected string _parentcolumn = "";
        
        protected string _parentdsttable = "";
        
        protected string _parentdstcolumn = "";
        
        protected AbstractVersion _owner;
        
        protected bool _parentdata;
        
        protected MappingMode _mapMode;
        
        protected long _contextNodeID;
        
        /// <summary>
        /// Public dictionary kept for the mapper's whole lifetime. Mapper stores the first
        /// classifier lookup result per business object and destination column here and reuses it
        /// on later calls.
        /// </summary>
        public Dictionary<string, object> ClassifierFlag = new Dictionary<string, object>();
        
        /// <summary>
        /// The node ID is kept for derived classes. Mapper uses it as a sub-folder name when it
        /// searches for a fallback mapping file.
        /// </summary>
        public AbstractMapper(long contextNodeID)
        {
            this._contextNodeID = contextNodeID;
        }
        
        public void Init(object owner, string mappingRulePath)
        {
            // The cast throws InvalidCastException for any owner that is not an AbstractVersion.
            // The owner must be stored before LoadMappingDoc, because loading logs and reads
            // protocol details through it.
            this._owner = ((AbstractVersion)(owner));
            this.LoadMappingDoc(mappingRulePath);
        }
        
        protected abstract void LoadMappingDoc(string mappingRulePath);
        
        protected void Log(LogLevel level, string message, string code, System.Exception ex)
        {
            this._owner.Log(level, message, code, ex);
        }
        
        protected void Log(LogLevel logLevel, string message, string code)
        {
            this.Log(logLevel, message, code, null);
        }
        
        public abstract string[] GetMappedTableName(string tableName);
        
        public abstract string GetMappedColumnName(string tableName, string columnName);
        
        public abstract List<string> GetMappedColumnName(string tableName, string columnName, string dstTableName);
        
        public abstract object GetMappedValue(string tableName, string columnName, string dstColumnName, object Value, string dstTableName);
        
        public virtual bool InternalParent
        {
            get
            {
                return this._parentdata;
            }
        }
        
        public virtual string InternalParentColumn
        {
            get
            {
                return this._parentcolumn;
            }
        }
        
        public virtual string InternalParentDstTableName
        {
            get
            {
                return this._parentdsttable;
            }
        }
        
        public virtual string InternalParentDstColumnName
        {
            get
            {
                return this._parentdstcolumn;
            }
        }
        
        public virtual MappingMode InternalMappingMode
        {
            get
            {
                return this._mapMode;
            }
            set
            {
                this._mapMode = value;
            }
        }
        
        public abstract string[] GetMappedBOTablesNames(string tablename, string BO);
        
        public abstract string GetMappedTableName(string tablename, string column);
        
        public abstract string GetMappedBONames(string BO);
        
        public abstract string CurrentBOName { get; set; }
        
        public abstract bool IsRelatedOnItself { get; }
        
        public abstract bool IsWaitRow { get; }
        
        public abstract object IdWaitRow { get; }
        
        public abstract string MapFrom { get; }
    }
}
