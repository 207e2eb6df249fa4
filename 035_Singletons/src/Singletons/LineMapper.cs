namespace Singletons
{
	/// <summary>
	/// Stands for string.GetHashCode.
	/// </summary>
	internal static class LineMapper
	{
		public static int Call(string value)
		{
			return value.GetHashCode();
		}
	}
}
