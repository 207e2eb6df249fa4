using Infragistics.Win;

namespace Analysis
{
	/// <summary>
	/// Stands for drawParams.Element, the element being drawn.
	/// </summary>
	internal static class DefaultHolder084
	{
		public static UIElement cb5aa1e1d66d0fe9e5d3b600e571717c8(ref UIElementDrawParams drawParams)
		{
			return drawParams.Element;
		}
	}
}
