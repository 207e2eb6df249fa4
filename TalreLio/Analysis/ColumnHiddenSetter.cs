using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.Hidden = value.
	/// </summary>
	internal static class ColumnHiddenSetter
	{
		public static void Invoke(UltraGridColumn column, bool value)
		{
			column.Hidden = value;
		}
	}
}
