// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.AmbientHighlightingStyleRegistry (a code editor library; not served on NuGet for net48 here):
// the application's style registry: the classification types registered with their styles; a key asked for the first
// time gets a style with empty colours.
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.Implementation;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting
{
    public class AmbientHighlightingStyleRegistry : IHighlightingStyleRegistry
    {
        private static readonly AmbientHighlightingStyleRegistry instance = new AmbientHighlightingStyleRegistry();
        private readonly Dictionary<string, IHighlightingStyle> styles = new Dictionary<string, IHighlightingStyle>();
        private readonly Dictionary<string, IClassificationType> classificationTypes = new Dictionary<string, IClassificationType>();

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

        public IClassificationType GetClassificationType(string key)
        {
            IClassificationType classificationType;
            return classificationTypes.TryGetValue(key, out classificationType) ? classificationType : null;
        }

        public bool Register(IClassificationType classificationType, IHighlightingStyle style)
        {
            if (classificationTypes.ContainsKey(classificationType.Key))
            {
                return false;
            }

            classificationTypes[classificationType.Key] = classificationType;
            styles[classificationType.Key] = style;
            return true;
        }
    }
}
