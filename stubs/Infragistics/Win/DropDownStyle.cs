// Stand-in for Infragistics.Win.DropDownStyle (Infragistics NetAdvantage, not served by any registry): whether a combo editor's text can be typed in.
namespace Infragistics.Win
{
    public enum DropDownStyle
    {
        Default,
        DropDown,
        DropDownList
    }
}
