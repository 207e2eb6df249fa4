using System;

namespace Analysis
{
	/// <summary>
	/// Stands for string.Format with a format provider.
	/// </summary>
	internal static class SelfHolder103
	{
		public static string Format(IFormatProvider provider, string format, object[] args)
		{
			return string.Format(provider, format, args);
		}

		public static string Invoke(IFormatProvider provider, string format, object[] args)
		{
			return string.Format(provider, format, args);
		}

		public static string Call(IFormatProvider provider, string format, object[] args)
		{
			return string.Format(provider, format, args);
		}
	}
}
