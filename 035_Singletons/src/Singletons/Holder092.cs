namespace Singletons
{
	/// <summary>
	/// Stands for int.ToString().
	/// </summary>
	internal static class Holder092
	{
		public static string Invoke(ref int value)
		{
			return value.ToString();
		}
	}
}
