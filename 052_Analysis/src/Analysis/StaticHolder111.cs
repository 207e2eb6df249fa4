namespace Analysis
{
	/// <summary>
	/// Stands for value.ToUpperInvariant().
	/// </summary>
	internal static class StaticHolder111
	{
		public static string ccb5042269a559d2f82228c68a55c0537(string value)
		{
			return value.ToUpperInvariant();
		}
	}
}
