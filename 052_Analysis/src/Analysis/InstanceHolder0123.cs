using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.Bands.
	/// </summary>
	internal static class InstanceHolder0123
	{
		public static BandsCollection Invoke(UltraGridLayout layout)
		{
			return layout.Bands;
		}
	}
}
