using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: groupByBox.Hidden.
	/// </summary>
	internal static class JitterMarker
	{
		public static bool Invoke(GroupByBox groupByBox)
		{
			return groupByBox.Hidden;
		}
	}
}
