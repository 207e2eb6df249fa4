/*
 * Hosts one HtmlEditor and re-exposes its events: the designer wires the editor's events to
 * private handlers, which forward them to delegates stored by the custom event accessors.
 * GetTagEditor returns the designer-created editor until InformationVisible fires.
 */
using System;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    internal partial class WysiwygEditor : UserControl
    {
        private HtmlEditor wysiwygControl;
        private ItemChangedHandler onInvokeTagAction;
		private CommandCallback onShowTagAction;

        public WysiwygEditor()
		{
			InitializeComponent();

			// InitializeComponent must run first, because it creates the editor.
			wysiwygControl = wysiwygTagUserControl1;
		}

        public HtmlEditor GetTagEditor()
        {
            return wysiwygControl;
        }

        public event ItemChangedHandler ValueChanged
        {
            add { onInvokeTagAction += value; }
            remove { onInvokeTagAction -= value; }
        }

        public event CommandCallback StatusMessage
        {
            add { onShowTagAction += value; }
            remove { onShowTagAction -= value; }
        }

        private void wysiwygTagUserControl1_InformationVisible(
            object sender, EventArgs e)
        {
            // If the sender is not an HtmlEditor, GetTagEditor returns null afterwards.
            wysiwygControl = sender as HtmlEditor;
        }

        private void wysiwygTagUserControl1_InvokeTagAction(object sender, RichTextState e)
        {
            // The delegate is null until a subscriber is added.
            if (onInvokeTagAction != null)
            {
                onInvokeTagAction(sender, e);
            }
        }

        private void wysiwygTagUserControl1_ShowTagAction(string url)
        {
            if (onShowTagAction != null)
            {
                onShowTagAction(url);
            }
        }
    }
}
