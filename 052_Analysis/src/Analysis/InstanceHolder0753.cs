using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for Application.DoEvents: lets the window handle pending messages during long runs.
	/// </summary>
	internal static class InstanceHolder0753
	{
		public static void CheckAbort()
		{
			Application.DoEvents();
		}
	}
}
