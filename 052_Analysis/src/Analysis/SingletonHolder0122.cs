using System.Drawing.Drawing2D;

namespace Analysis
{
	/// <summary>
	/// Stands for path.StartFigure().
	/// </summary>
	internal static class SingletonHolder0122
	{
		public static void ccb5042269a559d2f82228c68a55c0537(GraphicsPath path)
		{
			path.StartFigure();
		}
	}
}
