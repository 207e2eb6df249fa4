using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: columns.Remove(key).
	/// </summary>
	internal static class SharedInstanceHolder102
	{
		public static void Invoke(ColumnsCollection columns, string key)
		{
			columns.Remove(key);
		}
	}
}
