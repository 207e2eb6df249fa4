// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangedEventArgs (a code editor library; not served on NuGet for net48 here):
// the arguments of the editor's TextChanged event (the callers read none of them).
using System;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public class EditorSnapshotChangedEventArgs : EventArgs
    {
    }
}
