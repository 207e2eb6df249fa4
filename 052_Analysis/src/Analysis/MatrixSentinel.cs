using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: header.Appearance = appearance.
	/// </summary>
	internal static class MatrixSentinel
	{
		public static void Invoke(BandHeader header, Appearance appearance)
		{
			header.Appearance = appearance;
		}
	}
}
