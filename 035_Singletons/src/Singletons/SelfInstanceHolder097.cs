namespace Singletons
{
	/// <summary>
	/// Stands for string.Length.
	/// </summary>
	internal static class SelfInstanceHolder097
	{
		public static int Call(string value)
		{
			return value.Length;
		}
	}
}
