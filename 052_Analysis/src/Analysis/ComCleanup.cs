using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for Application.DoEvents.
	/// </summary>
	internal static class ComCleanup
	{
		public static void Invoke()
		{
			Application.DoEvents();
		}
	}
}
