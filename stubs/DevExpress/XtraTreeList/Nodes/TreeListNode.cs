// Stands in for DevExpress.XtraTreeList.Nodes.TreeListNode (DevExpress, commercial): a WinForms
// tree node holding one value per tree list column, read by the column's field name.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode : TreeNode
    {
        private readonly TreeList _treeList;
        private readonly object[] _values;

        public TreeListNode(TreeList treeList, int id, object[] values)
        {
            _treeList = treeList;
            Id = id;
            _values = values ?? new object[0];
            Text = _values.Length > 0 ? Convert.ToString(_values[0]) : string.Empty;
        }

        public int Id { get; private set; }

        public object this[object columnId]
        {
            get
            {
                int index = columnId is int ? (int)columnId : _treeList.ColumnIndex(Convert.ToString(columnId));
                return index >= 0 && index < _values.Length ? _values[index] : null;
            }
        }
    }
}
