namespace Singletons
{
	/// <summary>
	/// Stands for BitmapImage.StreamSource = stream.
	/// </summary>
	internal static class InstanceHolder0113
	{
		public static void Call(System.Windows.Media.Imaging.BitmapImage image, System.IO.Stream stream)
		{
			image.StreamSource = stream;
		}
	}
}
