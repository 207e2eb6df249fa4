// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
namespace ActiproSoftware.SyntaxEditor.Commands
{
    public class MoveToLineEndAction : EditAction
    {
        public override void Execute(EditorView view)
        {
            view.Selection.StartOffset = LineEnd(view.SyntaxEditor.Document.Text, view.Selection.StartOffset);
        }
    }
}
