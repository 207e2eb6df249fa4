namespace Singletons
{
	/// <summary>
	/// Stands for BitmapImage.DecodePixelWidth = value.
	/// </summary>
	internal static class ThemeColorMapper
	{
		public static void Call(System.Windows.Media.Imaging.BitmapImage image, int value)
		{
			image.DecodePixelWidth = value;
		}
	}
}
