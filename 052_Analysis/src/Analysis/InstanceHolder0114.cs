using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: groupByBox.Appearance.
	/// </summary>
	internal static class InstanceHolder0114
	{
		public static Appearance Invoke(GroupByBox groupByBox)
		{
			return groupByBox.Appearance;
		}
	}
}
