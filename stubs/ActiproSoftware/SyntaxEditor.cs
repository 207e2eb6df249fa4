// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
// The editor derives from TextBox: it holds its text in Document and shows it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class SyntaxEditor : TextBox
    {
        private Document document;
        private readonly EditorView selectedView;

        public SyntaxEditor()
        {
            Multiline = true;
            document = new Document(this);
            selectedView = new EditorView(this);
        }

        public Document Document
        {
            get { return document; }
            set
            {
                document = value ?? new Document();
                document.Attach(this);
            }
        }

        public Font LineNumberMarginFont { get; set; }

        public bool LineNumberMarginVisible { get; set; }

        public int SelectionMarginWidth { get; set; }

        public SyntaxEditorSplitType SplitType { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            if (document != null)
            {
                document.OnEditorTextChanged(Text);
            }

            base.OnTextChanged(e);
        }

        public EditorView SelectedView
        {
            get { return selectedView; }
        }
    }
}
