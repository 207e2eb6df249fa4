using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: selected.Rows.
	/// </summary>
	internal static class InstanceHolder0794
	{
		public static SelectedRowsCollection Invoke(Selected selected)
		{
			return selected.Rows;
		}
	}
}
