// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
namespace ActiproSoftware.SyntaxEditor.EditActions
{
    /// <summary>
    /// Moves the caret to the same column of the line below.
    /// </summary>
    public class MoveDownAction : EditAction
    {
        public override void Execute(EditorView view)
        {
            string text = view.SyntaxEditor.Document.Text;
            int offset = view.Selection.StartOffset;
            int start = LineStart(text, offset);
            int next = text.IndexOf('\n', offset);
            if (next < 0)
            {
                return;
            }

            int nextEnd = LineEnd(text, next + 1);
            view.Selection.StartOffset = System.Math.Min(next + 1 + offset - start, nextEnd);
        }
    }
}
