using System;

namespace Analysis
{
	/// <summary>
	/// Stands for DateTime.Now.
	/// </summary>
	internal static class SingletonHolder004
	{
		public static DateTime Invoke()
		{
			return DateTime.Now;
		}
	}
}
