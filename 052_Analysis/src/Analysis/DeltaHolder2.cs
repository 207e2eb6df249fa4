using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.GroupByBox.
	/// </summary>
	internal static class DeltaHolder2
	{
		public static GroupByBox Invoke(UltraGridLayout layout)
		{
			return layout.GroupByBox;
		}
	}
}
