using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for project.CodeModel.Language, the project's code-model language GUID (vsCMLanguageCSharp or
	/// vsCMLanguageVB, the values its callers switch on).
	/// </summary>
	internal static class SingletonHolder053
	{
		public static string ccb5042269a559d2f82228c68a55c0537(Project project)
		{
			return project.CodeModel.Language;
		}
	}
}
