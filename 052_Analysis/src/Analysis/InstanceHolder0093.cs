using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: control.Enabled = value.
	/// </summary>
	internal static class InstanceHolder0093
	{
		public static void Invoke(System.Windows.Forms.Control control, bool value)
		{
			control.Enabled = value;
		}
	}
}
