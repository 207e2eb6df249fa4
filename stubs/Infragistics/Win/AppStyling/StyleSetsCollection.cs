// Stand-in for Infragistics.Win.AppStyling.StyleSetsCollection (Infragistics NetAdvantage, not served by any registry): the style sets of a library.
namespace Infragistics.Win.AppStyling
{
    using System.Collections.Generic;

    public class StyleSetsCollection
    {
        private readonly Dictionary<string, StyleSetSettings> sets = new Dictionary<string, StyleSetSettings>();

        /// <summary>The named style set; null when there is none and create is false.</summary>
        public StyleSetSettings GetStyleSetSettings(string name, bool create)
        {
            StyleSetSettings settings;
            if (!sets.TryGetValue(name, out settings) && create)
            {
                settings = sets[name] = new StyleSetSettings();
            }
            return settings;
        }
    }
}
