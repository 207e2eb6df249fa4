using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.CaptionVisible = value.
	/// </summary>
	internal static class ColumnDefaultableSetter
	{
		public static void Invoke(UltraGridLayout layout, DefaultableBoolean value)
		{
			layout.CaptionVisible = value;
		}
	}
}
