namespace Singletons
{
	/// <summary>
	/// Stands for Colors.Transparent (the media colour of the two outer bars of a glyph).
	/// </summary>
	internal static class InstanceHolder0523
	{
		public static System.Windows.Media.Color Invoke()
		{
			return System.Windows.Media.Colors.Transparent;
		}
	}
}
