// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>
    /// An action that moves the caret of a view.
    /// </summary>
    public abstract class EditAction
    {
        public abstract void Execute(EditorView view);

        internal static int LineStart(string text, int offset)
        {
            return offset <= 0 ? 0 : text.LastIndexOf('\n', offset - 1) + 1;
        }

        internal static int LineEnd(string text, int offset)
        {
            int end = text.IndexOf('\n', offset);
            if (end < 0)
            {
                return text.Length;
            }

            return end > 0 && text[end - 1] == '\r' && end - 1 >= offset ? end - 1 : end;
        }
    }
}
