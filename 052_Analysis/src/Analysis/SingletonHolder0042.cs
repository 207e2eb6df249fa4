using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.SelectTypeCell = value.
	/// </summary>
	internal static class SingletonHolder0042
	{
		public static void Invoke(UltraGridOverride settings, SelectType value)
		{
			settings.SelectTypeCell = value;
		}
	}
}
