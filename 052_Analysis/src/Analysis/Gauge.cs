using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.SelectTypeRow = value.
	/// </summary>
	internal static class Gauge
	{
		public static void Invoke(UltraGridOverride settings, SelectType value)
		{
			settings.SelectTypeRow = value;
		}
	}
}
