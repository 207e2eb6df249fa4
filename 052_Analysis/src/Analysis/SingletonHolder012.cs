using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: override.AllowDelete = value.
	/// </summary>
	internal static class SingletonHolder012
	{
		public static void Invoke(UltraGridOverride settings, DefaultableBoolean value)
		{
			settings.AllowDelete = value;
		}
	}
}
