using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: band.Layout.
	/// </summary>
	internal static class StaticHolder059
	{
		public static UltraGridLayout Invoke(UltraGridBand band)
		{
			return band.Layout;
		}
	}
}
