// Stand-in for Infragistics.Win.AppStyling.Runtime.StyleSetsCollection (Infragistics NetAdvantage, not served by any registry): the style sets of a library, by name.
namespace Infragistics.Win.AppStyling.Runtime
{
    using System.Collections.Generic;

    public class StyleSetsCollection
    {
        private readonly Dictionary<string, StyleSetSettings> sets = new Dictionary<string, StyleSetSettings>();

        /// <summary>The named style set; a new one when <paramref name="createIfNotFound"/>, else null when it is missing.</summary>
        public StyleSetSettings GetStyleSetSettings(string name, bool createIfNotFound)
        {
            StyleSetSettings settings;
            if (!sets.TryGetValue(name ?? string.Empty, out settings) && createIfNotFound)
            {
                settings = new StyleSetSettings();
                sets[name ?? string.Empty] = settings;
            }

            return settings;
        }
    }
}
