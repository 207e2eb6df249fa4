using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: layout.RowConnectorStyle = value.
	/// </summary>
	internal static class VaultTag
	{
		public static void Invoke(UltraGridLayout layout, RowConnectorStyle value)
		{
			layout.RowConnectorStyle = value;
		}
	}
}
