// Stand-in for Infragistics.Win.AppStyling.Runtime.ApplicationStyleLibrary (Infragistics NetAdvantage, not served by any registry): the style sets of a
// library loaded through StyleManager. The stand-in reads no .isl file, so it holds no style set.
namespace Infragistics.Win.AppStyling.Runtime
{
    public class ApplicationStyleLibrary
    {
        private readonly StyleSetsCollection styleSets = new StyleSetsCollection();

        public StyleSetsCollection StyleSets
        {
            get { return styleSets; }
        }

        public void LoadFromStyleManager(string libraryName)
        {
        }

        /// <summary>Makes <paramref name="styleSetName"/> of the named library the one in use.</summary>
        public static void SwitchToTheme(string libraryName, string styleSetName)
        {
        }
    }
}
