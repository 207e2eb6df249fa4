namespace Singletons
{
	/// <summary>
	/// Stands for System.Drawing.Color.B.
	/// </summary>
	internal static class SelfInstanceHolder106
	{
		public static byte Invoke(ref System.Drawing.Color color)
		{
			return color.B;
		}
	}
}
