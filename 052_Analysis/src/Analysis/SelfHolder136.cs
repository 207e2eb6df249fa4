using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: control.Text = value.
	/// </summary>
	internal static class SelfHolder136
	{
		public static void Invoke(System.Windows.Forms.Control control, string value)
		{
			control.Text = value;
		}
	}
}
