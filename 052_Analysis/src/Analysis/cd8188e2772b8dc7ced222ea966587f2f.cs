using System.Drawing;
using System.Drawing.Drawing2D;

namespace Analysis
{
	/// <summary>
	/// Stands for graphics.DrawPath(pen, path).
	/// </summary>
	internal static class cd8188e2772b8dc7ced222ea966587f2f
	{
		public static void ccb5042269a559d2f82228c68a55c0537(Graphics graphics, Pen pen, GraphicsPath path)
		{
			graphics.DrawPath(pen, path);
		}
	}
}
