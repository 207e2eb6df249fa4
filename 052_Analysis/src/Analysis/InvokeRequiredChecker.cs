using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: control.InvokeRequired.
	/// </summary>
	internal static class InvokeRequiredChecker
	{
		public static bool Get(System.Windows.Forms.Control control)
		{
			return control.InvokeRequired;
		}
	}
}
