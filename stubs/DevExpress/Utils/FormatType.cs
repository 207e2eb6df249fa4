// Stand-in for DevExpress.Utils.FormatType (not served by any registry): the kind of format of a cell.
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
