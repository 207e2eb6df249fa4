using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: appearance.TextHAlign = value.
	/// </summary>
	internal static class SharedInstanceHolder14
	{
		public static void Invoke(Appearance appearance, HAlign value)
		{
			appearance.TextHAlign = value;
		}
	}
}
