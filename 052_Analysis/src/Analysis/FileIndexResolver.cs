using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for Document.FullName.
	/// </summary>
	internal static class FileIndexResolver
	{
		public static string Invoke(Document document)
		{
			return document.FullName;
		}
	}
}
