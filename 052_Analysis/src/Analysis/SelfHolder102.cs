using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: appearance.ImageHAlign = value.
	/// </summary>
	internal static class SelfHolder102
	{
		public static void Invoke(Appearance appearance, HAlign value)
		{
			appearance.ImageHAlign = value;
		}
	}
}
