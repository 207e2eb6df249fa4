namespace Singletons
{
	/// <summary>
	/// Stands for new Image() (WPF).
	/// </summary>
	internal static class Holder076
	{
		public static System.Windows.Controls.Image Invoke()
		{
			return new System.Windows.Controls.Image();
		}
	}
}
