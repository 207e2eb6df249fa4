using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.AllowGroupBy = value.
	/// </summary>
	internal static class MarshHolder
	{
		public static void Invoke(UltraGridOverride settings, DefaultableBoolean value)
		{
			settings.AllowGroupBy = value;
		}
	}
}
