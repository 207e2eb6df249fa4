using System.Threading;

namespace Analysis
{
	/// <summary>
	/// Stands for Thread.Sleep.
	/// </summary>
	internal static class ThreadDelay
	{
		public static void Invoke(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}
	}
}
