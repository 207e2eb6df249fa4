using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: items.Add(dataValue, displayText).
	/// </summary>
	internal static class SingletonHolder046
	{
		public static ValueListItem Invoke(ValueListItemsCollection items, object dataValue, string displayText)
		{
			return items.Add(dataValue, displayText);
		}
	}
}
