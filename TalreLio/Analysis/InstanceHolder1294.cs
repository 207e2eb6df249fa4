namespace Analysis
{
	/// <summary>
	/// Stands for a call into the native licence library behind NativeMethods (checksums and
	/// machine values of the licence checks). Part of the gate: it returns nothing.
	/// </summary>
	internal sealed class InstanceHolder1294
	{
		public static readonly InstanceHolder1294 PrimaryInstance = new InstanceHolder1294();

		public string Invoke(string text)
		{
			return null;
		}
	}
}
