// Stand-in for the editor view of ActiproSoftware.UI.WinForms.Controls.SyntaxEditor (a code editor library; not served on NuGet for net48 here):
// the one view of the text-box editor; its caret is the text box's, and its reader finds no tokens (the stand-in has no lexer).
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    internal class TextBoxEditorView : IEditorView, IEditorViewSelection, IEditorViewScroller
    {
        private readonly SyntaxEditor editor;

        public TextBoxEditorView(SyntaxEditor editor)
        {
            this.editor = editor;
        }

        public SyntaxEditor SyntaxEditor
        {
            get { return editor; }
        }

        public ITextSnapshot CurrentSnapshot
        {
            get { return editor.Document.CurrentSnapshot; }
        }

        public TextSnapshotOffset EndSnapshotOffset
        {
            get { return new TextSnapshotOffset(CurrentSnapshot, editor.SelectionStart + editor.SelectionLength); }
        }

        public IEditorViewSelection Selection
        {
            get { return this; }
        }

        public IEditorViewScroller Scroller
        {
            get { return this; }
        }

        public int CaretOffset
        {
            get { return editor.SelectionStart; }
            set { editor.Select(value, 0); }
        }

        public void ScrollToCaret()
        {
            editor.ScrollToCaret();
        }

        public ITextSnapshotReader GetReader()
        {
            return new Reader(editor.Text, editor.SelectionStart);
        }

        private class Reader : ITextSnapshotReader
        {
            private readonly string text;
            private int offset;

            public Reader(string text, int offset)
            {
                this.text = text ?? string.Empty;
                this.offset = offset;
            }

            public IToken Token
            {
                get { return null; }
            }

            public string TokenText
            {
                get { return null; }
            }

            public bool GoToPreviousCharacter(char character)
            {
                int found = offset > 0 ? text.LastIndexOf(character, System.Math.Min(offset, text.Length) - 1) : -1;
                if (found < 0)
                {
                    return false;
                }

                offset = found;
                return true;
            }

            public bool GoToNextToken()
            {
                return false;
            }

            public IToken ReadToken()
            {
                return null;
            }
        }
    }
}
