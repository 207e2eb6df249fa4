namespace Analysis
{
	/// <summary>
	/// Stands for the string indexer.
	/// </summary>
	internal static class Hub
	{
		public static char GetChar(string value, int index)
		{
			return value[index];
		}
	}
}
