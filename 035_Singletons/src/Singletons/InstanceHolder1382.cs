namespace Singletons
{
	/// <summary>
	/// Stands for Dictionary.TryGetValue.
	/// </summary>
	internal static class InstanceHolder1382
	{
		public static bool Call(System.Collections.Generic.Dictionary<int, System.Windows.Media.SolidColorBrush> cache, int key, out System.Windows.Media.SolidColorBrush brush)
		{
			return cache.TryGetValue(key, out brush);
		}
	}
}
