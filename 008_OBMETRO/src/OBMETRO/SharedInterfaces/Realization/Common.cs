/*
 * Holds the data model for replication rules and the helpers used around it: data exchange types
 * contain groups, groups contain business objects, and business objects contain the tables
 * (ObmetroObject) and fields to replicate. XmlSerializer loads the rules. DETCollection.Init then
 * walks down to each Group, parses its comma-separated node list and keeps the groups that apply
 * to the current node. PreSave walks the same path back: it writes node lists into their attribute
 * and merges groups into the full list before saving, and DETCollection.Clone uses that pair for a
 * deep copy through XML. Alongside the model, INI keeps GUI settings in a profile file,
 * ObmetroHistory stores replication events, ObmetroProcess starts the client for a task and
 * reports its exit, and Filials and ContextNode map further XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using System.Data;
using System.IO;
using System.Management;
using System.Text;
using OBMETRO.SharedInterfaces.Specification;
using System.ComponentModel;
using System.ServiceModel.Configuration;

namespace OBMETRO.SharedInterfaces.Realization
{
    #region INI
    
    /// <summary>
    /// Reads and writes user settings in obmetro_GUI.ini under the roaming application data folder,
    /// through the Win32 private profile API.
    /// </summary>
    public static class INI
    {
        /// <summary>
        /// Writes one key into the profile file; the file is created by the static constructor or
        /// by IniWriteValue before this is called.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key,
                                                             string val, string filePath);

        /// <summary>
        /// Copies the value of a key into retVal, up to size-1 characters plus a terminator, and
        /// falls back to def when the key or section is missing.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
                                                          string key, string def,
                                                          System.Text.StringBuilder retVal,
                                                          int size, string filePath);

        /// <summary>
        /// Full path of the settings file, fixed once by the static constructor and shared by both
        /// methods.
        /// </summary>
        private static readonly string path;

        /// <summary>
        /// Runs once before first use of the class, so the folder and an empty settings file exist
        /// before any read.
        /// </summary>
        static INI()
        {
            // The folder is resolved under the current user's roaming application data.
            path =
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    @"Contoso Works\Replication");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // From here on path names the file itself, not the folder.
            path = Path.Combine(path, "obmetro_GUI.ini");
            if (!File.Exists(path))
            {
                // File.Create returns an open stream; disposing it at once leaves a closed, empty
                // file for the profile API to use.
                using (File.Create(path))
                {
                }
            }
        }

        /// <summary>
        /// Checks again for the folder and file, because either may have been deleted after the
        /// static constructor ran; the profile API then writes into the file that exists.
        /// </summary>
        public static void IniWriteValue(string Section, string Key, string Value)
        {
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            if (!File.Exists(path))
            {
                using (File.Create(path))
                {
                }
            }
            WritePrivateProfileString(Section, Key, Value, path);
        }

        /// <summary>
        /// Returns an empty string when the key is missing, because "" is the default passed to the
        /// API.
        /// </summary>
        public static string IniReadValue(string Section, string Key)
        {
            // 255 characters is both the buffer size and the size limit passed on, so at most 254
            // characters of a value are returned.
            var stB = new System.Text.StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", stB, 255, path);
            return stB.ToString();
        }
    }
    #endregion

    #region ObmetroHistory

    /// <summary>
    /// Typed list of history events; items are stored as object in the ArrayList base and cast back
    /// by the indexer.
    /// </summary>
    [Serializable]
    public class ObmetroHistory : ArrayList
    {
        /// <summary>
        /// Hides the ArrayList indexer so callers get ItemObmetroHistory; a non-event item stored
        /// through the base type throws InvalidCastException here.
        /// </summary>
        [XmlArray(ElementName = "ObmetroHistory", IsNullable = true)]
        [XmlArrayItem(ElementName = "Event", Type = typeof (ItemObmetroHistory), IsNullable = false)]
        public new ItemObmetroHistory this[Int32 index]
        {
            get { return (ItemObmetroHistory) base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Builds a new collection that holds the same item references, not copies, for events
        /// whose NodeID matches; an empty result is returned when none match.
        /// </summary>
        public ObmetroHistory GetObmetroHistoryByNodeId(long id)
        {
            var _result = new ObmetroHistory();
            foreach (ItemObmetroHistory Item in this)
            {
                if (Item.NodeID == id)
                {
                    _result.Add(Item);
                }
            }
            return _result;
        }

        /// <summary>
        /// Matches Group with ==, so the comparison is ordinal and case-sensitive; a null argument
        /// matches events whose Group is null.
        /// </summary>
        public ObmetroHistory GetObmetroHistoryByGroup(string Group)
        {
            var _result = new ObmetroHistory();
            foreach (ItemObmetroHistory Item in this)
            {
                if (Item.Group == Group)
                {
                    _result.Add(Item);
                }
            }
            return _result;
        }
    }

    /// <summary>
    /// One replication event, written as XML attributes only; DateTime is kept as a string, so no
    /// date format is applied by this class.
    /// </summary>
    [Serializable]
    public class ItemObmetroHistory
    {
        private string _dateTime;
        private long _nodeId;
        private string _fileName;
        private string _status;
        private string _group;
        private string _exception;
        private string _nodeName;
        private string _versionDB;
        private ObmetroErrorCode _errorCode;

        [XmlAttribute]
        public string Group
        {
            get { return _group; }
            set { _group = value; }
        }

        [XmlAttribute]
        public string DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }

        [XmlAttribute]
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        [XmlAttribute]
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        [XmlAttribute]
        public long NodeID
        {
            get { return _nodeId; }
            set { _nodeId = value; }
        }

        [XmlAttribute]
        public string Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }

        /// <summary>
        /// Marked XmlIgnore, so NodeName is lost after a save and load and has to be filled in
        /// again by the caller.
        /// </summary>
        [XmlIgnore]
        public string NodeName
        {
            get { return _nodeName; }
            set { _nodeName = value; }
        }

        [XmlAttribute]
        public string VersionDB
        {
            get { return _versionDB; }
            set { _versionDB = value; }
        }

        [XmlAttribute]
        public ObmetroErrorCode ErrorCode
        {
            get { return _errorCode; }
            set { _errorCode = value; }
        }
    }
    #endregion

    #region ObmetroObject
    /// <summary>
    /// One replicated table inside a business object, identified by TableName and Action.
    /// </summary>
    [Serializable]
    public class ObmetroObject : IObmetroObject
    {
        /// <summary>
        /// Not serialized, so every loaded object starts out replicated; Group.ObmetroObjects drops
        /// replicated objects that no business object lists any more and keeps the ones set to
        /// false.
        /// </summary>
        private bool _replicated = true;

        [XmlIgnore]
        public DataTable _data;
        private ObmetroObjectAction _action;

        /// <summary>
        /// The field list is serialized through this public field under the NotReplicatedFields
        /// element, while the Fields property is ignored by XML. The field is not initialized here,
        /// so it must be assigned before AddField or AddRangeFields is called.
        /// </summary>
        [XmlArray(ElementName = "NotReplicatedFields", IsNullable = false)]
        [XmlArrayItem(ElementName = "Field", Type = typeof (ObmetroField), IsNullable = false)]
        public List<ObmetroField> _fields;

        private string _name;
        private string _tableName;

        [XmlAttribute]
        public ObmetroObjectAction Action
        {
            get { return _action; }
            set { _action = value; }
        }

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlIgnore]
        public List<ObmetroField> Fields
        {
            get { return _fields; }
            set { _fields = value; }
        }

        /// <summary>
        /// Adds only fields whose FieldName is not already present, compared without case. Because
        /// each add lands in _fields before the next check, duplicates inside fieldsList itself are
        /// skipped too: adding "Id" and "ID" keeps only "Id".
        /// </summary>
        public void AddRangeFields(List<ObmetroField> fieldsList)
        {
            foreach (var item in fieldsList)
            {
                if (!ExistFildByName(item.FieldName))
                {
                    _fields.Add(item);
                }
            }
        }

        public void AddField(ObmetroField obmetroField)
        {
            if (!ExistFildByName(obmetroField.FieldName))
            {
                _fields.Add(obmetroField);
            }
        }

        /// <summary>
        /// Case-insensitive match on FieldName; a null filedName throws NullReferenceException.
        /// </summary>
        public bool ExistFildByName(string filedName)
        {
            return _fields.Any(field => filedName.Equals(field.FieldName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Every item must be an ObmetroField, or the cast in the foreach throws InvalidCastException.
        /// </summary>
        public void AddRangeFields(ArrayList fieldsList)
        {
            foreach (ObmetroField item in fieldsList)
            {
                if (!ExistFildByName(item.FieldName))
                {
                    _fields.Add(item);
                }
            }
        }

        [XmlAttribute]
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        [XmlIgnore]
        public bool Replicated
        {
            get { return _replicated; }
            set { _replicated = value; }
        }

        /// <summary>
        /// Shows the name in brackets, for example Name "Orders" gives "[Orders]".
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}]", Name);
        }
    }
    #endregion

    #region ObmetroField
    /// <summary>
    /// A field given by its column name (FieldName) and a Name; the two are separate attributes.
    /// </summary>
    [Serializable]
    public class ObmetroField : IObmetroField, ICloneable
    {
        private string _fieldName;
        private string _name;

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute]
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone gives a shallow copy; since both fields are strings, the copy shares
        /// nothing that can change.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
    #endregion

    #region SyncDistributor
    /// <summary>
    /// Plain holder for a node id and its name, with no XML attributes of its own.
    /// </summary>
    public class SyncDistributor
    {
        private long _nodeID;
        private string _name;

        public SyncDistributor(long nodeID, string name)
        {
            _nodeID = nodeID;
            _name = name;
        }

        public long NodeID { get { return _nodeID; } set { _nodeID = value; }}
        public string Name { get { return _name; } set { _name = value; }}
    }

    #endregion

    #region SyncSettings
    public class SyncSettings
    {
        public string SettingName { get; set; }
    }
    #endregion

    #region Fields
    /// <summary>
    /// Typed ArrayList of fields; the new indexer casts each item and throws InvalidCastException
    /// for anything else.
    /// </summary>
    [Serializable]
    public class Fields : ArrayList
    {
        public new ObmetroField this[int index]
        {
            get { return (ObmetroField) base[index]; }
            set { base[index] = value; }
        }
    }
    #endregion
    #region Groups

    /// <summary>
    /// Typed ArrayList of groups, used for both the full and the filtered group lists in Groups.
    /// </summary>
    [Serializable]
    public class GroupCollection : ArrayList
    {
        public new Group this[int index]
        {
            get { return (Group) base[index]; }
            set { base[index] = value; }
        }
    }

    /// <summary>
    /// Group settings of one data exchange type. _groupsFull is what is stored in XML; _groups is
    /// rebuilt by Init and holds only the groups that apply to the current node.
    /// </summary>
    [Serializable]
    public class Groups
    {
        /// <summary>
        /// XmlIgnore, so this list exists only after Init and stays null on a freshly loaded
        /// object.
        /// </summary>
        [XmlIgnore]
        public GroupCollection _groups;

        [XmlArray(ElementName = "Groups", IsNullable = true)]
        [XmlArrayItem(ElementName = "Group", Type = typeof (Group), IsNullable = false)]
        public GroupCollection _groupsFull;

        [XmlArray(ElementName = "LocalObjects", IsNullable = true)]
        [XmlArrayItem(ElementName = "LocalObject", Type = typeof (NotObmetroTable), IsNullable = false)]
        public NotObmetroTables _localObjects;

        [XmlAttribute] public string DefaultGroup;

        /// <summary>
        /// ищет группу среди актуальных
        /// </summary>
        public Group FindGroup(string groupName)
        {
            if (_groups != null)
            {
                return _groups.Cast<Group>().FirstOrDefault(group => group.Name.Equals(groupName, StringComparison.OrdinalIgnoreCase));
            }
            return null;
        }

        /// <summary>
        /// ищет группу среди всех
        /// </summary>
        public Group FindGroupFull(string groupName)
        {
            if (_groupsFull != null)
            {
                return _groupsFull.Cast<Group>().FirstOrDefault(group => group.Name.Equals(groupName, StringComparison.OrdinalIgnoreCase));
            }
            return null;
        }


        /// <summary>
        /// Makes a new filtered list each time and parses every group's node list. A central node
        /// (isCo true) takes all groups; any other node takes groups that list its number or list
        /// no nodes. For example, with nodeNum 5, a group with Nodes "3,5" and a group with no
        /// Nodes are kept, and a group with "3" is left out.
        /// </summary>
        public void Init(long nodeNum, bool isCo)
        {
            _groups = new GroupCollection();
            if (_groupsFull != null)
            {
                foreach (Group group in _groupsFull)
                {
                    // Group.Init appends to Nodes without clearing it, so a second call to Init on
                    // the same groups repeats entries.
                    group.Init();
                    if (isCo || group.Nodes.Contains(nodeNum) || group.Nodes.Count == 0)
                    {
                        _groups.Add(group);
                    }
                }
            }
        }

        /// <summary>
        /// Prepares groups for serialization. Node lists are written back to the attribute, groups
        /// added since Init are appended to the full list, and NotObmetroObjects is cleared on every
        /// group so it is not saved.
        /// </summary>
        public void PreSave()
        {
            // Does nothing unless Init has run, because _groups is null until then.
            if (_groups != null && _groupsFull != null)
            {
                foreach (Group group in _groups)
                {
                    group.FormNodes();
                    // Contains uses reference equality here, so only group objects that are not
                    // already in the full list are appended.
                    if (! _groupsFull.Contains(group))
                    {
                        _groupsFull.Add(group);
                    }
                }
                foreach (Group group in _groupsFull)
                {
                    group.NotObmetroObjects = null;
                }
            }
        }
    }
    #endregion
    #region DataExchangeType

    /// <summary>
    /// A named data exchange type that owns one Groups object; Init and PreSave pass straight
    /// through to it.
    /// </summary>
    [Serializable]
    public class DataExchangeType
    {
        private Groups _groups;
        private string _name;
        private string _description;
        

        public Groups Groups
        {
            get { return _groups; }
            set { _groups = value; }
        }

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Groups must be set, or this throws NullReferenceException.
        /// </summary>
        public void Init(long NodeNum, bool IsCo)
        {
            Groups.Init(NodeNum, IsCo);
        }

        public void PreSave()
        {
            Groups.PreSave();
        }
    }
    #endregion
    #region BusinessObject

    /// <summary>
    /// Typed ArrayList of business objects with lookups by name and action.
    /// </summary>
    [Serializable]
    public class BusinessObjectCollection : ArrayList
    {
        /// <summary>
        /// Builds a new flat list on every get, in collection order and with duplicates kept, from
        /// the Objects of every business object; a business object with null Objects throws
        /// NullReferenceException.
        /// </summary>
        public ObmetroObjects AllObmetroObjects
        {
            get
            {
                ObmetroObjects _obmetroObjects = new ObmetroObjects();
                foreach (BusinessObject obj in this)
                {
                    foreach (ObmetroObject row in obj.Objects)
                    {
                        _obmetroObjects.Add(row);
                    }
                }
                return _obmetroObjects;
            }
        }

        /// <summary>
        /// Compares Name with ==, so this check is case-sensitive, while GetByName ignores case.
        /// </summary>
        public bool ContainsByName(string Name)
        {
            return this.Cast<BusinessObject>().Any(bo => bo.Name == Name);
        }

        public bool ContainsByNameAndAction(string name, ObmetroObjectAction action)
        {
            return this.Cast<BusinessObject>().Any(bo => bo.Name == name && bo.Action == action);
        }

        /// <summary>
        /// Maps each name, lower-cased, to how many business objects share that exact Name, DET and
        /// Action, and keeps only counts above one. For example, three items named "Doc" with equal
        /// DET and Action give {"doc": 3}. When a later item's lower-cased key is already present,
        /// the inner loop breaks at once with i at 0, so no key is added twice. A null Name throws
        /// NullReferenceException.
        /// </summary>
        public Dictionary<string, int> GetDoublesByNameAndDETAndAction()
        {
            var items = new Dictionary<String, int>();
            int i;
            foreach (BusinessObject bo in this)
            {
                i = 0;
                foreach (BusinessObject bo2 in this)
                {
                    if (items.ContainsKey(bo.Name.ToLower())) break;
                    if (bo.Name == bo2.Name && bo.DET == bo2.DET && bo.Action == bo2.Action)
                    {
                        i++;
                    }
                }
                if (i > 1) items.Add(bo.Name.ToLower(), i);
            }
            return items;
        }

        /// <summary>
        /// First match ignoring case, or null; a business object with a null Name throws
        /// NullReferenceException.
        /// </summary>
        public BusinessObject GetByName(string name)
        {
            return this.Cast<BusinessObject>().FirstOrDefault(bo => bo.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public new BusinessObject this[int index]
        {
            get { return (BusinessObject) base[index]; }
            set { base[index] = value; }
        }
    }

    /// <summary>
    /// A named group of tables handled as one unit, with an action, a DET value and optional base
    /// object references.
    /// </summary>
    [Serializable]
    public class BusinessObject : ICloneable
    {
        private ObmetroObjectAction _action;
        private string _name;
        private ObmetroObjects _objects;
        private string _description;
        private BusinessObjectDET _detBO;
        private string _mainTableName;

        [XmlAttribute]
        public ObmetroObjectAction Action
        {
            get { return _action; }
            set { _action = value; }
        }

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [XmlAttribute]
        public BusinessObjectDET DET
        {
            get { return _detBO; }
            set { _detBO = value; }
        }

        [XmlArray(ElementName = "ObmetroObjects", IsNullable = true)]
        public ObmetroObjects Objects
        {
            get { return _objects; }
            set { _objects = value; }
        }

        [XmlAttribute]
        public string MainTableName
        {
            // With no explicit value, the table of the first ObmetroObject is used. The serializer
            // reads this getter, so the fallback is written to XML as well.
            get { return !string.IsNullOrEmpty(_mainTableName) ? _mainTableName : (Objects != null && Objects.Count > 0) ? Objects[0].TableName : string.Empty; }
            set { _mainTableName = value; }
        }

        /// <summary>
        /// Kept as the raw attribute text so that a missing attribute stays null and is not turned
        /// into false.
        /// </summary>
        [XmlAttribute("IgnoreError")]
        public string IgnoreErrorAsString { get; set; }

        [XmlIgnore]
        public bool IgnoreError
        {
            // True only for "true" in any case; null, empty or any other text counts as false.
            get { return !string.IsNullOrEmpty(IgnoreErrorAsString) && IgnoreErrorAsString.Equals("true", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Caches the entity type text once it is not empty.
        /// </summary>
        private string _entityType = "";

        [XmlIgnore]
        public string EntityType
        {
            // Derives a display category from the main table name prefix: "dh", "dr" or
            // "docjournal" give documents, "rg" gives registers and "ref" gives references. The
            // prefix checks are case-sensitive; only docjournal is compared in lower case. When no
            // prefix matches, the value stays empty and is worked out again on the next get.
            get
            {
                if(string.IsNullOrEmpty(_entityType))
                {
                    string tn = _mainTableName;
                    if( string.IsNullOrEmpty(tn) )
                    {
                        // Falls back to the first object's table; a null or empty Objects list is
                        // caught, and an empty name is used instead.
                        try { tn = _objects[0].TableName; } catch { }
                    }
                    tn = tn ?? "";
                    if (tn.IndexOf("dh") == 0 || tn.IndexOf("dr") == 0 || tn.ToLower() == "docjournal")
                    {
                        _entityType = ResourcesManager.Instance().GetMember("AddBOForm", "AllDocs", true);
                    }
                    else if (tn.IndexOf("rg") == 0)
                    {
                        _entityType = ResourcesManager.Instance().GetMember("AddBOForm", "AllRegisters", true);
                    }
                    else if(tn.IndexOf("ref") == 0)
                    {
                        _entityType = ResourcesManager.Instance().GetMember("AddBOForm", "AllRefs", true);
                    }
                }
                return _entityType;
            }
        }

        [XmlArray(ElementName = "BaseObjects", IsNullable = true)]
        public BaseObjects BaseObjs { get; set; }

        public override string ToString()
        {
            return string.Format("[{0}]", Name);
        }

        #region ICloneable Members

        /// <summary>
        /// Shallow copy: the clone shares the same Objects and BaseObjs collections with the
        /// original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
    #endregion
    #region ObmetroObjects

    /// <summary>
    /// Typed ArrayList of ObmetroObject, looked up by table name without case.
    /// </summary>
    [Serializable]
    public class ObmetroObjects : ArrayList, IObmetroObjects
    {
        /// <summary>
        /// Typed Add so that callers with an ObmetroObject get this overload; it returns the index
        /// from ArrayList.Add.
        /// </summary>
        public int Add(ObmetroObject obj)
        {
            return base.Add(obj);
        }

        [XmlArray(ElementName = "ObmetroObjects", IsNullable = true), XmlArrayItem(ElementName = "ObmetroObject", Type = typeof (ObmetroObject), IsNullable = false)]
        public new ObmetroObject this[int index]
        {
            get { return (ObmetroObject) base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// An item whose TableName is null throws NullReferenceException during the scan.
        /// </summary>
        public virtual bool ContainsObject(string tableName)
        {
            return this.Cast<ObmetroObject>().Any(obmetroObj => obmetroObj.TableName.Equals(tableName, StringComparison.OrdinalIgnoreCase));
        }

        public virtual ObmetroObject FindObject(string tableName)
        {
            return this.Cast<ObmetroObject>().FirstOrDefault(obmetroObj => obmetroObj.TableName.Equals(tableName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the first item whose table and action both match, or null; the same table can
        /// occur with different actions.
        /// </summary>
        public virtual ObmetroObject FindObject(string tableName, ObmetroObjectAction action)
        {
            return this.Cast<ObmetroObject>().FirstOrDefault(obmetroObj => obmetroObj.TableName.Equals(tableName, StringComparison.OrdinalIgnoreCase) &&
                                                                   obmetroObj.Action == action);
        }
    }
    #endregion
    #region Group

    /// <summary>
    /// One replication group: its business objects, scripts run before and after, priority, and the
    /// nodes it applies to.
    /// </summary>
    [Serializable]
    public class Group : IGroup
    {
        private string _name;
        private string _description;
        private bool _isDeliver;
        private bool _ignoreHachRefs;
        protected BusinessObjectCollection _obmetroBusinessObjects;
        /// <summary>
        /// Cache returned by ObmetroObjects; it keeps its entries between calls, so object identity
        /// stays stable for callers.
        /// </summary>
        private ObmetroObjects _obmetroObjects = new ObmetroObjects();

        /// <summary>
        /// Serialized through this public field; Groups.PreSave sets it to null on every group
        /// before saving, so it is not written then.
        /// </summary>
        [XmlArray(ElementName = "NotObmetroObjects", IsNullable = true)]
        [XmlArrayItem(ElementName = "NotObmetroObject", Type = typeof(ObmetroObject), IsNullable = false)]
        public ObmetroObjects _notObmetroObjects;

        /// <summary>
        /// Default priority when the attribute is missing.
        /// </summary>
        private int _priority = 999;
        private string _scriptAfter = string.Empty;
        private string _scriptBefore = string.Empty;

        /// <summary>
        /// Comma-separated node ids as stored in XML; Init parses them into Nodes and FormNodes
        /// writes them back.
        /// </summary>
        [XmlAttribute("Nodes")] public string _nodes;

        private bool _abortIfError = true;

        /// <summary>
        /// Parsed form of _nodes. An empty list means the group applies to every node (see
        /// Groups.Init).
        /// </summary>
        [XmlIgnore] public List<long> Nodes = new List<long>();

        [XmlIgnore]
        public IObmetroObjects ObmetroObjects
        {
            // Keeps the cache in step with the business objects. First it adds every table object
            // not yet cached; then it removes cached objects that are Replicated but no longer
            // listed by any business object. Objects with Replicated false stay even when no
            // business object lists them. Both checks use reference equality. BusinessObjects must
            // not be null.
            get
            {
                ObmetroObjects _obmetroObj = _obmetroBusinessObjects.AllObmetroObjects;
                foreach (ObmetroObject row in _obmetroObj)
                {
                    if (!_obmetroObjects.Contains(row))
                    {
                        _obmetroObjects.Add(row);
                    }
                }
                for (int i=0; i < _obmetroObjects.Count;i++ )
                {
                    if(_obmetroObjects[i].Replicated && !_obmetroObj.Contains(_obmetroObjects[i]))
                    {
                        _obmetroObjects.Remove(_obmetroObjects[i]);
                        // Steps back after a removal so that the item moved into slot i is checked
                        // too.
                        i--;
                    }
                }
                return _obmetroObjects;
            }
        }

        [XmlArray(ElementName = "BusinessObjects", IsNullable = true)]
        [XmlArrayItem(ElementName = "BusinessObject", Type = typeof(BusinessObject), IsNullable = false)]
        public BusinessObjectCollection BusinessObjects
        {
            get { return _obmetroBusinessObjects; }
            set { _obmetroBusinessObjects = value; }
        }
        [XmlIgnore]
        public IObmetroObjects NotObmetroObjects
        {
            get { return _notObmetroObjects; }
            // The cast accepts null, but any IObmetroObjects implementation other than
            // ObmetroObjects throws InvalidCastException.
            set { _notObmetroObjects = (ObmetroObjects)value; }
        }

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [XmlAttribute]
        public bool IsDeliver
        {
            get { return _isDeliver; }
            set { _isDeliver = value; }
        }
        [XmlAttribute]
        public int Priority
        {
            get { return _priority; }
            // Values outside the Int16 range, -32768 to 32767, throw OverflowException here.
            set { _priority = Convert.ToInt16(value); }
        }

        [XmlAttribute]
        public string ScriptAfter
        {
            get { return _scriptAfter; }
            // Null becomes an empty string, so readers never get null.
            set { _scriptAfter = value ?? string.Empty; }
        }

        [XmlAttribute]
        public bool IgnoreHashRefs
        {
            get { return _ignoreHachRefs; }
            set { _ignoreHachRefs = value; }
        }

        [XmlAttribute]
        public string ScriptBefore
        {
            get { return _scriptBefore; }
            set { _scriptBefore = value ?? string.Empty; }
        }

        [XmlAttribute]
        public bool AbortIfError
        {
            get { return _abortIfError; }
            set { _abortIfError = value; }
        }

        /// <summary>
        /// Checks only the first business object: true when its main table is DocJournal or
        /// jrnVisits, compared without case.
        /// </summary>
        public bool NeedDateInterval
        {
            get
            {
                if(BusinessObjects != null && BusinessObjects.Count > 0 
                    && !string.IsNullOrEmpty(BusinessObjects[0].MainTableName))
                {
                    if(BusinessObjects[0].MainTableName.Equals("DocJournal", StringComparison.OrdinalIgnoreCase) 
                        || BusinessObjects[0].MainTableName.Equals("jrnVisits", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }

        }

        private string _delta;

        [XmlAttribute]
        public string Delta
        {
            get { return _delta; }
            set { _delta = value; }
        }

        /// <summary>
        /// Leaves Nodes untouched for a null or blank attribute. Otherwise it splits on commas and
        /// parses each piece, for example "3,7" adds 3 and 7. long.TryParse allows spaces around a
        /// number, so "3, 7" works too. An empty or non-numeric piece, as in "3,,7", throws an
        /// exception whose message contains the group name.
        /// </summary>
        public void Init()
        {
            if (_nodes == null || _nodes.Trim() == string.Empty)
            {
                return;
            }
            string[] nodes = _nodes.Split(',');
            foreach (string node in nodes)
            {
                long nn = -1;
                if (long.TryParse(node, out nn))
                {
                    Nodes.Add(nn);
                }
                else
                {
                    throw new Exception(string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces", "NodesAttributeGroup", true), _name));
                }
            }
        }

        /// <summary>
        /// Reverse of Init: Nodes [3, 7] become "3,7", and an empty list becomes "", which Init
        /// then treats as no nodes.
        /// </summary>
        public void FormNodes()
        {
            _nodes = "";
            // Despite its name, the flag turns true after the first node is written, so a comma
            // goes before each later node only.
            bool isFirst = false;
            foreach (long node in Nodes)
            {
                if (!isFirst)
                {
                    isFirst = true;
                }
                else
                {
                    _nodes += ",";
                }
                _nodes += node.ToString();
            }
        }

        /// <summary>
        /// Goes through the ObmetroObjects getter, so each call also refreshes the cached object
        /// list.
        /// </summary>
        public bool ContainsTable(string tableName)
        {
            return ObmetroObjects.Cast<ObmetroObject>().Any(o => o.TableName.Equals(tableName, StringComparison.OrdinalIgnoreCase));
        }
    }
    #endregion

    #region NotObmetroTables

    /// <summary>
    /// Typed list of local tables that are kept out of replication.
    /// </summary>
    [Serializable]
    public class NotObmetroTables : ArrayList
    {
        [XmlArray(ElementName = "NotObmetroTables", IsNullable = true), XmlArrayItem(ElementName = "NotObmetroTable", Type = typeof (NotObmetroTable), IsNullable = false)]
        public new NotObmetroTable this[int index]
        {
            get { return (NotObmetroTable) base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Exact, case-sensitive match on Name, unlike the other table lookups here, which ignore
        /// case.
        /// </summary>
        public bool ContainsObject(string tableName)
        {
            return this.Cast<NotObmetroTable>().Any(notObmetroTbl => notObmetroTbl.Name == tableName);
        }
    }

    [Serializable]
    public class NotObmetroTable : INotObmetroTable
    {
        private string _name;
        private string _description;

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
    #endregion
    #region DETCollection

    /// <summary>
    /// Root collection of data exchange types; it remembers the node settings from Init so that
    /// Clone can initialize its copy the same way.
    /// </summary>
    [Serializable]
    public class DETCollection : ArrayList
    {
        /// <summary>
        /// Private fields are never written by XmlSerializer, so these values live only in memory.
        /// </summary>
        [XmlIgnore] private long _nodeNum;
        [XmlIgnore] private bool _isCO;
        /// <summary>
        /// One serializer shared by all instances, built on the first Clone with the root element
        /// ReplicationRules.
        /// </summary>
        [XmlIgnore] private static XmlSerializer _rulesSerializer;

        public new DataExchangeType this[int index]
        {
            get { return (DataExchangeType) base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Compares names by lower-casing both; a null name argument or a type with a null Name
        /// throws NullReferenceException.
        /// </summary>
        public DataExchangeType GetDETbyName(string name)
        {
            foreach (DataExchangeType det in this)
            {
                if (det.Name.ToLower() == name.ToLower())
                {
                    return det;
                }
            }
            return null;
        }

        /// <summary>
        /// Stores the node number and central flag after the types are initialized, for use by
        /// Clone.
        /// </summary>
        public void Init(long nodeNum, bool isCo)
        {
            foreach (DataExchangeType det in this)
            {
                det.Init(nodeNum, isCo);
            }
            _nodeNum = nodeNum;
            _isCO = isCo;
        }

        public void PreSave()
        {
            foreach (DataExchangeType det in this)
            {
                det.PreSave();
            }
        }

        /// <summary>
        /// Deep copy made by serializing to memory and reading it back, so the copy shares no
        /// objects with this collection. Anything marked XmlIgnore is rebuilt by Init on the copy,
        /// using the node settings saved by the last Init here. The 153600 bytes are only the
        /// starting capacity; the stream grows as needed.
        /// </summary>
        public DETCollection Clone()
        {
            var stream = new MemoryStream(153600);
            if (_rulesSerializer == null)
            {
                var rxSerializer = new XmlRootAttribute("ReplicationRules");
                _rulesSerializer = new XmlSerializer(typeof(DETCollection), rxSerializer);
            }
            // PreSave must run first so that node lists and newly added groups reach the XML. It
            // also clears NotObmetroObjects on this collection, not only on the copy.
            PreSave();
            _rulesSerializer.Serialize(stream, this);
            stream.Seek(0, SeekOrigin.Begin);
            var result = (DETCollection) _rulesSerializer.Deserialize(stream);
            // Rebuilds the filtered group lists and node lists of the copy, which XML does not
            // carry.
            result.Init(_nodeNum, _isCO);
            stream.Close();
            return result;
        }
    }
    #endregion
    #region BaseObjects

    /// <summary>
    /// Typed list of references to other objects by name, serialized under BaseObjects on a
    /// business object.
    /// </summary>
    [Serializable]
    public class BaseObjects : ArrayList
    {
        public new ObjectReference this[int index]
        {
            get { return (ObjectReference) base[index]; }
            set { base[index] = value; }
        }
    }

    [Serializable]
    public class ObjectReference
    {
        [XmlAttribute]
        public string Name {get; set;}
    }
    #endregion

    /// <summary>
    /// A Process that carries the task it runs and raises ProcessExited with that task when the
    /// process ends.
    /// </summary>
    public class ObmetroProcess : Process
    {
        /// <summary>
        /// Set to zero and to the current time in the task constructor and not read inside this
        /// class.
        /// </summary>
        public System.TimeSpan lastCpuUsage;
        public DateTime lastCpuUsageStamp;
        public Task task;

        private ObmetroEventHandler onProcessExited;

        public bool Started = false;
        /// <summary>
        /// Hooks Exited, but only the task constructor turns on EnableRaisingEvents, without which
        /// Process never raises Exited.
        /// </summary>
        public ObmetroProcess()
        {
            this.Exited += processManagerCapture;
        }

        /// <summary>
        /// Sets up a run of the client for one task. The task's MTVersion is filled from mtVersion
        /// only when the task has none, before the task is turned into the command line with
        /// routeId.
        /// </summary>
        public ObmetroProcess(Task task_, string routeId, ulong session, Version mtVersion):this()
        {
            // The client beside the running program, as Windows finds it; Mono looks a bare name
            // up only on the PATH.
            StartInfo.FileName = ObmetroHelper.GetConfigPath("obmetro_Client.exe");
            StartInfo.UseShellExecute = false;
            StartInfo.CreateNoWindow = false;
            // Standard error goes to a pipe that callers read through StandardError.
            StartInfo.RedirectStandardError = true;
            this.EnableRaisingEvents = true;
            this.lastCpuUsage = new TimeSpan(0);
            this.lastCpuUsageStamp = DateTime.Now;
            if (task_.MTVersion == null && mtVersion != null) task_.MTVersion = mtVersion;
            StartInfo.Arguments = task_.ToString(routeId);
            // EnvironmentVariables.Add throws ArgumentException when the variable already exists
            // in the inherited environment.
            StartInfo.EnvironmentVariables.Add("obmetro_Sheduler", "obmetro_Sheduler");
            this.task = task_;
        }

        /// <summary>
        /// Custom accessors keep the handlers in the private delegate that OnProcessExited invokes.
        /// </summary>
        public event ObmetroEventHandler ProcessExited
        {
            add
            {
                this.onProcessExited += value;
            }
            remove
            {
                this.onProcessExited -= value;
            }
        }

        /// <summary>
        /// Passes this process and its task to every handler; with no handlers it does nothing.
        /// </summary>
        public void OnProcessExited()
        {
            if (this.onProcessExited != null)
            {
                this.onProcessExited(this, this.task);
            }
        }

        /// <summary>
        /// Runs on a thread pool thread when the process exits, so ProcessExited handlers run there
        /// as well.
        /// </summary>
        private void processManagerCapture(object o, EventArgs e)
        {
            OnProcessExited();
        }

        /// <summary>
        /// Hides Process.Start, so Started is set only when the call goes through an ObmetroProcess
        /// reference. Started becomes true even when base.Start returns false, and stays false when
        /// base.Start throws.
        /// </summary>
        public new bool Start()
        {
            bool b = base.Start();
            this.Started = true;
            return b;
        }
    }

    /// <summary>
    /// List of branches read from an XML document whose root element is Filials.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Filials")]
    public class Filials : List<Filial>
    {
        /// <summary>
        /// Linear search that returns the first branch with that id, or null.
        /// </summary>
        public Filial GetFilialById(long id)
        {
            foreach (Filial filial in this)
            {
                if (filial.id == id) 
                {
                    return filial;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One branch: the id is an attribute and each task is its own Tasks element.
    /// </summary>
    [Serializable]
    public class Filial
    {
        [XmlAttribute(AttributeName = "Id")]
        public long id;

        [XmlElement(ElementName = "Tasks")]
        public Task[] tasks;
    }

    /// <summary>
    /// Node id kept as element text, with the settings name as an attribute.
    /// </summary>
    [Serializable]
    public class ContextNode
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "settingsId")]
        public string settingsName;

        [System.Xml.Serialization.XmlText]
        public string ContextNodeID;

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer to create instances while reading.
        /// </summary>
        public ContextNode() { }

        /// <summary>
        /// Trims and lower-cases the id so that ids differing in case or surrounding spaces end up
        /// equal; a null contextNodeID throws NullReferenceException.
        /// </summary>
        public ContextNode(string contextNodeID, string settingsName)
        {
            ContextNodeID = contextNodeID.Trim().ToLower();
            this.settingsName = settingsName;
        }
    }
}
