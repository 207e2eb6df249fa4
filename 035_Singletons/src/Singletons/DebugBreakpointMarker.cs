namespace Singletons
{
	/// <summary>
	/// Stands for IVsTextLineMarker.GetCurrentSpan.
	/// </summary>
	internal static class DebugBreakpointMarker
	{
		public static int Call(Microsoft.VisualStudio.TextManager.Interop.IVsTextLineMarker marker, Microsoft.VisualStudio.TextManager.Interop.TextSpan[] spans)
		{
			return marker.GetCurrentSpan(spans);
		}
	}
}
