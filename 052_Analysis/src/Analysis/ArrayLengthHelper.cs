using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: array.Length.
	/// </summary>
	internal static class ArrayLengthHelper
	{
		public static int Invoke(Array array)
		{
			return array.Length;
		}
	}
}
