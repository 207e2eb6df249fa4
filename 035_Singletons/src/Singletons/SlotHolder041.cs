namespace Singletons
{
	/// <summary>
	/// Stands for Monitor.TryEnter(lockObject).
	/// </summary>
	internal static class SlotHolder041
	{
		public static bool Invoke(object lockObject)
		{
			return System.Threading.Monitor.TryEnter(lockObject);
		}
	}
}
