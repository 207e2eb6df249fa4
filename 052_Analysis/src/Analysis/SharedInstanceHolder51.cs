using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Stands for Color.LightSteelBlue, the start colour of a cell's bar.
	/// </summary>
	internal static class SharedInstanceHolder51
	{
		public static Color Call()
		{
			return Color.LightSteelBlue;
		}
	}
}
