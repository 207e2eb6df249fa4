using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.HeaderClickAction = value.
	/// </summary>
	internal static class SingletonHolder0593
	{
		public static void Invoke(UltraGridOverride settings, HeaderClickAction value)
		{
			settings.HeaderClickAction = value;
		}
	}
}
