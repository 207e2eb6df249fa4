using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: header.Caption = value.
	/// </summary>
	internal static class InstanceHolder0853
	{
		public static void Invoke(ColumnHeader header, string value)
		{
			header.Caption = value;
		}
	}
}
