using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.Header.
	/// </summary>
	internal static class SingletonHolder1212
	{
		public static ColumnHeader Invoke(UltraGridColumn column)
		{
			return column.Header;
		}
	}
}
