using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.AllowColSizing = value.
	/// </summary>
	internal static class InstanceHolder0194
	{
		public static void Invoke(UltraGridOverride settings, AllowColSizing value)
		{
			settings.AllowColSizing = value;
		}
	}
}
