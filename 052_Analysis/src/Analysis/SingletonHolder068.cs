using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.CellClickAction = value.
	/// </summary>
	internal static class SingletonHolder068
	{
		public static void Invoke(UltraGridOverride settings, CellClickAction value)
		{
			settings.CellClickAction = value;
		}
	}
}
