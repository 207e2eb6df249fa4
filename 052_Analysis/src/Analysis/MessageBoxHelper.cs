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
	}
}
