namespace Singletons
{
	/// <summary>
	/// Stands for UIElementCollection.Clear.
	/// </summary>
	internal static class InstanceHolder1
	{
		public static void Call(System.Windows.Controls.UIElementCollection children)
		{
			children.Clear();
		}
	}
}
