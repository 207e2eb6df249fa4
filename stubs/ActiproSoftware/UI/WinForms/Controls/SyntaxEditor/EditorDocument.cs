// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.EditorDocument (a code editor library; not served on NuGet for net48 here).
// Only the members the project calls: the syntax language of the editor's document, and inserting text into the editor showing it.
using ActiproSoftware.Text;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public class EditorDocument
    {
        private readonly SyntaxEditor editor;

        public EditorDocument()
        {
        }

        internal EditorDocument(SyntaxEditor editor)
        {
            this.editor = editor;
        }

        public ISyntaxLanguage Language { get; set; }

        public void InsertText(TextChangeTypes type, int offset, string text)
        {
            if (editor != null)
            {
                editor.Text = editor.Text.Insert(offset, text ?? string.Empty);
            }
        }
    }
}
