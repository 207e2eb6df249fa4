using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.CellAppearance.
	/// </summary>
	internal static class ColumnAppearance
	{
		public static Appearance Invoke(UltraGridColumn column)
		{
			return column.CellAppearance;
		}
	}
}
