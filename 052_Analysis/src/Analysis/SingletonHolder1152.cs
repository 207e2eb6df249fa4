using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: column.DataType = type.
	/// </summary>
	internal static class SingletonHolder1152
	{
		public static void Invoke(UltraGridColumn column, Type type)
		{
			column.DataType = type;
		}
	}
}
