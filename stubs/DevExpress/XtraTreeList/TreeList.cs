// Stands in for DevExpress.XtraTreeList.TreeList (DevExpress, commercial): a WinForms tree view
// whose nodes carry one value per column; the first value is the node's text.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class TreeList : TreeView, ISupportInitialize
    {
        private readonly List<TreeListNode> _nodesById = new List<TreeListNode>();
        private readonly List<TreeListColumn> _columns = new List<TreeListColumn>();
        private readonly TreeListOptionsBehavior _optionsBehavior = new TreeListOptionsBehavior();
        private readonly TreeListOptionsView _optionsView = new TreeListOptionsView();
        private readonly BaseAppearanceCollection _appearance = new BaseAppearanceCollection();

        public TreeList()
        {
            HideSelection = false;
        }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;

        /// <summary>
        /// Columns only map field names to value positions: the tree shows each node's first value
        /// alone, unlike DevExpress, which shows a cell per visible column.
        /// </summary>
        public List<TreeListColumn> Columns
        {
            get { return _columns; }
        }

        public TreeListOptionsBehavior OptionsBehavior
        {
            get { return _optionsBehavior; }
        }

        public TreeListOptionsView OptionsView
        {
            get { return _optionsView; }
        }

        /// <summary>
        /// Never applied to the tree view, unlike DevExpress, which paints with these appearances.
        /// </summary>
        public BaseAppearanceCollection Appearance
        {
            get { return _appearance; }
        }

        public TreeListNode FocusedNode
        {
            get { return SelectedNode as TreeListNode; }
            set { SelectedNode = value; }
        }

        public void BeginUnboundLoad()
        {
            BeginUpdate();
        }

        public void EndUnboundLoad()
        {
            EndUpdate();
        }

        /// <summary>Adds a node with the given column values under the node with parentNodeId (-1: a root node); ids count up from 0.</summary>
        public TreeListNode AppendNode(object nodeData, int parentNodeId)
        {
            TreeListNode node = new TreeListNode(this, _nodesById.Count, (object[])nodeData);
            _nodesById.Add(node);
            if (parentNodeId >= 0 && parentNodeId < _nodesById.Count - 1)
            {
                _nodesById[parentNodeId].Nodes.Add(node);
            }
            else
            {
                Nodes.Add(node);
            }
            return node;
        }

        public TreeListNode FindNodeByFieldValue(string fieldName, object cellValue)
        {
            foreach (TreeListNode node in _nodesById)
            {
                if (node.TreeView == this && Equals(node[fieldName], cellValue))
                {
                    return node;
                }
            }
            return null;
        }

        internal int ColumnIndex(string fieldName)
        {
            return _columns.FindIndex(c => c.FieldName == fieldName);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (FocusedNodeChanged != null)
            {
                FocusedNodeChanged(this, new FocusedNodeChangedEventArgs(e.Node as TreeListNode));
            }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }
    }
}
