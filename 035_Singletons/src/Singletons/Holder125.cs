namespace Singletons
{
	/// <summary>
	/// Stands for Colors.White (the background assumed when the view's is not a plain colour).
	/// </summary>
	internal static class Holder125
	{
		public static System.Windows.Media.Color Invoke()
		{
			return System.Windows.Media.Colors.White;
		}
	}
}
