using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: band.ColHeadersVisible = value.
	/// </summary>
	internal static class SharedInstanceHolder88
	{
		public static void Invoke(UltraGridBand band, bool value)
		{
			band.ColHeadersVisible = value;
		}
	}
}
