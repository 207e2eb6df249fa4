namespace Singletons
{
	/// <summary>
	/// Stands for new BitmapImage().
	/// </summary>
	internal static class BitmapImageFactory
	{
		public static System.Windows.Media.Imaging.BitmapImage Invoke()
		{
			return new System.Windows.Media.Imaging.BitmapImage();
		}
	}
}
