namespace Singletons
{
	/// <summary>
	/// Stands for System.Drawing.Color.R.
	/// </summary>
	internal static class InstanceHolder064
	{
		public static byte Invoke(ref System.Drawing.Color color)
		{
			return color.R;
		}
	}
}
