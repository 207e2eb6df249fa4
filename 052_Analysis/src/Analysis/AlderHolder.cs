using System;

namespace Analysis
{
	/// <summary>
	/// Stands for disposable.Dispose().
	/// </summary>
	internal static class AlderHolder
	{
		public static void Invoke(IDisposable disposable)
		{
			disposable.Dispose();
		}
	}
}
