/*
 * Consumes Return and Escape as dialog keys, and Return also raises EnterPressed.
 */
using System;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
	public sealed class NonBeepingTextBox : TextBox
	{
		public NonBeepingTextBox()
		{}

		/// <summary>
		/// Starts with an empty handler, so raising it needs no null check.
		/// </summary>
		public event EventHandler EnterPressed = delegate {};

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				EnterPressed(this, EventArgs.Empty);
				return true;
			}

			if (keyData == Keys.Escape) return true;
			return base.ProcessDialogKey(keyData);
		}
	}
}
