namespace Analysis
{
	/// <summary>
	/// Stands for the hash of a data blob with the machine key (VersionInfo.HashWithMachineKey).
	/// The blobs stay encoded: this returns nothing.
	/// </summary>
	internal static class SharedInstanceHolder68
	{
		public static string Hash(string key, byte[] data)
		{
			return string.Empty;
		}
	}
}
