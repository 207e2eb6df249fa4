using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: cell.Value.
	/// </summary>
	internal static class SingletonHolder0452
	{
		public static object Invoke(UltraGridCell cell)
		{
			return cell.Value;
		}
	}
}
