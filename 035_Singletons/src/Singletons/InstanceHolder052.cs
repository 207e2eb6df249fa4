namespace Singletons
{
	/// <summary>
	/// Stands for BitmapFrame.Create(stream, createOptions, cacheOption).
	/// </summary>
	internal static class InstanceHolder052
	{
		public static System.Windows.Media.Imaging.BitmapFrame Invoke(System.IO.Stream stream, System.Windows.Media.Imaging.BitmapCreateOptions createOptions, System.Windows.Media.Imaging.BitmapCacheOption cacheOption)
		{
			return System.Windows.Media.Imaging.BitmapFrame.Create(stream, createOptions, cacheOption);
		}
	}
}
