using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.PerformAutoResize(type).
	/// </summary>
	internal static class WarrenHolder
	{
		public static void Invoke(UltraGridColumn column, PerformAutoSizeType type)
		{
			column.PerformAutoResize(type);
		}
	}
}
