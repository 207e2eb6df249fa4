using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.BorderStyleRow = value.
	/// </summary>
	internal static class InstanceHolder0492
	{
		public static void Invoke(UltraGridOverride settings, UIElementBorderStyle value)
		{
			settings.BorderStyleRow = value;
		}
	}
}
