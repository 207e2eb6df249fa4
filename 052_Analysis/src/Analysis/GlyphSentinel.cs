using System.Windows.Forms;

namespace Analysis
{
	/// <summary>
	/// Stands for the base window procedure (NativeWindow.DefWndProc).
	/// </summary>
	internal static class GlyphSentinel
	{
		public static void CallBaseWndProc(NativeWindow window, ref Message m)
		{
			window.DefWndProc(ref m);
		}
	}
}
