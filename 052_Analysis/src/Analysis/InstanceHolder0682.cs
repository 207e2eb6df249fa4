using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.Width.
	/// </summary>
	internal static class InstanceHolder0682
	{
		public static int Invoke(UltraGridColumn column)
		{
			return column.Width;
		}
	}
}
