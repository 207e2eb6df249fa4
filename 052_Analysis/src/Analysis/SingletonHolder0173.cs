using System.Drawing.Drawing2D;

namespace Analysis
{
	/// <summary>
	/// Stands for new GraphicsPath().
	/// </summary>
	internal static class SingletonHolder0173
	{
		public static GraphicsPath cb5aa1e1d66d0fe9e5d3b600e571717c8()
		{
			return new GraphicsPath();
		}
	}
}
