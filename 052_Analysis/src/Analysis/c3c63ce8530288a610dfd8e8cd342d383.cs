using System.Drawing.Drawing2D;

namespace Analysis
{
	/// <summary>
	/// Stands for path.CloseFigure().
	/// </summary>
	internal static class c3c63ce8530288a610dfd8e8cd342d383
	{
		public static void ccb5042269a559d2f82228c68a55c0537(GraphicsPath path)
		{
			path.CloseFigure();
		}
	}
}
