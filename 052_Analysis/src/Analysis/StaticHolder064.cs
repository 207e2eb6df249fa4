namespace Analysis
{
	/// <summary>
	/// Stands for the string equality operator (ordinal, case-sensitive); its callers spell it
	/// several ways.
	/// </summary>
	internal static class StaticHolder064
	{
		public static bool Invoke(string a, string b)
		{
			return a == b;
		}

		public static bool Get(string a, string b)
		{
			return a == b;
		}

		public static bool AreEqual(string a, string b)
		{
			return a == b;
		}

		public static bool Compare(string a, string b)
		{
			return a == b;
		}

		public static bool Call(string a, string b)
		{
			return a == b;
		}

		public static bool cb5aa1e1d66d0fe9e5d3b600e571717c8(string a, string b)
		{
			return a == b;
		}
	}
}
