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

		public static int ccb5042269a559d2f82228c68a55c0537(string value)
		{
			return value.Length;
		}
	}
}
