using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: Cursors.Default.
	/// </summary>
	internal static class UnitCellHolder
	{
		public static System.Windows.Forms.Cursor Get()
		{
			return System.Windows.Forms.Cursors.Default;
		}

		public static System.Windows.Forms.Cursor Invoke()
		{
			return System.Windows.Forms.Cursors.Default;
		}
	}
}
