using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.SelectTypeCol = value.
	/// </summary>
	internal static class InstanceHolder0722
	{
		public static void Invoke(UltraGridOverride settings, SelectType value)
		{
			settings.SelectTypeCol = value;
		}
	}
}
