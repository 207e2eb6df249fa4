using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.AutoSizeMode = value.
	/// </summary>
	internal static class TicketTag
	{
		public static void Invoke(UltraGridColumn column, ColumnAutoSizeMode value)
		{
			column.AutoSizeMode = value;
		}
	}
}
