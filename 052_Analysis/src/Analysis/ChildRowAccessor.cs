using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: row.GetChild(child).
	/// </summary>
	internal static class ChildRowAccessor
	{
		public static UltraGridRow Invoke(UltraGridRow row, ChildRow child)
		{
			return row.GetChild(child);
		}
	}
}
