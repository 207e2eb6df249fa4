using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Summary for ReadOnlyRichTextBox.
	/// </summary>
    public sealed class ReadOnlyRichTextBox : RichTextBox
    {
        /// <summary>
        /// Creates a new ReadOnlyRichTextBox.
        /// </summary>
        public ReadOnlyRichTextBox()
        {
            // user cannot change text
            ReadOnly = true;

            // overridden just to be sure
            Cursor = Cursors.Default;

            // let's not make the control selectable so that it doesn't
            // get the focus
            SetStyle(ControlStyles.Selectable, false);
        }

        /// <summary>
        /// OnGotFocus event handler.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            // Focus is handed back to the owning form so the box never holds it or shows a caret.
            FindForm().Focus();
        }

        /// <summary>
        /// OnEnter event handler.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnEnter(EventArgs e)
        {
            // Entering the control gets the same redirection as receiving focus.
            FindForm().Focus();
        }

        /// <summary>
        /// Gets or sets ReadOnly.
        /// </summary>
        [DefaultValue(true)]
        public bool ReadOnly
        {
            get
            {
                // Always reports true and ignores assignments.
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets TabStop.
        /// </summary>
        [DefaultValue(false)]
        public bool TabStop
        {
            get 
            { 
                // user can not tab to this control
                return false;
            }
            set
            {
            }
        }
    }
}
