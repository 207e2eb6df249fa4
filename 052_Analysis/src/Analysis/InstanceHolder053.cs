using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.ValueLists.
	/// </summary>
	internal static class InstanceHolder053
	{
		public static ValueListsCollection Invoke(UltraGridLayout layout)
		{
			return layout.ValueLists;
		}
	}
}
