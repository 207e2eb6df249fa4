// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.EditorDocument (a code editor library; not served on NuGet for net48 here).
// Only the members the project calls: the syntax language of the editor's document (a code document: its text follows the
// editor's, and its language's parser parses it on each change), and inserting text into the editor showing it.
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public class EditorDocument : CodeDocument
    {
        private readonly SyntaxEditor editor;

        public EditorDocument()
        {
        }

        internal EditorDocument(SyntaxEditor editor)
        {
            this.editor = editor;
        }

        public void InsertText(TextChangeTypes type, int offset, string text)
        {
            if (editor != null)
            {
                editor.Text = editor.Text.Insert(offset, text ?? string.Empty);
            }
        }
    }
}
