using Microsoft.VisualStudio.Shell.Interop;

namespace Analysis
{
	/// <summary>
	/// Stands for IVsTrackProjectDocuments2.UnadviseTrackProjectDocumentsEvents.
	/// </summary>
	internal static class InstanceHolder0393
	{
		public static int Unadvise(IVsTrackProjectDocuments2 trackProjectDocuments, uint cookie)
		{
			return trackProjectDocuments.UnadviseTrackProjectDocumentsEvents(cookie);
		}
	}
}
