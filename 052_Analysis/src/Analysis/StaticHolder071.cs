using EnvDTE;
using EnvDTE80;

namespace Analysis
{
	/// <summary>
	/// Stands for DTE2.Documents.
	/// </summary>
	internal static class StaticHolder071
	{
		public static Documents Invoke(DTE2 application)
		{
			return application.Documents;
		}
	}
}
