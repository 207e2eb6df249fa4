namespace Singletons
{
	/// <summary>
	/// Stands for UIElementCollection.Add.
	/// </summary>
	internal static class StaticHolder126
	{
		public static int Call(System.Windows.Controls.UIElementCollection children, System.Windows.UIElement element)
		{
			return children.Add(element);
		}
	}
}
