namespace Singletons
{
	/// <summary>
	/// Stands for element.MouseEnter += handler.
	/// </summary>
	internal static class MouseEnterHandlerAttacher
	{
		public static void Invoke(System.Windows.UIElement element, System.Windows.Input.MouseEventHandler handler)
		{
			element.MouseEnter += handler;
		}
	}
}
