using System.Drawing;
using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for form.Icon = icon, the program's icon on a dialog.
	/// </summary>
	internal static class FormIconHolder
	{
		public static void SetCustomThemeColors(this Form form, Icon icon)
		{
			form.Icon = icon;
		}
	}
}
