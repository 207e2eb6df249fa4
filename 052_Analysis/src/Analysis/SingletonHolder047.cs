using System.Drawing;
using Infragistics.Win;

namespace Analysis
{
	/// <summary>
	/// Stands for element.Rect.
	/// </summary>
	internal static class SingletonHolder047
	{
		public static Rectangle ccb5042269a559d2f82228c68a55c0537(UIElement element)
		{
			return element.Rect;
		}
	}
}
