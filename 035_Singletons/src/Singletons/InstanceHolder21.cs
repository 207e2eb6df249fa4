namespace Singletons
{
	/// <summary>
	/// Stands for Image.Save(stream, format).
	/// </summary>
	internal static class InstanceHolder21
	{
		public static void Call(System.Drawing.Image image, System.IO.Stream stream, System.Drawing.Imaging.ImageFormat format)
		{
			image.Save(stream, format);
		}
	}
}
