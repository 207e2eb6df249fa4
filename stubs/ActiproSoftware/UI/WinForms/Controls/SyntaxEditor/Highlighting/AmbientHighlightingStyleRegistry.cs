// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.AmbientHighlightingStyleRegistry (a code editor library; not served on NuGet for net48 here):
// the application's style registry; a key asked for the first time gets a style with empty colours.
using System.Collections.Generic;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting
{
    public class AmbientHighlightingStyleRegistry : IHighlightingStyleRegistry
    {
        private static readonly AmbientHighlightingStyleRegistry instance = new AmbientHighlightingStyleRegistry();
        private readonly Dictionary<string, IHighlightingStyle> styles = new Dictionary<string, IHighlightingStyle>();

        public static IHighlightingStyleRegistry Instance
        {
            get { return instance; }
        }

        public IHighlightingStyle GetRegisteredStyle(string key)
        {
            IHighlightingStyle style;
            if (!styles.TryGetValue(key, out style))
            {
                style = new HighlightingStyle();
                styles[key] = style;
            }

            return style;
        }
    }
}
