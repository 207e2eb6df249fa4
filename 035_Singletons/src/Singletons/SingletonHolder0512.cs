using System;

namespace Singletons
{
	/// <summary>
	/// Stands for StringComparer.OrdinalIgnoreCase.
	/// </summary>
	internal static class SingletonHolder0512
	{
		public static StringComparer Invoke()
		{
			return StringComparer.OrdinalIgnoreCase;
		}
	}
}
