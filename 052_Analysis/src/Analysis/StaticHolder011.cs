using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.RowSelectors = value.
	/// </summary>
	internal static class StaticHolder011
	{
		public static void Invoke(UltraGridOverride settings, DefaultableBoolean value)
		{
			settings.RowSelectors = value;
		}
	}
}
