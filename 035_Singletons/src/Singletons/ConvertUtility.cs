using System;

namespace Singletons
{
	/// <summary>
	/// Stands for Convert.ToDecimal.
	/// </summary>
	internal static class ConvertUtility
	{
		public static decimal ObjectToDecimal(object value)
		{
			return Convert.ToDecimal(value);
		}
	}
}
