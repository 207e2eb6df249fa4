using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: columns[key].
	/// </summary>
	internal static class SelfHolder004
	{
		public static UltraGridColumn Invoke(ColumnsCollection columns, string key)
		{
			return columns[key];
		}
	}
}
