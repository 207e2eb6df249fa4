using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Stands for rect.X.
	/// </summary>
	internal static class BannerToken
	{
		public static int cb5aa1e1d66d0fe9e5d3b600e571717c8(ref Rectangle rect)
		{
			return rect.X;
		}
	}
}
