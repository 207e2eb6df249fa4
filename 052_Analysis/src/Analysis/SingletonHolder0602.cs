using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: rows.All as rows.
	/// </summary>
	internal static class SingletonHolder0602
	{
		public static UltraGridRow[] Invoke(RowsCollection rows)
		{
			return rows.All;
		}
	}
}
