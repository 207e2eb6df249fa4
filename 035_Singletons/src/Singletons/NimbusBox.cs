namespace Singletons
{
	/// <summary>
	/// Stands for FrameworkElement.Width = value.
	/// </summary>
	internal static class NimbusBox
	{
		public static void Call(System.Windows.FrameworkElement element, double value)
		{
			element.Width = value;
		}
	}
}
