namespace Analysis
{
	/// <summary>
	/// Stands for string.IsNullOrEmpty.
	/// </summary>
	internal static class StringChecker
	{
		public static bool Invoke(string value)
		{
			return string.IsNullOrEmpty(value);
		}
	}
}
