using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: e.Layout.
	/// </summary>
	internal static class SingletonHolder043
	{
		public static UltraGridLayout Invoke(InitializeLayoutEventArgs e)
		{
			return e.Layout;
		}
	}
}
