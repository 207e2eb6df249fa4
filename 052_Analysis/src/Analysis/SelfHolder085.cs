using System.Drawing;
using Infragistics.Win;

namespace Analysis
{
	/// <summary>
	/// Stands for appearance.ForeColor = color.
	/// </summary>
	internal static class SelfHolder085
	{
		public static void ccb5042269a559d2f82228c68a55c0537(Appearance appearance, Color color)
		{
			appearance.ForeColor = color;
		}
	}
}
