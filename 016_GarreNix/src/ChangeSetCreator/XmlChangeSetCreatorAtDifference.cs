/*
 * Builds a change set from XmlDifference results. After the base Init loads the documents, it
 * compares the original old and new files and trims each side's difference list to its outermost
 * nodes. It then emits deletions for remaining old-side nodes and additions for remaining new-side
 * nodes whose TextXml is empty, and saves them.
 */
using System.Collections.Generic;
using System.Linq;

namespace GarreNix.ChangeSetCreator
{
    internal class XmlChangeSetCreatorAtDifference : AbstractXmlChangeSetCreator
    {
        /// <summary>
        /// Keyed by XmlDifference.OldFileKey and NewFileKey; replaced by the comparison's result in
        /// Init.
        /// </summary>
        private Dictionary<string, XmlDifference.ForCompareXmlNodesCollection> _differences =
            new Dictionary<string, XmlDifference.ForCompareXmlNodesCollection>();

        public XmlChangeSetCreatorAtDifference(string oldDocument, string newDocument) : base(oldDocument, newDocument) { }
        public XmlChangeSetCreatorAtDifference(string oldDocument, string newDocument, string changeSetFile) : base(oldDocument, newDocument, changeSetFile) { }
        
        public override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }

            var xmlDifference = new XmlDifference(OldFileName, NewFileName);
            if (!xmlDifference.Init()) return false;
            // Called for its side effect of filling Differences; the equality result itself is not
            // used.
            xmlDifference.AreEqual(true);
            _differences = xmlDifference.Differences;
            // Each list is trimmed in place, so the dictionary entries themselves change.
            CleanupDifferencies(_differences[XmlDifference.NewFileKey]);
            CleanupDifferencies(_differences[XmlDifference.OldFileKey]);
            return true;
        }

        public override bool CreateChangeSets()
        {
            // Deletions are queued before additions; nodes with non-empty TextXml on either side
            // produce no change set.
            foreach (XmlDifference.ForCompareXmlNodes deleteNode in _differences[XmlDifference.OldFileKey].Where(c => string.IsNullOrEmpty(c.TextXml)))
            {
                Changes.AddChangeSet(new ChangeSet { TypeOfOperation = OperationType.Delete, PathToValue = deleteNode.XPath});
            }

            foreach (XmlDifference.ForCompareXmlNodes addNode in _differences[XmlDifference.NewFileKey].Where(c => string.IsNullOrEmpty(c.TextXml)))
            {
                // The addition carries the node's outer XML together with its parent's XPath
                // rather than the node's own path.
                Changes.AddChangeSet(addNode.OuterXml, addNode.OuterXml, OperationType.Add, addNode.XPathParent);
            }

            return SaveChangeSets();
        }

        /// <summary>
        /// Keeps only the outermost differing nodes: anything whose XPath lies under another entry's
        /// XPath goes, since removing or adding the ancestor covers it.
        /// </summary>
        private void CleanupDifferencies(XmlDifference.ForCompareXmlNodesCollection collection)
        {
            var delete = new XmlDifference.ForCompareXmlNodesCollection();

            foreach (XmlDifference.ForCompareXmlNodes node in collection)
            {
                // Containment is a path-prefix test, so "/a/b1" does not count as under "/a/b".
                delete.AddRange(collection.Where(c => c.XPath.StartsWith(node.XPath + "/", System.StringComparison.Ordinal) && !node.XPath.Equals(c.XPath)));
            }

            delete.DistinctCollection();

            // Rebuilt in place rather than reassigned, because the dictionary holds this same
            // collection; Except compares entries by their default equality and also drops
            // duplicates.
            var array = collection.Except(delete).ToList();
            collection.Clear();
            collection.AddRange(array);
        }
    }
}
