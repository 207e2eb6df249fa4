using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Analysis
{
	/// <summary>
	/// Stands for the plain call its callers make: Enum.GetValues(type).
	/// </summary>
	internal static class SingletonHolder099
	{
		public static Array Call(Type type)
		{
			return Enum.GetValues(type);
		}
	}
}
