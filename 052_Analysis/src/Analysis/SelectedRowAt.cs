using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: rows[index].
	/// </summary>
	internal static class SelectedRowAt
	{
		public static UltraGridRow Invoke(SelectedRowsCollection rows, int index)
		{
			return rows[index];
		}
	}
}
