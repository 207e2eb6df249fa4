namespace Singletons
{
	/// <summary>
	/// Stands for element.MouseLeftButtonDown += handler.
	/// </summary>
	internal static class MouseDownHandlerAttacher
	{
		public static void Invoke(System.Windows.UIElement element, System.Windows.Input.MouseButtonEventHandler handler)
		{
			element.MouseLeftButtonDown += handler;
		}
	}
}
