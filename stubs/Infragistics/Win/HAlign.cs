// Stand-in for Infragistics.Win.HAlign (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum HAlign
    {
        Default,
        Left,
        Center,
        Right
    }
}
