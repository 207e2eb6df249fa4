using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: valueList.ValueListItems.
	/// </summary>
	internal static class NoticeHolder
	{
		public static ValueListItemsCollection Invoke(ValueList valueList)
		{
			return valueList.ValueListItems;
		}
	}
}
