using EnvDTE;
using EnvDTE80;

namespace Analysis
{
	/// <summary>
	/// Stands for DTE2.ActiveDocument.
	/// </summary>
	internal static class SharedInstanceHolder79
	{
		public static Document Invoke(DTE2 application)
		{
			return application.ActiveDocument;
		}
	}
}
