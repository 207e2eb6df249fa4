using System;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// Summary for NonBeepingTextBox.
	/// </summary>
    public sealed class NonBeepingTextBox : TextBox
	{
        /// <summary>
        /// fires after an Enter key press
        /// </summary>
        public event EventHandler EnterPressed;

		public NonBeepingTextBox()
		{
		}
		
		/// <summary>
		/// ProcessDialogKey.
		/// </summary>
		/// <param name="keyData">Keys.</param>
		/// <return>bool.</return>
		protected override bool ProcessDialogKey(Keys keyData)
		{
		    // Returning true marks Enter as processed, so the form never sees it; EnterPressed is
		    // raised instead.
		    if (keyData == Keys.Return)
            {
                if (EnterPressed != null)
                {
                    EnterPressed(this, new EventArgs());
                }

                return true;
            }
            else if (keyData == Keys.Escape)
            {
                // disallow the dialog to close if the user presses Escape
                return true;
            }

			return base.ProcessDialogKey(keyData);
		}
	}
}
