using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: rows.ExpandAll(recursive).
	/// </summary>
	internal static class SingletonHolder0062
	{
		public static void Invoke(RowsCollection rows, bool recursive)
		{
			rows.ExpandAll(recursive);
		}
	}
}
