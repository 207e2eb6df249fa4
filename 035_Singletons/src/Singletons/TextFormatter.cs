namespace Singletons
{
	/// <summary>
	/// Stands for Panel.Children.
	/// </summary>
	internal static class TextFormatter
	{
		public static System.Windows.Controls.UIElementCollection Call(System.Windows.Controls.Panel panel)
		{
			return panel.Children;
		}
	}
}
