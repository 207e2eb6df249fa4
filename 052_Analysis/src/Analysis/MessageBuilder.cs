namespace Analysis
{
	/// <summary>
	/// Stands for string.Concat.
	/// </summary>
	internal static class MessageBuilder
	{
		public static string BuildMessage(string a, string b, string c, string d)
		{
			return string.Concat(a, b, c, d);
		}
	}
}
