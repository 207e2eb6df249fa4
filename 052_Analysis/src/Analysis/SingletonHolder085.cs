using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: row.GetSibling(sibling).
	/// </summary>
	internal static class SingletonHolder085
	{
		public static UltraGridRow Invoke(UltraGridRow row, SiblingRow sibling)
		{
			return row.GetSibling(sibling);
		}
	}
}
