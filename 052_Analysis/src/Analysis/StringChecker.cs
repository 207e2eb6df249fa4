namespace Analysis
{
	/// <summary>
	/// Stands for string.IsNullOrEmpty (callers use it under both names).
	/// </summary>
	internal static class StringChecker
	{
		public static bool Invoke(string value)
		{
			return string.IsNullOrEmpty(value);
		}

		public static bool cb5aa1e1d66d0fe9e5d3b600e571717c8(string value)
		{
			return string.IsNullOrEmpty(value);
		}
	}
}
