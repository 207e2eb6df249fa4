namespace Analysis
{
	/// <summary>
	/// The licence check behind ConfigurationCache.IsLicensed. The licence data is hidden and nothing here reads it, so the check stays closed: not licensed.
	/// </summary>
	internal static class InstanceHolder0403
	{
		public static bool PrimaryInstance()
		{
			return false;
		}
	}
}
