using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: fontData.Bold = value.
	/// </summary>
	internal static class SelfHolder023
	{
		public static void Invoke(FontData fontData, DefaultableBoolean value)
		{
			fontData.Bold = value;
		}

		public static void ccb5042269a559d2f82228c68a55c0537(FontData fontData, DefaultableBoolean value)
		{
			fontData.Bold = value;
		}
	}
}
