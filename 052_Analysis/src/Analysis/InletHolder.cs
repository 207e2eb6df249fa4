using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: groupByBox.Hidden = value.
	/// </summary>
	internal static class InletHolder
	{
		public static void Invoke(GroupByBox groupByBox, bool value)
		{
			groupByBox.Hidden = value;
		}
	}
}
