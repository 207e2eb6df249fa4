using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: enumerator.MoveNext().
	/// </summary>
	internal static class StaticHolder122
	{
		public static bool Invoke(ColumnEnumerator enumerator)
		{
			return enumerator.MoveNext();
		}
	}
}
