using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Stands for SystemPens.ControlDark, the pen of a filter label's outline.
	/// </summary>
	internal static class Coin
	{
		public static Pen cb5aa1e1d66d0fe9e5d3b600e571717c8()
		{
			return SystemPens.ControlDark;
		}
	}
}
