namespace Singletons
{
	/// <summary>
	/// Stands for BitmapImage.BeginInit.
	/// </summary>
	internal static class WizardPageHost
	{
		public static void Call(System.Windows.Media.Imaging.BitmapImage image)
		{
			image.BeginInit();
		}
	}
}
