using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: header.VisiblePosition = value.
	/// </summary>
	internal static class InstanceHolder0882
	{
		public static void Invoke(ColumnHeader header, int value)
		{
			header.VisiblePosition = value;
		}
	}
}
