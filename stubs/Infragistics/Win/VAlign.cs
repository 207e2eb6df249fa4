// Stand-in for Infragistics.Win.VAlign (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum VAlign
    {
        Default,
        Top,
        Middle,
        Bottom
    }
}
