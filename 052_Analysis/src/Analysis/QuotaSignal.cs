using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.SelectTypeGroupByRow = value.
	/// </summary>
	internal static class QuotaSignal
	{
		public static void Invoke(UltraGridOverride settings, SelectType value)
		{
			settings.SelectTypeGroupByRow = value;
		}
	}
}
