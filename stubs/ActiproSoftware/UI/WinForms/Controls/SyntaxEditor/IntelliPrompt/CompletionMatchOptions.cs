// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.CompletionMatchOptions (a code editor library; not served on NuGet for net48 here): how typed text matches items.
using System;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt
{
    [Flags]
    public enum CompletionMatchOptions
    {
        None = 0,
        UseAcronyms = 1,
    }
}
