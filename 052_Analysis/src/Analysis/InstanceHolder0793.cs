using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.RowSelectorHeaderStyle = value.
	/// </summary>
	internal static class InstanceHolder0793
	{
		public static void Invoke(UltraGridOverride settings, RowSelectorHeaderStyle value)
		{
			settings.RowSelectorHeaderStyle = value;
		}
	}
}
