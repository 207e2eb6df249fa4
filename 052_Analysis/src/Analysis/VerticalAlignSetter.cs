using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: appearance.TextVAlign = value.
	/// </summary>
	internal static class VerticalAlignSetter
	{
		public static void Invoke(Appearance appearance, VAlign value)
		{
			appearance.TextVAlign = value;
		}
	}
}
