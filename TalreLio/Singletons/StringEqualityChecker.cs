namespace Singletons
{
	/// <summary>
	/// Stands for string.Equals(a, b).
	/// </summary>
	internal static class StringEqualityChecker
	{
		public static bool Invoke(string a, string b)
		{
			return string.Equals(a, b);
		}
	}
}
