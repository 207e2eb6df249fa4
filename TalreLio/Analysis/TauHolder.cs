namespace Analysis
{
	/// <summary>
	/// ConfigurationCache's secondary text, which comes only from the hidden licence data: nothing here, so it is empty.
	/// </summary>
	internal static class TauHolder
	{
		public static string Default()
		{
			return string.Empty;
		}
	}
}
