using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: header.Caption.
	/// </summary>
	internal static class SingletonHolder018
	{
		public static string Invoke(ColumnHeader header)
		{
			return header.Caption;
		}
	}
}
