using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.Hidden.
	/// </summary>
	internal static class GlyphHolder
	{
		public static bool Invoke(UltraGridColumn column)
		{
			return column.Hidden;
		}
	}
}
