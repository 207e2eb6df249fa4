namespace Analysis
{
	/// <summary>
	/// Stands for string.ToLower.
	/// </summary>
	internal static class SingletonHolder0942
	{
		public static string ToLowerCase(string value)
		{
			return value.ToLower();
		}
	}
}
