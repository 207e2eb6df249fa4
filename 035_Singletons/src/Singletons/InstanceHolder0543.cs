namespace Singletons
{
	/// <summary>
	/// Stands for Canvas.SetLeft(element, value).
	/// </summary>
	internal static class InstanceHolder0543
	{
		public static void Invoke(System.Windows.UIElement element, double value)
		{
			System.Windows.Controls.Canvas.SetLeft(element, value);
		}
	}
}
