namespace Singletons
{
	/// <summary>
	/// Stands for Monitor.Exit(lockObject).
	/// </summary>
	internal static class Holder0743
	{
		public static void Invoke(object lockObject)
		{
			System.Threading.Monitor.Exit(lockObject);
		}
	}
}
