using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.CellActivation = value.
	/// </summary>
	internal static class InstanceHolder0783
	{
		public static void Invoke(UltraGridColumn column, Activation value)
		{
			column.CellActivation = value;
		}
	}
}
