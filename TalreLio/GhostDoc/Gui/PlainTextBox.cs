using System;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// A RichTextBox-derived control which does not allow pasting of formatted text.
	/// </summary>
    public sealed class PlainTextBox : RichTextBox
    {
        /// <summary>
        /// used for key combo handling
        /// </summary>
        private bool _controlKeyPressed;

        /// <summary>
        /// used for key combo handling
        /// </summary>
        private bool _shiftKeyPressed;

        /// <summary>
        /// Initializes a new instance of the PlainTextBox class.
        /// </summary>
        public PlainTextBox()
        {
        }

        protected override void OnLostFocus(EventArgs e)
        {
            _controlKeyPressed = false;
            _shiftKeyPressed = false;
            base.OnLostFocus(e);
        }

        #region WndProc
        /// <summary>
        /// Handles raw Windows messages.
        /// </summary>
        /// <param name="m">Message to process.</param>
        protected override void WndProc(ref Message m)
        {
            // this flag is set by the handling code. we don't have to
            // call the base WndProc if this flag is set
            bool handled = false;

            // Win32 message ids for WM_KEYUP, WM_KEYDOWN, WM_PASTE, WM_COPY and WM_CUT.
            const int wmKeyUp = 0x0101;
            const int wmKeyDown = 0x0100;
            const int wmPaste = 0x0302;
            const int wmCopy = 0x0301;
            const int wmCut = 0x0300;
            // Virtual-key codes: VK_SHIFT, VK_CONTROL, then letters, which equal their uppercase
            // ASCII codes ('V' is 0x56), then VK_INSERT and VK_DELETE.
            const int vmSHIFT = 0x10;
            const int vmCONTROL = 0x11;
            const int vmV = 0x56;
            const int vmC = 0x43;
            const int vmX = 0x58;
            const int vmINSERT = 0x2D;
            const int vmDELETE = 0x2E;

            switch (m.Msg)
            {
                // Modifier state is tracked only from the key messages this control receives.
                case wmKeyUp:
                    {
                        // check whether one of the handled key combinations is active
                        if ((int)m.WParam == vmCONTROL)
                        {
                            _controlKeyPressed = false;
                        }
                        else if ((int)m.WParam == vmSHIFT)
                        {
                            _shiftKeyPressed = false;
                        }

                        break;
                    }
                // Modifier presses are recorded first. A combination is consumed only when its
                // handler returns true; otherwise the key falls through to the base control.
                case wmKeyDown:
                    {
                        // a key has been pressed
                        // check whether one of the handled key combinations is active
                        if ((int)m.WParam == vmCONTROL)
                        {
                            _controlKeyPressed = true;
                        }
                        else if ((int)m.WParam == vmSHIFT)
                        {
                            _shiftKeyPressed = true;
                        }
                        else if (_controlKeyPressed && (int)m.WParam == vmV)
                        {
                            // ctrl + v
                            handled = Paste();
                        }
                        else if (_controlKeyPressed && (int)m.WParam == vmX)
                        {
                            // ctrl + x
                            handled = Cut();
                        }
                        else if (_controlKeyPressed && (int)m.WParam == vmC)
                        {
                            // ctrl + c
                            handled = Copy();
                        }
                        else if (_shiftKeyPressed && (int)m.WParam == vmINSERT)
                        {
                            // shift + insert
                            handled = Paste();
                        }
                        else if (_shiftKeyPressed && (int)m.WParam == vmDELETE)
                        {
                            // shift + delete
                            handled = Cut();
                        }
                        else if (_controlKeyPressed && (int)m.WParam == vmINSERT)
                        {
                            // ctrl + insert
                            handled = Copy();
                        }
                        break;
                    }
                // Paste requests from any other source, such as the context menu, also insert
                // plain text.
                case wmPaste:
                    {
                        // WM_PASTE message recieved
                        handled = Paste();
                        break;
                    }
                case wmCopy:
                    {
                        // ctrl+c = WM_COPY message recieved
                        handled = Copy();
                        break;
                    }
                case wmCut:
                    {
                        // ctrl+x = WM_CUT message recieved
                        handled = Cut();
                        break;
                    }
            }

            // A handled message returns 0 and never reaches the base RichTextBox, so the formatted
            // clipboard content is not inserted a second time.
            if (handled)
            {
                m.Result = new IntPtr(0);
            }
            else
            {
                base.WndProc(ref m);
            }
        }
        #endregion

        #region Paste, Cut and Copy
        /// <summary>
        /// Handles paste message, replaces current selection with clipboard text.
        /// </summary>
        /// <returns>True if message has been handled, false otherwise.</returns>
        private bool Paste() 
        {
            // Only the plain text format is read and inserted through SelectedText, so formatting
            // on the clipboard is dropped.
            IDataObject dataObject = Clipboard.GetDataObject();
            if (dataObject.GetDataPresent(DataFormats.Text))
            {
                SelectedText = dataObject.GetData(DataFormats.Text).ToString();
                return true;
            }
            else
            {
                // Without a text format the message is left to the base control.
                return false;
            }
        }

        /// <summary>
        /// Handles cut message, cuts current selection to clipboard.
        /// </summary>
        /// <returns>True if message has been handled, false otherwise.</returns>
        private bool Cut()
        {
            // With an empty selection nothing is put on the clipboard and the base control handles
            // the message.
            if (SelectedText.Length > 0)
            {
                // The true argument keeps the text on the clipboard after the application exits.
                Clipboard.SetDataObject(SelectedText, true);
                SelectedText = String.Empty;
                return true;
            }
            else 
            {
                return false;
            }
        }
        
        /// <summary>
        /// Handles copy message, copies cuurent selection to clipboard.
        /// </summary>
        /// <returns>True if message has been handled, false otherwise.</returns>
        private bool Copy() 
        {
            if (SelectedText.Length > 0) 
            {
                Clipboard.SetDataObject(SelectedText, true);
                return true;
            }
            else 
            {
                return false;
            }
        }
        #endregion
    }
}
