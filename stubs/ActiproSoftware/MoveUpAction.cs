// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
namespace ActiproSoftware.SyntaxEditor.EditActions
{
    /// <summary>
    /// Moves the caret to the same column of the line above.
    /// </summary>
    public class MoveUpAction : EditAction
    {
        public override void Execute(EditorView view)
        {
            string text = view.SyntaxEditor.Document.Text;
            int offset = view.Selection.StartOffset;
            int start = LineStart(text, offset);
            if (start == 0)
            {
                return;
            }

            int previousStart = LineStart(text, start - 1);
            int previousEnd = LineEnd(text, previousStart);
            view.Selection.StartOffset = System.Math.Min(previousStart + offset - start, previousEnd);
        }
    }
}
