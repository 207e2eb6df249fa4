using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: row.Cells.
	/// </summary>
	internal static class InstanceHolder0912
	{
		public static CellsCollection Invoke(UltraGridRow row)
		{
			return row.Cells;
		}
	}
}
