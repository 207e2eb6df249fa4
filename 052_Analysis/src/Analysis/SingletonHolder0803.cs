namespace Analysis
{
	/// <summary>
	/// Stands for bool.ToString.
	/// </summary>
	internal static class SingletonHolder0803
	{
		public static string Invoke(ref bool value)
		{
			return value.ToString();
		}
	}
}
