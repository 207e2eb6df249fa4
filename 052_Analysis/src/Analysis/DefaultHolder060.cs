namespace Analysis
{
	/// <summary>
	/// Stands for value.Trim().
	/// </summary>
	internal static class DefaultHolder060
	{
		public static string cb5aa1e1d66d0fe9e5d3b600e571717c8(string value)
		{
			return value.Trim();
		}
	}
}
