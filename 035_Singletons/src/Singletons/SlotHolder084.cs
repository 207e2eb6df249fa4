namespace Singletons
{
	/// <summary>
	/// Stands for System.Drawing.Color.Transparent (the colour of the two outer bars of a glyph).
	/// </summary>
	internal static class SlotHolder084
	{
		public static System.Drawing.Color Invoke()
		{
			return System.Drawing.Color.Transparent;
		}
	}
}
