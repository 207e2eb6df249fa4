namespace Singletons
{
	/// <summary>
	/// Stands for Color.ToArgb.
	/// </summary>
	internal static class InstanceHolder0702
	{
		public static int Invoke(System.Drawing.Color color)
		{
			return color.ToArgb();
		}
	}
}
