// Stands in for DevExpress.Data.ColumnSortOrder (DevExpress, commercial): the sort order of a column.
namespace DevExpress.Data
{
    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }
}
