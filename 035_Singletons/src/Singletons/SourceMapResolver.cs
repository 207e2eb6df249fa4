namespace Singletons
{
	/// <summary>
	/// Stands for new Dictionary<int, SolidColorBrush>().
	/// </summary>
	internal static class SourceMapResolver
	{
		public static System.Collections.Generic.Dictionary<int, System.Windows.Media.SolidColorBrush> Invoke()
		{
			return new System.Collections.Generic.Dictionary<int, System.Windows.Media.SolidColorBrush>();
		}
	}
}
