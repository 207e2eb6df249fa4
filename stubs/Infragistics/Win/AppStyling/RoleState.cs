// Stand-in for Infragistics.Win.AppStyling.RoleState (Infragistics NetAdvantage, not served by any registry): the state of an element a style applies to.
namespace Infragistics.Win.AppStyling
{
    public enum RoleState
    {
        Normal = 0,
        HotTracked = 1,
    }
}
