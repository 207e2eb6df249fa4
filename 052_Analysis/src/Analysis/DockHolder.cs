using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Stands for Color.White, the end colour of a cell's bar.
	/// </summary>
	internal static class DockHolder
	{
		public static Color Call()
		{
			return Color.White;
		}
	}
}
