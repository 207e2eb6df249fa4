// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.IHighlightingStyleRegistry (a code editor library; not served on NuGet for net48 here):
// the classification types registered with their styles, by key.
using ActiproSoftware.Text;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting
{
    public interface IHighlightingStyleRegistry
    {
        IHighlightingStyle GetRegisteredStyle(string key);

        /// <summary>The classification type registered under the key; null where none is.</summary>
        IClassificationType GetClassificationType(string key);

        /// <summary>Registers the type with its style; false where a type of its key was registered already (it stays).</summary>
        bool Register(IClassificationType classificationType, IHighlightingStyle style);
    }
}
