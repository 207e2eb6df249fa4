using System.Drawing;
using Infragistics.Win;

namespace Analysis
{
	/// <summary>
	/// Stands for appearance.ForeColor.
	/// </summary>
	internal static class SelfHolder073
	{
		public static Color ccb5042269a559d2f82228c68a55c0537(Appearance appearance)
		{
			return appearance.ForeColor;
		}
	}
}
