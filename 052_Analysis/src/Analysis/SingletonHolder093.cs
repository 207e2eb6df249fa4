using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: bands[index].
	/// </summary>
	internal static class SingletonHolder093
	{
		public static UltraGridBand Invoke(BandsCollection bands, int index)
		{
			return bands[index];
		}
	}
}
