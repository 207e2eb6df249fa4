// Stand-in for Infragistics.Win.GradientAlignment (Infragistics NetAdvantage, not served by any registry): what a gradient background is stretched over.
namespace Infragistics.Win
{
    public enum GradientAlignment
    {
        Default,
        Element
    }
}
