// Stand-in for Infragistics.Win.DefaultableBoolean (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum DefaultableBoolean
    {
        Default,
        True,
        False
    }
}
