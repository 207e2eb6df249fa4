using Microsoft.VisualStudio.Shell.Interop;

namespace Analysis
{
	/// <summary>
	/// Stands for IVsTrackProjectDocuments2.AdviseTrackProjectDocumentsEvents.
	/// </summary>
	internal static class DocumentEventsAdviser
	{
		public static int Advise(IVsTrackProjectDocuments2 trackProjectDocuments, IVsTrackProjectDocumentsEvents2 sink, ref uint cookie)
		{
			return trackProjectDocuments.AdviseTrackProjectDocumentsEvents(sink, out cookie);
		}
	}
}
