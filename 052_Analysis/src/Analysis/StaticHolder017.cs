using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.ExcludeFromColumnChooser = value.
	/// </summary>
	internal static class StaticHolder017
	{
		public static void Invoke(UltraGridColumn column, ExcludeFromColumnChooser value)
		{
			column.ExcludeFromColumnChooser = value;
		}
	}
}
