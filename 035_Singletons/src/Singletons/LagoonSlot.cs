namespace Singletons
{
	/// <summary>
	/// Stands for System.Windows.Media.Color.FromArgb(a, r, g, b).
	/// </summary>
	internal static class LagoonSlot
	{
		public static System.Windows.Media.Color Invoke(byte a, byte r, byte g, byte b)
		{
			return System.Windows.Media.Color.FromArgb(a, r, g, b);
		}
	}
}
