namespace Analysis
{
	/// <summary>
	/// Stands for a call into the native licence library behind NativeMethods (checksums and
	/// machine values of the licence checks). Part of the gate: it returns nothing.
	/// </summary>
	internal sealed class LastMessageHolder
	{
		public static readonly LastMessageHolder Current = new LastMessageHolder();

		public string Invoke(string text)
		{
			return null;
		}
	}
}
