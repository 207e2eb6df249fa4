using System;

namespace Analysis
{
	/// <summary>
	/// Stands for the inequality of two pointers.
	/// </summary>
	internal static class Arbor
	{
		public static bool Invoke(IntPtr left, IntPtr right)
		{
			return left != right;
		}
	}
}
