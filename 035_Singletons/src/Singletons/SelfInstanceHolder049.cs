namespace Singletons
{
	/// <summary>
	/// Stands for Canvas.SetTop(element, value).
	/// </summary>
	internal static class SelfInstanceHolder049
	{
		public static void Invoke(System.Windows.UIElement element, double value)
		{
			System.Windows.Controls.Canvas.SetTop(element, value);
		}
	}
}
