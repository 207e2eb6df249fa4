using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.ValueList = valueList.
	/// </summary>
	internal static class Slag
	{
		public static void Invoke(UltraGridColumn column, ValueList valueList)
		{
			column.ValueList = valueList;
		}
	}
}
