// Stand-in for Infragistics.Win.AppStyling.Runtime.StyleSetSettings (Infragistics NetAdvantage, not served by any registry): one style set, its styles per role.
namespace Infragistics.Win.AppStyling.Runtime
{
    public class StyleSetSettings
    {
        private readonly RoleStylesCollection roleStyles = new RoleStylesCollection();

        public RoleStylesCollection RoleStyles
        {
            get { return roleStyles; }
        }
    }
}
