// Stand-in for Infragistics.Win.ValueListDisplayStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum ValueListDisplayStyle
    {
        Default,
        DisplayText,
        Picture,
        DisplayTextAndPicture
    }
}
