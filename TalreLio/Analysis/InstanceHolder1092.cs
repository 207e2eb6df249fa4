namespace Analysis
{
	/// <summary>
	/// Stands for a call into the native licence library behind NativeMethods (checksums and
	/// machine values of the licence checks). Part of the gate: it returns nothing.
	/// </summary>
	internal sealed class InstanceHolder1092
	{
		public static readonly InstanceHolder1092 Default = new InstanceHolder1092();

		public bool Invoke(string text, ref int first, ref int second, ref int third)
		{
			return false;
		}
	}
}
