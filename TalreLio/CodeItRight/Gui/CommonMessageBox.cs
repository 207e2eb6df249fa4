using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui
{
	/// <summary>
	/// The message box the add-in's dialogs show over their own window.
	/// </summary>
	public static class CommonMessageBox
	{
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(owner, text, caption, buttons, icon);
		}
	}
}
