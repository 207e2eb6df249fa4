using System.Windows.Forms;

using TalreLio.Core.Services;

namespace Analysis
{
	/// <summary>
	/// The commands' message boxes with a "do not show this again" box, shown through the
	/// registered MessageService.
	/// </summary>
	internal static class MessageBoxHelper
	{
		public static DialogResult ShowCustomMessageBox(string message, MessageBoxIcon icon, int messageHeight, out bool showAgain)
		{
			MessageService messageService = (MessageService)ServiceManager.Services.GetService(typeof(MessageService));
			return messageService.ShowCustomMessageBox(message, icon, messageHeight, out showAgain);
		}

		/// <summary>
		/// A failed checkout: the message and the offer of the help topic on it; Yes opens it.
		/// </summary>
		public static DialogResult ShowCheckoutFailedMessageBox(string message)
		{
			return MessageBox.Show(message + "\n\nDo you want to read the help topic on failed checkouts?", TalreLio.Core.Constants.ApplicationShortName, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
		}
	}
}
