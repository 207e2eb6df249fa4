namespace Singletons
{
	/// <summary>
	/// Stands for Stream.Position = position.
	/// </summary>
	internal static class SingletonHolder127
	{
		public static void Call(System.IO.Stream stream, long position)
		{
			stream.Position = position;
		}
	}
}
