using Microsoft.VisualStudio.TextManager.Interop;

namespace Analysis
{
	/// <summary>
	/// Stands for IVsTextLineMarker.Invalidate.
	/// </summary>
	internal static class NodeSentinel
	{
		public static int ccb5042269a559d2f82228c68a55c0537(IVsTextLineMarker marker)
		{
			return marker.Invalidate();
		}
	}
}
