using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.RowFilterMode = value.
	/// </summary>
	internal static class InstanceHolder0573
	{
		public static void Invoke(UltraGridOverride settings, RowFilterMode value)
		{
			settings.RowFilterMode = value;
		}
	}
}
