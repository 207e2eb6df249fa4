using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: header.Enabled = value.
	/// </summary>
	internal static class SingletonHolder110
	{
		public static void Invoke(ColumnHeader header, bool value)
		{
			header.Enabled = value;
		}
	}
}
