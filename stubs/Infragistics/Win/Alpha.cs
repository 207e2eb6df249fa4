// Stand-in for Infragistics.Win.Alpha (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum Alpha
    {
        Default,
        UseAlphaLevel,
        Opaque,
        Transparent
    }
}
