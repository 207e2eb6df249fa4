namespace Analysis
{
	/// <summary>
	/// The connection check behind ConfigurationCache.CanConnect; it rests on the hidden licence data, so it stays closed.
	/// </summary>
	internal static class StaticHolder127
	{
		public static bool Shared()
		{
			return false;
		}
	}
}
