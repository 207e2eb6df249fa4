using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for MessageBox.Show with an owner.
	/// </summary>
	internal static class MessageDialogShower
	{
		public static DialogResult Invoke(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(owner, text, caption, buttons, icon);
		}
	}
}
