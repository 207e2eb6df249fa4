namespace Analysis
{
	/// <summary>
	/// Stands for int.ToString.
	/// </summary>
	internal static class IntFormatter
	{
		public static string FormatLineCount(ref int value)
		{
			return value.ToString();
		}
	}
}
