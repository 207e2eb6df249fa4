namespace Singletons
{
	/// <summary>
	/// Stands for Dictionary.Add.
	/// </summary>
	internal static class IvyHolder
	{
		public static void Call(System.Collections.Generic.Dictionary<int, System.Windows.Media.SolidColorBrush> cache, int key, System.Windows.Media.SolidColorBrush brush)
		{
			cache.Add(key, brush);
		}
	}
}
