namespace Singletons
{
	/// <summary>
	/// Stands for SolidColorBrush.Color.
	/// </summary>
	internal static class InstanceHolder992
	{
		public static System.Windows.Media.Color Call(System.Windows.Media.SolidColorBrush brush)
		{
			return brush.Color;
		}
	}
}
