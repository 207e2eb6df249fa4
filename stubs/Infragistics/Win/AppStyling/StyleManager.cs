// Stand-in for Infragistics.Win.AppStyling.StyleManager (Infragistics NetAdvantage, not served by any registry): loads an
// application style library (.isl) under a name. The stand-in reads no style sets from the file.
namespace Infragistics.Win.AppStyling
{
    public static class StyleManager
    {
        public static void Load(string fileName, bool resolveAsApplicationStyleLibrary, string name)
        {
        }
    }
}
