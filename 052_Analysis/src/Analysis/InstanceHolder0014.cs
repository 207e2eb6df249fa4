using System;

namespace Analysis
{
	/// <summary>
	/// Stands for text.IndexOf(value, StringComparison.OrdinalIgnoreCase).
	/// </summary>
	internal static class InstanceHolder0014
	{
		public static int ccb5042269a559d2f82228c68a55c0537(string text, string value)
		{
			return text.IndexOf(value, StringComparison.OrdinalIgnoreCase);
		}
	}
}
