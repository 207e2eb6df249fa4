namespace Analysis
{
	/// <summary>
	/// Stands for string inequality (the != operator).
	/// </summary>
	internal static class InstanceHolder0664
	{
		public static bool Invoke(string a, string b)
		{
			return a != b;
		}

		public static bool Compare(string a, string b)
		{
			return a != b;
		}
	}
}
