namespace Analysis
{
	/// <summary>
	/// ConfigurationCache.GetServerAddress: the address comes only from the hidden licence data, so it is empty.
	/// </summary>
	internal static class InstanceHolder0503
	{
		public static string Default()
		{
			return string.Empty;
		}
	}
}
