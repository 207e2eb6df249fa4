using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: Cursor.Current = cursor.
	/// </summary>
	internal static class SelfHolder110
	{
		public static void Get(System.Windows.Forms.Cursor cursor)
		{
			System.Windows.Forms.Cursor.Current = cursor;
		}
	}
}
