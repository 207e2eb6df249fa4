using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Stands for rect.Height.
	/// </summary>
	internal static class InstanceHolder1123
	{
		public static int cb5aa1e1d66d0fe9e5d3b600e571717c8(ref Rectangle rect)
		{
			return rect.Height;
		}
	}
}
