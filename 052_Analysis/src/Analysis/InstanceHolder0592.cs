using Microsoft.VisualStudio.TextManager.Interop;

namespace Analysis
{
	/// <summary>
	/// Stands for IVsTextLineMarker.UnadviseClient (before the marker is invalidated).
	/// </summary>
	internal static class InstanceHolder0592
	{
		public static int ccb5042269a559d2f82228c68a55c0537(IVsTextLineMarker marker)
		{
			return marker.UnadviseClient();
		}
	}
}
