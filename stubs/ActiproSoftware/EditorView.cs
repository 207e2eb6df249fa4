// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
namespace ActiproSoftware.SyntaxEditor
{
    public class EditorView
    {
        private readonly SyntaxEditor editor;
        private readonly Selection selection = new Selection();

        internal EditorView(SyntaxEditor editor)
        {
            this.editor = editor;
        }

        public SyntaxEditor SyntaxEditor
        {
            get { return editor; }
        }

        public Selection Selection
        {
            get { return selection; }
        }

        public void RaiseEditAction(EditAction action)
        {
            action.Execute(this);
        }
    }
}
