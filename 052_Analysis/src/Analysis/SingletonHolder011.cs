using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: columns.Add(key, caption).
	/// </summary>
	internal static class SingletonHolder011
	{
		public static UltraGridColumn Invoke(ColumnsCollection columns, string key, string caption)
		{
			return columns.Add(key, caption);
		}
	}
}
