using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.Override.
	/// </summary>
	internal static class SelfHolder019
	{
		public static UltraGridOverride Invoke(UltraGridLayout layout)
		{
			return layout.Override;
		}
	}
}
