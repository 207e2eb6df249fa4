using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for control.Refresh().
	/// </summary>
	internal static class SelfHolder129
	{
		public static void Invoke(Control control)
		{
			control.Refresh();
		}
	}
}
