using System;

namespace Analysis
{
	/// <summary>
	/// Stands for value.StartsWith(prefix, StringComparison.Ordinal).
	/// </summary>
	internal static class SingletonHolder0943
	{
		public static bool ccb5042269a559d2f82228c68a55c0537(string value, string prefix)
		{
			return value.StartsWith(prefix, StringComparison.Ordinal);
		}
	}
}
