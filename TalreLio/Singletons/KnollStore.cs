namespace Singletons
{
	/// <summary>
	/// Stands for Stream.Close.
	/// </summary>
	internal static class KnollStore
	{
		public static void Call(System.IO.Stream stream)
		{
			stream.Close();
		}
	}
}
