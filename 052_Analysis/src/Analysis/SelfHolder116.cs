namespace Analysis
{
	/// <summary>
	/// Stands for string.Format with one argument.
	/// </summary>
	internal static class SelfHolder116
	{
		public static string Format(string format, object arg)
		{
			return string.Format(format, arg);
		}

		public static string Call(string format, object arg)
		{
			return string.Format(format, arg);
		}
	}
}
