using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: cell.ValueList.
	/// </summary>
	internal static class SingletonHolder129
	{
		public static object Invoke(UltraGridCell cell)
		{
			return cell.ValueList;
		}
	}
}
