using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.ColumnChooserCaption = value.
	/// </summary>
	internal static class SingletonHolder106
	{
		public static void Invoke(UltraGridColumn column, string value)
		{
			column.ColumnChooserCaption = value;
		}
	}
}
