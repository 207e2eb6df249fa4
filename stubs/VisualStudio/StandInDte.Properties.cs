// Stand-in for Visual Studio's options as its automation object gives them (EnvDTE DTE.get_Properties(category, page),
// supplied by the IDE): the Tools > Options pages the packages read, with the values a new IDE has: the text editor's
// Fonts and Colors (its font, and its display items' colours: Plain Text black on white), Visual Basic's pretty listing
// (on) and the tab size (4). The IDE keeps a value set on a page. An unknown page is an invalid argument, as in the IDE.
using System;
using System.Collections.Generic;

namespace VisualStudio.StandIn
{
    public partial class StandInDte
    {
        private readonly Dictionary<string, StandInProperties> options = new Dictionary<string, StandInProperties>(StringComparer.OrdinalIgnoreCase);

        public EnvDTE.Properties get_Properties(string Category, string Page)
        {
            string key = Category + "\\" + Page;
            if (!options.ContainsKey(key))
            {
                var values = new Dictionary<string, object>();
                switch (key.ToLowerInvariant())
                {
                    case "fontsandcolors\\texteditor":
                        values.Add("FontFamily", "Consolas");
                        values.Add("FontSize", (short)10);
                        values.Add("FontsAndColorsItems", new StandInFontsAndColorsItems(this, new StandInColorableItems("Plain Text", 0x000000, 0xFFFFFF)));
                        break;
                    case "texteditor\\basic-specific":
                        values.Add("PrettyListing", true);
                        break;
                    case "texteditor\\alllanguages":
                    case "texteditor\\csharp":
                        values.Add("TabSize", (short)4);
                        break;
                    default:
                        throw new ArgumentException("No options page " + key, "Page");
                }
                options.Add(key, new StandInProperties(this, this, values, true));
            }
            return options[key];
        }
    }
}
