using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.SortComparer = comparer.
	/// </summary>
	internal static class StaticHolder006
	{
		public static void Invoke(UltraGridColumn column, System.Collections.IComparer comparer)
		{
			column.SortComparer = comparer;
		}
	}
}
