using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: row.Activation.
	/// </summary>
	internal static class RowActivationGetter
	{
		public static Activation Invoke(UltraGridRow row)
		{
			return row.Activation;
		}
	}
}
