// Stand-in for Infragistics.Win.HeaderStyle (Infragistics NetAdvantage, not served by any registry): the members the callers use.
namespace Infragistics.Win
{
    public enum HeaderStyle
    {
        Default,
        Standard,
        WindowsXPCommand
    }
}
