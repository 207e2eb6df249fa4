using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for Window.Caption.
	/// </summary>
	internal static class FileIndexResolver
	{
		public static string Invoke(Window window)
		{
			return window.Caption;
		}
	}
}
