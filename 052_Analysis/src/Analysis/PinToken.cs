using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Stands for Color.Red, the marker foreground of a severity without a marker type.
	/// </summary>
	internal static class PinToken
	{
		public static Color cb5aa1e1d66d0fe9e5d3b600e571717c8()
		{
			return Color.Red;
		}
	}
}
