using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.MinWidth = value.
	/// </summary>
	internal static class OasisSignal
	{
		public static void Invoke(UltraGridColumn column, int value)
		{
			column.MinWidth = value;
		}
	}
}
