namespace Singletons
{
	/// <summary>
	/// Stands for FrameworkElement.Cursor = cursor.
	/// </summary>
	internal static class SingletonHolder0222
	{
		public static void Invoke(System.Windows.FrameworkElement element, System.Windows.Input.Cursor cursor)
		{
			element.Cursor = cursor;
		}
	}
}
