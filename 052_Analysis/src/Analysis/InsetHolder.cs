using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: grid.ActiveRow.
	/// </summary>
	internal static class InsetHolder
	{
		public static UltraGridRow Get(UltraGrid grid)
		{
			return grid.ActiveRow;
		}

		public static UltraGridRow Invoke(UltraGrid grid)
		{
			return grid.ActiveRow;
		}
	}
}
