namespace Analysis
{
	/// <summary>
	/// Stands for string.Concat of two strings; its callers spell it several ways.
	/// </summary>
	internal static class SingletonHolder0832
	{
		public static string Invoke(string str0, string str1)
		{
			return string.Concat(str0, str1);
		}

		public static string Concat(string str0, string str1)
		{
			return string.Concat(str0, str1);
		}

		public static string Call(string str0, string str1)
		{
			return string.Concat(str0, str1);
		}

		public static string Compose(string str0, string str1)
		{
			return string.Concat(str0, str1);
		}

		public static string cb5aa1e1d66d0fe9e5d3b600e571717c8(string str0, string str1)
		{
			return string.Concat(str0, str1);
		}
	}
}
