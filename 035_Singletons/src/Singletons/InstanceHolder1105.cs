namespace Singletons
{
	/// <summary>
	/// Stands for FrameworkElement.Height = value.
	/// </summary>
	internal static class InstanceHolder1105
	{
		public static void Call(System.Windows.FrameworkElement element, double value)
		{
			element.Height = value;
		}
	}
}
