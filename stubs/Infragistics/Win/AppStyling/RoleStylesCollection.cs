// Stand-in for Infragistics.Win.AppStyling.RoleStylesCollection (Infragistics NetAdvantage, not served by any registry): the styles of a style set by role name.
namespace Infragistics.Win.AppStyling
{
    using System.Collections.Generic;

    public class RoleStylesCollection
    {
        private readonly Dictionary<string, StyleSettings> styles = new Dictionary<string, StyleSettings>();

        /// <summary>The role's style; null when there is none and create is false.</summary>
        public StyleSettings GetStyleInfo(string roleName, bool create)
        {
            StyleSettings settings;
            if (!styles.TryGetValue(roleName, out settings) && create)
            {
                settings = styles[roleName] = new StyleSettings();
            }
            return settings;
        }
    }
}
