/*
 * Builds change sets that turn the old XML document into the new one by matching nodes purely by
 * position. The public CreateChangeSets pairs the documents' root-level children by index and, for
 * each pair whose serialized XML differs, hands it to the private recursive CreateChangeSets. That
 * method walks the child lists in step, uses CompareAttribute to decide whether two nodes are the
 * same node, and adds edit, delete, add or replace entries to the inherited Changes collection,
 * addressing each entry by an XPath built from the old node. The collected entries are saved only
 * after the whole walk has succeeded.
 */
using System.Linq;
using System.Xml;

namespace GarreNix.ChangeSetCreator
{
    public class XmlChangeSetCreatorByComparison : AbstractXmlChangeSetCreator
    {
        public XmlChangeSetCreatorByComparison(string oldDocument, string newDocument) : base(oldDocument, newDocument)
        {
        }

        public XmlChangeSetCreatorByComparison(string oldDocument, string newDocument, string changeSetFile) :
            base(oldDocument, newDocument, changeSetFile)
        {
        }

        /// <summary>
        /// Compares the root-level children of both documents by position and saves the change sets
        /// only if every subtree comparison returned true. Returns false if the old document has more
        /// root-level nodes than the new one, if any comparison fails or if saving fails. Extra
        /// root-level nodes of the new document are not compared.
        /// </summary>
        public override bool CreateChangeSets()
        {
            var successfullyCompleted = true;
            var countRootChild = OldDocument.ChildNodes.Count;
            // An old root child with no partner at the same index fails the run at once, before
            // any change set is recorded or saved.
            if (countRootChild > NewDocument.ChildNodes.Count)
            {
                return false;
            }
            for (var i = 0; i < countRootChild; i++)
            {
                var oldNode = OldDocument.ChildNodes[i];
                var newNode = NewDocument.ChildNodes[i];
                // Identical subtrees are skipped without descending, so unchanged root nodes add
                // no change sets.
                if (!oldNode.OuterXml.Equals(newNode.OuterXml))
                {
                    // A failure is remembered, but the loop goes on so that the remaining root
                    // children are still compared.
                    if (!CreateChangeSets(oldNode, newNode))
                    {
                        successfullyCompleted = false;
                    }
                }
            }

            if (successfullyCompleted)
            {
                // The result of saving becomes the return value, so a save failure also yields
                // false.
                successfullyCompleted = SaveChangeSets();
            }

            return successfullyCompleted;
        }

        /// <summary>
        /// Pairs the children of the two nodes by index and records how each old child maps to the
        /// new child at the same position. The result is false only when a nested call reports
        /// false.
        /// </summary>
        private bool CreateChangeSets(XmlNode parentXmlNode, XmlNode newParentNode)
        {
            var successfullyCompleted = true;

            var countOldChild = parentXmlNode.ChildNodes.Count;
            var countNewChild = newParentNode.ChildNodes.Count;
            // The parent's path is computed once and is the target of every Add recorded for this
            // level, since added nodes have no path of their own in the old document.
            var pathParent = XmlHelper.CreateXPath(parentXmlNode);
            for (var i = 0; i < countOldChild; i++)
            {
                var oldNode = parentXmlNode.ChildNodes[i];
                var selfPath = XmlHelper.CreateXPath(oldNode);
                // Old children whose index has no counterpart in the new list fall through to the
                // deletion branch below.
                if (i < countNewChild)
                {
                    var newNode = newParentNode.ChildNodes[i];
                    // True means both nodes have the same node type and name and equal values on every
                    // shared attribute. Added and removed attributes are already recorded by then.
                    if (CompareAttribute(oldNode, newNode, selfPath))
                    {
                        if (oldNode.NodeType.Equals(XmlNodeType.Text))
                        {
                            if (newNode.NodeType.Equals(XmlNodeType.Text))
                            {
                                // Each pair of text nodes at the same position yields an EditText
                                // holding the new and old values.
                                Changes.AddChangeSet(newNode.Value, oldNode.Value, OperationType.EditText, selfPath);
                            }
                        }

                        // Recursion goes on into every matched pair; a text node has no children,
                        // so for it the nested call records nothing.
                        if (!CreateChangeSets(oldNode, newNode))
                        {
                            successfullyCompleted = false;
                        }
                    }
                    else
                    {
                        // The old text is removed, and the new node is added under the parent.
                        if (oldNode.NodeType.Equals(XmlNodeType.Text))
                        {
                            Changes.AddChangeSet(string.Empty, oldNode.Value, OperationType.DeleteText, selfPath);
                            Changes.AddChangeSet(newNode.OuterXml, string.Empty, OperationType.Add, pathParent);
                        }
                        else if (newNode.NodeType.Equals(XmlNodeType.Text))
                        {
                            // The old element is recorded with its InnerXml as the old value, and
                            // the new text is then added under the parent as a bare value.
                            Changes.AddChangeSet(new ChangeSet()
                            {
                                OldValue = oldNode.InnerXml,
                                TypeOfOperation = OperationType.Delete,
                                PathToValue = selfPath
                            });
                            Changes.AddChangeSet(newNode.Value, string.Empty, OperationType.Add, pathParent);
                        }
                        else
                        {
                            var xmlNodeList = OldDocument.SelectNodes(pathParent);
                            // When the parent path selects an even number of nodes in the old
                            // document (zero included), the pair becomes a Delete followed by an
                            // Add; otherwise a single ReplaceChildNode carries both paths and both
                            // serializations.
                            if (xmlNodeList != null && xmlNodeList.Count%2 == 0)
                            {
                                Changes.AddChangeSet(new ChangeSet()
                                {
                                    TypeOfOperation = OperationType.Delete,
                                    PathToValue = selfPath
                                });
                                Changes.AddChangeSet(newNode.OuterXml, oldNode.OuterXml, OperationType.Add,
                                    pathParent);
                            }
                            else
                            {
                                Changes.AddChangeSet(new ChangeSet()
                                {
                                    TypeOfOperation = OperationType.ReplaceChildNode,
                                    PathToValue = selfPath,
                                    ParentPathToValue = pathParent,
                                    NewValue = newNode.OuterXml,
                                    OldValue = oldNode.OuterXml
                                });
                            }
                        }
                    }
                }
                else
                {
                    // Old children beyond the new list's length are removed: text by value,
                    // elements by a Delete carrying their InnerXml.
                    if (oldNode.NodeType.Equals(XmlNodeType.Text))
                    {
                        Changes.AddChangeSet(string.Empty, oldNode.Value, OperationType.DeleteText, selfPath);
                    }
                    else
                    {
                        Changes.AddChangeSet(new ChangeSet()
                        {
                            OldValue = oldNode.InnerXml,
                            TypeOfOperation = OperationType.Delete,
                            PathToValue = selfPath
                        });
                    }
                }
            }

            // Extra new children are appended under the parent in order. For example, with 2 old
            // and 4 new children, positions 0 and 1 are compared above and positions 2 and 3 are
            // recorded here as Adds.
            if (countOldChild < countNewChild)
            {
                for (var i = countOldChild; i < countNewChild; i++)
                {
                    var newNode = newParentNode.ChildNodes[i];
                    // Text is added as its raw value, other nodes as their full OuterXml.
                    Changes.AddChangeSet(newNode.NodeType.Equals(XmlNodeType.Text) ? newNode.Value : newNode.OuterXml,
                        string.Empty,
                        OperationType.Add, pathParent);
                }
            }

            return successfullyCompleted;
        }

        /// <summary>
        /// Returns false when the node types or names differ, when two elements share no attribute name (two
        /// attribute-less elements included), or when any shared attribute value differs. In those
        /// cases nothing is recorded here and the caller treats the pair as replaced.
        /// </summary>
        private bool CompareAttribute(XmlNode oldNode, XmlNode newNode, string xPath)
        {
            if (!oldNode.NodeType.Equals(newNode.NodeType) || !oldNode.Name.Equals(newNode.Name))
            {
                return false;
            }

            // Only elements have an attribute collection, so two text nodes, which share the name
            // "#text", pass straight through to true.
            if (oldNode.Attributes != null)
            {
                var oldAttributes = oldNode.Attributes.Cast<XmlAttribute>().ToList();
                if (newNode.Attributes != null)
                {
                    var newAttributes = newNode.Attributes.Cast<XmlAttribute>().ToList();
                    // Pairs attributes by name; an element cannot hold the same attribute name
                    // twice, so each old attribute has at most one partner.
                    var join = oldAttributes.Join(newAttributes, oldAttr => oldAttr.Name, newAttr => newAttr.Name, (oldAttr, newAttr) => new { Old = oldAttr, New = newAttr }).ToList();

                    var count = join.Count;
                    if (count.Equals(0))
                        return false;

                    // Every shared attribute must keep its value; a single changed value makes the
                    // pair count as different.
                    int countEqualValues = join.Count(c => c.New.Value.Equals(c.Old.Value));
                    if (!countEqualValues.Equals(join.Count))
                    {
                        return false;
                    }

                    // Added and removed attributes are recorded only after all shared values have
                    // matched. Each added attribute carries the old node's OuterXml as its old
                    // value.
                    foreach (var newAttr in newAttributes)
                    {
                        if (!join.Any(c => c.New.Equals(newAttr)))
                        {
                            Changes.AddChangeSet(newAttr.OuterXml, oldNode.OuterXml, OperationType.AddAttribute, xPath);
                        }
                    }

                    foreach (var oldAttr in oldAttributes)
                    {
                        if (!join.Any(c => c.Old.Equals(oldAttr)))
                        {
                            Changes.AddChangeSet(string.Empty, oldAttr.OuterXml, OperationType.DeleteAttribute, xPath);
                        }
                    }
                }
            }
            return true;
        }
    }
}
