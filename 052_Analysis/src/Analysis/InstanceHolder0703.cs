using System.Drawing.Drawing2D;

namespace Analysis
{
	/// <summary>
	/// Stands for path.AddLine(x1, y1, x2, y2).
	/// </summary>
	internal static class InstanceHolder0703
	{
		public static void ccb5042269a559d2f82228c68a55c0537(GraphicsPath path, int x1, int y1, int x2, int y2)
		{
			path.AddLine(x1, y1, x2, y2);
		}
	}
}
