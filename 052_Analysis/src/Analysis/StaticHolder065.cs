using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: band.Columns.
	/// </summary>
	internal static class StaticHolder065
	{
		public static ColumnsCollection Invoke(UltraGridBand band)
		{
			return band.Columns;
		}
	}
}
