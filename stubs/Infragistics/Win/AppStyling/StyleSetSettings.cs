// Stand-in for Infragistics.Win.AppStyling.StyleSetSettings (Infragistics NetAdvantage, not served by any registry): one style set, with a style per role.
namespace Infragistics.Win.AppStyling
{
    public class StyleSetSettings
    {
        public RoleStylesCollection RoleStyles { get; } = new RoleStylesCollection();
    }
}
