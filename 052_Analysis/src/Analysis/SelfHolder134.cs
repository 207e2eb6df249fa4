using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: value.ToString().
	/// </summary>
	internal static class SelfHolder134
	{
		public static string Invoke(object value)
		{
			return value.ToString();
		}

		public static string Call(object value)
		{
			return value.ToString();
		}
	}
}
