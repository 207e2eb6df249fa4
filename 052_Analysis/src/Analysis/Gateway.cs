using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: sortedColumns.Add(key, descending, groupBy).
	/// </summary>
	internal static class Gateway
	{
		public static int Invoke(SortedColumnsCollection sortedColumns, string key, bool descending, bool groupBy)
		{
			return sortedColumns.Add(key, descending, groupBy);
		}
	}
}
