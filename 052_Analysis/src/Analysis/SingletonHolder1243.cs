using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: columns.GetEnumerator().
	/// </summary>
	internal static class SingletonHolder1243
	{
		public static ColumnEnumerator Invoke(ColumnsCollection columns)
		{
			return columns.GetEnumerator();
		}
	}
}
