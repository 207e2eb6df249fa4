using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: Exists(key) on a grid collection.
	/// </summary>
	internal static class GridKeyChecker
	{
		public static bool Invoke(ColumnsCollection columns, string key)
		{
			return columns.Exists(key);
		}

		public static bool Invoke(CellsCollection cells, string key)
		{
			return cells.Exists(key);
		}

		public static bool Invoke(ValueListsCollection valueLists, string key)
		{
			return valueLists.Exists(key);
		}
	}
}
