using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: rows.Count.
	/// </summary>
	internal static class SingletonHolder0603
	{
		public static int Invoke(SelectedRowsCollection rows)
		{
			return rows.Count;
		}
	}
}
