namespace Singletons
{
	/// <summary>
	/// Stands for new SolidColorBrush(color).
	/// </summary>
	internal static class SelfInstanceHolder058
	{
		public static System.Windows.Media.SolidColorBrush Invoke(System.Windows.Media.Color color)
		{
			return new System.Windows.Media.SolidColorBrush(color);
		}
	}
}
