using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for Documents.SaveAll.
	/// </summary>
	internal static class IndexMarker
	{
		public static void Invoke(Documents documents)
		{
			documents.SaveAll();
		}
	}
}
