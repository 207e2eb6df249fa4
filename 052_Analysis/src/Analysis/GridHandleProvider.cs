using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: control.Handle.
	/// </summary>
	internal static class GridHandleProvider
	{
		public static IntPtr Invoke(System.Windows.Forms.Control control)
		{
			return control.Handle;
		}
	}
}
