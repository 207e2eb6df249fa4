using System;

namespace Analysis
{
	/// <summary>
	/// Stands for IDisposable.Dispose.
	/// </summary>
	internal static class SingletonHolder087
	{
		public static void Invoke(IDisposable disposable)
		{
			disposable.Dispose();
		}
	}
}
