using System;

namespace Analysis
{
	/// <summary>
	/// Stands for TimeZone.GetUtcOffset.
	/// </summary>
	internal static class InstanceHolder0872
	{
		public static TimeSpan Invoke(TimeZone timeZone, DateTime time)
		{
			return timeZone.GetUtcOffset(time);
		}
	}
}
