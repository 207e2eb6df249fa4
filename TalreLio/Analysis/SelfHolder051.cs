using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for Window.Activate.
	/// </summary>
	internal static class SelfHolder051
	{
		public static void Invoke(Window window)
		{
			window.Activate();
		}
	}
}
