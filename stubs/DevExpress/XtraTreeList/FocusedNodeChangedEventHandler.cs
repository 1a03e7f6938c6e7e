// Stands in for DevExpress.XtraTreeList.FocusedNodeChangedEventHandler (DevExpress, commercial).
namespace DevExpress.XtraTreeList
{
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);
}
