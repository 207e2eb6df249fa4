namespace Analysis
{
	/// <summary>
	/// ConfigurationCache.GetUserName: the licensee comes only from the hidden licence data, so it is empty.
	/// </summary>
	internal static class SharedInstanceHolder82
	{
		public static string Default()
		{
			return string.Empty;
		}
	}
}
