// Stands in for DevExpress.XtraTreeList.FocusedNodeChangedEventArgs (DevExpress, commercial).
using System;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    /// <summary>
    /// Carries no OldNode, unlike DevExpress.
    /// </summary>
    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; private set; }
    }
}
