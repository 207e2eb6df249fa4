// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor (a code editor library; not served on NuGet for net48 here).
// Only the members the project calls: a multi-line text box showing its text, with the margin, wrap and scroll-bar
// settings recorded (the stand-in colours and folds nothing), its document's language and one view. A text change is
// told to TextChanged and to the language's IEditorDocumentTextChangeEventSink services (the typed character with it).
using System;
using System.Windows.Forms;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public class SyntaxEditor : TextBox
    {
        private readonly EditorDocument document;
        private readonly IEditorView activeView;
        private string typedText;

        public SyntaxEditor()
        {
            Multiline = true;
            document = new EditorDocument(this);
            activeView = new TextBoxEditorView(this);
        }

        /// <summary>Raised when the text changes, whether typed or set.</summary>
        public new event EventHandler<EditorSnapshotChangedEventArgs> TextChanged;

        public EditorDocument Document
        {
            get { return document; }
        }

        public IEditorView ActiveView
        {
            get { return activeView; }
        }

        public bool AreIndentationGuidesVisible { get; set; }

        public bool CanSplitHorizontally { get; set; }

        public bool IsCurrentLineHighlightingEnabled { get; set; }

        public bool IsDelimiterHighlightingEnabled { get; set; }

        public bool IsIndicatorMarginVisible { get; set; }

        public bool IsLineNumberMarginVisible { get; set; }

        public bool IsOutliningMarginVisible { get; set; }

        public bool IsSelectionMarginVisible { get; set; }

        public WordWrapMode WordWrapMode { get; set; }

        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }

        /// <summary>A typed character is the text of the change that follows; the sinks hear of it before.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            typedText = char.IsControl(e.KeyChar) ? null : e.KeyChar.ToString();
            if (typedText != null)
            {
                foreach (IEditorDocumentTextChangeEventSink sink in EventSinks())
                {
                    sink.NotifyDocumentTextChanging(this, new EditorSnapshotChangingEventArgs(typedText));
                }
            }

            base.OnKeyPress(e);
            if (e.Handled)
            {
                typedText = null;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            EditorSnapshotChangedEventArgs args = new EditorSnapshotChangedEventArgs(typedText);
            typedText = null;
            document.SetText(Text);
            base.OnTextChanged(e);
            if (TextChanged != null)
            {
                TextChanged(this, args);
            }

            foreach (IEditorDocumentTextChangeEventSink sink in EventSinks())
            {
                sink.NotifyDocumentTextChanged(this, args);
            }
        }

        private System.Collections.Generic.IEnumerable<IEditorDocumentTextChangeEventSink> EventSinks()
        {
            if (document.Language == null)
            {
                return new IEditorDocumentTextChangeEventSink[0];
            }

            return document.Language.GetServices<IEditorDocumentTextChangeEventSink>();
        }
    }
}
