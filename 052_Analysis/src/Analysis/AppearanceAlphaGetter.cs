using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: header.Appearance.
	/// </summary>
	internal static class AppearanceAlphaGetter
	{
		public static Appearance Invoke(ColumnHeader header)
		{
			return header.Appearance;
		}
	}
}
