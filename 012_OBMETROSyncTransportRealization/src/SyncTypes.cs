namespace OBMETRO.SyncTransport.Realization {
    
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    public class SyncObject : ICloneable {
        
        private string _name;

        private bool _xmlXmlUseConfirm;

        private string _confirmElementName;

        /// <remarks/>
        [XmlElement(ElementName="SyncTable", Type=typeof(SyncTable), IsNullable=false)]
        public SyncTable Table;
        
        
        /// <remarks/>
        [XmlElement]
        public XmlNode DefaultData;
        
        /// <remarks/>
        [XmlArrayItem(ElementName="Attribute", Type=typeof(SyncObjectAttribute), IsNullable=false)]
        [XmlArray(ElementName = "Attributes", IsNullable = true)]
        public SyncObjectAttributes Attributes;

        private string _description;

        [XmlAttribute]
        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        [XmlAttribute]
        public string Description {
            get {
                return _description;
            }
            set {
                _description = value;
            }
        }

        [XmlAttribute]
        public bool XmlUseConfirm {
            get {
                return _xmlXmlUseConfirm;
            }
            set {
                _xmlXmlUseConfirm = value;
            }
        }

        [XmlAttribute]
        public string XmlConfirmElementName {
            get {
                if (_confirmElementName != null)
                    return _confirmElementName;
                // With no explicit confirm element name, the table's XML name is used; this throws
                // if Table is null.
                return Table.XMLName;
            }
            set {
                _confirmElementName = value;
            }
        }

        /// <summary>
        /// Default element names for the confirm record; both can be overridden through their XML
        /// attributes.
        /// </summary>
        private string _confirmChicagoCodeElementName = "chicagocode";

        private string _confirmOuterCodeElementName = "outercode";

        private string _confirmAdditionalFields = string.Empty;

        [XmlAttribute]
        public string XmlConfirmChicagoCodeElementName {
            get {
                return _confirmChicagoCodeElementName;
            }
            set {
                _confirmChicagoCodeElementName = value;
            }
        }

        [XmlAttribute]
        public string XmlConfirmOuterCodeElementName {
            get {
                return _confirmOuterCodeElementName;
            }
            set {
                _confirmOuterCodeElementName = value;
            }
        }

        [XmlAttribute]
        public string XmlConfirmAdditionalFields {
            get {
                return _confirmAdditionalFields;
            }
            set {
                _confirmAdditionalFields = value;
            }
        }

        /// <summary>
        /// Создать XML-схему
        /// </summary>
        /// <returns>XML-схема</returns>
        public XmlSchema GetXmlSchema(bool fieldLengths = false) {
            //XMLSchema
            System.Xml.Schema.XmlSchema xmlSchema = new XmlSchema();
            //Element
            XmlSchemaElement xmlSchemaElementRoot = new XmlSchemaElement();
            xmlSchema.Items.Add(xmlSchemaElementRoot);
            xmlSchemaElementRoot.Name = Name;
            //ComplexType
            XmlSchemaComplexType xmlSchemaComplexType = new XmlSchemaComplexType();
            xmlSchemaElementRoot.SchemaType = xmlSchemaComplexType;
            //Choice
            XmlSchemaChoice xmlSchemaChoice = new XmlSchemaChoice();
            xmlSchemaComplexType.Particle = xmlSchemaChoice;

            // разбираем основную таблицу
            getXmlTableSchema(xmlSchemaChoice, this.Table, fieldLengths);
            return xmlSchema;
        }

        /// <summary>
        /// разбор таблицы для XML-схемы
        /// создает рекурсивно все внутренние таблицы
        /// </summary>
        private void getXmlTableSchema(XmlSchemaGroupBase group, SyncTable syncTable, bool fieldLengths) {
            XmlSchemaElement xmlSchemaElementTable = new XmlSchemaElement();
            group.Items.Add(xmlSchemaElementTable);
            xmlSchemaElementTable.Name = syncTable.XMLName;
            // Each table element may repeat, so one exchange file can carry any number of rows of
            // the same table.
            xmlSchemaElementTable.MaxOccursString = "unbounded"; //maxOccurs = "unbounded"
            XmlSchemaComplexType xmlSchemaComplexType = new XmlSchemaComplexType();
            xmlSchemaElementTable.SchemaType = xmlSchemaComplexType;
            XmlSchemaSequence xmlSchemaSequence = new XmlSchemaSequence();
            xmlSchemaComplexType.Particle = xmlSchemaSequence;

            // сначала перечисляем поля
            foreach (SyncTableField field in syncTable.Fields) {
                XmlSchemaElement xmlSchemaElementField = new XmlSchemaElement();
                xmlSchemaSequence.Items.Add(xmlSchemaElementField);

                // A maxLength facet is added only when lengths are requested and the length is
                // positive, so a TXTLength of zero or less leaves the field without a type
                // restriction.
                if (fieldLengths && field.TXTLength > 0) {
                    var restriction = new XmlSchemaSimpleTypeRestriction() {
                        BaseTypeName = new XmlQualifiedName("xs:string"),
                    };
                    restriction.Facets.Add(
                        new XmlSchemaMaxLengthFacet() {
                            Value = field.TXTLength.ToString()
                        });

                    var simpleType = new XmlSchemaSimpleType() { Content = restriction };
                    xmlSchemaElementField.SchemaType = simpleType;
                }

                xmlSchemaElementField.Name = field.XMLName;
                // Every field is optional and appears at most once, so a row may omit any field.
                xmlSchemaElementField.MinOccurs = 0; //minOccurs = "0"
                xmlSchemaElementField.MaxOccurs = 1;//maxOccurs = "1"
                // A null DefaultValue leaves the schema element without a default attribute.
                xmlSchemaElementField.DefaultValue = field.DefaultValue;
            } // конец цикла по полям

            // затем рекурсивно перечисляем внутренние таблицы
            foreach (SyncTable tbl in syncTable.Tables) {
                getXmlTableSchema(xmlSchemaSequence, tbl, fieldLengths);
            }
        }

        /// <summary>
        /// Names are compared case-insensitively, first at the root, then depth-first through
        /// nested tables; the first match in document order wins. A null name or a table with a
        /// null XMLName throws.
        /// </summary>
        public SyncTable GetTableByXMLName(string name) {
            //Если найдена в самом верхнем уровне
            if (Table.XMLName.ToLower() == name.ToLower())
                return Table;
            //Если не найдена в самом верхнем уровне
            else {
                //поиск на верхнем уровне вложенных таблиц
                foreach (SyncTable _table in Table.Tables) {
                    //Если найдено, то возврат результата
                    if (_table.XMLName.ToLower() == name.ToLower()) {
                        return _table;
                    }
                    //Если НЕ найдено, то поиск внутри таблицы
                    else {
                        SyncTable _sync_table = _table.GetTableByXMLName(name);
                        //Если найдено, то возврат результата
                        if (_sync_table != null)
                            return _sync_table;
                    }
                }                
            }
            //Если не найдено, то возврат результата
            return null;
        }

        /// <summary>
        /// Same search by TXT name, case-insensitive and depth-first, returning null when nothing
        /// matches.
        /// </summary>
        public SyncTable GetTableByTXTName(string name) {
            //Если найдена в самом верхнем уровне
            if (Table.TXTName.ToLower() == name.ToLower())
                return Table;
            //Если не найдена в самом верхнем уровне
            else {
                //поиск на верхнем уровне вложенных таблиц
                foreach (SyncTable _table in Table.Tables) {
                    //Если найдено, то возврат результата
                    if (_table.TXTName.ToLower() == name.ToLower()) {
                        // When the TXT-name match has no fields of its own, only its direct
                        // children are checked for the same TXT name; if none matches, the search
                        // still falls through to the recursive lookup below, which can return a
                        // deeper table.
                        if (_table.Fields.Count == 0) {
                            foreach (SyncTable subTable in _table.Tables) {
                                if (subTable.TXTName.ToLower() == name.ToLower())
                                    return subTable;
                            }
                        }
                        else
                            return _table;
                    }
                    //Если НЕ найдено, то поиск внутри таблицы
                    SyncTable _sync_table = _table.GetTableByTXTName(name);
                    //Если найдено, то возврат результата
                    if (_sync_table != null)
                        return _sync_table;
                }                
            }
            //Если не найдено, то возврат результата
            return null;
        }

        [XmlIgnore]
        public string[] ConfirmAdditionalFields { get { return XmlConfirmAdditionalFields.Split(new char[] { ',', ';' }); } }

        public Object Clone() {
            // Shallow copy: Table, DefaultData and Attributes stay shared with the original
            // object.
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Описывает список таблиц синхронизации
    /// </summary>
    public class SyncTables : List<SyncTable> {
    }

    /// <summary>
    /// Описывает таблицу для синхронизации
    /// </summary>
    /// <remarks/>
    [System.SerializableAttribute()]
    public class SyncTable {

        private string _xmlName;

        private string _txtName;

        /// <remarks/>
        [XmlArrayItem(ElementName="Field", Type=typeof(SyncTableField), IsNullable=false)]
        [XmlArray(ElementName = "Fields", IsNullable = false)]
        public SyncTableFields Fields;
        
        /// <remarks/>
        [XmlArrayItem(ElementName="SyncTable", Type=typeof(SyncTable), IsNullable=false)]
        [XmlArray(ElementName = "SyncTables", IsNullable = false)]
        public SyncTables Tables;

        private string _description;

        [XmlAttribute]
        public string XMLName {
            get {
                return _xmlName;
            }
            set {
                _xmlName = value;
            }
        }

        [XmlAttribute]
        public string TXTName {
            get {
                return _txtName;
            }
            set {
                _txtName = value;
            }
        }

        [XmlAttribute]
        public string Description {
            get {
                return _description;
            }
            set {
                _description = value;
            }
        }

        /// <summary>
        /// Поиск SyncTable по имени тэга XML 
        /// </summary>
        /// <param name="name">имя тэга XML</param>
        /// <returns>SyncTable или null</returns>
        internal SyncTable GetTableByXMLName(string name) {
            //Поиск на текущем уровне вложенных таблиц
            foreach (SyncTable _table in Tables) {
                //Если найдено, то возврат результата
                if (_table.XMLName.ToLower() == name.ToLower()) {
                    return _table;
                }
                //Если НЕ найдено, то поиск внутри таблицы
                else {
                    SyncTable _sync_table = _table.GetTableByXMLName(name);
                    //Если найдено, то возврат результата
                    if (_sync_table != null)
                        return _sync_table;
                }
            }
            //Если не найдено, то возврат результата
            return null;
        }

        /// <summary>
        /// Поиск SyncTable по имени таблицы синхронизации
        /// </summary>
        /// <param name="name">имя таблицы синхронизации</param>
        /// <returns>SyncTable или null</returns>
        internal SyncTable GetTableByTXTName(string name) {
            //Поиск на текущем уровне вложенных таблиц
            foreach (SyncTable _table in Tables) {
                //Если найдено, то возврат результата
                if (_table.TXTName.ToLower() == name.ToLower()) {
                    return _table;
                }
                //Если НЕ найдено, то поиск внутри таблицы
                else {
                    SyncTable _sync_table = _table.GetTableByTXTName(name);
                    //Если найдено, то возврат результата
                    if (_sync_table != null)
                        return _sync_table;
                }
            }
            //Если не найдено, то возврат результата
            return null;
        }

        /// <summary>
        /// Поиск SyncTableField по имени тэга XML 
        /// </summary>
        /// <param name="name">имя тэга XML</param>
        /// <returns>SyncTableField или null</returns>
        internal SyncTableField GetFieldByXMLName(string name) {
            // The first field whose XML name matches case-insensitively is returned.
            foreach (SyncTableField field in Fields) {
                if (field.XMLName.ToLower() == name.ToLower()) {
                    return field;
                }
            }
            return null;
        }

        /// <summary>
        /// Поиск SyncTableField по имени поля файла обмена 
        /// </summary>
        /// <param name="name">имя поля</param>
        /// <returns>SyncTableField или null</returns>
        internal SyncTableField GetFieldByTXTName(string name) {
            foreach (SyncTableField field in Fields) {
                if (field.TXTName.ToLower() == name.ToLower()) {
                    return field;
                }
            }
            return null;
        }

        /// <summary>
        /// возвращает имя XML поля по имени поля в файле обмена 
        /// </summary>
        /// <param name="txtName">имя поля в файле обмена </param>
        /// <returns>имя XML поля или string.Empty</returns>
        internal string GetXMLFieldNameByTXTName(string txtName) {
            // Unlike the other lookups, this comparison is case-sensitive, and string.Empty rather
            // than null means not found.
            foreach (SyncTableField field in Fields) {
                if (field.TXTName == txtName) {
                    return field.XMLName;
                }
            }
            return string.Empty;
        }

        public bool ContainsTXTField(string name) {
            foreach (SyncTableField field in Fields) {
                if (field.TXTName.ToLower() == name.ToLower())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True when any field has at least one value mapping; throws if a field's MapValues is
        /// null.
        /// </summary>
        internal bool ContainsMapValues {
            get {
                foreach (SyncTableField field in Fields) {
                    if (field.MapValues.Count > 0)
                        return true;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Список полей синхронизации
    /// </summary>
    public class SyncTableFields : List<SyncTableField> {
    }

    /// <summary>
    /// Описывает поле синхронизации
    /// </summary>
    /// <remarks/>
    public class SyncTableField {

        private string _fildDataType;

        private string _xmlName;

        private string _txtName;

        private bool _primaryKey;

        private string _defaultValue;

        private string _description;

        [XmlAttribute]
        public string XMLName { get { return _xmlName; } set { _xmlName = value; } }

        [XmlAttribute]
        public string FildDataType { get { return _fildDataType; } set { _fildDataType = value; } }

        [XmlAttribute]
        public string Description { get { return _description; } set { _description = value; } }

        [XmlAttribute]
        public bool PrimaryKey { get { return _primaryKey; } set { _primaryKey = value; } }

        [XmlAttribute]
        public string DefaultValue { get { return _defaultValue; } set { _defaultValue = value; } }

        [XmlAttribute]
        public string TXTName {
            get {
                return _txtName;
            }
            set {
                _txtName = value;
            }
        }

        /// <summary>
        /// A field without a TXTLength attribute is treated as 15 characters long.
        /// </summary>
        private int _txtLength = 15;
        [XmlAttribute]
        public int TXTLength {
            get {
                return _txtLength;
            }
            set {
                _txtLength = value;
            }
        }

        /// <summary>
        /// -1 marks a scale that is not set.
        /// </summary>
        private int _scale = -1;
        [XmlAttribute]
        public int Scale {
            get {
                return _scale;
            }
            set {
                _scale = value;
            }
        }

        
        public List<MapValue> MapValues;

        /// <summary>
        /// возвращает строку на основания значения на стороне клиента
        /// </summary>
        /// <param name="clientValue">значение на стороне клиента</param>
        /// <returns>значением на стороне чикаго</returns>
        internal string GetChicagoValue(string clientValue) {
            // The first mapping whose client value matches exactly is used; null is returned when
            // none matches, so a mapping to a null value cannot be told apart from a missing one.
            foreach (MapValue map in MapValues) {
                if (map.ClientValue == clientValue) {
                    return map.ChicagoValue;
                }
            }
            return null;
        }

        /// <summary>
        /// возвращает строку на основания значения на стороне Чикаго
        /// </summary>
        /// <param name="chicagoValue">значение на стороне Чикаго</param>
        /// <returns>значением на стороне клиента</returns>
        internal string GetClientValue(string chicagoValue) {
            // Reverse lookup with the same first-match rule; if several client values map to one
            // value, only the first is returned.
            foreach (MapValue map in MapValues) {
                if (map.ChicagoValue == chicagoValue) {
                    return map.ClientValue;
                }
            }
            return null;
        }
        
        /// <summary>
        ///  ругается, нельзя использовать перед метадом ShouldSerartDataRow- method
        /// </summary>
        [XmlAttribute("CheckFieldHasValue")]
        public string CheckFieldHasValueString { get; set; }

        /// <summary>
        /// The attribute is kept as a string; only a case-insensitive "True" enables the check, and
        /// a missing, empty or any other value means false.
        /// </summary>
        [XmlIgnore]
        public bool CheckFieldHasValue {
            get {
                if (string.IsNullOrEmpty(CheckFieldHasValueString))
                    return false;
                
                return CheckFieldHasValueString.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    public class MapValue {

        private string _clientValue;

        private string _chicagoValue;

        /// <remarks/>
        [XmlAttribute]
        public string ClientValue {
            get {
                return _clientValue;
            }
            set {
                _clientValue = value;
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public string ChicagoValue {
            get {
                return _chicagoValue;
            }
            set {
                _chicagoValue = value;
            }
        }
    }
    /// <summary>
    /// Описывает мета-данные к правилам коммерческого обмена версии 1.2.1
    /// Мета-данные дополняют правила коммерческого обмена информацией, необходимой для поддержания обмена
    /// со сторонами, достигнувшими использования версии 1.2.1 не в полном объёме или не в полной мере.
    /// </summary>
    [System.SerializableAttribute()]
    public class SyncProtocolRules_1_2_1_MetaData {

        private System.DateTime _syncProtocolRulesFileEditDateTime;

        public SyncProtocolRules_1_2_1_MetaData() {
        }

        public System.DateTime SyncProtocolRulesFileEditDateTime {
            get {
                return _syncProtocolRulesFileEditDateTime;
            }
            set {
                _syncProtocolRulesFileEditDateTime = value;
            }
        }
    }

    /// <summary>
    /// Атрибуты синхронизации
    /// </summary>
    public class SyncObjectAttributes : List<SyncObjectAttribute>, ICloneable {

        /// <summary>
        /// Клонирование
        /// </summary>
        public Object Clone() {
            // Each attribute is copied into a new object, so changes to the clone's items don't
            // affect the original.
            SyncObjectAttributes result = new SyncObjectAttributes();
            foreach (SyncObjectAttribute attrib in this) {
                result.Add(new SyncObjectAttribute() {
                    DefValue = attrib.DefValue,
                    Name = attrib.Name
                });
            }
            return result;
        }

        public Dictionary<string, string> ToDictionary() {
            var d = new Dictionary<string, string>();
            foreach (SyncObjectAttribute attrib in this) {
                // On duplicate names the first attribute's DefValue is kept and later ones are
                // ignored; a null Name throws.
                if (!d.ContainsKey(attrib.Name)) {
                    d.Add(attrib.Name, attrib.DefValue);
                }
            }
            return d;
        }
    }
    /// <summary>
    /// Атрибут синхронизации
    /// </summary>
    public class SyncObjectAttribute {

        [XmlAttribute]
        public string Name {
            get;
            set;
        }

        [XmlAttribute]
        public string DefValue {
            get;
            set;
        }
    }
}
