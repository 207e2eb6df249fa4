// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.EditorSnapshotChangingEventArgs (a code editor library; not served on NuGet for net48 here):
// the arguments of a text change about to be made (the text typed, empty when the change is not typing).
using System;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public class EditorSnapshotChangingEventArgs : EventArgs
    {
        public EditorSnapshotChangingEventArgs(string typedText)
        {
            TypedText = typedText ?? string.Empty;
        }

        public string TypedText { get; private set; }
    }
}
