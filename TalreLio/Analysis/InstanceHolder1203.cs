namespace Analysis
{
	/// <summary>
	/// Stands for a call into the native licence library behind NativeMethods (checksums and
	/// machine values of the licence checks). Part of the gate: it returns nothing.
	/// </summary>
	internal sealed class InstanceHolder1203
	{
		public static readonly InstanceHolder1203 Default = new InstanceHolder1203();

		public bool Invoke(string first, string second)
		{
			return false;
		}
	}
}
