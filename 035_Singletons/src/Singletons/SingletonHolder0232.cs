namespace Singletons
{
	/// <summary>
	/// Stands for new object().
	/// </summary>
	internal static class SingletonHolder0232
	{
		public static object Invoke()
		{
			return new object();
		}
	}
}
