namespace Analysis
{
	/// <summary>
	/// Stands for the machine key VersionInfo.HashWithMachineKey hashes with. Part of the licence
	/// check: it returns nothing.
	/// </summary>
	internal static class CaretHolder
	{
		public static string Get()
		{
			return null;
		}
	}
}
