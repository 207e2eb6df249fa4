// Stand-in for Infragistics.Win.AppStyling.Runtime.RoleStylesCollection (Infragistics NetAdvantage, not served by any registry): the styles of a style set, by role name.
namespace Infragistics.Win.AppStyling.Runtime
{
    using System.Collections.Generic;

    public class RoleStylesCollection
    {
        private readonly Dictionary<string, StyleSettings> styles = new Dictionary<string, StyleSettings>();

        /// <summary>The role's style; a new one when <paramref name="createIfNotFound"/>, else null when it is missing.</summary>
        public StyleSettings GetStyleInfo(string roleName, bool createIfNotFound)
        {
            StyleSettings settings;
            if (!styles.TryGetValue(roleName ?? string.Empty, out settings) && createIfNotFound)
            {
                settings = new StyleSettings();
                styles[roleName ?? string.Empty] = settings;
            }

            return settings;
        }
    }
}
