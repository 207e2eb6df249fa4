using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: appearance.BackColorAlpha = value.
	/// </summary>
	internal static class SingletonHolder122
	{
		public static void Invoke(Appearance appearance, Alpha value)
		{
			appearance.BackColorAlpha = value;
		}
	}
}
