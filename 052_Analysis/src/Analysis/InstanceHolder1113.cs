using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.ScrollStyle = value.
	/// </summary>
	internal static class InstanceHolder1113
	{
		public static void Invoke(UltraGridLayout layout, ScrollStyle value)
		{
			layout.ScrollStyle = value;
		}
	}
}
