using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.ViewStyle = value.
	/// </summary>
	internal static class ViewStyleSetter
	{
		public static void Invoke(UltraGridLayout layout, ViewStyle value)
		{
			layout.ViewStyle = value;
		}
	}
}
