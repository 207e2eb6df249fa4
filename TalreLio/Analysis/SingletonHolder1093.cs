namespace Analysis
{
	/// <summary>
	/// The offline-mode check behind ConfigurationCache.IsOfflineMode; it rests on the hidden licence data, so it stays off.
	/// </summary>
	internal static class SingletonHolder1093
	{
		public static bool PrimaryInstance109()
		{
			return false;
		}
	}
}
