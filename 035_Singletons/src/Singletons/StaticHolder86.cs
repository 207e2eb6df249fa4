namespace Singletons
{
	/// <summary>
	/// Stands for BitmapImage.DecodePixelHeight = value.
	/// </summary>
	internal static class StaticHolder86
	{
		public static void Call(System.Windows.Media.Imaging.BitmapImage image, int value)
		{
			image.DecodePixelHeight = value;
		}
	}
}
