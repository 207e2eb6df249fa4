// Stand-in for Infragistics.Win.UIElementBorderStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum UIElementBorderStyle
    {
        Default,
        None,
        Dotted,
        Dashed,
        Solid,
        FixedSingle,
        Raised,
        RaisedSoft,
        Rounded,
        Rounded4
    }
}
