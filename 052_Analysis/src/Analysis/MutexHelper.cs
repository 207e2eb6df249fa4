using System.Threading;

namespace Analysis
{
	/// <summary>
	/// Stands for the named-mutex calls: new Mutex, Mutex.ReleaseMutex, Mutex.Close.
	/// </summary>
	internal static class MutexHelper
	{
		public static Mutex Create(bool initiallyOwned, string name, out bool createdNew)
		{
			return new Mutex(initiallyOwned, name, out createdNew);
		}

		public static void Free(Mutex mutex)
		{
			mutex.ReleaseMutex();
		}

		public static void Close(Mutex mutex)
		{
			mutex.Close();
		}
	}
}
