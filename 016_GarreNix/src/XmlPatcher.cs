/*
 * Applies a serialized change set to an XML file. Init deserializes NeededChanges from the
 * change-set file and loads a comment-free copy of the source file into FileTemplate.xml.
 * ApplyPatch then optionally checks conflicts, handles replace, add, delete and text edits in list
 * order, runs attribute deletions in a second pass, saves the result and copies it to the target.
 * Repeated change sets with the same operation and XPath are spread over successive matching nodes
 * through _cashProcessedNodes. Init must succeed before ApplyPatch, and Dispose removes the
 * working copy unless it is the target.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using GarreNix.ChangeSetCreator;

namespace GarreNix
{
    public class XmlPatcher : System.IDisposable
    {
        private readonly string _fileName;
        private readonly string _fileNameOfChangeSet;
        private readonly string _toFileName;
        private readonly XmlDocument _fileDocument;
        private readonly bool _checkConflicts;
        /// <summary>
        /// Relative path, so the working copy is created in the current directory; when the target
        /// name equals it, the working copy is the output.
        /// </summary>
        private const string FileTemplate = "FileTemplate.xml";
        private NeededChanges _changes;
        /// <summary>
        /// Maps "Operation_XPath" to the match indices already used for that key, so the n-th
        /// change set with the same key addresses the n-th node the XPath selects. Each entry is
        /// the same list object the ApplyPatch loop works with.
        /// </summary>
        private readonly Dictionary<string, List<int>> _cashProcessedNodes = new Dictionary<string, List<int>>();

        public ResultTypeOfXmlPatcher ResultType { get; private set; }
        public string MessageError { get; private set; }

        public XmlPatcher(string fileName, string fileNameOfChangeSet, string toFileName, bool checkConflicts = false)
        {
            _fileName = fileName;
            _toFileName = toFileName;
            _fileNameOfChangeSet = fileNameOfChangeSet;
            _fileDocument = new XmlDocument();
            _checkConflicts = checkConflicts;
        }

        /// <summary>
        /// Returns false without setting ResultType when either file is missing; a deserialization,
        /// copy or parse failure sets ErrorInitialize and an error message.
        /// </summary>
        public bool Init()
        {
            if (!File.Exists(_fileName))
                return false;

            if (!File.Exists(_fileNameOfChangeSet))
                return false;

            try
            {
                using (var stream = new FileStream(_fileNameOfChangeSet, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var serializer = new XmlSerializer(typeof(NeededChanges));
                    _changes = (NeededChanges)serializer.Deserialize(stream);
                    stream.Close();
                }

                // Only the working copy is loaded and edited; the source file itself is not
                // written by this class.
                File.SetAttributes(_fileName, FileAttributes.Normal);
                File.Copy(_fileName, FileTemplate, true);
                XmlHelper.RemoveCommentsFromFile(FileTemplate);
                _fileDocument.Load(FileTemplate);
            }
            catch
            {
                MessageError = "Ошибка инициалзации XmlPacher";
                ResultType = ResultTypeOfXmlPatcher.ErrorInitialize;
                return false;
            }

            return true;
        }

        public bool ApplyPatch()
        {
            // Conflicts are checked against the original source file, not the working copy; if the
            // resolver cannot initialize, the patch proceeds as conflict-free.
            var conflictResolver = new XmlConflictsResolving(_fileName, _fileNameOfChangeSet);
            bool resultConflicting = false;
            if (conflictResolver.Init())
            {
                resultConflicting = conflictResolver.CheckConflicts();
            }

            // A conflict stores enum value 1 and none stores 0. Patching stops here only when the
            // patcher was built with checkConflicts, and a finished patch later overwrites this
            // value with SuccessfullyCompleted.
            ResultType = (ResultTypeOfXmlPatcher)(resultConflicting ? 1 : 0);
            if (_checkConflicts & resultConflicting)
                return false;

            // The cache key combines operation and XPath, so an add and a delete on the same path
            // keep separate positions.
            foreach (ChangeSet changeSet in _changes.ListOfChangeLocalize)
            {
                var keyInCash = string.Format("{0}_{1}", changeSet.TypeOfOperation, changeSet.PathToValue);
                // On first use GetXmlNode stores this new list in the cache, after which the same
                // list comes back for the key.
                List<int> nodeNumbers = _cashProcessedNodes.ContainsKey(keyInCash) ? _cashProcessedNodes[keyInCash] : new List<int>();

                // Each branch ends the whole patch with false at its first failure; edits made so
                // far exist only in memory and nothing is saved.
                if (changeSet.TypeOfOperation.Equals(OperationType.ReplaceChildNode))
                {
                    var oldXmlNode = GetXmlNode(changeSet, keyInCash, nodeNumbers);
                    if (oldXmlNode == null)
                    {
                        ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                        MessageError = string.Format("Не возможно заменить элемент '{0}'. \n Так как нет элемента по XPath '{1}'",
                            changeSet.NewValue, changeSet.PathToValue);
                        return false;
                    }

                    var parent = oldXmlNode.ParentNode;
                    if (parent == null)
                    {
                        ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                        MessageError = string.Format("Не возможно заменить элемент, так как нет родительского элемента для элемента найденого по XPath '{0}'",
                            changeSet.PathToValue);
                        return false;
                    }
                    // Replacement is skipped when the new XML equals the node's current outer XML;
                    // parsing into a fragment lets NewValue hold several sibling nodes or text.
                    if (!changeSet.NewValue.Equals(oldXmlNode.OuterXml))
                    {
                        var newXmlNode = _fileDocument.CreateDocumentFragment();
                        newXmlNode.InnerXml = changeSet.NewValue;
                        parent.ReplaceChild(newXmlNode, oldXmlNode);
                    }
                }
                else
                    if (changeSet.TypeOfOperation.Equals(OperationType.Add))
                    {
                        // The node found at PathToValue becomes the parent, and the new content is
                        // appended as its last children.
                        var currentNode = GetXmlNode(changeSet, keyInCash, nodeNumbers);                        

                        if (currentNode == null)
                        {
                            ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                            MessageError = string.Format("Не возможно добавить элемент '{0}'. \n Так как нет элемента по XPath '{1}'",
                                            changeSet.NewValue, changeSet.PathToValue);
                            return false;
                        }

                        try
                        {
                            // Only XML parse errors from NewValue are turned into
                            // ErrorCanNotApplyPatch.
                            var newXmlNode = _fileDocument.CreateDocumentFragment();
                            newXmlNode.InnerXml = changeSet.NewValue;
                            currentNode.AppendChild(newXmlNode);                            
                        }
                        catch (XmlException)
                        {
                            ResultType = ResultTypeOfXmlPatcher.ErrorCanNotApplyPatch;
                            MessageError = string.Format("Не могу добавить элемент при применении набора изменений. Не возможно добавить элемент '{0}'",
                                changeSet.NewValue);
                            return false;
                        }
                    }
                    else
                        if (changeSet.TypeOfOperation.Equals(OperationType.Delete))
                        {
                            // Comment nodes are not supported for deletion, so any such path fails
                            // the patch immediately.
                            if (changeSet.PathToValue.Contains("#comment"))
                            {
                                ResultType = ResultTypeOfXmlPatcher.ErrorCanNotApplyPatch;
                                MessageError = "Не возможно удалить элемент, так как элемент удаления - коментарий(Коментарии не поддерживаются)";
                                return false;
                            }
                            // Without an old value the node is chosen by position through the
                            // cache. With one, the first node at the path whose inner XML, with
                            // carriage returns removed, equals OldValue is deleted, and the cache
                            // is not used.
                            if (string.IsNullOrEmpty(changeSet.OldValue))
                            {
                                var resultXmlNode = GetXmlNode(changeSet, keyInCash, nodeNumbers);
                                if (resultXmlNode == null)
                                {
                                    ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                                    MessageError = string.Format("Не возможно удалить элемент, так как нет элемента по XPath '{0}'",
                                        changeSet.PathToValue);
                                    return false;
                                }

                                var currentParent = resultXmlNode.ParentNode;
                                if (currentParent == null)
                                {
                                    ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                                    MessageError = string.Format("Не возможно удалить элемент, так как нет родительского элемента для элемента найденого по XPath '{0}'",
                                        changeSet.PathToValue);
                                    return false;
                                }
                                currentParent.RemoveChild(resultXmlNode);
                                // The removed node no longer counts among the matches, so the next
                                // positional delete on this path takes the same index again.
                                nodeNumbers.RemoveAt(nodeNumbers.Count - 1);

                            }
                            else
                            {
                                var currentParentNodes = _fileDocument.SelectNodes(changeSet.PathToValue);
                                if (currentParentNodes != null)
                                {
                                    var resultXmlNode = currentParentNodes.Cast<XmlNode>().FirstOrDefault(
                                        c => c.InnerXml.Replace("\r", string.Empty).Equals(changeSet.OldValue));

                                    if (resultXmlNode == null)
                                    {
                                        ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                                        MessageError = string.Format("Не возможно удалить элемент, так как нет элемента по XPath '{0}' со старым значением '{1}'",
                                            changeSet.PathToValue, changeSet.OldValue);
                                        return false;
                                    }
                                    var currentParent = resultXmlNode.ParentNode;
                                    if (currentParent == null)
                                    {
                                        ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                                        MessageError = string.Format("Не возможно удалить элемент, так как нет родительского элемента для элемента найденого по XPath '{0}' со старым значением",
                                            changeSet.PathToValue, changeSet.OldValue);
                                        return false;
                                    }
                                    currentParent.RemoveChild(resultXmlNode);
                                }
                            }
                        }
                        else
                            if (changeSet.TypeOfOperation.Equals(OperationType.AddAttribute))
                            {
                                var currentNode = GetXmlNode(changeSet, keyInCash, nodeNumbers);
                                if (currentNode == null)
                                {
                                    ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                                    MessageError = string.Format("Не возможно добавить аттрибут, так как нет элемента по XPath '{0}'",
                                        changeSet.PathToValue);
                                    return false;
                                }
                                if (string.IsNullOrEmpty(changeSet.NewValue))
                                {
                                    ResultType = ResultTypeOfXmlPatcher.ErrorHasNotAttributeValue;
                                    MessageError = string.Format("Не возможно добавить аттрибут, так как значение аттрибута пустое для элемента, найденного по XPath '{0}'",
                                        changeSet.PathToValue);
                                    return false;
                                }
                                // NewValue is expected as name="value". Splitting on '=' must give
                                // exactly two parts, so a value containing '=' is rejected, and
                                // Substring drops the first and last character of the second part.
                                // For id="5" the parts are id and "5", giving attribute id with
                                // value 5.
                                var аttributeValues = changeSet.NewValue.Split('=');
                                if (аttributeValues.Length != 2)
                                {
                                    ResultType = ResultTypeOfXmlPatcher.ErrorHasNotAttributeValue;
                                    MessageError = string.Format("Не возможно добавить аттрибут, так как значение аттрибута пустое для элемента, найденного по XPath '{0}'",
                                        changeSet.PathToValue);
                                    return false;
                                }
                                var newAttribute = _fileDocument.CreateAttribute(аttributeValues[0]);
                                newAttribute.Value = аttributeValues[1].Substring(1, аttributeValues[1].Length - 2);
                                if (currentNode.Attributes == null)
                                {
                                    ResultType = ResultTypeOfXmlPatcher.ErrorHasNotAttribute;
                                    MessageError = string.Format("Не возможно добавить аттрибут, так как Attributes = NULL для элемента, найденного по XPath '{0}'",
                                        changeSet.PathToValue);
                                    return false;
                                }
                                // If the element already has an attribute of that name, Append
                                // replaces it.
                                currentNode.Attributes.Append(newAttribute);
                            }
                            else
                                if (changeSet.TypeOfOperation.Equals(OperationType.EditText))
                                {
                                    var currentNode = GetXmlNode(changeSet, keyInCash, nodeNumbers);
                                    if (currentNode == null)
                                    {
                                        ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                                        MessageError = string.Format("Не возможно редактировать текст элемента, так как нет элемента по XPath '{0}'",
                                            changeSet.PathToValue);
                                        return false;
                                    }
                                    // Every child with a non-null Value, such as text, CDATA or
                                    // whitespace, whose trimmed value equals the trimmed OldValue
                                    // is rewritten, not just the first. Nested elements have a
                                    // null Value and are not searched. The replacement is written
                                    // untrimmed, and OldValue has to be non-null here.
                                    foreach (XmlNode childNode in currentNode.ChildNodes)
                                    {
                                        if (childNode.Value != null)
                                        {
                                            if (childNode.Value.Trim().Equals(changeSet.OldValue.Trim()))
                                            {
                                                childNode.Value = changeSet.NewValue;
                                            }
                                            if (childNode.InnerText.Trim().Equals(changeSet.OldValue.Trim()))
                                            {
                                                childNode.InnerText = changeSet.NewValue;
                                            }
                                        }
                                    }
                                }
                                else
                                    if (changeSet.TypeOfOperation.Equals(OperationType.DeleteText))
                                    {
                                        // Same matching as EditText: matching text children are
                                        // set to NewValue, so an empty NewValue clears them.
                                        var currentNode = GetXmlNode(changeSet, keyInCash, nodeNumbers);
                                        if (currentNode == null)
                                        {
                                            ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                                            MessageError = string.Format("Не возможно удалить текст элемента, так как нет элемента по XPath '{0}'",
                                                changeSet.PathToValue);
                                            return false;
                                        }

                                        foreach (XmlNode childNode in currentNode.ChildNodes)
                                        {
                                            if (childNode.Value != null)
                                            {
                                                if (childNode.Value.Trim().Equals(changeSet.OldValue.Trim()))
                                                {
                                                    childNode.Value = changeSet.NewValue;
                                                }
                                                if (childNode.InnerText.Trim().Equals(changeSet.OldValue.Trim()))
                                                {
                                                    childNode.InnerText = changeSet.NewValue;
                                                }
                                            }
                                        }
                                    }
            }

            // Attribute deletions run only after all other change sets, so earlier lookups still
            // see the attributes in their XPath predicates. The query is lazy but filters only on
            // operation type, so the path rewrites inside the loop do not change which items it
            // yields.
            var deletedChangeSets = _changes.ListOfChangeLocalize.Where(c => c.TypeOfOperation.Equals(OperationType.DeleteAttribute));

            foreach (ChangeSet changeSet in deletedChangeSets)
            {
                var keyInCash = string.Format("{0}_{1}", changeSet.TypeOfOperation, changeSet.PathToValue);
                List<int> nodeNumbers = _cashProcessedNodes.ContainsKey(keyInCash) ? _cashProcessedNodes[keyInCash] : new List<int>();                                    

                var currentNode = GetXmlNode(changeSet, keyInCash, nodeNumbers);
                // The node is looked up before the rewrite. The rewrite then strips this
                // attribute's predicate from every change set whose path contains this one,
                // including later attribute deletions.
                UpdateXPath(changeSet);
                if (currentNode == null)
                {
                    ResultType = ResultTypeOfXmlPatcher.ErrorDoNotFindNode;
                    MessageError = string.Format("Не возможно удалить аттрибут, так как нет элемента по XPath '{0}'",
                        changeSet.PathToValue);
                    return false;
                }

                // Only the attribute name before '=' is used; OldValue must split into exactly two
                // parts.
                var removeAttribute = changeSet.OldValue.Split('=');
                if (removeAttribute.Length != 2)
                {
                    ResultType = ResultTypeOfXmlPatcher.ErrorHasNotAttributeValue;
                    MessageError = string.Format("Не возможно удалить аттрибут, так как значение аттрибута пустое для элемента, найденного по XPath '{0}'",
                        changeSet.PathToValue);
                    return false;
                }
                var attributeName = removeAttribute[0];
                XmlAttribute attribute = XmlHelper.GetAttributeByName(currentNode.Attributes, attributeName);
                if (attribute == null)
                {
                    ResultType = ResultTypeOfXmlPatcher.ErrorHasNotAttribute;
                    MessageError = string.Format("Не возможно удалить аттрибут, так как Attributes = NULL для элемента, найденного по XPath '{0}'",
                        changeSet.PathToValue);
                    return false;
                }
                if (currentNode.Attributes != null) currentNode.Attributes.Remove(attribute);                
            }

            // The result is saved to the working copy first and copied only when the target has a
            // different name; the name comparison is an exact, case-sensitive string match.
            _fileDocument.Save(FileTemplate);

            if (!FileTemplate.Equals(_toFileName))
            {
                File.SetAttributes(FileTemplate, FileAttributes.Normal);
                File.Copy(FileTemplate, _toFileName, true);
            }

            ResultType = ResultTypeOfXmlPatcher.SuccessfullyCompleted;
            return true;
        }


        /// <summary>
        /// Selects all nodes at PathToValue, or ParentPathToValue when parentNode is set, and picks
        /// one by position: index 0 on first use of a key, otherwise one past the highest index
        /// already recorded. With three matches and a list of {0}, index 1 is picked and recorded.
        /// A single match is returned whatever the index, and an index past the end falls back to
        /// the last match. A match whose outer XML equals OldValue overrides the positional choice,
        /// but the index is still recorded.
        /// </summary>
        private XmlNode GetXmlNode(ChangeSet changeSet, string keyInCash, List<int> nodeNumbers, bool parentNode = false)
        {
            var path = !parentNode ? changeSet.PathToValue : changeSet.ParentPathToValue;
            XmlNodeList oldParentNodes = _fileDocument.SelectNodes(path);
            var currentNodeNumber = nodeNumbers.Count.Equals(0) ? 0 : nodeNumbers.Max() + 1;

            if (oldParentNodes == null)
                return null;
            // XmlNodeList returns null rather than throwing for an index past the end, which the
            // next check relies on.
            XmlNode oldXmlNode = oldParentNodes.Count > 1 ? oldParentNodes[currentNodeNumber] : oldParentNodes[0];

            if (oldXmlNode == null && currentNodeNumber > oldParentNodes.Count - 1)
                oldXmlNode = oldParentNodes[oldParentNodes.Count - 1];
            nodeNumbers.Add(currentNodeNumber);

            foreach (XmlNode xmlNode in oldParentNodes.Cast<XmlNode>().Where(xmlNode => xmlNode.OuterXml.Equals(changeSet.OldValue)))
            {
                oldXmlNode = xmlNode;
                break;
            }

            // Registers the caller's list on first use, so later calls with the same key see the
            // indices added here.
            if (!_cashProcessedNodes.ContainsKey(keyInCash))
                _cashProcessedNodes.Add(keyInCash, nodeNumbers);
            return oldXmlNode;
        }

        private void UpdateXPath(ChangeSet changeSet)
        {
            if (!changeSet.TypeOfOperation.Equals(OperationType.DeleteAttribute))
                return;

            var xpath = changeSet.PathToValue;
            var suitable = _changes.ListOfChangeLocalize.Where(change => change.PathToValue.Contains(xpath));

            foreach (var change in suitable)
            {
                change.PathToValue = change.PathToValue.Replace(string.Format("[@{0}]", changeSet.OldValue.Replace('"', '\'')), string.Empty);
            }
        }

        /// <summary>
        /// Keeps the file when the working copy is itself the output.
        /// </summary>
        public void Dispose()
        {
            if (!FileTemplate.Equals(_toFileName))
                File.Delete(FileTemplate);
        }
    }
}
