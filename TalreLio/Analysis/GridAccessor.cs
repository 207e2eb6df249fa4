using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: grid.DisplayLayout.
	/// </summary>
	internal static class GridAccessor
	{
		public static UltraGridLayout Get(UltraGrid grid)
		{
			return grid.DisplayLayout;
		}

		public static UltraGridLayout Call(UltraGrid grid)
		{
			return grid.DisplayLayout;
		}
	}
}
