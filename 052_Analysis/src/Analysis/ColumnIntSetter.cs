using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.MaxRowScrollRegions = value.
	/// </summary>
	internal static class ColumnIntSetter
	{
		public static void Invoke(UltraGridLayout layout, int value)
		{
			layout.MaxRowScrollRegions = value;
		}
	}
}
