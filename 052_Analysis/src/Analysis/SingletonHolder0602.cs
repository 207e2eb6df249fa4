using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: the violation rows under rows (the grid's rows are its
	/// group-by rows while it is grouped; Correct All and Check All act on the rules' rows).
	/// </summary>
	internal static class SingletonHolder0602
	{
		public static UltraGridRow[] Invoke(RowsCollection rows)
		{
			return rows.GetAllNonGroupByRows();
		}
	}
}
