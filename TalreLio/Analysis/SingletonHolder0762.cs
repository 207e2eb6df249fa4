namespace Analysis
{
	/// <summary>
	/// Stands for a call into the native licence library behind NativeMethods (checksums and
	/// machine values of the licence checks). Part of the gate: it returns nothing.
	/// </summary>
	internal sealed class SingletonHolder0762
	{
		public static readonly SingletonHolder0762 Singleton = new SingletonHolder0762();

		public int Invoke(string text, int value)
		{
			return 0;
		}
	}
}
