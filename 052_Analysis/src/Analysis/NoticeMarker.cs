using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: valueList.DisplayStyle = value.
	/// </summary>
	internal static class NoticeMarker
	{
		public static void Invoke(ValueList valueList, ValueListDisplayStyle value)
		{
			valueList.DisplayStyle = value;
		}
	}
}
