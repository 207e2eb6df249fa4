namespace Analysis
{
	/// <summary>
	/// Stands for string.Replace.
	/// </summary>
	internal static class StringReplacer
	{
		public static string Invoke(string value, string oldValue, string newValue)
		{
			return value.Replace(oldValue, newValue);
		}
	}
}
