using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: cell.Value = value.
	/// </summary>
	internal static class CellValueSetter
	{
		public static void Invoke(UltraGridCell cell, object value)
		{
			cell.Value = value;
		}
	}
}
