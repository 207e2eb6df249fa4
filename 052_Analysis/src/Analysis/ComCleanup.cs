using System;

namespace Analysis
{
	/// <summary>
	/// Stands for GC.Collect.
	/// </summary>
	internal static class ComCleanup
	{
		public static void Invoke()
		{
			GC.Collect();
		}
	}
}
