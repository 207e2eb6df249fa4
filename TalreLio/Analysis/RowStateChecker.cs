using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: row.Hidden.
	/// </summary>
	internal static class RowStateChecker
	{
		public static bool Invoke(UltraGridRow row)
		{
			return row.Hidden;
		}
	}
}
