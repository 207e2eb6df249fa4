namespace Analysis
{
	/// <summary>
	/// Stands for string.Length.
	/// </summary>
	internal static class SingletonHolder0913
	{
		public static int GetLength(string value)
		{
			return value.Length;
		}

		public static int Invoke(string value)
		{
			return value.Length;
		}
	}
}
