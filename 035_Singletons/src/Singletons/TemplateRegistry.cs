namespace Singletons
{
	/// <summary>
	/// Stands for Cursors.Arrow (the cursor once the mouse leaves a glyph).
	/// </summary>
	internal static class TemplateRegistry
	{
		public static System.Windows.Input.Cursor Invoke()
		{
			return System.Windows.Input.Cursors.Arrow;
		}
	}
}
