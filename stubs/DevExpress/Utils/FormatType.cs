// Stands in for DevExpress.Utils.FormatType (DevExpress, commercial): how a value is formatted.
namespace DevExpress.Utils
{
    public enum FormatType
    {
        None,
        Numeric,
        DateTime,
        Custom
    }
}
