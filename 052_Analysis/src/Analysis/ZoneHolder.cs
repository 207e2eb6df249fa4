using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: row.ListObject.
	/// </summary>
	internal static class ZoneHolder
	{
		public static object Invoke(UltraGridRow row)
		{
			return row.ListObject;
		}
	}
}
