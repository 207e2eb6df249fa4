namespace Singletons
{
	/// <summary>
	/// Stands for BitmapImage.EndInit.
	/// </summary>
	internal static class BitmapImageFinisher
	{
		public static void Call(System.Windows.Media.Imaging.BitmapImage image)
		{
			image.EndInit();
		}
	}
}
