// Stand-in for Infragistics.Win.AppStyling.RoleState (Infragistics NetAdvantage, not served by any registry): the states a role is styled for.
namespace Infragistics.Win.AppStyling
{
    public enum RoleState
    {
        Normal,
        HotTracked
    }
}
