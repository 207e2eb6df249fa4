using System;

namespace Analysis
{
	/// <summary>
	/// Stands for TimeSpan.Hours.
	/// </summary>
	internal static class SharedInstanceHolder99
	{
		public static int Invoke(ref TimeSpan span)
		{
			return span.Hours;
		}
	}
}
