namespace Analysis
{
	/// <summary>
	/// Stands for string.Equals of two strings (ordinal, case-sensitive).
	/// </summary>
	internal static class VSCore
	{
		public static bool StringsAreEqual(string a, string b)
		{
			return string.Equals(a, b);
		}
	}
}
