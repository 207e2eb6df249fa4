// Stand-in for DevExpress.Data.UnboundColumnType (not served by any registry): the value type of an unbound field (Bound: read from the data source).
namespace DevExpress.Data
{

    public enum UnboundColumnType
    {
        Bound,
        Integer,
        Decimal,
        DateTime,
        String,
        Boolean,
        Object
    }
}
