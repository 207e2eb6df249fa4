using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.Style = value.
	/// </summary>
	internal static class InstanceHolder0723
	{
		public static void Invoke(UltraGridColumn column, ColumnStyle value)
		{
			column.Style = value;
		}
	}
}
