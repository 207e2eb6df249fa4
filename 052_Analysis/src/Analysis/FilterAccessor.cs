using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: appearance.FontData.
	/// </summary>
	internal static class FilterAccessor
	{
		public static FontData Invoke(Appearance appearance)
		{
			return appearance.FontData;
		}
	}
}
