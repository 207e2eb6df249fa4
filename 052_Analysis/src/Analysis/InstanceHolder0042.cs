using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.ViewStyleBand = value.
	/// </summary>
	internal static class InstanceHolder0042
	{
		public static void Invoke(UltraGridLayout layout, ViewStyleBand value)
		{
			layout.ViewStyleBand = value;
		}
	}
}
