using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: band.SortedColumns.
	/// </summary>
	internal static class InstanceHolder0593
	{
		public static SortedColumnsCollection Invoke(UltraGridBand band)
		{
			return band.SortedColumns;
		}
	}
}
