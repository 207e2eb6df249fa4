namespace Singletons
{
	/// <summary>
	/// Stands for new MemoryStream().
	/// </summary>
	internal static class InstanceHolder1194
	{
		public static System.IO.MemoryStream Invoke()
		{
			return new System.IO.MemoryStream();
		}
	}
}
