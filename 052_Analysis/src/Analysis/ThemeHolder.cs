using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: control.Visible = value.
	/// </summary>
	internal static class ThemeHolder
	{
		public static void Invoke(System.Windows.Forms.Control control, bool value)
		{
			control.Visible = value;
		}
	}
}
