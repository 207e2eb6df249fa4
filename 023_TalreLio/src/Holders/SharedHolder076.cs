using System.Drawing;
using System.Windows.Forms;

namespace Holders
{
	/// <summary>
	/// Stands for the plain call its callers make: form.Icon (the profile editor's icon on the dialogs it opens).
	/// </summary>
	internal static class SharedHolder076
	{
		public static Icon Invoke(Form form)
		{
			return form.Icon;
		}
	}
}
