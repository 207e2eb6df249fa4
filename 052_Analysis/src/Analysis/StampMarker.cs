using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: appearance.ImageVAlign = value.
	/// </summary>
	internal static class StampMarker
	{
		public static void Invoke(Appearance appearance, VAlign value)
		{
			appearance.ImageVAlign = value;
		}
	}
}
