using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: array.GetValue(index).
	/// </summary>
	internal static class StaticHolder123
	{
		public static object Invoke(Array array, int index)
		{
			return array.GetValue(index);
		}
	}
}
