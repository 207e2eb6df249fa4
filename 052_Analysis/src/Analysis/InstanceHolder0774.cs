using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: Count of a collection.
	/// </summary>
	internal static class InstanceHolder0774
	{
		public static int Invoke(ValueListItemsCollection items)
		{
			return items.Count;
		}

		public static int Invoke(BandsCollection bands)
		{
			return bands.Count;
		}
	}
}
