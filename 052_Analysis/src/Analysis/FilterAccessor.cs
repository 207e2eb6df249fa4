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

		public static FontData ccb5042269a559d2f82228c68a55c0537(Appearance appearance)
		{
			return appearance.FontData;
		}
	}
}
