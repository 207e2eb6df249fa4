using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: enumerator.Current.
	/// </summary>
	internal static class InstanceHolder056
	{
		public static UltraGridColumn Invoke(ColumnEnumerator enumerator)
		{
			return enumerator.Current;
		}
	}
}
