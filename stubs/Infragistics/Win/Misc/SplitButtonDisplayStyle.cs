// Stand-in for Infragistics.Win.Misc.SplitButtonDisplayStyle (Infragistics NetAdvantage, not served by any registry): the values the callers use.
namespace Infragistics.Win.Misc
{
    public enum SplitButtonDisplayStyle
    {
        Default,
        DropDownButtonOnly
    }
}
