using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Stands for SystemColors.Control.
	/// </summary>
	internal static class SelfHolder089
	{
		public static Color Invoke()
		{
			return SystemColors.Control;
		}
	}
}
