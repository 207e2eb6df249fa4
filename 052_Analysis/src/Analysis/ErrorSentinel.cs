using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.HeaderAppearance.
	/// </summary>
	internal static class ErrorSentinel
	{
		public static Appearance Invoke(UltraGridOverride settings)
		{
			return settings.HeaderAppearance;
		}
	}
}
