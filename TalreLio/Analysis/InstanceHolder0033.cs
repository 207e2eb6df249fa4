namespace Analysis
{
	/// <summary>
	/// ConfigurationCache.GetBaseUrl: the address comes only from the hidden licence data, so it is empty.
	/// </summary>
	internal static class InstanceHolder0033
	{
		public static string PrimaryInstance()
		{
			return string.Empty;
		}
	}
}
