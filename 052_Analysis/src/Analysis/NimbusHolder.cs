using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: groupByRow.Column.
	/// </summary>
	internal static class NimbusHolder
	{
		public static UltraGridColumn Invoke(UltraGridGroupByRow groupByRow)
		{
			return groupByRow.Column;
		}
	}
}
