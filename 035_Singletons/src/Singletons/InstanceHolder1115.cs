namespace Singletons
{
	/// <summary>
	/// Stands for string.Compare(a, b, comparison).
	/// </summary>
	internal static class InstanceHolder1115
	{
		public static int Invoke(string a, string b, System.StringComparison comparison)
		{
			return string.Compare(a, b, comparison);
		}
	}
}
