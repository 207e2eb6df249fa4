// Stand-in for Infragistics.Win.GradientStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum GradientStyle
    {
        Default,
        None,
        Vertical,
        Horizontal
    }
}
