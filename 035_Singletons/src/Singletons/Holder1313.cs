namespace Singletons
{
	/// <summary>
	/// Stands for string.Concat(a, b, c, d).
	/// </summary>
	internal static class Holder1313
	{
		public static string Invoke(string a, string b, string c, string d)
		{
			return string.Concat(a, b, c, d);
		}
	}
}
