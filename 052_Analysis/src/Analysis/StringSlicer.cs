namespace Analysis
{
	/// <summary>
	/// Stands for string.Substring.
	/// </summary>
	internal static class StringSlicer
	{
		public static string Invoke(string value, int startIndex, int length)
		{
			return value.Substring(startIndex, length);
		}
	}
}
