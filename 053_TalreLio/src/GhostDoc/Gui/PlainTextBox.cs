/*
 * A rich text box whose cut, copy and paste move plain text only. WndProc tracks Ctrl and Shift
 * from key-down and key-up messages. It routes Ctrl+X/C/V, Shift+Delete, Shift+Insert, Ctrl+Insert
 * and the cut, copy and paste window messages to three helpers. It skips the base handler when a
 * helper reports that it acted.
 */
using System;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
	public sealed class PlainTextBox : RichTextBox
	{
		/// <summary>
		/// Set on Ctrl key-down and cleared on key-up or on focus loss.
		/// </summary>
		private bool ctrlPressed;
		private bool shiftPressed;

		public PlainTextBox()
		{}

		protected override void OnLostFocus(EventArgs e)
		{
			// Key-up can arrive while focus is elsewhere, so clearing here keeps a stale modifier
			// from turning a later plain key into a shortcut.
			ctrlPressed = false;
			shiftPressed = false;
			base.OnLostFocus(e);
		}

		protected override void WndProc(ref Message m)
		{
			bool overrideAction = false;
			switch (m.Msg)
			{
				case 0x100: // WM_KEYDOWN
					if (((WM) m.WParam.ToInt32()) == WM.VK_CONTROL)
					{
						ctrlPressed = true;
					}
					else if (((WM) m.WParam.ToInt32()) == WM.VK_SHIFT)
					{
						shiftPressed = true;
					}
					else if (ctrlPressed && ((WM) m.WParam.ToInt32()) == WM.VK_V)
						overrideAction = SimplePaste();
					else if (ctrlPressed && ((WM) m.WParam.ToInt32()) == WM.VK_X)
						overrideAction = SimpleCut();
					else if (ctrlPressed && ((WM) m.WParam.ToInt32()) == WM.VK_C)
						overrideAction = SimpleCopy();
					else if (shiftPressed && ((WM) m.WParam.ToInt32()) == WM.VK_DELETE)
						overrideAction = SimpleCut();
					else if (shiftPressed && ((WM) m.WParam.ToInt32()) == WM.VK_INSERT)
						overrideAction = SimplePaste();
					else if (ctrlPressed && ((WM) m.WParam.ToInt32()) == WM.VK_INSERT)
						overrideAction = SimpleCopy();
					break;
				case 0x101: // WM_KEYUP
					if (((WM) m.WParam.ToInt32()) == WM.VK_CONTROL)
						ctrlPressed = false;
					else if (((WM) m.WParam.ToInt32()) == WM.VK_SHIFT)
						shiftPressed = false;
					break;
				case 0x300: // WM_CUT
					overrideAction = SimpleCut();
					break;
				case 0x301: // WM_COPY
					overrideAction = SimpleCopy();
					break;
				case 0x302: // WM_PASTE
					overrideAction = SimplePaste();
					break;
			}

			// A helper that returns false, for example paste with no text on the clipboard, lets
			// the base control handle the message as usual.
			if (overrideAction)
			{
				m.Result = new IntPtr(0);
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		private enum WM
		{
			VK_CONTROL = 0x11,
			VK_X = 0x58,
			VK_C = 0x43,
			VK_V = 0x56,
			VK_DELETE = 0x2E,
			VK_INSERT = 0x2D,
			VK_SHIFT = 0x10
		}

		private bool SimplePaste()
		{
			IDataObject idata = Clipboard.GetDataObject();
			if (idata.GetDataPresent(DataFormats.Text))
			{
				// Replaces the selection, or inserts at the caret when nothing is selected.
				SelectedText = idata.GetData(DataFormats.Text).ToString();
				return true;
			}
			return false;
		}

		private bool SimpleCopy()
		{
			if (SelectedText.Length > 0)
			{
				string data = SelectedText;

				// The second argument keeps the text on the clipboard after the application exits.
				Clipboard.SetDataObject(data, true);
				return true;
			}
			return false;
		}

		private bool SimpleCut()
		{
			if (SelectedText.Length > 0)
			{
				string data = SelectedText;
				Clipboard.SetDataObject(data, true);
				SelectedText = string.Empty;
				return true;
			}
			return false;
		}
	}
}
