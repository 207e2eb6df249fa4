using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.BorderStyleCell = value.
	/// </summary>
	internal static class SharedInstanceHolder66
	{
		public static void Invoke(UltraGridOverride settings, UIElementBorderStyle value)
		{
			settings.BorderStyleCell = value;
		}
	}
}
