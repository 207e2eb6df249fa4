using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for control.Visible.
	/// </summary>
	internal static class DesignModeChecker
	{
		public static bool Apply(Control control)
		{
			return control.Visible;
		}

		public static bool Invoke(Control control)
		{
			return control.Visible;
		}
	}
}
