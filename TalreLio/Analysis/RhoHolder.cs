namespace Analysis
{
	/// <summary>
	/// ConfigurationCache's primary text, which comes only from the hidden licence data: nothing here, so it is empty.
	/// </summary>
	internal static class RhoHolder
	{
		public static string Default()
		{
			return string.Empty;
		}
	}
}
