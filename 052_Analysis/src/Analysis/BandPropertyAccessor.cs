using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: band.Header.
	/// </summary>
	internal static class BandPropertyAccessor
	{
		public static BandHeader Invoke(UltraGridBand band)
		{
			return band.Header;
		}
	}
}
