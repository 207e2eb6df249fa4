using System.Windows.Forms;
using TalreLio.CodeItRight.Gui;

namespace Analysis
{
	/// <summary>
	/// Stands for new ToolTip().SetToolTip(box.TextBox, text): the text box's tool tip (none for
	/// a null text).
	/// </summary>
	internal static class ToolTipHolder
	{
		public static void DefaultToolTip(this FlatTextBox box, string text)
		{
			new ToolTip().SetToolTip(box.TextBox, text);
		}
	}
}
