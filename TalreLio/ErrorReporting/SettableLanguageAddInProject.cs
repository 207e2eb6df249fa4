/*
 * Project stub that defaults to C#. Callers may overwrite the language at any time with
 * SetLanguage, while identifier matching remains case-sensitive throughout.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace ErrorReporting
{
	internal sealed class SettableLanguageAddInProject : MsBuildProject
	{
		ProjectLanguage _language;

		public SettableLanguageAddInProject(ISolution solution, string name)
		{
			_solution = solution;
			Name = name;
			_caseSensitive = true;
			_language = ProjectLanguage.CSharp;
		}

		public override ProjectLanguage Language
		{
			get { return _language; }
		}

		public void SetLanguage(ProjectLanguage language)
		{
			_language = language;
		}
	}
}
