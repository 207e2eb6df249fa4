using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: grid.SyncWithCurrencyManager = value.
	/// </summary>
	internal static class Fixture
	{
		public static void Call(UltraGrid grid, bool value)
		{
			grid.SyncWithCurrencyManager = value;
		}
	}
}
