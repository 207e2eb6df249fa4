// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation.SquiggleTagQuickInfoProvider (a code editor library; not served on NuGet for net48 here):
// the quick info that tells the text of an underlined error under the mouse (the text-box editor shows none).
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class SquiggleTagQuickInfoProvider
    {
    }
}
