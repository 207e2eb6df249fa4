namespace Singletons
{
	/// <summary>
	/// Stands for System.Drawing.Color.G.
	/// </summary>
	internal static class SingletonHolder091
	{
		public static byte Invoke(ref System.Drawing.Color color)
		{
			return color.G;
		}
	}
}
