using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.CodeItRight.Localization
{
	/// <summary>
	/// Stands for form.Icon = icon, the program's icon on a dialog of the analysis window.
	/// </summary>
	internal static class Localizer
	{
		public static void ApplyLocalizer(Form form, Icon icon)
		{
			form.Icon = icon;
		}
	}
}
