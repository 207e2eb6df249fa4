namespace Analysis
{
	/// <summary>
	/// Stands for string.Concat of three strings.
	/// </summary>
	internal static class InstanceHolder080
	{
		public static string Invoke(string first, string second, string third)
		{
			return string.Concat(first, second, third);
		}

		public static string Call(string first, string second, string third)
		{
			return string.Concat(first, second, third);
		}
	}
}
