using Microsoft.VisualStudio.Shell.Interop;

namespace Analysis
{
	/// <summary>
	/// Stands for IVsProject.GetMkDocument.
	/// </summary>
	internal static class InstanceHolder1362
	{
		public static int GetMkDocument(IVsProject project, uint itemId, ref string document)
		{
			return project.GetMkDocument(itemId, out document);
		}
	}
}
