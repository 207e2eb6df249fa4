namespace Analysis
{
	/// <summary>
	/// ConfigurationCache.GetSelectedIndex: no licence entry is selected (-1).
	/// </summary>
	internal static class SelfHolder017
	{
		public static int Instance()
		{
			return -1;
		}
	}
}
