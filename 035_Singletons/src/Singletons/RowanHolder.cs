namespace Singletons
{
	/// <summary>
	/// Stands for Cursors.Hand (the cursor over a glyph, which navigates on click).
	/// </summary>
	internal static class RowanHolder
	{
		public static System.Windows.Input.Cursor Invoke()
		{
			return System.Windows.Input.Cursors.Hand;
		}
	}
}
