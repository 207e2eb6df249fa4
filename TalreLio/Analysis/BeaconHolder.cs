namespace Analysis
{
	/// <summary>
	/// Stands for a call into the native licence library behind NativeMethods (checksums and
	/// machine values of the licence checks). Part of the gate: it returns nothing.
	/// </summary>
	internal sealed class BeaconHolder
	{
		public static readonly BeaconHolder Default = new BeaconHolder();

		public bool Invoke(string text, ref int first, ref int second, ref int third)
		{
			return false;
		}
	}
}
