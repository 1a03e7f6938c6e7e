using System;
using System.Data;
using System.Xml;
using System.Xml.Linq;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.SyncTransport.Realization
{
    /// <summary>
    /// Reads business objects in the layout ObjectWriterXML writes: under the group's root element
    /// one element per business object holding the rows of its main table, each row with its
    /// fields as attributes or elements and its child rows nested in it. Each ReadObject returns
    /// the next PackageSize main rows (0: all) with their child rows, after the same filters and
    /// processing as ObjectReaderTXT.
    /// </summary>
    internal class ObjectReaderXML : ObjectReader
    {
        private XmlReader _reader;
        // The element that holds the rows, its depth, and whether the reader is inside it.
        private string _wrapperName;
        private int _wrapperDepth;
        private bool _inWrapper;
        private string _currentBOName = string.Empty;

        public ObjectReaderXML(SyncTransport transport)
            : base(transport)
        {
        }

        public override string CurrentBOName()
        {
            return _currentBOName;
        }

        public override bool Init(object BisObject, string sourcePath)
        {
            if (!Init(BisObject))
                return false;
            try
            {
                Open(XmlReader.Create(sourcePath, ReaderSettings), _busObj.DataSetName, 1);
            }
            catch (Exception ex)
            {
                _transport.Log(LogLevel.Error, "ObjectReaderXML init unsuccessfully.", ex);
                return false;
            }
            _transport.Log(LogLevel.Info, "ObjectReaderXML init successfully (business objects - " + _busObj.DataSetName + ").");
            return true;
        }

        protected static XmlReaderSettings ReaderSettings
        {
            get { return new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, XmlResolver = null }; }
        }

        protected void Open(XmlReader reader, string wrapperName, int wrapperDepth)
        {
            CloseReader();
            _reader = reader;
            _wrapperName = wrapperName;
            _wrapperDepth = wrapperDepth;
            _inWrapper = false;
            _loadDataTable = null;
        }

        public override DataSet ReadObject()
        {
            if (_reader == null)
                return null;
            while (true)
            {
                _returnObj = _busObj.Clone();
                int count = 0;
                while ((PackageSize == 0 || count < PackageSize) && MoveToNextRow())
                {
                    LoadRow(_returnObj.Tables[0], (XElement)XNode.ReadFrom(_reader), null, null);
                    count++;
                }
                // The file (or its business object) is finished.
                if (count == 0)
                    return null;

                foreach (DataTable table in _returnObj.Tables)
                    table.TableName = _returnObj.DataSetName + "_" + table.TableName;

                if (_returnObj.ExtendedProperties["Action"] != null)
                {
                    if ((ObmetroObjectAction)_returnObj.ExtendedProperties["Action"] == ObmetroObjectAction.Create ||
                        (ObmetroObjectAction)_returnObj.ExtendedProperties["Action"] == ObmetroObjectAction.Copy)
                        FilterOnlyNew();
                }
                FilterDoubles();
                CheckForDateFormat();
                FilterByHash();
                CheckFieldHasValue(null);

                _returnObj = (DataSet)_processingContext.ProcessingFromXml(_returnObj);

                // A package that the filters emptied is skipped for the next one.
                if (_returnObj != null && _returnObj.Tables[0].Rows.Count == 0)
                    continue;
                return _returnObj;
            }
        }

        /// <summary>
        /// Moves to the next main-table row element of the business object; false at the end.
        /// </summary>
        private bool MoveToNextRow()
        {
            while (!_reader.EOF)
            {
                if (_inWrapper)
                {
                    if (_reader.NodeType == XmlNodeType.Element && _reader.Depth == _wrapperDepth + 1)
                    {
                        if (string.Equals(_reader.LocalName, _busObj.Tables[0].TableName, StringComparison.OrdinalIgnoreCase))
                            return true;
                        _reader.Skip();
                        continue;
                    }
                    if (_reader.Depth <= _wrapperDepth)
                        _inWrapper = false;
                    _reader.Read();
                    continue;
                }
                if (_reader.NodeType == XmlNodeType.Element && _reader.Depth == _wrapperDepth &&
                    string.Equals(_reader.LocalName, _wrapperName, StringComparison.OrdinalIgnoreCase))
                {
                    _currentBOName = _reader.LocalName;
                    _inWrapper = !_reader.IsEmptyElement;
                    _reader.Read();
                    continue;
                }
                if (_reader.NodeType == XmlNodeType.Element && _reader.Depth >= _wrapperDepth)
                    _reader.Skip();
                else
                    _reader.Read();
            }
            return false;
        }

        /// <summary>
        /// Adds the row an element holds, then the child rows nested in it. As in ObjectReaderTXT,
        /// a main row without a valid code gets no child rows.
        /// </summary>
        private void LoadRow(DataTable table, XElement element, DataRow parentRow, DataRelation relation)
        {
            DataRow row = table.NewRow();
            foreach (XAttribute attribute in element.Attributes())
                if (table.Columns.Contains(attribute.Name.LocalName))
                    row[attribute.Name.LocalName] = attribute.Value;
            foreach (XElement field in element.Elements())
                if (!field.HasElements && table.Columns.Contains(field.Name.LocalName) && GetChildRelation(table, field.Name.LocalName) == null)
                    row[field.Name.LocalName] = field.Value;
            if (parentRow != null)
                row.SetParentRow(parentRow, relation);
            table.Rows.Add(row);

            if (parentRow == null && table.ChildRelations.Count != 0 && !CheckCode(row))
                return;
            foreach (XElement child in element.Elements())
            {
                DataRelation childRelation = GetChildRelation(table, child.Name.LocalName);
                if (childRelation != null)
                    LoadRow(childRelation.ChildTable, child, row, childRelation);
            }
        }

        private static DataRelation GetChildRelation(DataTable table, string name)
        {
            foreach (DataRelation relation in table.ChildRelations)
                if (string.Equals(relation.ChildTable.TableName, name, StringComparison.OrdinalIgnoreCase))
                    return relation;
            return null;
        }

        private void CloseReader()
        {
            if (_reader != null)
                _reader.Close();
            _reader = null;
        }

        public override bool Close()
        {
            CloseReader();
            return base.Close();
        }
    }
}
