using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for Document.Activate.
	/// </summary>
	internal static class SelfHolder051
	{
		public static void Invoke(Document document)
		{
			document.Activate();
		}
	}
}
