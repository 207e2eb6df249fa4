namespace DocumentationMaintenance
{
    using System.Drawing;
    using mshtml;

    /// <summary>
    /// The formatting at the caret of the WYSIWYG editor, which the comment editor's toolbar shows:
    /// the font states and colours, whether a link or a see reference can be inserted or removed,
    /// and the element (anchor, note or table) the caret is in.
    /// </summary>
    internal class RichTextState
    {
        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Underline { get; set; }

        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }

        public bool Link { get; set; }

        public bool See { get; set; }

        public bool Unlink { get; set; }

        public IHTMLElement HTMLElement { get; set; }
    }
}
