// Stand-in for Infragistics.Win.AppStyling.ApplicationStyleLibrary (Infragistics NetAdvantage, not served by any registry): a loaded style library with its
// style sets (the stand-in reads no library file, so it knows no style set).
namespace Infragistics.Win.AppStyling
{
    using System.Collections.Generic;
    using System.IO;

    public class ApplicationStyleLibrary
    {
        private static readonly Dictionary<string, string> Themes = new Dictionary<string, string>();

        public StyleSetsCollection StyleSets { get; } = new StyleSetsCollection();

        /// <summary>Takes the library loaded under the name; one never loaded throws InvalidOperationException.</summary>
        public void LoadFromStyleManager(string libraryName)
        {
            if (StyleManager.GetFileName(libraryName) == null)
            {
                throw new System.InvalidOperationException("No style library is loaded under this name.");
            }
        }

        /// <summary>Makes the named style set the one the library's controls use.</summary>
        public static void SwitchToTheme(string libraryName, string styleSetName)
        {
            lock (Themes)
            {
                Themes[libraryName] = styleSetName;
            }
        }
    }
}
