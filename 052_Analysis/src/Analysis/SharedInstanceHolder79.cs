using EnvDTE;
using EnvDTE80;

namespace Analysis
{
	/// <summary>
	/// Stands for DTE2.ActiveWindow.
	/// </summary>
	internal static class SharedInstanceHolder79
	{
		public static Window Invoke(DTE2 application)
		{
			return application.ActiveWindow;
		}
	}
}
