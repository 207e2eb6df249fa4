using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: Cursors.WaitCursor.
	/// </summary>
	internal static class NullUndoState
	{
		public static System.Windows.Forms.Cursor Get()
		{
			return System.Windows.Forms.Cursors.WaitCursor;
		}

		public static System.Windows.Forms.Cursor Invoke()
		{
			return System.Windows.Forms.Cursors.WaitCursor;
		}
	}
}
