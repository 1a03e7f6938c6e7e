/*
 * Shows two XML files as side-by-side trees, shades the nodes listed in a difference object, keeps
 * the selection of the two trees in step, and writes the right-hand tree back out as XML. LoadData
 * loads both files and builds one tree from each; the two CreateTree overloads handle the top
 * level and the nested levels. Selecting an item in either tree looks for the item with the same
 * path of headers and same-header positions in the other tree. Saving rebuilds each element from
 * its header text, so the header format built in CreateTree and the parsing in the save code must
 * stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;
using System.Text.RegularExpressions;

using System.Xml;
using System.Xml.Linq;

namespace SoftwareUpdateUI.Controls.DifferenceControlElements
{
    /// <summary>
    /// Interaction logic for DifferenceControl.xaml
    /// </summary>
    public partial class DifferenceControl : UserControl
    {
        public GarreNix.XmlDifference Difference { private get; set; }
        private readonly XmlDocument _oldDocument = new XmlDocument();
        private readonly XmlDocument _newDocument = new XmlDocument();

        public DifferenceControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills labels and trees defined in the XAML, so it must run after InitializeComponent.
        /// The old file goes into TreeNewFile and the new one into TreePatchedFile.
        /// XmlDocument.Load throws if a file is missing or not well-formed, and both loads come
        /// before any tree is built.
        /// </summary>
        public void LoadData(GarreNix.XmlDifference difference, string oldFileName, string newFileName)
        {
            LblNewFile.Content = oldFileName;
            LblPatchedFile.Content = newFileName;

            Difference = difference;
            var oldDiffs = Difference.Differences[GarreNix.XmlDifference.OldFileKey];
            var newDiffs = Difference.Differences[GarreNix.XmlDifference.NewFileKey];
            _oldDocument.Load(oldFileName);
            _newDocument.Load(newFileName);
            CreateTree(_newDocument, TreePatchedFile, newDiffs);
            CreateTree(_oldDocument, TreeNewFile, oldDiffs);
        }

        /// <summary>
        /// Builds the top level of a tree from the document's own children. The declaration becomes
        /// a plain header with no children; every other node gets a header of its name and
        /// attributes, and the node overload fills in its children.
        /// </summary>
        private void CreateTree(XmlDocument document, TreeView treeView, GarreNix.XmlDifference.ForCompareXmlNodesCollection collection)
        {
            int x = document.ChildNodes.Count;
            for (int i = 0; i < x; i++)
            {
                var node = document.ChildNodes[i];
                if (node.NodeType.Equals(XmlNodeType.XmlDeclaration))
                {
                    treeView.Items.Add(new TreeViewItem { Header = node.OuterXml });
                    continue;
                }
                string xPath = GarreNix.XmlHelper.CreateXPath(node);
                string attributesText = string.Empty;
                if (node.Attributes != null && node.Attributes.Count > 0)
                {
                    // Each attribute adds  name="value", so <a id="1" x="y"> gives the header a
                    // id="1" x="y".
                    attributesText = node.Attributes.Cast<XmlAttribute>()
                                                    .Aggregate(attributesText, (current, attribute) => current + String.Format(" {0}=\"{1}\"", attribute.Name, attribute.Value));
                }

                var item = new TreeViewItem { Header = String.Format("{0}{1}", node.Name, attributesText), IsExpanded = true };

                // A node is shaded when an entry has the same XPath and its TextXml equals the
                // node's Value. Element nodes have a null Value, so for them the entry's text must
                // be empty.
                if (collection.Any(c => c.XPath.Equals(xPath) && c.TextXml.Equals(node.Value ?? string.Empty)))
                {
                    item.Background = new LinearGradientBrush(Colors.LightBlue, Colors.SlateBlue, 90);
                }

                treeView.Items.Add(item);
                CreateTree(node, item, collection);
            }
        }

        /// <summary>
        /// Adds one item per child node under treeViewItemParent and recurses, so the item tree
        /// mirrors the XML tree node for node. Tag keeps the node's Value: the text of text and
        /// comment nodes, and null for elements. Saving reads text back from it.
        /// </summary>
        private void CreateTree(XmlNode parentNode, TreeViewItem treeViewItemParent, GarreNix.XmlDifference.ForCompareXmlNodesCollection collection)
        {
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                string xPath = GarreNix.XmlHelper.CreateXPath(node);
                var isDifferent = false;
                string attributesText = string.Empty;
                if (node.Attributes != null && node.Attributes.Count > 0)
                {
                    attributesText = node.Attributes.Cast<XmlAttribute>()
                                                    .Aggregate(attributesText, (current, attribute) => current + String.Format(" {0}=\"{1}\"", attribute.Name, attribute.Value));
                }

                // The header is the name plus " attr="value"" pairs. Saving later reads them back
                // from this text.
                var item = new TreeViewItem { Header = String.Format("{0}{1}", node.Name, attributesText), Tag = node.Value };
                // Comments show their full markup. They are saved back as comments.
                if (node.NodeType.Equals(XmlNodeType.Comment))
                {
                    item.Foreground = new SolidColorBrush(Colors.Green);
                    item.Header = node.OuterXml;
                }
                if (collection.Any(c => c.XPath.Equals(xPath) && c.TextXml.Equals(node.Value ?? string.Empty)))
                {
                    item.Background = new LinearGradientBrush(Colors.LightBlue, Colors.SlateBlue, 90);
                    isDifferent = true;
                }
                treeViewItemParent.Items.Add(item);
                if (isDifferent)
                {
                    // The item is added to its parent first, since ExpandParentItems climbs
                    // through Parent and would stop at once on an item not yet attached.
                    ExpandParentItems(item);
                }
                CreateTree(node, item, collection);
            }
        }

        /// <summary>
        /// Mirrors the selection in TreeNewFile onto TreePatchedFile. When the selection is
        /// cleared, NewValue is null, the path list stays empty and SelectItem finds nothing.
        /// </summary>
        private void TreeNewFile_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var selectedItem = (TreeViewItem)e.NewValue;
            var parentTreeViewItems = new List<TreeViewItem>();
            GenereateParentItems(parentTreeViewItems, selectedItem);
            var founded = SelectItem(TreePatchedFile.Items, selectedItem, parentTreeViewItems);
            if (founded != null)
            {
                founded.IsSelected = true;
                founded.BringIntoView();
            }
        }

        /// <summary>
        /// Same as the handler above with the two trees swapped.
        /// </summary>
        private void TreePatchedFile_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var selectedItem = (TreeViewItem)e.NewValue;
            var parentTreeViewItems = new List<TreeViewItem>();
            GenereateParentItems(parentTreeViewItems, selectedItem);
            var founded = SelectItem(TreeNewFile.Items, selectedItem, parentTreeViewItems);
            if (founded != null)
            {
                founded.IsSelected = true;
                founded.BringIntoView();
            }
        }

        /// <summary>
        /// Walks collection level by level. At each level it takes the first item whose header, and
        /// place among same-header siblings, equal those of any item on the selected item's path.
        /// It returns an item only if its header equals the selected header, otherwise null.
        /// </summary>
        private TreeViewItem SelectItem(ItemCollection collection, TreeViewItem selectedItem, IEnumerable<TreeViewItem> parentTreeViewItems)
        {
            TreeViewItem founded = null;
            var treeViewItems = parentTreeViewItems as TreeViewItem[] ?? parentTreeViewItems.ToArray();
            // Pairs every path item with every item at this level and keeps the items that match
            // one of them; only the first is used. Example: for the path root, b, the other tree's
            // top item root matches and is expanded. Its header differs from b, so the search goes
            // on in its children, where b is found and returned.
            var rez = treeViewItems.SelectMany(parentTreeViewItem => collection.Cast<TreeViewItem>(), (parentTreeViewItem, item) => new { parentTreeViewItem, item })
                                   .Where(c => c.parentTreeViewItem.Header.Equals(c.item.Header) && SameHeaderIndex(c.parentTreeViewItem) == SameHeaderIndex(c.item))
                                   .Select(c => c.item);
            foreach (var ob in rez)
            {
                ob.IsExpanded = true;
                if (ob.Items.Count > 0 && !ob.Header.Equals(selectedItem.Header))
                {
                    founded = SelectItem(ob.Items, selectedItem, treeViewItems);
                }
                else
                {
                    founded = ob;
                }
                break;
            }
            if (founded == null)
                return null;
            if (founded.Header.Equals(selectedItem.Header))
            {
                return founded;
            }
            return null;
        }

        /// <summary>
        /// Counts the earlier siblings with the same header, so same-named siblings are told apart.
        /// </summary>
        private static int SameHeaderIndex(TreeViewItem item)
        {
            // The parent is cast to ItemsControl rather than TreeViewItem because a top-level
            // item's parent is the TreeView itself.
            return ((ItemsControl)item.Parent).Items.Cast<TreeViewItem>().TakeWhile(i => i != item).Count(i => i.Header.Equals(item.Header));
        }

        /// <summary>
        /// Fills the list with the item and its ancestors, root first, by inserting each at the
        /// front. The climb ends at the first parent that is not a TreeViewItem, which is the
        /// TreeView.
        /// </summary>
        private void GenereateParentItems(List<TreeViewItem> parentTreeViewItems, TreeViewItem parent)
        {
            if (parent == null)
            {
                return;
            }

            parentTreeViewItems.Insert(0, parent);

            if (parent.Parent == null)
            {
                return;
            }

            GenereateParentItems(parentTreeViewItems, parent.Parent as TreeViewItem);
        }

        /// <summary>
        /// Expands the item and every TreeViewItem above it, so a shaded node is visible without
        /// expanding it by hand.
        /// </summary>
        private void ExpandParentItems(TreeViewItem item)
        {
            if (item == null)
            {
                return;
            }
            item.IsExpanded = true;
            if (item.Parent != null)
            {
                ExpandParentItems(item.Parent as TreeViewItem);
            }
        }

        /// <summary>
        /// Writes the TreePatchedFile tree to SSS.xml in the working directory. If that file
        /// already exists, it is loaded first and the rebuilt elements are added to it; otherwise a
        /// new document is started.
        /// </summary>
        private void BtnSave_OnClick(object sender, RoutedEventArgs e)
        {
            var document = File.Exists("SSS.xml")
                    ? XDocument.Load("SSS.xml")
                    : new XDocument();

            // The first top-level item is the XML declaration line when the file has one. Other
            // top-level items shown only by a "#" node name, such as "#comment", are not saved.
            var isFirst = true;
            foreach (TreeViewItem item in TreePatchedFile.Items)
            {
                string data = item.Header.ToString();
                if (isFirst && data.StartsWith("<?xml"))
                {
                    var version = RegExpressionHelper.GetValueBetweenDoubleApostrophesAndVersion(data);
                    var encoding = RegExpressionHelper.GetValueBetweenDoubleApostrophesAndEncoding(data);
                    // A version or encoding missing from the header becomes an empty string.
                    // Standalone is always left empty.
                    var declaration = new XDeclaration(version.Count > 0 ? version[0] : "", encoding.Count > 0 ? encoding[0] : "", "");
                    document.Declaration = declaration;
                    isFirst = false;
                }
                else if (!data.StartsWith("#"))
                {
                    // Rebuilds an element from its header text. Attribute values are read
                    // between their double quotes, so they may contain spaces.
                    string[] temp = data.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    // The first space-separated token of the header is the element name.
                    var element = new XElement(temp[0]);
                    // Each match needs whitespace before name="value", so the leading element name
                    // is never taken as an attribute.
                    foreach (Match match in Regex.Matches(data, "\\s([^\\s=]+)=\"([^\"]*)\""))
                    {
                        element.Add(new XAttribute(match.Groups[1].Value, match.Groups[2].Value));
                    }
                    GenerateNodeOfXmlDocument(element, item.Items);
                    document.Add(element);
                }
            }
            document.Save("SSS.xml");
        }

        /// <summary>
        /// Recursively turns child items back into elements. Comments come back as comments; items
        /// shown only by a "#" node name, such as "#text", come back as text from their Tag.
        /// </summary>
        private void GenerateNodeOfXmlDocument(XElement element, ItemCollection items)
        {
            foreach (TreeViewItem item in items)
            {
                string data = item.Header.ToString();
                if (data.StartsWith("<!--") && data.EndsWith("-->") && data.Length >= 7)
                {
                    // Drops the four characters of "<!--" and the three of "-->": "<!-- hi -->"
                    // (11 characters) gives " hi ". The length check keeps the substring length
                    // from going negative when the two markers overlap.
                    element.Add(new XComment(data.Substring(4, data.Length - 7)));
                    continue;
                }
                if (data.StartsWith("#"))
                {
                    // A null Tag becomes empty text.
                    element.Add(new XText((string)item.Tag ?? string.Empty));
                    continue;
                }

                // Element items are rebuilt the same way as the top-level ones in BtnSave_OnClick.
                string[] temp = data.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                var element2 = new XElement(temp[0]);
                foreach (Match match in Regex.Matches(data, "\\s([^\\s=]+)=\"([^\"]*)\""))
                {
                    element2.Add(new XAttribute(match.Groups[1].Value, match.Groups[2].Value));
                }
                GenerateNodeOfXmlDocument(element2, item.Items);
                element.Add(element2);
            }
        }
    }
}
