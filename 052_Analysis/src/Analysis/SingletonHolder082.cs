using System;

namespace Analysis
{
	/// <summary>
	/// Stands for TimeZone.CurrentTimeZone.
	/// </summary>
	internal static class SingletonHolder082
	{
		public static TimeZone Invoke()
		{
			return TimeZone.CurrentTimeZone;
		}
	}
}
