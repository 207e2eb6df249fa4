using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for Control.Dispose.
	/// </summary>
	internal static class Marker
	{
		public static void DisposeControl(Control control)
		{
			control.Dispose();
		}
	}
}
