using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: grid.Rows.
	/// </summary>
	internal static class ActiveRowsGetter
	{
		public static RowsCollection Get(UltraGrid grid)
		{
			return grid.Rows;
		}

		public static RowsCollection Invoke(UltraGrid grid)
		{
			return grid.Rows;
		}
	}
}
