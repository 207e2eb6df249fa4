namespace DocumentationMaintenance
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// The WYSIWYG pane of the comment editor. It holds the HTML tag editor and passes on its
    /// format state (InvokeTagAction) and its command links (ShowTagAction); InformationVisible
    /// tells that the tag editor got the focus.
    /// </summary>
    internal class HtmlEditor : UserControl
    {
        private readonly TagEditor tagEditor;

        public HtmlEditor()
        {
            tagEditor = new TagEditor();
            tagEditor.Dock = DockStyle.Fill;
            tagEditor.FormatStateChanged += new ItemChangedHandler(OnFormatStateChanged);
            tagEditor.NavigationRequested += new CommandCallback(OnNavigationRequested);
            tagEditor.Enter += new EventHandler(OnTagEditorEnter);
            Controls.Add(tagEditor);
        }

        public event EventHandler InformationVisible;

        public event ItemChangedHandler InvokeTagAction;

        public event CommandCallback ShowTagAction;

        /// <summary>
        /// The tag editor that shows the page and runs the formatting commands.
        /// </summary>
        public TagEditor GetHtmlControl()
        {
            return tagEditor;
        }

        private void OnFormatStateChanged(object sender, RichTextState e)
        {
            if (InvokeTagAction != null)
            {
                InvokeTagAction(sender, e);
            }
        }

        private void OnNavigationRequested(string commandName)
        {
            if (ShowTagAction != null)
            {
                ShowTagAction(commandName);
            }
        }

        private void OnTagEditorEnter(object sender, EventArgs e)
        {
            if (InformationVisible != null)
            {
                InformationVisible(this, e);
            }
        }
    }
}
