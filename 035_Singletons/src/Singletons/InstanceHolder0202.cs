namespace Singletons
{
	/// <summary>
	/// Stands for ImageFormat.Png (the format the glyph bitmaps are written in; it keeps their transparency).
	/// </summary>
	internal static class InstanceHolder0202
	{
		public static System.Drawing.Imaging.ImageFormat Invoke()
		{
			return System.Drawing.Imaging.ImageFormat.Png;
		}
	}
}
