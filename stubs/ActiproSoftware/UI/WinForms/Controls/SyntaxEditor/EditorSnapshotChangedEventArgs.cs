// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangedEventArgs (a code editor library; not served on NuGet for net48 here):
// the arguments of the editor's text change: the text typed, empty when the change is not typing.
using System;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public class EditorSnapshotChangedEventArgs : EventArgs
    {
        public EditorSnapshotChangedEventArgs(string typedText)
        {
            TypedText = typedText ?? string.Empty;
        }

        public string TypedText { get; private set; }
    }
}
