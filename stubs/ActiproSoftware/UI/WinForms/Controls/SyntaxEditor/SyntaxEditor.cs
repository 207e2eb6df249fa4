// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor (a code editor library; not served on NuGet for net48 here).
// Only the members the project calls: a multi-line text box showing its text, with the margin, wrap and scroll-bar
// settings recorded (the stand-in colours and folds nothing) and its document's language.
using System;
using System.Windows.Forms;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public class SyntaxEditor : TextBox
    {
        private readonly EditorDocument document = new EditorDocument();

        public SyntaxEditor()
        {
            Multiline = true;
        }

        /// <summary>Raised when the text changes, whether typed or set.</summary>
        public new event EventHandler<EditorSnapshotChangedEventArgs> TextChanged;

        public EditorDocument Document
        {
            get { return document; }
        }

        public bool IsCurrentLineHighlightingEnabled { get; set; }

        public bool IsDelimiterHighlightingEnabled { get; set; }

        public bool IsIndicatorMarginVisible { get; set; }

        public bool IsLineNumberMarginVisible { get; set; }

        public bool IsOutliningMarginVisible { get; set; }

        public bool IsSelectionMarginVisible { get; set; }

        public WordWrapMode WordWrapMode { get; set; }

        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (TextChanged != null)
            {
                TextChanged(this, new EditorSnapshotChangedEventArgs());
            }
        }
    }
}
