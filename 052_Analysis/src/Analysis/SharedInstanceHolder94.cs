namespace Analysis
{
	/// <summary>
	/// Stands for string.IndexOf of a character.
	/// </summary>
	internal static class SharedInstanceHolder94
	{
		public static int Invoke(string value, char character)
		{
			return value.IndexOf(character);
		}
	}
}
