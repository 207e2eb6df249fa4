// Stand-in for Infragistics.Win.AutoCompleteMode (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum AutoCompleteMode
    {
        Default,
        None,
        Append
    }
}
