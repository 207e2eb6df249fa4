using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.Width = value.
	/// </summary>
	internal static class Crate
	{
		public static void Invoke(UltraGridColumn column, int value)
		{
			column.Width = value;
		}
	}
}
