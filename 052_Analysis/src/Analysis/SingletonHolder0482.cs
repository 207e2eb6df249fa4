using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: grid.Selected.
	/// </summary>
	internal static class SingletonHolder0482
	{
		public static Selected Get(UltraGrid grid)
		{
			return grid.Selected;
		}

		public static Selected Invoke(UltraGrid grid)
		{
			return grid.Selected;
		}
	}
}
