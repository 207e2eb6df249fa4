using System.Drawing.Drawing2D;

namespace Analysis
{
	/// <summary>
	/// Stands for path.AddArc(x, y, width, height, startAngle, sweepAngle).
	/// </summary>
	internal static class SelfHolder035
	{
		public static void ccb5042269a559d2f82228c68a55c0537(GraphicsPath path, int x, int y, int width, int height, float startAngle, float sweepAngle)
		{
			path.AddArc(x, y, width, height, startAngle, sweepAngle);
		}
	}
}
