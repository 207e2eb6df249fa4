using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.MaxColScrollRegions = value.
	/// </summary>
	internal static class SingletonHolder0982
	{
		public static void Invoke(UltraGridLayout layout, int value)
		{
			layout.MaxColScrollRegions = value;
		}
	}
}
