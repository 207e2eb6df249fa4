namespace Analysis
{
	/// <summary>
	/// Stands for a call into the native licence library behind NativeMethods (checksums and
	/// machine values of the licence checks). Part of the gate: it returns nothing.
	/// </summary>
	internal sealed class CurrentHolder100
	{
		public static readonly CurrentHolder100 Current = new CurrentHolder100();

		public bool Invoke(string text, System.Text.StringBuilder result)
		{
			return false;
		}
	}
}
