using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: cells[key].
	/// </summary>
	internal static class SingletonHolder116
	{
		public static UltraGridCell Invoke(CellsCollection cells, string key)
		{
			return cells[key];
		}
	}
}
