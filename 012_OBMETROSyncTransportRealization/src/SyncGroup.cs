/*
 * Holds the XML-serialized configuration of one sync group: a name, a rewrite flag and its sync
 * objects. It also builds an XmlSchema for the XML a group produces and caches it. The root
 * element is named after the group and holds an xs:all of optional single elements, one per
 * object. Each of those elements contains a choice over the object's table tree, which
 * getXmlTableSchema builds recursively.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace OBMETRO.SyncTransport.Realization
{
    public class SyncGroup
    {
        private string _name;
        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        
        /// <summary>
        /// Serialized as a SyncObjects element with one SyncObject child per entry; null entries
        /// are not permitted.
        /// </summary>
        [XmlArray("SyncObjects", IsNullable=false)]
        [XmlArrayItem("SyncObject", typeof(SyncObject), IsNullable=false)]
        public SyncObjects Objects;

        /// <summary>
        /// Backing field for ReWrite, which the writers' Init methods read to decide whether to
        /// produce a timestamped output.
        /// </summary>
        private bool _rewrite;
        [XmlAttribute]
        public bool ReWrite
        {
            get { return _rewrite; }
            set { _rewrite = value; }
        }

        /// <summary>
        /// Built on the first GetXmlSchema call and reused afterwards, so later changes to Name or
        /// Objects do not reach it.
        /// </summary>
        private XmlSchema _schema;


        public XmlSchema GetXmlSchema()
        {
            if (_schema == null)
            {
                _schema = new XmlSchema();
                XmlSchemaElement element = new XmlSchemaElement();
                _schema.Items.Add(element);

                element.Name = Name;
                XmlSchemaComplexType complexType = new XmlSchemaComplexType();
                element.SchemaType = complexType;
                XmlSchemaAll childElements = new XmlSchemaAll();
                complexType.Particle = childElements;
                foreach (SyncObject syncObject in Objects)
                {
                    XmlSchemaElement rootElement = new XmlSchemaElement();
                    childElements.Items.Add(rootElement);
                    rootElement.Name = syncObject.Name;
                    // Each object's element is optional and appears at most once under the group
                    // element.
                    rootElement.MinOccurs = 0;
                    rootElement.MaxOccurs = 1;
                    XmlSchemaComplexType rootComplexType = new XmlSchemaComplexType();
                    rootElement.SchemaType = rootComplexType;
                    XmlSchemaChoice choiceElements = new XmlSchemaChoice();
                    rootComplexType.Particle = choiceElements;
                    getXmlTableSchema(choiceElements, syncObject.Table);
                }
            }
            return _schema;
        }

        /// <summary>
        /// Adds one element per table to the given group and recurses into child tables. For
        /// example, a table with fields and no children becomes a repeatable element holding an
        /// xs:all of its field elements.
        /// </summary>
        private void getXmlTableSchema(XmlSchemaGroupBase group, SyncTable syncTable)
        {
            XmlSchemaElement element = new XmlSchemaElement();
            group.Items.Add(element);
            element.Name = syncTable.XMLName;
            element.MinOccurs = 0;
            // A table with fields stands for rows and may repeat; a table without fields is a
            // single optional container.
            if (syncTable.Fields.Count > 0)
                element.MaxOccursString = "unbounded";
            else
                element.MaxOccurs = 1;
            XmlSchemaComplexType complexType = new XmlSchemaComplexType();
            element.SchemaType = complexType;

            XmlSchemaGroupBase childElements;
            // xs:all cannot contain further particles and elements with maxOccurs above one, so
            // tables with child tables use a choice instead, repeatable when fields are mixed in.
            if (syncTable.Fields.Count > 0 && syncTable.Tables.Count == 0)
                childElements = new XmlSchemaAll();
            else
            {
                childElements = new XmlSchemaChoice();
                if (syncTable.Fields.Count > 0)
                    childElements.MaxOccursString = "unbounded";
            }

            complexType.Particle = childElements;

            // Every field becomes an optional element that may appear at most once.
            foreach (SyncTableField field in syncTable.Fields)
            {
                XmlSchemaElement columnElement = new XmlSchemaElement();
                childElements.Items.Add(columnElement);
                columnElement.Name = field.XMLName;
                columnElement.MinOccurs = 0;
                columnElement.MaxOccurs = 1;
            }

            foreach (SyncTable childTable in syncTable.Tables)
            {
                getXmlTableSchema(childElements, childTable);
            }
        }

    }
}
