namespace Singletons
{
	/// <summary>
	/// Stands for Image.Source = source.
	/// </summary>
	internal static class SlotHolder113
	{
		public static void Call(System.Windows.Controls.Image image, System.Windows.Media.ImageSource source)
		{
			image.Source = source;
		}
	}
}
