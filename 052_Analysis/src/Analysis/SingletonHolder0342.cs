using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.Format = value.
	/// </summary>
	internal static class SingletonHolder0342
	{
		public static void Invoke(UltraGridColumn column, string value)
		{
			column.Format = value;
		}
	}
}
