// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
// The editor derives from TextBox: it holds its text in Document and shows it.
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class SyntaxEditor : TextBox
    {
        private readonly Document document;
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
        }

        public EditorView SelectedView
        {
            get { return selectedView; }
        }
    }
}
