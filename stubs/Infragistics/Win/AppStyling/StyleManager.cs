// Stand-in for Infragistics.Win.AppStyling.StyleManager (Infragistics NetAdvantage, not served by any registry): style library files loaded under a name.
namespace Infragistics.Win.AppStyling
{
    using System.Collections.Generic;
    using System.IO;

    public static class StyleManager
    {
        private static readonly Dictionary<string, string> Libraries = new Dictionary<string, string>();

        /// <summary>Loads the library file under the name; a missing file throws FileNotFoundException.</summary>
        public static void Load(string fileName, bool loadAsync, string libraryName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("The style library file was not found.", fileName);
            }
            lock (Libraries)
            {
                Libraries[libraryName] = fileName;
            }
        }

        internal static string GetFileName(string libraryName)
        {
            lock (Libraries)
            {
                string fileName;
                return Libraries.TryGetValue(libraryName, out fileName) ? fileName : null;
            }
        }
    }
}
