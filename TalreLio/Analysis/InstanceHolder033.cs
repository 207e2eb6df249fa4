namespace Analysis
{
	/// <summary>
	/// ConfigurationCache.GetEntryName: the licence entries come only from the hidden licence data, so every name is empty.
	/// </summary>
	internal static class InstanceHolder033
	{
		public static string AlternateInstance(int index)
		{
			return string.Empty;
		}
	}
}
