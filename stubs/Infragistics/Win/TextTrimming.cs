// Stand-in for Infragistics.Win.TextTrimming (Infragistics NetAdvantage, not served by any registry): how text too long for its element is cut.
namespace Infragistics.Win
{
    public enum TextTrimming
    {
        Default,
        EllipsisCharacter
    }
}
