using System.Drawing;
using Infragistics.Win;

namespace Analysis
{
	/// <summary>
	/// Stands for drawParams.Graphics.
	/// </summary>
	internal static class c925d73b32ba541f1b0bd79c3f7a8de43
	{
		public static Graphics cb5aa1e1d66d0fe9e5d3b600e571717c8(ref UIElementDrawParams drawParams)
		{
			return drawParams.Graphics;
		}
	}
}
