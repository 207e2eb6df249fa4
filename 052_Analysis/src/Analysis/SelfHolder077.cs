using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.CaptionAppearance.
	/// </summary>
	internal static class SelfHolder077
	{
		public static Appearance Invoke(UltraGridLayout layout)
		{
			return layout.CaptionAppearance;
		}
	}
}
