namespace Singletons
{
	/// <summary>
	/// Stands for element.MouseLeave += handler.
	/// </summary>
	internal static class Holder008
	{
		public static void Invoke(System.Windows.UIElement element, System.Windows.Input.MouseEventHandler handler)
		{
			element.MouseLeave += handler;
		}
	}
}
