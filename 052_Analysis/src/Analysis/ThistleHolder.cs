using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: valueLists.Add(key).
	/// </summary>
	internal static class ThistleHolder
	{
		public static ValueList Invoke(ValueListsCollection valueLists, string key)
		{
			return valueLists.Add(key);
		}
	}
}
