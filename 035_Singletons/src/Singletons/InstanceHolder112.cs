namespace Singletons
{
	/// <summary>
	/// Stands for System.Drawing.Color.A.
	/// </summary>
	internal static class InstanceHolder112
	{
		public static byte Invoke(ref System.Drawing.Color color)
		{
			return color.A;
		}
	}
}
