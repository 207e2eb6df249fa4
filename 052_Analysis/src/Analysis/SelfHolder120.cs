using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: appearance.BackColor.
	/// </summary>
	internal static class SelfHolder120
	{
		public static System.Drawing.Color Invoke(Appearance appearance)
		{
			return appearance.BackColor;
		}
	}
}
